using UnityEngine;
using System;
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;

namespace Oblavel
{
    public partial class TbServerBridge : MonoBehaviour {

        /*********************************************************************
         * 
         *                       2.2  户型模板与户型图片模板相关 WEB API
         * 
         ************************************************************************/

        // 获取户型分类列表
        private void IGetRoomTypes()
        {
            // Fetches the room type category list and reports it through
            // _onGetRoomStyleListReturn. If the bridge is not initialised it returns here and the
            // listener is never invoked, so a caller waiting for a reply gets nothing rather than
            // an error.
            if (!P_IsServerBridgeInit)
                return;
            // A second call made while the first request is still outstanding is dropped, not
            // queued. Only one room type request can be in flight, and the later caller receives
            // no separate callback.
            if (_GetRoomType_InP)
                return;
            // The flag is raised before the request is built and is lowered only inside the
            // response callback. Every outcome path of that callback lowers it, so a finished
            // request always unblocks the next call.
            _GetRoomType_InP = true;

            // The action name is the only input. This list takes no query parameters, so the URL
            // is exactly what FormRequiredBaseUrl returns for "room_types_list".
            string url = FormRequiredBaseUrl("room_types_list");

            // The lambda runs once when BestHTTP finishes the request, whatever the outcome. Every
            // branch below ends in exactly one Invoke on _onGetRoomStyleListReturn, so each sent
            // request yields one callback.
            HTTPRequest roomStyleReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // The flag is cleared before any listener runs. A listener may therefore call the
                // fetch again from inside its own handler, for example to retry, without being
                // rejected by the in-progress check.
                _GetRoomType_InP = false;
                // BestHTTP leaves the response null when no HTTP reply arrived at all, such as a
                // connection failure, timeout or abort. That case is handled by the final else
                // branch.
                if (res != null)
                {
                    // IsSuccess is false for HTTP status codes outside the success range. Those
                    // replies are reported as WebRequestError without looking at the body.
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        // The whole body is parsed into a SimpleJSON tree. The server's own
                        // outcome is then read from its "error" field and the payload from its
                        // "result" field.
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            // The server reports failure in the body rather than through the HTTP
                            // status. The "error" string is mapped by
                            // TbAbsoluteData.GetTbServerError to an ErrType, and only ErrType.None
                            // counts as success.
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载户型模板数据
                                JSONNode infoList = retData["result"];
                                // Count is taken from the "result" node. An empty result gives
                                // infoSize 0 and a zero-length array is delivered, so listeners
                                // can tell "no entries" (empty array) from a failure (null
                                // payload).
                                int infoSize = infoList.Count;

                                // Entries keep the server's order. Each object also receives its
                                // index i as the last constructor argument: with three results,
                                // the second one is built with position 1.
                                TbRoomStyleInfoLite[] styleList = new TbRoomStyleInfoLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    string id = infoList[i]["id"].Value;
                                    string name = infoList[i]["name"].Value;
                                    string imgUrl = infoList[i]["img"].Value;
                                    styleList[i] = new TbRoomStyleInfoLite(id, name, imgUrl, i);
                                }

                                string message = "room_types_list : Success";
                                // Success passes the filled array with errType, which is
                                // ErrType.None on this branch.
                                _onGetRoomStyleListReturn.Invoke(RequestState.Succeed, errType, message, styleList);
                            }
                            else
                            {
                                // RequestState.Succeed is still reported on this branch because
                                // the HTTP exchange worked. The listener must check errType to see
                                // that the server refused, and the payload here is null.
                                string message = "room_types_list : Server Return Error Code";
                                _onGetRoomStyleListReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception raised while reading fields or constructing entries
                            // lands here. It is reported as RetValParseError with ErrType.Ignored,
                            // because no server error code could be trusted.
                            string message = "room_types_list parse return json error: " + e.Message;
                            _onGetRoomStyleListReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // For an unsuccessful status, an exception message is preferred when
                        // BestHTTP recorded one. Otherwise the response's status message is
                        // appended after the "room_types_list : " prefix.
                        string message = "room_types_list : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetRoomStyleListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // With no response object, the message falls back to the request's final state
                    // name when no exception was recorded, so the listener still learns whether it
                    // timed out, aborted or errored.
                    string message = "room_types_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetRoomStyleListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // Send only starts the request, and this method returns before any reply. Results
            // reach callers solely through the listener invoked in the callback.
            roomStyleReq.Send();
        }


        /// <summary>
        /// 拉取户型图片类型列表
        /// message: onGetRoomImageTypeListReturn
        /// </summary>
        public void Tb_GetRoomImageTypesList()
        {
            // Public entry for the room image type list. It repeats the worker's checks, so a
            // rejected call returns without reaching the worker and without any callback.
            if (!P_IsServerBridgeInit)
                return;
            if (_GetRoomImageTypes_InP)
                return;

            // The worker checks the same two conditions again. This keeps it correct when it is
            // called directly rather than through this entry.
            IGetRoomImageTypes();
        }

        /// <summary>
        /// Same request, flag and reporting pattern as the room type fetch, aimed at
        /// "room_img_types_list". Results go to _onGetRoomImageTypeListReturn.
        /// </summary>
        private void IGetRoomImageTypes()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetRoomImageTypes_InP)
                return;
            // _GetRoomImageTypes_InP guards only this endpoint. A room image type request can run
            // at the same time as any of the other list requests in this file.
            _GetRoomImageTypes_InP = true;

            // No parameters are appended. The endpoint returns the full list of image types.
            string url = FormRequiredBaseUrl("room_img_types_list");

            HTTPRequest roomStyleImageReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared first so listeners may request again from their handler.
                _GetRoomImageTypes_InP = false;
                // A null response means no HTTP reply arrived. It is reported in the final else
                // branch with the exception message or the request state.
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        // From here to the catch, the handling matches the room type fetch. Only
                        // the entry type and the listener differ.
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            // Anything other than ErrType.None skips the result entirely and sends
                            // a null payload.
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载户型图片类型数据
                                JSONNode infoList = retData["result"];
                                // An empty "result" array yields a zero-length TbRoomImageTypeLite
                                // array, not null.
                                int infoSize = infoList.Count;

                                TbRoomImageTypeLite[] imageTypeList = new TbRoomImageTypeLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    string id = infoList[i]["id"].Value;
                                    string name = infoList[i]["name"].Value;
                                    string imgUrl = infoList[i]["img"].Value;
                                    // Each entry is built from the "id", "name" and "img" fields,
                                    // with i recording its position in the server's list.
                                    imageTypeList[i] = new TbRoomImageTypeLite(id, name, imgUrl, i);
                                }

                                string message = "room_img_types_list : Success";
                                // Succeed with ErrType.None and the filled array.
                                _onGetRoomImageTypeListReturn.Invoke(RequestState.Succeed, errType, message, imageTypeList);
                            }
                            else
                            {
                                string message = "room_img_types_list : Server Return Error Code";
                                // The HTTP exchange succeeded but the server returned an error
                                // code, so the state is Succeed while errType carries the refusal
                                // and the payload is null.
                                _onGetRoomImageTypeListReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            string message = "room_img_types_list parse return json error: " + e.Message;
                            // A failure while reading the reply is reported as RetValParseError,
                            // with ErrType.Ignored and a null payload.
                            _onGetRoomImageTypeListReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful HTTP status is reported as WebRequestError. The message
                        // carries the exception text if there is one, otherwise the response
                        // message.
                        string message = "room_img_types_list : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetRoomImageTypeListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // No response at all is reported as WebRequestError. The message carries the
                    // exception text, or the request's final state when none was recorded.
                    string message = "room_img_types_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetRoomImageTypeListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // Asynchronous: the outcome arrives later through _onGetRoomImageTypeListReturn.
            roomStyleImageReq.Send();
        }


        /*********************************************************************
         * 
         *                       2.3 设计师作品库相关API
         * 
         ************************************************************************/

        public void Tb_GetDesignWorkAreaList()
        {
            // Public entry for the area category list used by the design work library. No login is
            // required, only an initialised bridge.
            if (!P_IsServerBridgeInit)
                return;
            // Calls made while an area request is outstanding are ignored without a callback.
            if (_Tb_GetAreaList_InP)
                return;
            IGetDesignWorkAreaList();
        }

        /// <summary>
        /// Requests "areas_list" and delivers TbAreaStyleInfoLite entries, or null on failure, to
        /// _onGetAreaListReturn.
        /// </summary>
        private void IGetDesignWorkAreaList()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_Tb_GetAreaList_InP)
                return;

            // Set before sending and cleared only in the callback, which always runs once per sent
            // request.
            _Tb_GetAreaList_InP = true;

            // The area list takes no filter parameters.
            string url = FormRequiredBaseUrl("areas_list");

            HTTPRequest designWorkAreaReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Clearing before any Invoke lets a listener chain a new area request from its
                // handler.
                _Tb_GetAreaList_InP = false;
                // Replies are handled in the same order as the other lists: no response, then bad
                // status, then the server error code, then the payload.
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None leads to reading "result". Any other code goes to
                            // the null-payload branch below.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载大类名列表数据
                                JSONNode infoList = retData["result"];
                                // Zero results produce an empty array rather than null.
                                int infoSize = infoList.Count;

                                TbAreaStyleInfoLite[] infoLiteList = new TbAreaStyleInfoLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    string id = infoList[i]["id"].Value;
                                    string name = infoList[i]["name"].Value;
                                    string imgUrl = infoList[i]["img"].Value;
                                    // Every entry reads the same three keys "id", "name" and
                                    // "img", plus its list position i.
                                    infoLiteList[i] = new TbAreaStyleInfoLite(id, name, imgUrl, i);
                                }

                                string message = "areas_list : Success";
                                // Succeed with the populated area array.
                                _onGetAreaListReturn.Invoke(RequestState.Succeed, errType, message, infoLiteList);
                            }
                            else {
                                // The transport succeeded but the server declined, so errType is
                                // the field the listener must inspect.
                                string message = "areas_list : Server Return Error Code";
                                _onGetAreaListReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Exceptions while reading the result become RetValParseError with
                            // ErrType.Ignored.
                            string message = "areas_list parse return json error: " + e.Message;
                            _onGetAreaListReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful status code is reported as WebRequestError.
                        string message = "areas_list : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetAreaListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // No response object: the message uses the exception text, or the request
                    // state.
                    string message = "areas_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetAreaListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // Returns immediately, and results come back asynchronously.
            designWorkAreaReq.Send();
        }


        /// <summary>
        /// Public entry for the price bracket list. It needs only an initialised bridge, not a
        /// logged-in user.
        /// </summary>
        public void Tb_GetDesignWorkPriceList()
        {
            if (!P_IsServerBridgeInit)
                return;
            // Duplicate calls during an outstanding price request are dropped silently.
            if (_GetDesignWorkPriceList_InP)
                return;
            IGetDesignWorkPriceList();
        }

        /// <summary>
        /// Requests "prices_list" and maps each result to TbPriceInfoLite for
        /// _onGetPriceListReturn.
        /// </summary>
        private void IGetDesignWorkPriceList()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetDesignWorkPriceList_InP)
                return;

            // The flag stays set until the callback runs, blocking further price requests until
            // then.
            _GetDesignWorkPriceList_InP = true;

            // No parameters are appended. The server returns every price entry.
            string url = FormRequiredBaseUrl("prices_list");

            HTTPRequest designWorkPriceReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared before the listener is invoked, so the listener can call again from
                // inside its handler.
                _GetDesignWorkPriceList_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            // The "error" field decides between payload and error branch. The HTTP
                            // status has already been checked above.
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载户型价格数据
                                JSONNode infoList = retData["result"];
                                // With an empty "result", a zero-length TbPriceInfoLite array is
                                // delivered.
                                int infoSize = infoList.Count;

                                TbPriceInfoLite[] infoLiteList = new TbPriceInfoLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    string id = infoList[i]["id"].Value;
                                    string name = infoList[i]["name"].Value;
                                    string imgUrl = infoList[i]["img"].Value;
                                    // Price entries are read with the same "id", "name" and "img"
                                    // keys as the other category lists, and i records their order.
                                    infoLiteList[i] = new TbPriceInfoLite(id, name, imgUrl, i);
                                }

                                string message = "prices_list : Success";
                                // Succeed with ErrType.None and the filled price array.
                                _onGetPriceListReturn.Invoke(RequestState.Succeed, errType, message, infoLiteList);
                            }
                            else {
                                // The server returned an error code over a successful exchange, so
                                // the payload is null.
                                string message = "prices_list : Server Return Error Code";
                                _onGetPriceListReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures while reading the reply are reported as RetValParseError.
                            string message = "prices_list parse return json error: " + e.Message;
                            _onGetPriceListReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful status code is reported as WebRequestError, with the
                        // exception text or response message.
                        string message = "prices_list : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetPriceListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // A missing response is reported as WebRequestError, with the exception text
                    // or request state.
                    string message = "prices_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetPriceListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // Sends asynchronously; _onGetPriceListReturn receives the outcome.
            designWorkPriceReq.Send();
        }

        /// <summary>
        /// Public entry for the query tag list. It needs an initialised bridge and no outstanding
        /// query request.
        /// </summary>
        public void Tb_GetDesignWorkQueryList()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetDesignWorkQueryList_InP)
                return;
            IGetDesignWorkQueryList();
        }

        /// <summary>
        /// Requests "query_list". Unlike the other category lists, each entry here also carries the
        /// catalog it belongs to.
        /// </summary>
        private void IGetDesignWorkQueryList()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetDesignWorkQueryList_InP)
                return;

            // Marks the query request as outstanding until its callback runs.
            _GetDesignWorkQueryList_InP = true;

            // The tag list takes no parameters.
            string url = FormRequiredBaseUrl("query_list");

            HTTPRequest designWorkTagReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Lowered first so a listener can re-request immediately.
                _GetDesignWorkQueryList_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None reads the tag entries. Other codes give a null
                            // payload.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载查询标签列表数据
                                JSONNode infoList = retData["result"];
                                // An empty tag list yields a zero-length array.
                                int infoSize = infoList.Count;

                                TbQueryInfoLite[] infoLiteList = new TbQueryInfoLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    // Each tag is identified by two values: the "catalog" it
                                    // belongs to and its own "id". Both are passed to
                                    // TbQueryInfoLite, catalog first, followed by name, image URL
                                    // and position i.
                                    string cataId = infoList[i]["catalog"].Value;
                                    string tagId = infoList[i]["id"].Value;
                                    string name = infoList[i]["name"].Value;
                                    string imgUrl = infoList[i]["img"].Value;
                                    infoLiteList[i] = new TbQueryInfoLite(cataId, tagId, name, imgUrl, i);
                                }

                                string message = "query_list : Success";
                                // Succeed with the filled tag array.
                                _onGetQueryListReturn.Invoke(RequestState.Succeed, errType, message, infoLiteList);
                            }
                            else {
                                // Server-side refusal over a successful exchange, with a null
                                // payload.
                                string message = "query_list : Server Return Error Code";
                                _onGetQueryListReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Read failures are reported as RetValParseError with ErrType.Ignored.
                            string message = "query_list parse return json error: " + e.Message;
                            _onGetQueryListReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful HTTP status is reported as WebRequestError.
                        string message = "query_list : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetQueryListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // No response: the exception text or request state is reported.
                    string message = "query_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetQueryListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // The outcome arrives through _onGetQueryListReturn.
            designWorkTagReq.Send();
        }


        /// <summary>
        /// The attribute only makes the compiler warn at call sites. The method still compiles and
        /// runs unchanged.
        /// </summary>
        [Obsolete("方法已经被弃用，后台将所有搜索都统一一个api上, 请用Tb_SearchWork")]
        public void Tb_GetDesignAssociatedGoodsList(string workId)
        {
            // Unlike the category lists, this call also requires a logged-in user. Without one it
            // returns without any callback.
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            // One goods request at a time, with later ones ignored while it is in flight.
            if (_GetDesignAssociatedGoodsList_InP)
                return;
            IGetDesignAssociatedGoodsList(workId);
        }

        /// <summary>
        /// Requests "goods_list" for one design work and delivers TbProductInfoBase entries to
        /// _onGetGoodsListReturn.
        /// </summary>
        private void IGetDesignAssociatedGoodsList(string workId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_GetDesignAssociatedGoodsList_InP)
                return;

            // The flag is set only after both the initialisation and login checks pass.
            _GetDesignAssociatedGoodsList_InP = true;

            // The parameter is passed as a one-element array of key/value pairs. The work id is
            // URL-escaped with UsingEncoding first, so characters such as & or = inside it cannot
            // break up the query string.
            KeyValuePair<string, string>[] urlParm = new KeyValuePair<string, string>[1];
            urlParm[0] = new KeyValuePair<string, string>("work_id", WWW.EscapeURL(workId, UsingEncoding));

            // The encoded parameter string is appended directly after the base URL built for
            // "goods_list".
            string url = FormRequiredBaseUrl("goods_list") + MakeParamsString(urlParm);

            HTTPRequest designWorkAssociatedGoodsReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared before the listener runs, so the listener can issue another goods
                // request.
                _GetDesignAssociatedGoodsList_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None reads the goods entries.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载作品相关商品
                                JSONNode infoList = retData["result"];
                                // No associated goods gives an empty array rather than null.
                                int infoSize = infoList.Count;

                                TbProductInfoBase[] infoBaseList = new TbProductInfoBase[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    // Goods entries use their own key names: "goods_id",
                                    // "goods_name", "goods_thumb" and "goods_price". The price
                                    // stays a string as received.
                                    string id = infoList[i]["goods_id"].Value;
                                    string nameCn = infoList[i]["goods_name"].Value;
                                    string imgUrl = infoList[i]["goods_thumb"].Value;
                                    string price = infoList[i]["goods_price"].Value;
                                    infoBaseList[i] = new TbProductInfoBase(id, nameCn, imgUrl, price, i);
                                }
                                    
                                string message = "goods_list : Success";
                                // Succeed with the goods array.
                                _onGetGoodsListReturn.Invoke(RequestState.Succeed, errType, message, infoBaseList);
                            }
                            else
                            {
                                // Server error code over a successful exchange, with a null
                                // payload.
                                string message = "goods_list : Server Return Error Code";
                                _onGetGoodsListReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures while reading goods fields are reported as
                            // RetValParseError.
                            string message = "goods_list parse return json error: " + e.Message;
                            _onGetGoodsListReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful status is reported as WebRequestError.
                        string message = "goods_list : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetGoodsListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // No response object: the exception text or request state is reported.
                    string message = "goods_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetGoodsListReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // Sends asynchronously; results come through _onGetGoodsListReturn.
            designWorkAssociatedGoodsReq.Send();
        }


        /// <summary>
        /// Adds a design work to the logged-in user's favourites. It requires both an initialised
        /// bridge and a login, and returns without any callback otherwise.
        /// </summary>
        public void Tb_AddFavourDesign(string designWorkId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            // While an add request is pending, further adds, even for other work ids, are dropped.
            if (_AddFavourDesign_InP)
                return;
            IAddFavourDesign(designWorkId);
        }

        /// <summary>
        /// Calls "add_collected_work" with the escaped work id and reports an AddFavourResult
        /// through _onAddFavourDesign.
        /// </summary>
        private void IAddFavourDesign(string designWorkId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_AddFavourDesign_InP)
                return;

            // Guards only adding; removing favourites uses a separate flag and can run alongside.
            _AddFavourDesign_InP = true;

            // The work id is URL-escaped with UsingEncoding before it goes into the "work_id"
            // query parameter.
            KeyValuePair<string, string> favourDesignParam = new KeyValuePair<string, string>(
                "work_id", WWW.EscapeURL(designWorkId, UsingEncoding));

            // A single key/value pair is passed here, not an array as in the goods request.
            string url = FormRequiredBaseUrl("add_collected_work") + MakeParamsString(favourDesignParam);

            HTTPRequest favourDesignReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Lowered first so a listener may immediately add another favourite.
                _AddFavourDesign_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // The payload is read only when the server reports ErrType.None.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // The integer "result" is cast straight to AddFavourResult, so the
                                // listener receives exactly the number the server sent,
                                // interpreted as that enum.
                                AddFavourResult addFavourRet = (AddFavourResult)retData["result"].AsInt;

                                string message = "add_collected_work : Return Json Success";
                                // Succeed with the server's add result.
                                _onAddFavourDesign.Invoke(RequestState.Succeed, errType, message, addFavourRet);
                            }
                            else
                            {
                                // The ErrType is appended to the message, and the result falls
                                // back to AddFavourResult.Unknown.
                                string message = "add_collected_work : Server Return Error Code: " + errType;
                                _onAddFavourDesign.Invoke(RequestState.Succeed, errType, message, AddFavourResult.Unknown);
                            }
                        }
                        catch (Exception e)
                        {
                            // Read failures report AddFavourResult.Unknown with RetValParseError.
                            string message = "add_collected_work parse return json error: " + e.Message;
                            _onAddFavourDesign.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, AddFavourResult.Unknown);
                        }
                    }
                    else
                    {
                        // An unsuccessful status reports WebRequestError and Unknown.
                        string message = "add_collected_work : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onAddFavourDesign.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, AddFavourResult.Unknown);
                    }
                }
                else
                {
                    // A missing response reports WebRequestError and Unknown.
                    string message = "add_collected_work : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onAddFavourDesign.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, AddFavourResult.Unknown);
                }
            });
            // The outcome arrives later through _onAddFavourDesign.
            favourDesignReq.Send();
        }

        /// <summary>
        /// Lists the logged-in user's favourite design works. Without initialisation or login it
        /// returns without any callback.
        /// </summary>
        public void Tb_GetFavoriteDesignWorks()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_FavoriteDesignWorks_InP)
                return;
            IGetFavoriteDesignWorks();
        }

        /// <summary>
        /// Requests "collected_works" and delivers TbDesignWorkInfoLite entries to
        /// _onGetFavourDesignWorksReturn.
        /// </summary>
        private void IGetFavoriteDesignWorks()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_FavoriteDesignWorks_InP)
                return;

            // Held until the callback, so only one favourites-list request runs at a time.
            _FavoriteDesignWorks_InP = true;

            // No parameters are appended; the server gets no work or user id in the query string.
            string url = FormRequiredBaseUrl("collected_works");

            HTTPRequest favourDesignListReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared before listeners run.
                _FavoriteDesignWorks_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None reads the list. Other codes are appended to the
                            // message and give a null payload.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载收藏作品列表
                                JSONNode infoList = retData["result"];
                                // An empty favourites list is delivered as a zero-length array.
                                int infoSize = infoList.Count;

                                TbDesignWorkInfoLite[] infoLiteList = new TbDesignWorkInfoLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    string id = infoList[i]["work_id"].Value;
                                    string name = infoList[i]["work_name"].Value;
                                    string imgUrl = infoList[i]["work_thumb"].Value;
                                    // Counts are read verbatim from the "clik_count" and
                                    // "collect_count" keys and are kept as strings.
                                    string clikCount = infoList[i]["clik_count"].Value;
                                    string collectCount = infoList[i]["collect_count"].Value;

                                    // The "sv_time" string is converted to a DateTime by
                                    // TbUtils.GetTime before the entry is built.
                                    string timeStr = infoList[i]["sv_time"].Value;
                                    DateTime svTime = TbUtils.GetTime(timeStr);

                                    // The constructor takes id, name, thumbnail, click count,
                                    // collect count, time and list position i, in that order.
                                    infoLiteList[i] = new TbDesignWorkInfoLite(id, name, imgUrl, clikCount, collectCount, svTime, i);
                                }

                                string message = "collected_works : Return Json Success";
                                // Succeed with the favourites array.
                                _onGetFavourDesignWorksReturn.Invoke(RequestState.Succeed, errType, message, infoLiteList);
                            }
                            else
                            {
                                // Server refusal over a successful exchange, with a null payload.
                                string message = "collected_works : Server Return Error Code: " + errType;
                                _onGetFavourDesignWorksReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception while reading entries is reported as RetValParseError,
                            // including one thrown from the time conversion.
                            string message = "collected_works parse return json error: " + e.Message;
                            _onGetFavourDesignWorksReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful status is reported as WebRequestError.
                        string message = "collected_works : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetFavourDesignWorksReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // No response: the exception text or request state is reported.
                    string message = "collected_works : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetFavourDesignWorksReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // Sends asynchronously; _onGetFavourDesignWorksReturn receives the outcome.
            favourDesignListReq.Send();
        }

        /// <summary>
        /// Removes a design work from favourites. It needs initialisation and login, and returns
        /// without any callback otherwise.
        /// </summary>
        public void Tb_RemovefavourDesign(string designWorkId) {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_RemovefavourDesign_InP)
                return;
            IDeletefavourDesign(designWorkId);
        }

        /// <summary>
        /// Calls "delete_collected_work" with the escaped work id and reports a success bool to
        /// _onDeleteFavourDesign.
        /// </summary>
        private void IDeletefavourDesign(string designWorkId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_RemovefavourDesign_InP)
                return;

            // Only one removal at a time, and later removals are dropped while one is pending.
            _RemovefavourDesign_InP = true;

            // The work id is URL-escaped with UsingEncoding for the "work_id" parameter.
            KeyValuePair<string, string> removeFavourDesignParam = new KeyValuePair<string, string>(
                "work_id", WWW.EscapeURL(designWorkId, UsingEncoding));

            // The single escaped parameter is appended to the "delete_collected_work" URL.
            string url = FormRequiredBaseUrl("delete_collected_work") + MakeParamsString(removeFavourDesignParam);

            HTTPRequest removeFavourDesignReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared first so a listener can remove another work immediately.
                _RemovefavourDesign_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None reads "result".
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // Only a result of exactly 1 counts as removed. Any other value,
                                // such as 0 or 2, gives false.
                                bool isRemoveSuccess = (retData["result"].AsInt == 1);

                                string message = "delete_collected_work : Return Json Success";
                                // Succeed carries that bool. A Succeed state with false means the
                                // server answered without an error code but did not report a
                                // removal.
                                _onDeleteFavourDesign.Invoke(RequestState.Succeed, errType, message, isRemoveSuccess);
                            }
                            else
                            {
                                // On a server error code the bool is false, and errType explains
                                // why.
                                string message = "delete_collected_work : Server Return Error Code: " + errType;
                                _onDeleteFavourDesign.Invoke(RequestState.Succeed, errType, message, false);
                            }
                        }
                        catch (Exception e)
                        {
                            // Read failures report false with RetValParseError.
                            string message = "delete_collected_work parse return json error: " + e.Message;
                            _onDeleteFavourDesign.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, false);
                        }
                    }
                    else
                    {
                        // An unsuccessful status reports false with WebRequestError.
                        string message = "delete_collected_work : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onDeleteFavourDesign.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, false);
                    }
                }
                else
                {
                    // A missing response reports false with WebRequestError.
                    string message = "delete_collected_work : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onDeleteFavourDesign.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, false);
                }
            });
            // The outcome arrives through _onDeleteFavourDesign.
            removeFavourDesignReq.Send();
        }

        /// <summary>
        /// Adds a designer to favourites. It needs initialisation and login, otherwise it returns
        /// without any callback.
        /// </summary>
        public void Tb_AddFavourDesigner(string designerId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_AddFavourDesigner_InP)
                return;
            IAddFavourDesigner(designerId);
        }

        /// <summary>
        /// Calls "add_collected_designer" and reports an AddFavourResult through
        /// _onAddFavourDesigner.
        /// </summary>
        private void IAddFavourDesigner(string designerId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_AddFavourDesigner_InP)
                return;

            // Separate from the design-work add flag, so a designer add and a work add can be in
            // flight together.
            _AddFavourDesigner_InP = true;

            // The designer id is escaped with UsingEncoding and sent as "designer_id".
            KeyValuePair<string, string> favourDesignerParam = new KeyValuePair<string, string>(
                "designer_id", WWW.EscapeURL(designerId, UsingEncoding));

            string url = FormRequiredBaseUrl("add_collected_designer") + MakeParamsString(favourDesignerParam);

            HTTPRequest favourDesignerReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Lowered before the listener runs.
                _AddFavourDesigner_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // The payload is read only when the server reports ErrType.None.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // As with works, the integer result is cast directly to
                                // AddFavourResult.
                                AddFavourResult addFavourRet = (AddFavourResult)retData["result"].AsInt;

                                string message = "add_collected_designer : Return Json Success";
                                // Succeed with the server's add result.
                                _onAddFavourDesigner.Invoke(RequestState.Succeed, errType, message, addFavourRet);
                            }
                            else
                            {
                                // On a server error code the result is Unknown, and the ErrType is
                                // appended to the message.
                                string message = "add_collected_designer : Server Return Error Code: " + errType;
                                _onAddFavourDesigner.Invoke(RequestState.Succeed, errType, message, AddFavourResult.Unknown);
                            }
                        }
                        catch (Exception e)
                        {
                            // Read failures report Unknown with RetValParseError.
                            string message = "add_collected_designer parse return json error: " + e.Message;
                            _onAddFavourDesigner.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, AddFavourResult.Unknown);
                        }
                    }
                    else
                    {
                        // An unsuccessful status reports Unknown with WebRequestError.
                        string message = "add_collected_designer : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onAddFavourDesigner.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, AddFavourResult.Unknown);
                    }
                }
                else
                {
                    // A missing response reports Unknown with WebRequestError.
                    string message = "add_collected_designer : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onAddFavourDesigner.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, AddFavourResult.Unknown);
                }
            });
            // The outcome arrives later through _onAddFavourDesigner.
            favourDesignerReq.Send();
        }

        /// <summary>
        /// Lists the user's favourite designers. It requires initialisation and login, and returns
        /// without any callback otherwise.
        /// </summary>
        public void Tb_GetFavoriteDesigners()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_FavoriteDesigners_InP)
                return;
            IGetFavoriteDesigners();
        }

        /// <summary>
        /// Requests "collected_designers" and delivers TbUserInfoLite entries to
        /// _onGetFavourDesignersReturn.
        /// </summary>
        private void IGetFavoriteDesigners()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_FavoriteDesigners_InP)
                return;

            // Held until the callback so favourite-designer lists are not fetched twice at once.
            _FavoriteDesigners_InP = true;

            // No parameters are appended.
            string url = FormRequiredBaseUrl("collected_designers");

            HTTPRequest favourDesignerListReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared first so the listener may refresh again from its handler.
                _FavoriteDesigners_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None reads the designer entries.
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // 加载设计师收藏列表
                                JSONNode infoList = retData["result"];
                                // No favourite designers yields an empty array, not null.
                                int infoSize = infoList.Count;

                                TbUserInfoLite[] designerList = new TbUserInfoLite[infoSize];
                                for (int i = 0; i < infoSize; ++i)
                                {
                                    // Designer entries use "designer_id", "user_name", "region"
                                    // and "user_thumb".
                                    string id = infoList[i]["designer_id"].Value;
                                    string name = infoList[i]["user_name"].Value;
                                    string region = infoList[i]["region"].Value;
                                    string imgUrl = infoList[i]["user_thumb"].Value;
                                    // The constructor takes the image URL before the region, the
                                    // reverse of the order the fields are read above, followed by
                                    // position i.
                                    designerList[i] = new TbUserInfoLite(id, name, imgUrl, region, i);
                                }

                                string message = "collected_designers : Return Json Success";
                                // Succeed with the designer array.
                                _onGetFavourDesignersReturn.Invoke(RequestState.Succeed, errType, message, designerList);
                            }
                            else
                            {
                                // On a server error code the payload is null, and the ErrType is
                                // appended to the message.
                                string message = "collected_designers : Server Return Error Code: " + errType;
                                _onGetFavourDesignersReturn.Invoke(RequestState.Succeed, errType, message, null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Read failures are reported as RetValParseError.
                            string message = "collected_designers parse return json error: " + e.Message;
                            _onGetFavourDesignersReturn.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, null);
                        }
                    }
                    else
                    {
                        // An unsuccessful status is reported as WebRequestError.
                        string message = "collected_designers : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onGetFavourDesignersReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                    }
                }
                else
                {
                    // No response: the exception text or request state is reported.
                    string message = "collected_designers : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetFavourDesignersReturn.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, null);
                }
            });
            // The outcome arrives through _onGetFavourDesignersReturn.
            favourDesignerListReq.Send();
        }

        /// <summary>
        /// Removes a designer from favourites. It requires initialisation and login, and returns
        /// without any callback otherwise.
        /// </summary>
        public void Tb_DeletefavourDesigner(string designerId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_RemovefavourDesigner_InP)
                return;
            IDeletefavourDesigner(designerId);
        }

        /// <summary>
        /// Calls "delete_collected_designer" and reports a success bool to _onDeleteFavourDesigner.
        /// </summary>
        private void IDeletefavourDesigner(string designerId)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_RemovefavourDesigner_InP)
                return;

            // Only one designer removal runs at a time. It is independent of the work-removal
            // flag.
            _RemovefavourDesigner_InP = true;

            // The designer id is escaped with UsingEncoding and sent as "designer_id".
            KeyValuePair<string, string> removeFavourDesignerParam = new KeyValuePair<string, string>(
                "designer_id", WWW.EscapeURL(designerId, UsingEncoding));

            string url = FormRequiredBaseUrl("delete_collected_designer") + MakeParamsString(removeFavourDesignerParam);

            HTTPRequest removeFavourDesignerReq = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Lowered before listeners run.
                _RemovefavourDesigner_InP = false;
                if (res != null)
                {
                    if (res.IsSuccess)
                    {
                        string retString = res.DataAsText;
                        JSONNode retData = JSONNode.Parse(retString);
                        try
                        {
                            string error = retData["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(error);
                            // Only ErrType.None reads "result".
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // True only when "result" is exactly 1. Every other value reports
                                // false.
                                bool isRemoveSuccess = (retData["result"].AsInt == 1);

                                string message = "delete_collected_designer : Return Json Success";
                                // Succeed with the removal flag. Listeners must check both the
                                // state and the bool.
                                _onDeleteFavourDesigner.Invoke(RequestState.Succeed, errType, message, isRemoveSuccess);
                            }
                            else
                            {
                                // On a server error code the flag is false, and errType gives the
                                // reason.
                                string message = "delete_collected_designer : Server Return Error Code: " + errType;
                                _onDeleteFavourDesigner.Invoke(RequestState.Succeed, errType, message, false);
                            }
                        }
                        catch (Exception e)
                        {
                            // Read failures report false with RetValParseError.
                            string message = "delete_collected_designer parse return json error: " + e.Message;
                            _onDeleteFavourDesigner.Invoke(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, message, false);
                        }
                    }
                    else
                    {
                        // An unsuccessful status reports false with WebRequestError.
                        string message = "delete_collected_designer : " + (req.Exception != null ? req.Exception.Message : res.Message);
                        _onDeleteFavourDesigner.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, false);
                    }
                }
                else
                {
                    // A missing response reports false with WebRequestError.
                    string message = "delete_collected_designer : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onDeleteFavourDesigner.Invoke(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, message, false);
                }
            });
            // The outcome arrives through _onDeleteFavourDesigner.
            removeFavourDesignerReq.Send();
        }


        /// <summary>
        /// Public entry for a designer's details. Unlike the favourites calls it checks only
        /// initialisation and its own in-progress flag, not login, before handing the id to
        /// IDesignerDetail.
        /// </summary>
        public void Tb_DesignerDetail(string designerId)
        {
            if (!P_IsServerBridgeInit)
                return;
            // While a detail request is pending, further calls are ignored without a callback,
            // even for a different designer id.
            if (_DesignerDetail_InP)
                return;
            IDesignerDetail(designerId);
        }
    }
}
