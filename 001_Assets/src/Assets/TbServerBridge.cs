/*
 * Sends GET requests to the asset server for goods materials, bundle categories and relations,
 * paged bundle lists, bundle details, and supplier lists and details. It turns each JSON reply
 * into typed info objects and hands them to the matching listener. Most requests follow one
 * pattern. A public method and an inner method both check that the bridge is initialised and that
 * a per-request busy flag is clear. The inner method then sets the flag, builds the URL from the
 * API's base plus escaped query pairs, and sends; the response lambda clears the flag before
 * anything else. Each reply is reported as one of three outcomes: a transport failure, a server
 * error code, or success with data. The two paged lists keep the prev/next page paths from their
 * last reply, which the WantNext methods read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using SimpleJSON;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;

using BestHTTP;

namespace Oblavel
{
    public partial class TbServerBridge : MonoBehaviour
    {
    #region "Good Material"/////////////////////////////////////////////////////
        /// <summary>
        /// Fetches the materials for one goods item in one color and hands them to
        /// _onGetGoodMaterial as TbGoodMaterialInfo entries. If the bridge is not initialised, or a
        /// goods_material request is still pending, it returns without calling any listener, so a
        /// dropped call gives the caller no signal.
        /// </summary>
        void IGetGoodsMaterial(string goodId, string colorId)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetGoodsMaterial_InP) { return; }
            // Set before sending so that a second call made before the reply arrives is ignored;
            // the response lambda clears it.
            _GetGoodsMaterial_InP = true;

            // Both ids are URL-escaped with the bridge's encoding before being joined into the
            // query string. The request is a GET, so these pairs travel in the URL rather than in
            // a body.
            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(goodId, UsingEncoding)),
                                                          new KeyValuePair<string, string>("color_id", WWW.EscapeURL(colorId, UsingEncoding)) };
            string url = FormRequiredBaseUrl("goods_material") + MakeParamsString(bodyDataPairs);
            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                // Cleared first, before any listener runs. This releases the flag on every
                // outcome, and a listener can start the next goods_material request from inside
                // its callback.
                _GetGoodsMaterial_InP = false;
                // A null response or a non-success status goes to the WebRequestError branch
                // below.
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        // The server reports its own outcome in the error field, which is mapped
                        // to ErrType; only AccessSucceed leads on to reading result.
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            JSONNode resultNode = node["result"];

                            TbGoodMaterialInfo[] tbGmi = null;
                            // An empty result array leaves tbGmi null. Callers therefore see null
                            // both for "no materials" and for failures, and must tell them apart
                            // by state and err.
                            if (resultNode.Count > 0)
                            {
                                tbGmi = new TbGoodMaterialInfo[resultNode.Count];
                                for (int i = 0; i < resultNode.Count; ++i)
                                {
                                    // Each entry supplies id, name, file and img, passed to the
                                    // constructor in that order.
                                    string id = resultNode[i]["id"].Value;
                                    string name = resultNode[i]["name"].Value;
                                    string matrialUrl = resultNode[i]["file"].Value;
                                    string iconUrl = resultNode[i]["img"].Value;

                                    tbGmi[i] = new TbGoodMaterialInfo(id, name, matrialUrl, iconUrl);
                                }
                            }

                            _onGetGoodMaterial(RequestState.Succeed, err, "goods_material : Return Json Success", tbGmi);
                        }
                        else
                        {
                            string hintStr = "goods_material : Server Return Error Code: " + err;
                            // State stays Succeed because the HTTP exchange worked; the
                            // server-side failure is carried only in err, so callers must check
                            // err as well as state.
                            _onGetGoodMaterial(RequestState.Succeed, err, hintStr, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "goods_material parse return json error: " + e.Message;
                        // ErrType.Ignored marks that no server code was obtained on this path.
                        _onGetGoodMaterial(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                    }
                }
                else
                {
                    // The hint carries the request's exception message when there is one,
                    // otherwise the literal text null.
                    string hintStr = "goods_material : " + (req.Exception != null ? req.Exception.Message : "null");
                    _onGetGoodMaterial(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                }
            }).Send();
        }
    #endregion

    #region "AB Material Category"/////////////////////////////////////////////////////
        /// <summary>
        /// Used For Get Matt Or Texture ABinfo.
        /// </summary>
        public void Tb_GetMattTexABCat()
        {
            // The same checks are repeated in IGetMattTexABCat, so the inner method stays guarded
            // even when called directly.
            if (!P_IsServerBridgeInit) { return; }
            if (_GetMattTexABCat_InP) { return; }
            IGetMattTexABCat();
        }
        /// <summary>
        /// Requests the bundle category data and passes back the result part as raw JSON text
        /// rather than parsed objects; interpreting it is left to the listener.
        /// </summary>
        void IGetMattTexABCat()
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetMattTexABCat_InP) { return; }
            _GetMattTexABCat_InP = true;

            string url = FormRequiredBaseUrl("ab_cat");

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                // Cleared before any listener runs, so the listener may request again at once.
                _GetMattTexABCat_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            // ToString re-serialises only the result node, so the listener
                            // receives JSON text for result alone, not the whole reply.
                            string retStr = node["result"].ToString();

                            string hintStr = "ab_cat : Return Json Success";
                            _onGetMattTexABCat(RequestState.Succeed, err, hintStr, retStr);

                        }
                        else
                        {
                            string hintStr = "ab_cat : Server Return Error Code: " + err;
                            // On a server error code the listener gets null text along with that
                            // code.
                            _onGetMattTexABCat(RequestState.Succeed, err, hintStr, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "ab_cat parse return json error: " + (e.Message);
                        _onGetMattTexABCat(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                    }
                }
                else
                {
                    string hintStr = "ab_cat : " + (req.Exception != null ? req.Exception.Message : "null");
                    _onGetMattTexABCat(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                }
            }).Send();
        }
    #endregion

    #region "AB Relation To Category"/////////////////////////////////////////////////////

        /// <summary>
        /// Asks which bundle categories belong to one relation id, and reports them as
        /// TbAbCategoryInfoLite entries built by TbUtils.
        /// </summary>
        public void Tb_RelationToABCategory(string relationId)
        {
            if (!P_IsServerBridgeInit) { return; }
            // This checks _GetABRelation_InP, the same busy flag that Tb_GetABRelation uses. While
            // either request is pending, the other is dropped silently.
            if (_GetABRelation_InP) { return; }
            IRelationToABCategory(relationId);
        }
        void IRelationToABCategory(string relationId)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetABRelation_InP) { return; }
            _GetABRelation_InP = true;

            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("relation_id", WWW.EscapeURL(relationId, UsingEncoding)) };
            string url = FormRequiredBaseUrl("relation_to_cat") + MakeParamsString(bodyDataPairs);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                // Clearing the shared flag here also frees up ab_relation requests.
                _GetABRelation_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            JSONNode resultNode = node["result"];
                            // Conversion is delegated to TbUtils; any exception it throws lands in
                            // the catch below and is reported as a parse error.
                            TbAbCategoryInfoLite[] arr = TbUtils.GetAbCategoryInfoLite(resultNode);

                            _onGetRelationToABCategory(RequestState.Succeed, err, "relation_to_cat : Return Json Success", arr);
                        }
                        else
                        {
                            string hintStr = "relation_to_cat : Server Return Error Code: " + err;
                            _onGetRelationToABCategory(RequestState.Succeed, err, hintStr, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "relation_to_cat parse return json error: " + e.Message;
                        _onGetRelationToABCategory(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                    }
                }
                else
                {
                    string hintStr = "relation_to_cat : " + (req.Exception != null ? req.Exception.Message : "null");
                    _onGetRelationToABCategory(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                }
            }).Send();
        }
    #endregion

    #region "AB Relation"/////////////////////////////////////////////////////

        /// <summary>
        /// Requests the full bundle relation list with no extra parameters, and reports it through
        /// _onGetABRelation as nodes built by TbUtils.GetAbRelationNodeArray.
        /// </summary>
        public void Tb_GetABRelation()
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetABRelation_InP) { return; }
            IGetABRelation();
        }
        void IGetABRelation()
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetABRelation_InP) { return; }
            _GetABRelation_InP = true;

            string url = FormRequiredBaseUrl("ab_relation");

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                // Clearing the shared flag here also frees up relation_to_cat requests.
                _GetABRelation_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            JSONNode resultNode = node["result"];

                            string hintStr = "ab_relation : Return Json Success";
                            // The conversion runs inside the argument list, so if TbUtils throws,
                            // the listener is never called with Succeed for this reply; the catch
                            // reports a parse error instead.
                            _onGetABRelation(RequestState.Succeed, err, hintStr, TbUtils.GetAbRelationNodeArray(resultNode));
                        }
                        else
                        {
                            string hintStr = "ab_relation : Server Return Error Code: " + err;
                            _onGetABRelation(RequestState.Succeed, err, hintStr, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "ab_relation parse return json error: " + e.Message;
                        _onGetABRelation(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                    }
                }
                else
                {
                    string hintStr = "ab_relation : " + (req.Exception != null ? req.Exception.Message : "null");
                    _onGetABRelation(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                }
            }).Send();
        }
    #endregion

    #region "AB List From CatId"////////////////////////////////////////
        /// <summary>
        /// Loads the first page of bundles for a category, a relation, or both. At least one of the
        /// two ids must be non-empty, or the call is dropped with no callback.
        /// </summary>
        public void Tb_GetABListFromCatId(string categoryId = null, string relationId = null)
        {
            if (!P_IsServerBridgeInit) { return; }
            // Empty strings count as missing, the same as null.
            if (string.IsNullOrEmpty(categoryId) == true && string.IsNullOrEmpty(relationId) == true) { return; }
            if (_GetABListFromCatId_InP) { return; }
            IGetABListFromCatId(categoryId, relationId);
        }

        void IGetABListFromCatId(string categoryId, string relationId)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (string.IsNullOrEmpty(categoryId) == true && string.IsNullOrEmpty(relationId) == true) { return; }
            if (_GetABListFromCatId_InP) { return; }
            _GetABListFromCatId_InP = true;

            // Only non-empty ids become query pairs. Passing both ids sends both cat_id and
            // relation_id; passing one sends only that key.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(categoryId) == false)
            {
                dict.Add("cat_id", WWW.EscapeURL(categoryId, UsingEncoding));
            }
            if (string.IsNullOrEmpty(relationId) == false)
            {
                dict.Add("relation_id", WWW.EscapeURL(relationId, UsingEncoding));
            }

            string url = FormRequiredBaseUrl("ab_list") + MakeParamsString(dict);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                _GetABListFromCatId_InP = false;
                // The shared handler also saves the prev/next page paths that the WantNext methods
                // read.
                Handle_GetABListFromCatId_WWWreturn(res, "ab_list");
            }).Send();
        }

        /// <summary>
        /// Moves one page forward (true) or back (false) through the bundle list, using the page
        /// paths saved from the last successful ab_list reply.
        /// </summary>
        public void Tb_GetABListFromCatId_WantNext(bool isWantNext)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetABListFromCatId_InP) { return; }
            IGetABListFromCatId_WantNext(isWantNext);
        }

        void IGetABListFromCatId_WantNext(bool isWantNext)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetABListFromCatId_InP) { return; }
            // The stored value is whatever the server last sent as next_page or prev_page. Until a
            // first page has loaded, both are unset, and the request is turned into a no-more-page
            // notice.
            string nextOrPrev = isWantNext ? next_GetABListFromCatId : prev_GetABListFromCatId;
            if (string.IsNullOrEmpty(nextOrPrev) == true)
            {
                // Instead of sending a request, this notifies _on_ThereIsNoMorePage, with
                // ConstVal_GetABListFromCatId naming which list ran out. The busy flag is never
                // set on this path.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetABListFromCatId);
                return;
            }
            // The flag is set only once a request will actually be sent.
            _GetABListFromCatId_InP = true;

            // The saved page path is placed between ServerAddress and RequiredParams;
            // FormRequiredBaseUrl is not used for page turns.
            string url = ServerAddress + nextOrPrev + RequiredParams;

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                _GetABListFromCatId_InP = false;
                Handle_GetABListFromCatId_WWWreturn(res, "ab_list");
            }).Send();
        }

        /// <summary>
        /// Parses an ab_list reply for both first-page and page-turn requests. It updates the saved
        /// page paths, then reports the page's bundles together with the server's count.
        /// </summary>
        void Handle_GetABListFromCatId_WWWreturn(HTTPResponse res, string apiStr)
        {
            if (res != null && res.IsSuccess)
            {
                string ret = res.DataAsText;
                JSONNode node = JSONNode.Parse(ret);
                try
                {
                    string errorCode = node["error"].Value;
                    TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                    if (err == TbAbsoluteData.ErrType.AccessSucceed)
                    {
                        JSONNode resultNode = node["result"];

                        // These overwrite the saved paths on every successful reply. When the
                        // server sends an empty or missing next_page, the next forward request
                        // reports no more pages.
                        prev_GetABListFromCatId = resultNode["prev_page"].Value;
                        next_GetABListFromCatId = resultNode["next_page"].Value;
                        // count is read as an integer and passed through unchanged; every failure
                        // path passes 0 instead.
                        int count = resultNode["count"].AsInt;

                        // Two reply shapes are accepted. The bundles may sit under result.ab_list,
                        // or, when that key reads as null, the result node itself is treated as
                        // the array.
                        JSONNode aNode = resultNode["ab_list"];
                        TbMattOrTexABBasicInfo[] mtArr = null;
                        if (aNode != null)
                        {
                            // An empty list leaves mtArr null rather than a zero-length array.
                            if (aNode.Count > 0)
                            {
                                mtArr = new TbMattOrTexABBasicInfo[aNode.Count];
                                for (int i = 0; i < mtArr.Length; ++i)
                                {
                                    JSONNode n = aNode[i];
                                    string id = n["id"].Value;
                                    // Name and thumb fall back to empty strings; id is taken as it
                                    // is.
                                    string name = n["name"].Value ?? string.Empty;
                                    string thumb = n["thumb"].Value ?? string.Empty;

                                    mtArr[i] = new TbMattOrTexABBasicInfo(id, name, thumb);
                                }
                            }
                        }
                        else if (resultNode.Count > 0)
                        {
                            mtArr = new TbMattOrTexABBasicInfo[resultNode.Count];
                            for (int i = 0; i < mtArr.Length; ++i)
                            {
                                JSONNode n = resultNode[i];
                                string id = n["id"].Value;
                                string name = n["name"].Value ?? string.Empty;
                                string thumb = n["thumb"].Value ?? string.Empty;

                                mtArr[i] = new TbMattOrTexABBasicInfo(id, name, thumb);
                            }
                        }

                        string hintStr = apiStr + " : Return Json Success";
                        // The same listener serves first pages and page turns, and apiStr is
                        // always ab_list here, so the listener cannot tell which kind of request
                        // produced the page.
                        _onGetABListFromCatId(RequestState.Succeed, err, hintStr, mtArr, count);
                    }
                    else
                    {
                        string hintStr = apiStr + " : Server Return Error Code: " + err;
                        _onGetABListFromCatId(RequestState.Succeed, err, hintStr, null, 0);
                    }
                }
                catch (Exception e)
                {
                    string hintStr = apiStr + " parse return json error: " + e.Message;
                    _onGetABListFromCatId(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null, 0);
                }
            }
            else
            {
                // This handler receives only the response, not the request, so its hint carries no
                // exception text.
                string hintStr = apiStr + " : " + "null";
                _onGetABListFromCatId(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null, 0);
            }
        }
    #endregion

    #region "Material And Texture AB Detail"/////////////////////////////////////////////////////

        /// <summary>
        /// Fetches the details of one material or texture bundle. No busy flag is used, so several
        /// detail requests can be in flight at once. callFromWhich is passed back unchanged with
        /// each reply, so the caller can tell which request a reply answers.
        /// </summary>
        public void Tb_Get_AB_Detail_MaterialOrTexture(string AB_ID, object callFromWhich = null)
        {
            if (!P_IsServerBridgeInit) { return; }
            IGet_AB_Detail_MaterialOrTexture(AB_ID, callFromWhich);
        }
        void IGet_AB_Detail_MaterialOrTexture(string AB_ID, object callFromWhich = null)
        {
            if (!P_IsServerBridgeInit) { return; }

            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("ab_id", WWW.EscapeURL(AB_ID, UsingEncoding)) };
            string url = FormRequiredBaseUrl("get_ab_detail") + MakeParamsString(bodyDataPairs);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            JSONNode resultNode = node["result"];
                            // Both listeners are optional and null-checked. The raw-JSON listener
                            // runs first, then the one that receives the object built by
                            // TbUtils.Get_AB_DataObj, which is also given _forceAssetPlatform.
                            if (_onGet_AB_Detail_MaterialOrTexture_Json != null)
                                _onGet_AB_Detail_MaterialOrTexture_Json(RequestState.Succeed, err, "get_ab_detail : Return Json Success", resultNode.ToString(), callFromWhich);

                            if (_onGet_AB_Detail_MaterialOrTexture != null)
                                _onGet_AB_Detail_MaterialOrTexture(RequestState.Succeed, err, "get_ab_detail : Return Json Success", TbUtils.Get_AB_DataObj(resultNode, _forceAssetPlatform), callFromWhich);
                        }
                        else
                        {
                            string hintStr = "get_ab_detail : Server Return Error Code: " + err;

                            // Every outcome notifies both listeners with the same state, error and
                            // hint; data is null except on success.
                            if (_onGet_AB_Detail_MaterialOrTexture_Json != null)
                                _onGet_AB_Detail_MaterialOrTexture_Json(RequestState.Succeed, err, hintStr, null, callFromWhich);

                            if (_onGet_AB_Detail_MaterialOrTexture != null)
                                _onGet_AB_Detail_MaterialOrTexture(RequestState.Succeed, err, hintStr, null, callFromWhich);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "get_ab_detail parse return json error: " + e.Message;

                        if (_onGet_AB_Detail_MaterialOrTexture_Json != null)
                            _onGet_AB_Detail_MaterialOrTexture_Json(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);

                        if (_onGet_AB_Detail_MaterialOrTexture != null)
                            _onGet_AB_Detail_MaterialOrTexture(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);
                    }
                }
                else
                {
                    string hintStr = "get_ab_detail : " + (req.Exception != null ? req.Exception.Message : "null");

                    if (_onGet_AB_Detail_MaterialOrTexture_Json != null)
                        _onGet_AB_Detail_MaterialOrTexture_Json(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);

                    if (_onGet_AB_Detail_MaterialOrTexture != null)
                        _onGet_AB_Detail_MaterialOrTexture(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);
                }
            }).Send();
        }


        /// <summary>
        /// Fetches one material's detail and hands the result part to callback as JSON text, or
        /// null on any failure. It checks neither initialisation nor a busy flag, so overlapping
        /// calls each send their own request. It reads the reply with Newtonsoft into
        /// ServerBackData rather than SimpleJSON.
        /// </summary>
        public void GetMaterialData(string id, Action<string> callback)
        {
            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("material_id", WWW.EscapeURL(id, UsingEncoding)) };
            string url = FormRequiredBaseUrl("get_material_detail") + MakeParamsString(bodyDataPairs);
            Debug.LogError("url=" + url);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;

                    ServerBackData serverData = JsonConvert.DeserializeObject<ServerBackData>(ret);
                    // The error field of ServerBackData goes through the same error mapping as the
                    // other requests.
                    TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(serverData.error);
                    if (err == TbAbsoluteData.ErrType.AccessSucceed)
                    {
                        // With a null callback, the reply is fetched and then discarded.
                        if (callback != null)
                        {
                            // A successful reply with no result still calls back, with null, so
                            // callback sees null for empty and failed requests alike.
                            if (serverData.result != null)
                            {
                                callback(serverData.result.ToString());
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    }
                    else if (callback != null)
                    {
                        callback(null);
                    }
                }
                else if (callback != null)
                {
                    callback(null);
                }
            }).Send();
        }
    #endregion

    #region "Good AB Detail"/////////////////////////////////////////////////////

        /// <summary>
        /// Fetches the bundle details for one goods id and reports them through the goods pair of
        /// optional listeners. Like the material detail request, it uses no busy flag and passes
        /// callFromWhich back with the reply.
        /// </summary>
        public void Tb_Get_AB_Detail_Goods(string goodId, object callFromWhich = null)
        {
            if (!P_IsServerBridgeInit) { return; }
            IGet_AB_Detail_Goods(goodId, callFromWhich);
        }
        void IGet_AB_Detail_Goods(string goodId, object callFromWhich = null)
        {
            if (!P_IsServerBridgeInit) { return; }
            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(goodId, UsingEncoding)) };
            string url = FormRequiredBaseUrl("get_goods_ab") + MakeParamsString(bodyDataPairs);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            JSONNode resultNode = node["result"];
                            // The raw-JSON listener runs first, then the parsed one, matching the
                            // order in the material detail request.
                            if (_onGet_AB_Detail_Goods_Json != null)
                            {
                                Debug.Log("Did you call _Json");
                                _onGet_AB_Detail_Goods_Json(RequestState.Succeed, err, "get_goods_ab : Return Json Success", resultNode.ToString(), callFromWhich);
                            }                                

                            if (_onGet_AB_Detail_Goods != null)
                            {
                                Debug.Log("Did you call _parsed");
                                _onGet_AB_Detail_Goods(RequestState.Succeed, err, "get_goods_ab : Return Json Success", TbUtils.Get_AB_DataObj(resultNode, _forceAssetPlatform), callFromWhich);
                            }
                        }
                        else
                        {
                            string hintStr = "get_goods_ab : Server Return Error Code: " + err;

                            if (_onGet_AB_Detail_Goods_Json != null)
                                _onGet_AB_Detail_Goods_Json(RequestState.Succeed, err, hintStr, null, callFromWhich);

                            if (_onGet_AB_Detail_Goods != null)
                                _onGet_AB_Detail_Goods(RequestState.Succeed, err, hintStr, null, callFromWhich);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "get_goods_ab parse return json error: " + e.Message;
                        // Parse failures are written to the Unity error log before the listeners
                        // are notified.
                        Debug.LogError("IGet_AB_Detail_Goods WWW return: " + hintStr);
                        if (_onGet_AB_Detail_Goods_Json != null)
                            _onGet_AB_Detail_Goods_Json(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);

                        if (_onGet_AB_Detail_Goods != null)
                            _onGet_AB_Detail_Goods(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);
                    }
                }
                else
                {
                    string hintStr = "get_goods_ab : " + (req.Exception != null ? req.Exception.Message : "null");
                    // Transport failures are written to both the TbUtils log and the Unity error
                    // log before the listeners run.
                    TbUtils.TurboLog(" error IGet_AB_Detail_Goods WWW return: " + hintStr);
                    Debug.LogError("error!" + hintStr);
                    if (_onGet_AB_Detail_Goods_Json != null)
                        _onGet_AB_Detail_Goods_Json(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);

                    if (_onGet_AB_Detail_Goods != null)
                        _onGet_AB_Detail_Goods(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null, callFromWhich);
                }
            }).Send();
        }
    #endregion

    #region "Suppliers List"////////////////////////////////////////

        /// <summary>
        /// Loads the first page of suppliers. The first-page query carries only_3d=1, left
        /// unescaped because it is a fixed digit.
        /// </summary>
        public void Tb_GetSupplierList()
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetSupplierList_InP) { return; }
            IGetSupplierList();
        }

        void IGetSupplierList()
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetSupplierList_InP) { return; }
            _GetSupplierList_InP = true;

            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("only_3d", 1.ToString()) };
            string url = FormRequiredBaseUrl("suppliers_list") + MakeParamsString(bodyDataPairs);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                _GetSupplierList_InP = false;
                Handle_GetSupplierList_WWWreturn(res, "suppliers_list");
            }).Send();
        }

        /// <summary>
        /// Pages through suppliers the same way as the bundle list, using the prev/next paths saved
        /// from the last successful suppliers_list reply.
        /// </summary>
        public void Tb_GetSupplierList_WantNext(bool isWantNext)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetSupplierList_InP) { return; }
            IGetSupplierList_WantNext(isWantNext);
        }

        void IGetSupplierList_WantNext(bool isWantNext)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetSupplierList_InP) { return; }
            string nextOrPrev = isWantNext ? next_GetSupplierList : prev_GetSupplierList;
            if (string.IsNullOrEmpty(nextOrPrev) == true)
            {
                // ConstVal_GetSupplierList tells the no-more-page listener which list ran out; no
                // request is sent and the flag stays clear.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetSupplierList);
                return;
            }
            _GetSupplierList_InP = true;

            string url = ServerAddress + nextOrPrev + RequiredParams;

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                _GetSupplierList_InP = false;
                Handle_GetSupplierList_WWWreturn(res, "suppliers_list");
            }).Send();
        }

        /// <summary>
        /// Shared by first-page and page-turn supplier requests. It saves the page paths and builds
        /// the supplier entries from result.suppliers_list.
        /// </summary>
        void Handle_GetSupplierList_WWWreturn(HTTPResponse res, string apiStr)
        {
            if (res != null && res.IsSuccess)
            {
                string ret = res.DataAsText;
                JSONNode node = JSONNode.Parse(ret);
                try
                {
                    string errorCode = node["error"].Value;
                    TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                    if (err == TbAbsoluteData.ErrType.AccessSucceed)
                    {
                        JSONNode resultNode = node["result"];
                        JSONNode supplierListNode = resultNode["suppliers_list"];

                        prev_GetSupplierList = resultNode["prev_page"].Value;
                        next_GetSupplierList = resultNode["next_page"].Value;

                        List<TbSupplierInfoLite> listTbSup = new List<TbSupplierInfoLite>();
                        // Entries that read as null are skipped, but the index i given to each
                        // TbSupplierInfoLite is its position in the reply, not in the output. For
                        // a reply of three entries with a null middle one, the output holds two
                        // suppliers with indices 0 and 2.
                        for (int i = 0; i < supplierListNode.Count; ++i)
                        {
                            JSONNode supNode = supplierListNode[i];
                            if (supNode == null)
                            {
                                continue;
                            }

                            string id = supNode["id"].Value;
                            string name = supNode["name"].Value;
                            string supplierThumb = supNode["supplier_thumb"].Value;
                            string supplierImg = supNode["supplier_img"].Value;
                            string supDescription = supNode["description"].Value;

                            listTbSup.Add(new TbSupplierInfoLite(id, name, supplierThumb, supplierImg, supDescription, i));
                        }

                        string hintStr = apiStr + " : Return Json Success";
                        // Unlike the bundle list, an empty supplier list is reported as a
                        // zero-length array, not null.
                        _onGetSuppliersList(RequestState.Succeed, err, hintStr, listTbSup.ToArray());
                    }
                    else
                    {
                        string hintStr = apiStr + " : Server Return Error Code: " + err;
                        _onGetSuppliersList(RequestState.Succeed, err, hintStr, null);
                    }
                }
                catch (Exception e)
                {
                    string hintStr = apiStr + " parse return json error: " + e.Message;
                    _onGetSuppliersList(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                }
            }
            else
            {
                string hintStr = apiStr + " : " + "null";
                _onGetSuppliersList(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
            }
        }
    #endregion

    #region "Suppliers's Detail"////////////////////////////////////////
        /// <summary>
        /// Fetches the detail records for one supplier id, and reports them as TbSupplierInfoDetail
        /// entries through _onGetSuppliersDetail.
        /// </summary>
        public void Tb_GetSupplierDetail(string supId)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetSupplierDetail_InP) { return; }
            IGetSupplierDetail(supId);
        }

        void IGetSupplierDetail(string supId)
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetSupplierDetail_InP) { return; }
            _GetSupplierDetail_InP = true;

            KeyValuePair<string, string>[] bodyDataPairs = { new KeyValuePair<string, string>("supplier_id", WWW.EscapeURL(supId, UsingEncoding)) };
            string url = FormRequiredBaseUrl("supplier_detail") + MakeParamsString(bodyDataPairs);

            new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
            {
                _GetSupplierDetail_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string ret = res.DataAsText;
                    JSONNode node = JSONNode.Parse(ret);
                    try
                    {
                        string errorCode = node["error"].Value;
                        TbAbsoluteData.ErrType err = TbAbsoluteData.GetTbServerError(errorCode);
                        if (err == TbAbsoluteData.ErrType.AccessSucceed)
                        {

                            JSONNode resultNode = node["result"];
                            // The array is sized from the result node, so an empty result gives a
                            // zero-length array; each entry also receives its position i as its
                            // last argument.
                            var tbSupInfoDetailArr = new TbSupplierInfoDetail[resultNode.Count];
                            for (int i = 0; i < resultNode.Count; ++i)
                            {
                                string id = resultNode[i]["id"].Value;
                                string name = resultNode[i]["name"].Value;
                                string supplier_thumb = resultNode[i]["supplier_thumb"].Value ?? string.Empty;   //nullable
                                string supplier_img = resultNode[i]["supplier_img"].Value ?? string.Empty;   //nullable
                                string description = resultNode[i]["description"].Value ?? string.Empty ;   //nullable
                                // region has no empty-string fallback, unlike the three fields
                                // above it.
                                string region = resultNode[i]["region"].Value;

                                tbSupInfoDetailArr[i] = new TbSupplierInfoDetail(id, name, supplier_thumb, supplier_img, description, region, i);
                            }

                            string hintStr = "supplier_detail : Return Json Success";
                            _onGetSuppliersDetail(RequestState.Succeed, err, hintStr, tbSupInfoDetailArr);
                        }
                        else
                        {
                            string hintStr = "supplier_detail : Server Return Error Code: " + err;
                            _onGetSuppliersDetail(RequestState.Succeed, err, hintStr, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string hintStr = "supplier_detail parse return json error: " + e.Message;
                        _onGetSuppliersDetail(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                    }
                }
                else
                {
                    // On transport failure the listener gets WebRequestError with null data.
                    string hintStr = "supplier_detail : " + (req.Exception != null ? req.Exception.Message : "null");
                    _onGetSuppliersDetail(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, hintStr, null);
                }
            }).Send();
        }
    #endregion

    #region "User Address"////////////////////////////////////////
        /// <summary>
        /// Entry point for the user address list. It returns silently if the bridge is not
        /// initialised or an address list request is already pending, and otherwise hands off to
        /// IGetUserAddressList.
        /// </summary>
        public void Tb_GetUserAddressList()
        {
            if (!P_IsServerBridgeInit) { return; }
            if (_GetUserAddressList_InP) { return; }
            IGetUserAddressList();
        }
        #endregion
    }
}
