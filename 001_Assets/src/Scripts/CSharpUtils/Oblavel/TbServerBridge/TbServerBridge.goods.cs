/*
 * Fetches goods data from the server over HTTP GET and turns the JSON replies into product
 * objects. Those objects go to the bridge's result events. Each endpoint has a public Tb_ entry
 * and a private I-method. The entry returns silently unless the bridge is initialised and no
 * request of that kind is pending. The I-method repeats those checks, raises the endpoint's
 * pending flag, builds the URL from FormRequiredBaseUrl plus escaped query pairs, and sends. The
 * response callback lowers the flag first, then reports transport failure, a server error code, a
 * field-reading exception or success through one event with a matching RequestState. The
 * goods-list handler also stores the previous and next page paths, which the paging call later
 * reuses.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

using SimpleJSON;



using BestHTTP;
using TcpClientImplementation;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.IO.Compression;

namespace Oblavel
{
    public partial class TbServerBridge : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Starts a goods list from its first page. A null or empty argument is left out of the
        /// query, so passing only categoryId sends just cat_id plus the two fixed flags.
        /// </summary>
        public void Tb_GetGoodsListFromSupplier(string categoryId, string supplierId = null, string wkId = null)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // A call made while a list or page request is pending is dropped without any event, so
            // a caller cannot count on every call producing a result.
            if (_GetGoodsListFromSupplier_InP)
            {
                return;
            }

            IGetGoodsListFromSupplier(categoryId, supplierId: supplierId, wkId: wkId);
        }
        /// <summary>
        /// Repeats the entry's guards because this is where the pending flag is raised. The flag
        /// therefore goes up only when a request is really about to be sent.
        /// </summary>
        private void IGetGoodsListFromSupplier(string categoryId, string supplierId = null, string wkId = null)
        {

            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodsListFromSupplier_InP)
            {
                return;
            }

            // The flag stays raised until the response callback runs. The paging call checks the
            // same flag, so a first-page load and a page step cannot overlap.
            _GetGoodsListFromSupplier_InP = true;

            Dictionary<string, string> prams = new Dictionary<string, string>();

            // Each present value is escaped with UsingEncoding before MakeParamsString joins the
            // pairs. For example, categoryId "12", supplierId null and wkId "" give only cat_id,
            // no_sale and only_3d.
            if (!string.IsNullOrEmpty(categoryId))
            {
                prams.Add("cat_id", WWW.EscapeURL(categoryId, UsingEncoding));
            }
            if (!string.IsNullOrEmpty(supplierId))
            {
                prams.Add("suppliers_id", WWW.EscapeURL(supplierId, UsingEncoding));
            }
            if (!string.IsNullOrEmpty(wkId))
            {
                prams.Add("work_id", WWW.EscapeURL(wkId, UsingEncoding));
            }
            // These two flags go on every first-page request. Later pages use the paths stored
            // from the reply, and the paging call does not add these flags itself.
            prams.Add("no_sale", "1");
            prams.Add("only_3d", "1");

            // FormRequiredBaseUrl supplies the goods_list endpoint part, and MakeParamsString
            // appends the query built above.
            string reqFullUrl = this.FormRequiredBaseUrl("goods_list") + this.MakeParamsString(prams);

            new BestHTTP.HTTPRequest(new Uri(reqFullUrl), HTTPMethods.Get, (req, res) =>
            {
                // Cleared before any parsing, so the flag is down whatever the handler does next.
                // A listener may therefore start another list request from inside the result
                // event.
                _GetGoodsListFromSupplier_InP = false;
                // The first-page request and the paging request share this handler, so whichever
                // reply arrives last decides the stored prev/next paths.
                this.Handle_GetGoodsListFromSupplier_WWWreturn(res, "goods_list");
            }).Send();
        }

        // 获取产品目录中的下一个 或者 上一个
        public void Tb_GetGoodsListFromSupplier_WantNext(bool isWantNext)
        {

            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // Shares the pending flag with the first-page request, so a page step is refused while
            // a fresh list is still loading.
            if (_GetGoodsListFromSupplier_InP)
            {
                return;
            }

            this.IGetGoodsListFromSupplier_WantNext(isWantNext);
        }
        private void IGetGoodsListFromSupplier_WantNext(bool isWantNext)
        {

            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodsListFromSupplier_InP)
            {
                return;
            }

            // The paths come from the last A_OK goods_list reply. After a new first-page load they
            // follow the new list, not the one paged through before.
            string reqFullPageUrl = isWantNext ? this.next_GetGoodsListFromSupplier : this.prev_GetGoodsListFromSupplier;
            // An empty path means the last reply gave no page in that direction. The listener then
            // gets _on_ThereIsNoMorePage instead of a request, and the pending flag stays down.
            if (string.IsNullOrEmpty(reqFullPageUrl))
            {
                // 没有了
                _on_ThereIsNoMorePage(isWantNext, TbServerBridge.ConstVal_GetGoodsListFromSupplier);

                return;
            }

            _GetGoodsListFromSupplier_InP = true;

            // The stored page path is appended to ServerAddress instead of going through
            // FormRequiredBaseUrl, and RequiredParams is added after it.
            string reqFullUrl = this.ServerAddress + reqFullPageUrl + this.RequiredParams;

            new BestHTTP.HTTPRequest(new Uri(reqFullUrl), HTTPMethods.Get, (req, res) =>
            {
                _GetGoodsListFromSupplier_InP = false;
                this.Handle_GetGoodsListFromSupplier_WWWreturn(res, "goods_list");
            }).Send();


        }
        /// <summary>
        /// Reads a reply with error and result, where result holds prev_page, next_page, count and
        /// goods_list. It reports through _onGetGoodListFromSupplier; apiStr only prefixes the
        /// message text.
        /// </summary>
        private void Handle_GetGoodsListFromSupplier_WWWreturn(HTTPResponse res, string apiStr)
        {
            if (res != null && res.IsSuccess)
            {
                //
                // 成功返回
                //

                string apiRetVal = res.DataAsText;

                JSONNode jsonObj = JSONNode.Parse(apiRetVal);

                try
                {
                    // The error string is mapped to an ErrType by TbAbsoluteData.GetTbServerError.
                    // Only A_OK leads to reading the result.
                    string retErrorStr = jsonObj["error"].Value;
                    TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(retErrorStr);

                    // A reply with a server error code still reports RequestState.Succeed, because
                    // the HTTP exchange itself worked. Listeners must check err as well as the
                    // state.
                    if (err == TbAbsoluteData.ErrType.A_OK)
                    {
                        JSONNode resultObj = jsonObj["result"];

                        // Paging paths are replaced only on an A_OK reply. A failed request keeps
                        // the earlier paths, so retrying the same step asks for the same page
                        // again.
                        this.prev_GetGoodsListFromSupplier = resultObj["prev_page"].Value;
                        this.next_GetGoodsListFromSupplier = resultObj["next_page"].Value;


                        // count is passed on as read, separately from the item array. Listeners
                        // should not assume it equals the number of items on this page.
                        int totalItemCount = resultObj["count"].AsInt;

                        JSONNode goodslistObj = resultObj["goods_list"];

                        TbProductInfoBase[] dataInstance = default;

                        // An absent or empty goods_list leaves dataInstance null rather than an
                        // empty array, so listeners must handle null data even on success.
                        if (goodslistObj != null && goodslistObj.Count > 0)
                        {
                            dataInstance = new TbProductInfoBase[goodslistObj.Count];

                            for (int i = 0; i < dataInstance.Length; ++i)
                            {
                                JSONNode itemObj = goodslistObj[i];

                                string goodsId = itemObj["goods_id"].Value;
                                string goodsName = itemObj["goods_name"].Value;
                                string thumb = itemObj["goods_thumb"].Value;
                                string shop_price = itemObj["shop_price"].Value;

                                // selIndex is the item's position within this page, so it starts
                                // again at 0 on every page.
                                dataInstance[i] = new TbProductInfoBase(goodsId, goodsName, thumb, shop_price, selIndex: i);
                            }
                        }

                        string retCause = apiStr + " : Return Json Success";

                        _onGetGoodListFromSupplier(RequestState.Succeed, err, retCause, dataInstance, totalItemCount);
                    }
                    else
                    {
                        string retCause = apiStr + " : Server Return Error Code: " + err;
                        // On a server error code, listeners get null items and a total of 0.
                        _onGetGoodListFromSupplier(RequestState.Succeed, err, retCause, null, 0);
                    }
                }
                catch (System.Exception ex)
                {
                    string msg = apiStr + " parse return json error: " + ex.Message;
                    // An exception while reading fields becomes RetValParseError with
                    // ErrType.Ignored, null items and a total of 0.
                    _onGetGoodListFromSupplier(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null, 0);
                }
            }
            else
            {
                // A null response or a non-success status ends here. Unlike the other endpoints in
                // this file, the message does not include the request exception.
                string errMsg = apiStr + " : 没有数据";
                _onGetGoodListFromSupplier(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null, 0);
            }
        }

        /// <summary>
        /// Sends space_id, plus is_collect when it is non-empty, to space_to_cat. The result JSON
        /// is reported as text through _onGetSpaceToGdCat.
        /// </summary>
        public void Tb_GetSpaceToGdCat(string spaceId, string is_collect = null)
        {
            // This log runs before the guards, so the space id is logged even when the call is
            // then dropped.
            Debug.LogErrorFormat("Tb_GetSpaceToGdCat,{0}", spaceId);
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetSpaceToGdCat_InP)
            {
                return;
            }

            this.IGetSpaceToGdCat(spaceId, is_collect);
        }
        private void IGetSpaceToGdCat(string spaceId, string is_collect = null)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetSpaceToGdCat_InP)
            {
                return;
            }

            // Raised only after both guards pass. The response callback lowers it before handling
            // the reply.
            _GetSpaceToGdCat_InP = true;


            Debug.LogErrorFormat("IGetSpaceToGdCat-----,spaceId:{0}",spaceId);
            Dictionary<string, string> prams = new Dictionary<string, string>();
            // space_id is always added, whereas is_collect is optional.
            prams.Add("space_id", WWW.EscapeURL(spaceId, UsingEncoding));
            if (!string.IsNullOrEmpty(is_collect))
            {
                prams.Add("is_collect", WWW.EscapeURL(is_collect, UsingEncoding));
            }

            string reqFullUrl = this.FormRequiredBaseUrl("space_to_cat") + this.MakeParamsString(prams);

            // Time.time is logged here and again when the reply arrives, so the two log lines show
            // the elapsed game time for the request.
            Debug.LogError("ffff"+Time.time);
            new BestHTTP.HTTPRequest(new Uri(reqFullUrl), HTTPMethods.Get, (req, res) =>
            {
                _GetSpaceToGdCat_InP = false;
                if (res != null && res.IsSuccess)
                {
                    //
                    // 成功返回
                    //
                    string apiRetVal = res.DataAsText;
                    Debug.LogError("dddd" + Time.time);
                    JSONNode jsonObj = JSONNode.Parse(apiRetVal);

                    try
                    {
                        string retErrorStr = jsonObj["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(retErrorStr);

                        if (err == TbAbsoluteData.ErrType.A_OK)
                        {
                            // The result node is turned back into JSON text with ToString, leaving
                            // its structure for the listener to parse.
                            string catList = jsonObj["result"].ToString();

                            string retCause = "space_to_cat : Return Json Success";

                            _onGetSpaceToGdCat(RequestState.Succeed, err, retCause, catList);
                        }
                        else
                        {
                            string retCause = "space_to_cat : Server Return Error Code: " + err;
                            // A server error code reaches the listener as RequestState.Succeed
                            // with null text.
                            _onGetSpaceToGdCat(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "space_to_cat parse return json error: " + ex.Message;
                        _onGetSpaceToGdCat(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    // The transport-failure message includes the request exception's message when
                    // there is one, and otherwise a fixed text.
                    string errMsg = "space_to_cat : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetSpaceToGdCat(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            }).Send();
        }

        /// <summary>
        /// Requests goods_cat with no parameters beyond what FormRequiredBaseUrl adds. The result
        /// is reported as JSON text through _onGetGoodCategories.
        /// </summary>
        public void Tb_GetGoodsCategories()
        {

            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // Dropped without any event while a category request is pending.
            if (_GetGoodsCategories_InP)
            {
                return;
            }

            this.IGetGoodsCategories();
        }
        private void IGetGoodsCategories()
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodsCategories_InP)
            {
                return;
            }

            // Raised here and lowered first thing in the response callback.
            _GetGoodsCategories_InP = true;

            string reqFullUrl = this.FormRequiredBaseUrl("goods_cat");

            new BestHTTP.HTTPRequest(new Uri(reqFullUrl), HTTPMethods.Get, (req, res) =>
            {
                _GetGoodsCategories_InP = false;
                if (res != null && res.IsSuccess)
                {
                    //
                    // 成功返回
                    //

                    string apiRetVal = res.DataAsText;

                    JSONNode jsonObj = JSONNode.Parse(apiRetVal);

                    try
                    {
                        string retErrorStr = jsonObj["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(retErrorStr);

                        if (err == TbAbsoluteData.ErrType.A_OK)
                        {
                            // As with space_to_cat, the result is handed on as serialized JSON
                            // text rather than as parsed objects.
                            string catList = jsonObj["result"].ToString();

                            string retCause = "goods_cat : Return Json Success";

                            _onGetGoodCategories(RequestState.Succeed, err, retCause, catList);
                        }
                        else
                        {
                            string retCause = "goods_cat : Server Return Error Code: " + err;
                            _onGetGoodCategories(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "goods_cat parse return json error: " + ex.Message;
                        _onGetGoodCategories(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    string errMsg = "goods_cat : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetGoodCategories(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            }).Send();
        }

        /// <summary>
        /// callBack receives the same detail object as _onGetGoodDetaill, or null on a failure
        /// reported after the request was sent. If a detail request is already pending, the call
        /// returns without invoking callBack.
        /// </summary>
        public void Tb_GetGoodsDetail(string goodId, Action<TbProductInfoDetail_NewA> callBack = null)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodsDetail_InP)
            {
                return;
            }

            this.IGetGoodsDetail(goodId, callBack);
        }
        //
        // 产品详情 - 得到的附加信息有 : 产品颜色(goods_color)
        // @goodId : 产品的ID
        //
        private void IGetGoodsDetail(string goodId, Action<TbProductInfoDetail_NewA> callBack = null)
        {

            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodsDetail_InP)
            {
                return;
            }

            _GetGoodsDetail_InP = true;

            // Holds a single goods_id pair. Despite its name, it is sent in the query string of a
            // GET.
            KeyValuePair<string, string>[] postParams = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(goodId,  UsingEncoding)),
            };
            string serverAddr = FormRequiredBaseUrl("goods_detail") + this.MakeParamsString(postParams);
            Uri serverUri = new Uri(serverAddr);

            new BestHTTP.HTTPRequest(serverUri, HTTPMethods.Get, (req, res) =>
            {
                // Lowered before parsing, so callBack or an event listener can request another
                // detail straight away.
                _GetGoodsDetail_InP = false;
                if (res != null && res.IsSuccess)
                {
                    //
                    // 成功返回
                    //

                    string apiRetVal = res.DataAsText;

                    JSONNode jsonObj = JSONNode.Parse(apiRetVal);

                    try
                    {
                        string retErrorStr = jsonObj["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(retErrorStr);

                        if (err == TbAbsoluteData.ErrType.A_OK)
                        {
                            JSONNode resultObj = jsonObj["result"];



                            // 供应商
                            string suppliers_id = resultObj["suppliers_id"].Value ?? string.Empty;
                            string suppliers_name = resultObj["suppliers_name"].Value ?? string.Empty;
                            string suppliers_thumb = resultObj["suppliers_thumb"].Value ?? string.Empty;
                            string suppliers_desc = resultObj["suppliers_desc"].Value ?? string.Empty;
                            // not_sale is true only when the field reads as the integer 1. Any
                            // other value gives false.
                            bool suppliers_noSale = resultObj["not_sale"].AsInt == 1;
                            string suppliers_logo = resultObj["logo"].Value ?? string.Empty;

                            // 产品
                            string goods_id = resultObj["goods_id"].Value;
                            string goods_space = resultObj["goods_space"].Value ?? string.Empty;
                            string goods_type = resultObj["goods_type"].Value ?? string.Empty;
                            string goods_sn = resultObj["goods_sn"].Value ?? string.Empty;
                            string goods_name = resultObj["goods_name"].Value ?? string.Empty;
                            string goods_thumb = resultObj["goods_thumb"].Value ?? string.Empty;
                            string shop_price = resultObj["shop_price"].Value ?? string.Empty;
                            string click_count = resultObj["click_count"].Value ?? string.Empty;
                            string goods_number = resultObj["goods_number"].Value ?? string.Empty;
                            string goods_weight = resultObj["goods_weight"].Value ?? string.Empty;
                            string market_price = resultObj["market_price"].Value ?? string.Empty;
                            string keywords = resultObj["keywords"].Value ?? string.Empty;
                            string goods_desc = resultObj["goods_desc"].Value ?? string.Empty;
                            string goods_content = resultObj["goods_content"].Value ?? string.Empty;
                            string cat_name = resultObj["cat_name"].Value ?? string.Empty;
                            // Several JSON keys differ from the local names: good_size feeds size,
                            // good_title feeds goods_title, and region_name feeds regName.
                            string size = resultObj["good_size"].Value ?? string.Empty;
                            string structure = resultObj["structure"].Value ?? string.Empty;
                            string gb_number = resultObj["gb_number"].Value ?? string.Empty;
                            string paint = resultObj["paint"].Value ?? string.Empty;
                            string environment = resultObj["environment"].Value ?? string.Empty;
                            string goods_title = resultObj["good_title"].Value ?? string.Empty;
                            string material = resultObj["material"].Value ?? string.Empty;
                            string regName = resultObj["region_name"].Value ?? string.Empty;

                            //产品颜色
                            JSONNode colorInfoListObj = resultObj["goods_color"];
                            TbGoodColorInfo[] colorInfoDataInstance = default;
                            // The color array and the album array stay null when their JSON arrays
                            // are absent or empty.
                            if (colorInfoListObj != null && colorInfoListObj.Count > 0)
                            {
                                colorInfoDataInstance = new TbGoodColorInfo[colorInfoListObj.Count];
                                for (int i = 0; i < colorInfoDataInstance.Length; ++i)
                                {
                                    string id = colorInfoListObj[i]["id"].Value;
                                    string colorName = colorInfoListObj[i]["name"].Value ?? string.Empty;
                                    string colorImgUrl = null;
                                    string colorCode = null;
                                    // Each color carries either an image or a value. A non-empty
                                    // img sets colorImgUrl and leaves colorCode null; otherwise
                                    // value fills colorCode and colorImgUrl stays null.
                                    if (!string.IsNullOrEmpty(colorInfoListObj[i]["img"].Value))
                                    {
                                        colorImgUrl = colorInfoListObj[i]["img"].Value ?? string.Empty;
                                    }
                                    else
                                    {
                                        colorCode = colorInfoListObj[i]["value"].Value ?? string.Empty;
                                    }

                                    colorInfoDataInstance[i] = new TbGoodColorInfo(id, colorName, colorCode, colorImgUrl);

                                }
                            }

                            //相册组
                            TbAlbumImageInfo[] albumImgDataInstance = default;
                            JSONNode albumImgListObj = resultObj["goods_imgs"];
                            if (albumImgListObj != null && albumImgListObj.Count > 0)
                            {

                                albumImgDataInstance = new TbAlbumImageInfo[albumImgListObj.Count];

                                for (int i = 0; i < albumImgDataInstance.Length; ++i)
                                {
                                    // Album fields are taken as read, without the empty-string
                                    // fallback used for the product fields.
                                    string img_id = albumImgListObj[i]["img_id"].Value;
                                    string img_url = albumImgListObj[i]["img_url"].Value;
                                    string img_desc = albumImgListObj[i]["img_desc"].Value;

                                    albumImgDataInstance[i] = new TbAlbumImageInfo(img_id, img_url, img_desc);
                                }


                            }


                            // Arguments are positional: supplier fields first, then product
                            // fields, then the colors and album images. Almost all are strings, so
                            // two swapped positions would still compile.
                            TbProductInfoDetail_NewA detailInstance = new TbProductInfoDetail_NewA(suppliers_id, suppliers_name, suppliers_thumb, suppliers_desc, suppliers_noSale, suppliers_logo,
                                goods_id, goods_space, goods_type, goods_sn, goods_name, goods_thumb, shop_price, click_count, goods_number, goods_weight, market_price, keywords,
                                goods_desc, goods_content, cat_name, size, structure, gb_number, paint, environment, goods_title, material, regName,
                                colorInfoDataInstance,
                                albumImgDataInstance);

                            string retCause = "goods_detail : Return Json Success";

                            // The event fires before callBack, so event listeners see the detail
                            // before the caller's callback does.
                            _onGetGoodDetaill(RequestState.Succeed, err, retCause, detailInstance);

                            if (callBack != null)
                            {
                                callBack?.Invoke(detailInstance);
                            }

                        }
                        else
                        {
                            string retCause = "goods_detail : Server Return Error Code: " + err;
                            // On a server error code the event gets null data, and callBack is
                            // also told with null.
                            _onGetGoodDetaill(RequestState.Succeed, err, retCause, null);

                            callBack?.Invoke(null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "goods_detail parse return json error: " + ex.Message;
                        _onGetGoodDetaill(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);

                        // A field-reading exception reports RetValParseError and passes null to
                        // callBack.
                        callBack?.Invoke(null);
                    }
                }
                else
                {
                    string errMsg = "goods_detail : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetGoodDetaill(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);

                    // On transport failure callBack also gets null. This way a waiting caller
                    // hears back on server, parse and transport failures, not only on success.
                    callBack?.Invoke(null);
                }
            }).Send();
        }

        /// <summary>
        /// Requests new_goods_detail and reads its result as a color array. It reports through
        /// _onGetGoodColor, the same event goods_color uses. Its pending flag is separate, so both
        /// requests can be in flight at once, and the event does not say which one answered.
        /// </summary>
        private void Tb_GetGoodDetail_New(string goodId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodDetail_New_InP)
            {
                return;
            }

            this.IGetGoodDetail_New(goodId);
        }
        private void IGetGoodDetail_New(string goodId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodDetail_New_InP)
            {
                return;
            }

            // Only this endpoint's own flag is raised, so a pending goods_color request does not
            // block this one.
            _GetGoodDetail_New_InP = true;

            KeyValuePair<string, string>[] postParams = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(goodId,  UsingEncoding)),
            };
            string serverAddr = FormRequiredBaseUrl("new_goods_detail") + this.MakeParamsString(postParams);
            Uri serverUri = new Uri(serverAddr);

            new BestHTTP.HTTPRequest(serverUri, HTTPMethods.Get, (req, res) =>
            {
                _GetGoodDetail_New_InP = false;
                if (res != null && res.IsSuccess)
                {
                    //
                    // 成功返回
                    //

                    string apiRetVal = res.DataAsText;

                    JSONNode jsonObj = JSONNode.Parse(apiRetVal);

                    try
                    {
                        string retErrorStr = jsonObj["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(retErrorStr);

                        if (err == TbAbsoluteData.ErrType.A_OK)
                        {


                            //产品颜色
                            JSONNode colorInfoListObj = jsonObj["result"];
                            TbGoodColorInfo[] colorInfoDataInstance = default;
                            // Here the result node itself is the color list, not a field inside
                            // it. An empty list leaves the array null.
                            if (colorInfoListObj.Count > 0)
                            {
                                colorInfoDataInstance = new TbGoodColorInfo[colorInfoListObj.Count];
                                for (int i = 0; i < colorInfoListObj.Count; ++i)
                                {
                                    string id = colorInfoListObj[i]["id"].Value;
                                    string colorName = colorInfoListObj[i]["name"].Value;
                                    string colorImgUrl = null;
                                    string colorCode = null;
                                    // Uses the same image-or-value choice as goods_detail: a
                                    // non-empty img wins, otherwise value becomes the color code.
                                    if (!string.IsNullOrEmpty(colorInfoListObj[i]["img"].Value))
                                    {
                                        colorImgUrl = colorInfoListObj[i]["img"].Value;
                                    }
                                    else
                                    {
                                        colorCode = colorInfoListObj[i]["value"].Value;
                                    }

                                    colorInfoDataInstance[i] = new TbGoodColorInfo(id, colorName, colorCode, colorImgUrl);

                                }
                            }

                            string retCause = "new_goods_detail : Return Json Success";

                            // Reports through the color event with null data when there are no
                            // colors. That looks the same to listeners as a goods_color reply with
                            // no colors.
                            _onGetGoodColor(RequestState.Succeed, err, retCause, colorInfoDataInstance);
                        }
                        else
                        {
                            string retCause = "new_goods_detail : Server Return Error Code: " + err;
                            _onGetGoodColor(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "new_goods_detail parse return json error: " + ex.Message;
                        _onGetGoodColor(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    string errMsg = "new_goods_detail : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetGoodColor(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            }).Send();
        }

        //配置 - 获取产品颜色
        public void Tb_GetGoodsColor(string goodId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // Dropped silently while a goods_color request is pending. A pending new_goods_detail
            // request does not block it.
            if (_GetGoodsColor_InP)
            {
                return;
            }

            this.IGetGoodsColor(goodId);
        }
        private void IGetGoodsColor(string goodId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_GetGoodsColor_InP)
            {
                return;
            }

            // Raised here and lowered at the top of the response callback.
            _GetGoodsColor_InP = true;

            KeyValuePair<string, string>[] postParams = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(goodId,  UsingEncoding)),
            };
            string serverAddr = FormRequiredBaseUrl("goods_color") + this.MakeParamsString(postParams);
            Uri serverUri = new Uri(serverAddr);

            new BestHTTP.HTTPRequest(serverUri, HTTPMethods.Get, (req,res) =>
            {
                _GetGoodsColor_InP = false;
                if (res != null && res.IsSuccess)
                {
                    //
                    // 成功返回
                    //

                    string apiRetVal = res.DataAsText;

                    JSONNode jsonObj = JSONNode.Parse(apiRetVal);

                    try
                    {
                        string retErrorStr = jsonObj["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(retErrorStr);

                        if (err == TbAbsoluteData.ErrType.A_OK)
                        {
                            JSONNode resultObj = jsonObj["result"];

                            //产品颜色
                            TbGoodColorInfo[] colorInfoDataInstance = default;
                            // The result node is the color array. Zero entries leave
                            // colorInfoDataInstance null, which listeners receive together with
                            // RequestState.Succeed and A_OK.
                            if (resultObj.Count > 0)
                            {
                                colorInfoDataInstance = new TbGoodColorInfo[resultObj.Count];
                                for (int i = 0; i < resultObj.Count; ++i)
                                {
                                    string id = resultObj[i]["id"].Value;
                                    string colorName = resultObj[i]["name"].Value;
                                    string colorImgUrl = null;
                                    string colorCode = null;
                                    if (!string.IsNullOrEmpty(resultObj[i]["img"].Value))
                                    {
                                        colorImgUrl = resultObj[i]["img"].Value;
                                    }
                                    else
                                    {
                                        colorCode = resultObj[i]["value"].Value;
                                    }

                                    colorInfoDataInstance[i] = new TbGoodColorInfo(id, colorName, colorCode, colorImgUrl);

                                }
                            }

                            string retCause = "goods_color : Return Json Success";

                            // Success goes through _onGetGoodColor, the event also raised by the
                            // new_goods_detail request.
                            _onGetGoodColor(RequestState.Succeed, err, retCause, colorInfoDataInstance);
                        }
                        else
                        {
                            string retCause = "goods_color : Server Return Error Code: " + err;
                            _onGetGoodColor(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch(System.Exception ex)
                    {
                        string msg = "goods_color parse return json error: " + ex.Message;
                        _onGetGoodColor(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    string errMsg = "goods_color : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetGoodColor(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            }).Send();
        }
     

        //配置 - 获取产品材质
        public void Tb_GetGoodsMaterial(string goodId, string colorId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // Only the guards run here: the bridge must be initialised and no material request
            // pending. goodId and colorId are then passed on to IGetGoodsMaterial.
            if (_GetGoodsMaterial_InP)
            {
                return;
            }

            this.IGetGoodsMaterial(goodId, colorId);
        }
       
    }
}
