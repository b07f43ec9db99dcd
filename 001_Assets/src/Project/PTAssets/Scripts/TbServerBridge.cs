/*
 * Sends the app's design-work requests to the server: listing the user's own works, deleting a
 * work, fetching the weekly-new and hot lists with paging, uploading saved 3D data, and updating a
 * work's info through a zip upload. Most operations share one shape. A public entry checks
 * initialisation and a per-operation in-progress flag, and a private method re-checks them, sets
 * the flag, builds a URL from FormRequiredBaseUrl plus escaped parameters, and sends. The
 * completion clears the flag and reads the JSON "error" field through
 * TbAbsoluteData.GetTbServerError. It then reports to that operation's callback with a
 * RequestState. The paged lists keep the prev/next page paths from each good response, and the
 * uploads run as coroutines because they wait on WWW or on a zip file appearing on disk.
 */
namespace Oblavel {
    using global::Oblavel.HomeBarNative;
    using cyroria.com.Common;
    using BestHTTP;
    using InitFramework;
    using Server;
    using SimpleJSON;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using UnityEngine;

    public partial class TbServerBridge : MonoBehaviour {

        #region Get My Work Names

        /// <summary>
        /// 获取自己提交的设计方案名称跟其他所需数据列表。需要登入才可以使用。
        /// </summary>
        private void IGetMyWorkNames(ShowMyWorkOption option, string identifier = null) {
            // Returns without any callback when the bridge isn't initialised, so the caller gets
            // no result at all in this case.
            if (!P_IsServerBridgeInit)
                return;
            // The in-progress flag allows one my_work_names request at a time; a call made while
            // one is pending is dropped, not queued.
            if (_GetMyWorkNames_InP)
                return;

            // 开始提交请求。
            _GetMyWorkNames_InP = true;

            // The option is sent as its underlying integer, so an option whose value is 2 becomes
            // status=2 in the query.
            var urlEncodedStatus = WWW.EscapeURL(((int)option).ToString(), UsingEncoding);
            var args = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("status", urlEncodedStatus) };

            var url = FormRequiredBaseUrl("my_work_names")
                + MakeParamsString(args);

            // The flag is cleared before the response is handled, so a new request can be made
            // even when this one failed or its JSON could not be parsed.
            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, (reqs, ress) => {
                _GetMyWorkNames_InP = false;
                Handle_GetMyWorkNames_WWWreturn(ress, "my_work_names", option, identifier);
            });
            hRequest.Send();
        }

        /// <summary>
        /// 处理从WWW得到的数据。
        /// </summary>
        private void Handle_GetMyWorkNames_WWWreturn(HTTPResponse res, string apiStr, ShowMyWorkOption option, string identifier = null) {
            // Only a non-null response that reports success is parsed; everything else, including
            // a transport failure, takes the else branch.
            if (res != null && res.IsSuccess) {
                var result = (string)res.DataAsText;
                var jNode = JSONNode.Parse(result);
                try {
                    var err = jNode["error"].Value;
                    var errCode = TbAbsoluteData.GetTbServerError(err);
                    if (errCode == TbAbsoluteData.ErrType.None) {
                        // The result node is handed on as raw JSON text via ToString, so the
                        // callback's receiver does its own parsing of the list.
                        var retVal = jNode["result"].ToString();
                        var msg = apiStr + " : Return Json Success";
                        _onGetMyWorkNames(RequestState.Succeed, errCode, msg, retVal);
                    } else {
                        var msg = apiStr + " : Server Return Error Code: " + errCode.ToString();
                        // A server-side error still reports RequestState.Succeed because the HTTP
                        // exchange itself worked; receivers must check errCode to tell a rejection
                        // from success.
                        _onGetMyWorkNames(RequestState.Succeed, errCode, msg, null);
                    }
                } catch (Exception exp) {
                    // Any exception thrown while reading fields or mapping the error becomes
                    // RetValParseError with ErrType.Ignored and no data.
                    var msg = apiStr + " parse return json error: " + exp.Message;
                    _onGetMyWorkNames(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                }
            } else {
                // A missing or unsuccessful response is reported here as RetValParseError with
                // ErrType.Ignored and no data.
                var msg = apiStr + " : 没有消息";
                _onGetMyWorkNames(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
            }
        }

        #endregion

        #region Delete My Design Work

        /// <summary>
        /// 删除方案。
        /// </summary>
        public void Tb_DeleteMyDesignWork(string designWorkId) {
            // Deleting needs initialisation and a logged-in user; if either check fails the call
            // returns silently with no callback.
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_DeleteMyDesignWork_InP)
                return;

            // The private method repeats all three checks, so they hold even if it is called
            // directly from elsewhere in the class.
            IDeleteMyDesignWork(designWorkId);
        }

        /// <summary>
        /// 删除方案。
        /// </summary>
        private void IDeleteMyDesignWork(string designWorkId) {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_DeleteMyDesignWork_InP)
                return;

            // 开始提交请求。
            _DeleteMyDesignWork_InP = true;

            // The id is URL-escaped with the bridge's encoding, so ids containing reserved
            // characters such as & or spaces reach the server intact.
            var urlEncodedID = WWW.EscapeURL(designWorkId, UsingEncoding);
            var args = new KeyValuePair<string, string>("work_id", urlEncodedID);

            var url = FormRequiredBaseUrl("delete_work") 
                + MakeParamsString(args);
                
            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Cleared first in the callback, so every outcome below, including a parse
                // failure, frees the flag for the next delete.
                _DeleteMyDesignWork_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = (string)res.DataAsText;
                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            // The integer result is cast straight to DeleteDesignWorkResult; a
                            // number with no matching enum member still casts and is passed on as
                            // is.
                            var retVal = jNode["result"].AsInt;
                            var msg = "delete_work : Return Json Success";
                            _OnDeleteMyDesignWork(RequestState.Succeed, errCode, msg, (DeleteDesignWorkResult)retVal);
                        } else {
                            var msg = "delete_work : Server Return Error Code: " + errCode.ToString();
                            // On a server error the result is DeleteDesignWorkResult.Ignored, so
                            // receivers should read errCode rather than the result value.
                            _OnDeleteMyDesignWork(RequestState.Succeed, errCode, msg, DeleteDesignWorkResult.Ignored);
                        }
                    } catch (Exception exp) {
                        var msg = "delete_work parse return json error: " + exp.Message;
                        _OnDeleteMyDesignWork(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, DeleteDesignWorkResult.Ignored);
                    }
                } else {
                    // The message prefers the request's exception text, then the HTTP status code,
                    // and falls back to the literal "null" when there is no response.
                    var msg = "delete_work : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : "null"));
                    _OnDeleteMyDesignWork(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, DeleteDesignWorkResult.Ignored);
                }
            });

            hRequest.Send();
        }

        #endregion

        #region Get Design Weekly New

        /// <summary>
        /// 获取这周最新提交的案件设计。
        /// </summary>
        public void Tb_GetDesignWeeklyNew() {
            // The first weekly page needs no login check, only initialisation and no request in
            // flight.
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignWeeklyNew_InP)
                return;

            IGetDesignWeeklyNew();
        }

        /// <summary>
        /// 获取这周最新提交的案件设计。
        /// </summary>
        private void IGetDesignWeeklyNew() {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignWeeklyNew_InP)
                return;

            // 开始提交请求。
            _GetDesignWeeklyNew_InP = true;

            // The first page always sends the same fixed status value; later pages do not rebuild
            // a query and instead reuse the page paths the handler stores.
            var urlEncodedStatus = WWW.EscapeURL("1", UsingEncoding);
            var args = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("status", urlEncodedStatus) };
            var url = FormRequiredBaseUrl("works_list")
                + MakeParamsString(args);

            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Both the first-page and paging requests clear this same flag, so only one
                // weekly-list request of either kind can be in flight.
                _GetDesignWeeklyNew_InP = false;
                Handle_GetDesignWeeklyNew_WWWreturn(res, "works_list");
            });
            hRequest.Send();
        }

        /// <summary>
        /// 获取这周最新提交的案件设计。
        /// 上一页或者下一页。
        /// [param] isWantNext = 需要下一页。
        /// </summary>
        public void Tb_GetDesignWeeklyNew_WantNext(bool isWantNext) {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignWeeklyNew_InP)
                return;

            IGetDesignWeeklyNew_WantNext(isWantNext);
        }

        /// <summary>
        /// 获取这周最新提交的案件设计。
        /// 上一页或者下一页。
        /// [param] isWantNext = 需要下一页。
        /// </summary>
        private void IGetDesignWeeklyNew_WantNext(bool isWantNext) {
            if (!P_IsServerBridgeInit)
                return;
            
            if (_GetDesignWeeklyNew_InP)
                return;

            // The stored paths come from prev_page and next_page of the last error-free works_list
            // response for this list, so direction picks which one to follow.
            var targetUrl = isWantNext ? next_DesignWeeklyNew : prev_DesignWeeklyNew;
            if (string.IsNullOrEmpty(targetUrl)) {
                // No request is sent and the flag stays clear; the listener gets the direction and
                // ConstVal_GetDesignWeeklyNew so it can tell which list reached its end.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetDesignWeeklyNew);
                return;
            }

            // 开始提交请求。
            _GetDesignWeeklyNew_InP = true;

            // The stored page path is placed between ServerAddress and RequiredParams with no
            // separator added, so it must already carry its own leading path and query.
            var url = ServerAddress
                + targetUrl
                + RequiredParams;

            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                _GetDesignWeeklyNew_InP = false;
                // Paging uses the same handler as the first page, so each page response refreshes
                // the prev/next paths again.
                Handle_GetDesignWeeklyNew_WWWreturn(res, "works_list");
            });
            hRequest.Send();
        }

        private void Handle_GetDesignWeeklyNew_WWWreturn(HTTPResponse res, string apiStr) {
            if (res != null && res.IsSuccess) {
                var result = (string)res.DataAsText;
                var jNode = JSONNode.Parse(result);
                try {
                    var err = jNode["error"].Value;
                    var errCode = TbAbsoluteData.GetTbServerError(err);
                    if (errCode == TbAbsoluteData.ErrType.None) {
                        var retNode = jNode["result"];
                        // Both page paths are overwritten only on an error-free response; after a
                        // failure the old paths remain, so next and prev stay relative to the last
                        // good page.
                        prev_DesignWeeklyNew = retNode["prev_page"].Value;
                        next_DesignWeeklyNew = retNode["next_page"].Value;
                        var wksNode = retNode["works_list"];
                        TbDesignWorkInfo[] allWks = null;
                        // A missing or empty works_list leaves allWks null, so receivers get null
                        // both for an empty page and for failures and must check state and
                        // errCode.
                        if (wksNode != null && wksNode.Count > 0) {
                            allWks = new TbDesignWorkInfo[wksNode.Count];
                            // Each item's fields are read as strings through Value; only sv_time
                            // is converted, by TbUtils.GetTime, before being passed on.
                            for (int i = 0; i < allWks.Length; i++) {
                                var oneWkNode = wksNode[i];
                                var id = oneWkNode["id"].Value;
                                var designerId = oneWkNode["designer_id"].Value;
                                var designerName = oneWkNode["designer_name"].Value;
                                var designerThumb = oneWkNode["designer_thumb"].Value;
                                var name = oneWkNode["name"].Value;
                                var roomType = oneWkNode["room_type"].Value;
                                var roomSpace = oneWkNode["room_space"].Value;
                                var designType = oneWkNode["design_type"].Value;
                                var workImg = oneWkNode["work_img"].Value;
                                var money = oneWkNode["money"].Value;
                                var clickCount = oneWkNode["click_count"].Value;
                                var collectCount = oneWkNode["collect_count"].Value;
                                var sv_time = oneWkNode["sv_time"].Value;
                                var time = TbUtils.GetTime(sv_time);
                                // The last argument is the item's index within this page, so it
                                // starts again at 0 on every page.
                                allWks[i] = new TbDesignWorkInfo(
                                    id,
                                    designerId,
                                    designerName,
                                    designerThumb,
                                    name,
                                    roomType,
                                    roomSpace,
                                    designType,
                                    workImg,
                                    money,
                                    clickCount,
                                    collectCount,
                                    time,
                                    i
                                    );
                            }
                        }

                        var msg = apiStr + " : Return Json Success";
                        _onGetDesignWorksWeeklyReturn(RequestState.Succeed, errCode, msg, allWks);
                    } else {
                        var msg = apiStr + " : Server Return Error Code: " + errCode.ToString();
                        _onGetDesignWorksWeeklyReturn(RequestState.Succeed, errCode, msg, null);
                    }
                } catch (Exception exp) {
                    var msg = apiStr + " parse return json error: " + exp.Message;
                    _onGetDesignWorksWeeklyReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                }
            } else {
                // A missing or unsuccessful response is reported as WebRequestError with
                // ErrType.Ignored and a null list.
                var msg = apiStr + " : null";
                _onGetDesignWorksWeeklyReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
            }
        }

        #endregion
        
        #region Get Design Hot

        /// <summary>
        /// 获取按人气热度排列的设计方案。
        /// </summary>
        [Obsolete("按人气排列的设计方案返回可以直接用5.1传入order_by参数，详情请看api 5.1")]
        public void Tb_GetDesignHot() {
            // Marked Obsolete, so callers get a compiler warning, but the call still works and
            // keeps its own hot-list flag and page paths.
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignHot_InP)
                return;

            IGetDesignHot();
        }

        /// <summary>
        /// 获取按人气热度排列的设计方案。
        /// </summary>
        private void IGetDesignHot() {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignHot_InP)
                return;

            // 开始提交请求。
            _GetDesignHot_InP = true;

            // Asks works_list for the hot ordering through order_by=hot instead of the fixed
            // status used by the weekly list.
            var urlEncodedStatus = WWW.EscapeURL("hot", UsingEncoding);
            var args = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("order_by", urlEncodedStatus) };

            var url = FormRequiredBaseUrl("works_list")
                + MakeParamsString(args);

            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                // Clears the hot-list flag, which is separate from the weekly one, so a hot
                // request and a weekly request can run at the same time.
                _GetDesignHot_InP = false;
                Handle_GetDesignHot_WWWreturn(res, "works_list");
            });
            hRequest.Send();
        }

        /// <summary>
        /// 获取按人气热度排列的上一页或者下一页设计方案。
        /// [param] isWantNext = 需要下一页。
        /// </summary>
        [Obsolete("此方法的母方法已经废弃，按人气排列的设计方案返回可以直接用5.1传入order_by参数，详情请看api 5.1，有上下页也用5.1里面的上下页call")]
        public void Tb_GetDesignHot_WantNext(bool isWantNext) {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignHot_InP)
                return;

            IGetDesignHot_WantNext(isWantNext);
        }

        /// <summary>
        /// 获取按人气热度排列的上一页或者下一页设计方案。
        /// [param] isWantNext = 需要下一页。
        /// </summary>
        private void IGetDesignHot_WantNext(bool isWantNext) {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetDesignHot_InP)
                return;

            // The hot list keeps its own prev/next fields, so paging it never moves the weekly
            // list's position or the reverse.
            var targetUrl = isWantNext ? next_GetDesignHot : prev_GetDesignHot;
            if (string.IsNullOrEmpty(targetUrl)) {
                // Reports the end of the hot list with ConstVal_GetDesignHot and sends nothing.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetDesignHot);
                return;
            }

            // 开始提交请求。
            _GetDesignHot_InP = true;

            var url = ServerAddress
                + targetUrl
                + RequiredParams;

            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) => {
                _GetDesignHot_InP = false;
                Handle_GetDesignHot_WWWreturn(res, "works_list");
            });
            hRequest.Send();
        }

        private void Handle_GetDesignHot_WWWreturn(HTTPResponse res, string apiStr) {
            if (res != null && res.IsSuccess) {
                var result = (string)res.DataAsText;
                var jNode = JSONNode.Parse(result);
                try {
                    var err = jNode["error"].Value;
                    var errCode = TbAbsoluteData.GetTbServerError(err);
                    if (errCode == TbAbsoluteData.ErrType.None) {
                        var retNode = jNode["result"];
                        // Stores the hot list's page paths from this response so the hot WantNext
                        // call can follow them.
                        prev_GetDesignHot = retNode["prev_page"].Value;
                        next_GetDesignHot = retNode["next_page"].Value;
                        var wksNode = retNode["works_list"];
                        TbDesignWorkInfo[] allWks = null;
                        if (wksNode != null && wksNode.Count > 0) {
                            allWks = new TbDesignWorkInfo[wksNode.Count];
                            for (int i = 0; i < allWks.Length; i++) {
                                var oneWkNode = wksNode[i];
                                var id = oneWkNode["id"].Value;
                                var designerId = oneWkNode["designer_id"].Value;
                                var designerName = oneWkNode["designer_name"].Value;
                                var designerThumb = oneWkNode["designer_thumb"].Value;
                                var name = oneWkNode["name"].Value;
                                var roomType = oneWkNode["room_type"].Value;
                                var roomSpace = oneWkNode["room_space"].Value;
                                var designType = oneWkNode["design_type"].Value;
                                var workImg = oneWkNode["work_img"].Value;
                                var money = oneWkNode["money"].Value;
                                var clickCount = oneWkNode["click_count"].Value;
                                var collectCount = oneWkNode["collect_count"].Value;
                                var sv_time = oneWkNode["sv_time"].Value;
                                var time = TbUtils.GetTime(sv_time);
                                allWks[i] = new TbDesignWorkInfo(
                                    id,
                                    designerId,
                                    designerName,
                                    designerThumb,
                                    name,
                                    roomType,
                                    roomSpace,
                                    designType,
                                    workImg,
                                    money,
                                    clickCount,
                                    collectCount,
                                    time,
                                    i
                                    );
                            }
                        }

                        var msg = apiStr + " : Return Json Success";
                        // Works are parsed the same way as for the weekly list but delivered
                        // through the hot-list callback.
                        _onGetDesignWorksHotReturn(RequestState.Succeed, errCode, msg, allWks);
                    } else {
                        var msg = apiStr + " : Server Return Error Code: " + errCode.ToString();
                        _onGetDesignWorksHotReturn(RequestState.Succeed, errCode, msg, null);
                    }
                } catch (Exception exp) {
                    var msg = apiStr + " parse return json error: " + exp.Message;
                    _onGetDesignWorksHotReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                }
            } else {
                var msg = apiStr + " : null";
                _onGetDesignWorksHotReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
            }
        }

        #endregion
        
        #region Upload3DSavedData
        
        /// <summary>
        /// Entry for uploading saved 3D data; skipped silently when uninitialised or already
        /// uploading, and a null payload is only logged.
        /// </summary>
        public void Tb_Upload3DSavedData(JSONClass jsonData) {
            if (!P_IsServerBridgeInit)
                return;
            if (_Upload3DSavedData_InP)
                return;

            if (jsonData == null) {
                Debug.LogError("json错误！");
                return;
            }
            // Writes the whole payload to the log at error level before each upload.
            Debug.LogError(jsonData);

            // Runs as a coroutine because the upload yields on a WWW post.
            StartCoroutine(IUpload3DSavedData(jsonData));
        }

        private IEnumerator IUpload3DSavedData(JSONClass jsonData) {
            if (!P_IsServerBridgeInit)
                yield break;
            if (_Upload3DSavedData_InP)
                yield break;

            // The flag stays set for the whole coroutine and is cleared only after the response
            // has been handled at the end.
            _Upload3DSavedData_InP = true;

            // Url 必须先设置为压缩模式。
            var url = FormRequiredBaseUrl("up_work_json");
            url += "&zip=1";

            // The request declares a JSON content type; the body that follows is the compressed
            // text of the JSON.
            var header = new Dictionary<string, string>() {
                                      { "Content-Type", "application/json" },
                                  };
            var text = jsonData.ToString();
            // The JSON text is compressed by CompressionHelper into a string, and that string's
            // UTF-8 bytes become the POST body.
            var compressStr = CompressionHelper.Compress(text);
            var chars = compressStr.ToCharArray();
            byte[] pData = Encoding.UTF8.GetBytes(chars);

            using (WWW hPost = new WWW(url, pData, header)) {
                // wait until the download is done
                yield return hPost;

                // A transport error reports WebRequestError with ErrType.RetJsonNullOrEmpty and
                // also shows a short native toast "保存失败！" with the error text.
                if (hPost.error != null) {
                    var msg = "up_work_json : " + hPost.error;
                    _OnUpload3DSavedData(RequestState.WebRequestError, TbAbsoluteData.ErrType.RetJsonNullOrEmpty, msg, Upload3DDataResult.Unknown, null);
                    TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("保存失败！" + msg);
                } else {
                    // Here parsing sits inside the try, so malformed or empty reply text becomes
                    // RetValParseError instead of escaping the coroutine.
                    var result = WWWReturnData(hPost);
                    try {
                        var jNode = JSONNode.Parse(result);
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var resNode = jNode["result"];
                            // The reply nests another result inside result; that integer is cast
                            // to Upload3DDataResult and work_id is passed back so the caller can
                            // refer to the saved work.
                            var retVal = resNode["result"].AsInt;
                            var workId = resNode["work_id"].Value;
                            var msg = "up_work_json : Return Json Success";
                            _OnUpload3DSavedData(RequestState.Succeed, errCode, msg, (Upload3DDataResult)retVal, workId);
                        } else {
                            var msg = "up_work_json : Server Return Error Code: " + errCode.ToString();
                            // A server error gives Upload3DDataResult.Unknown and a null work id
                            // together with the mapped errCode.
                            _OnUpload3DSavedData(RequestState.Succeed, errCode, msg, Upload3DDataResult.Unknown, null);
                        }
                    } catch (Exception exp) {
                        var msg = "up_work_json parse return json error: " + exp.Message;
                        _OnUpload3DSavedData(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, Upload3DDataResult.Unknown, null);
                    }
                }
            }

            _Upload3DSavedData_InP = false;

            yield break;
        }
        
        #endregion

        #region Update Design Work Info

        /// <summary>
        /// Builds the update JSON and writes it to the given path; returns false when the work id
        /// is empty or writing fails. Its caller passes the JSON path here, not the zip path.
        /// </summary>
        private bool Tb_OutputUpdateWorkJson(TbUpdateWorkInfo_FullInfo designInfo, string zipPathName, bool publicNow = false) {
            if (string.IsNullOrEmpty(designInfo.P_DesignWorkID))
                return false;

            var jInfo = new JSONClass();

            var jsonArr = new JSONArray();
            // A null or empty room list still yields an empty work_room array, so the key is
            // always present in the output.
            if(designInfo.P_DesignWorksRooms != null && designInfo.P_DesignWorksRooms.Length > 0) {
                for(int i=0; i<designInfo.P_DesignWorksRooms.Length; ++i) {
                    var cs = designInfo.P_DesignWorksRooms[i];
                    var jobj = new JSONClass();
                    jobj.Add("space_id", new JSONData(cs.P_Space_Id));
                    jobj.Add("space_name", new JSONData(cs.P_Space_Name));
                    jobj.Add("space_description", new JSONData(cs.P_Space_Description));
                    // A room's thumbnail key is added only when non-empty; the id, name and
                    // description keys are always written.
                    if(!string.IsNullOrEmpty(cs.P_Space_Thumb))
                        jobj.Add("space_thumb", new JSONData(cs.P_Space_Thumb));

                    jsonArr.Add(jobj);
                }
            }

            jInfo.Add("id", new JSONData(designInfo.P_DesignWorkID));
            jInfo.Add("name", new JSONData(designInfo.P_Name));

            // is_public is added only when publicNow is true; otherwise the key is left out
            // entirely rather than set to another value.
            if (publicNow)
            {
                jInfo.Add("is_public", new JSONData("1"));
            }

            jInfo.Add("designer_id", new JSONData(designInfo.P_DesignerID));
            jInfo.Add("design_type_id", new JSONData(designInfo.P_DesignTypeID));
            jInfo.Add("price_type_id", new JSONData(designInfo.P_PriceTypeID));
            jInfo.Add("area_type_id", new JSONData(designInfo.P_AreaTypeID));
            // The work thumbnail key is likewise omitted when the value is empty.
            if(!string.IsNullOrEmpty(designInfo.P_DesignWorkThumb))
                jInfo.Add("work_thumb", new JSONData(designInfo.P_DesignWorkThumb));

            jInfo.Add("description", new JSONData(designInfo.P_Description));

            jInfo.Add("work_room", jsonArr);

            try {
                // 输出文件。
                FileStream fs = new FileStream(zipPathName, FileMode.Create, FileAccess.Write);
                // The JSON text is written as UTF-8 bytes in one call.
                var bs = Encoding.UTF8.GetBytes(jInfo.ToString().ToCharArray());
                fs.Write(bs, 0, bs.Length);
                fs.Dispose();
                fs.Close();
            } catch (Exception exp) {
                // An IO failure is logged as a warning and returns false, which makes the caller
                // fire the write-JSON-failed callback.
                Debug.LogWarning("Tb_OutputUpdateWorkJson::Writing Update Work Json Error : " + exp.Message);
                return false;
            }
            return true;
        }

        private string OutputFilePath {
            // All update files live in one folder under persistentDataPath; the trailing slash
            // lets file names be appended directly.
            get { return Application.persistentDataPath + "/TurboUpdateWorkOp/"; }
        }

        private string ZipPathName {
            get { return OutputFilePath + "TbDesignWorkUpdate.zip"; }
        }

        private string JsonPathName {
            get { return OutputFilePath + "TbDesignWorkUpdate.json"; }
        }

        /// <summary>
        /// Removes a leftover zip from an earlier update; the wait loop relies on this, since it
        /// treats the zip file's existence as proof the new archive is ready.
        /// </summary>
        private void CheckToDeleteUpdateZipFile() {
            var filePathName = ZipPathName;
            if(File.Exists(filePathName)) {
                File.Delete(filePathName);
            }
        }

        /// <summary>
        /// Images are optional, and publicNow only controls whether is_public is written into the
        /// JSON.
        /// </summary>
        public void Tb_Update_DesignWork_Info(TbUpdateWorkInfo_FullInfo fullInfo, string[] imgFilePaths = null, bool publicNow = false) {
            if (!P_IsServerBridgeInit)
                return;
            if (_Update_DesignWork_Info_InP)
                return;

            // Runs as a coroutine so it can poll for the zip file across frames.
            StartCoroutine(IUpdateDesignWorkInfo(fullInfo, imgFilePaths, publicNow));
        }

        private IEnumerator IUpdateDesignWorkInfo(TbUpdateWorkInfo_FullInfo fullInfo, string[] imgFilePaths = null, bool publicNow = false) {
            if (!P_IsServerBridgeInit)
                yield break;
            if (_Update_DesignWork_Info_InP)
                yield break;

            _Update_DesignWork_Info_InP = true;
            
            // 输出requirement json到指定输出文件。
            var outputFilePath = OutputFilePath;
            // The folder must exist before the JSON and the zip are written into it.
            if (!Directory.Exists(outputFilePath)) {
                Directory.CreateDirectory(outputFilePath);
            }

            // This must come before zipping; otherwise a stale archive would end the wait loop at
            // once and be uploaded instead of the new one.
            CheckToDeleteUpdateZipFile();

            var jsonPathName = JsonPathName;
            
            var isSuccess = Tb_OutputUpdateWorkJson(fullInfo, jsonPathName, publicNow);
            // On failure the flag is cleared and the optional write-failed callback gets this
            // bridge before the coroutine ends.
            if (!isSuccess) {
                _Update_DesignWork_Info_InP = false;
                if (_onUpdateDesignWork_WriteJson_Failed != null)
                    _onUpdateDesignWork_WriteJson_Failed(this);
                yield break;
            }

            // 打包。
            List<string> newPathList = new List<string>();
            // Image paths are copied first and the JSON path is added last, so one archive holds
            // the images and the info file.
            if (imgFilePaths != null && imgFilePaths.Length > 0) {
                var length = imgFilePaths.Length;
                for (int i = 0; i < length; i++) {
                    newPathList.Add(imgFilePaths[i]);

                }
            }
            newPathList.Add(jsonPathName);

            var zipPathName = ZipPathName;
            global::ZipUtil.Zip(zipPathName, newPathList.ToArray());
            
            // 等到Zip出来。
            bool isBuild = false;
            // The timer counts down by Time.deltaTime, so _zipTimeOut is in seconds; for example 5
            // at 60 fps allows about 300 polled frames.
            float timer = _zipTimeOut;
            while (!isBuild) {
                if (File.Exists(zipPathName)) {
                    isBuild = true;
                    break;
                }
                Debug.Log("Waiting For Zip Output........");
                timer -= Time.deltaTime;
                // When time runs out the flag is cleared and the optional timeout callback fires;
                // nothing is uploaded.
                if (timer <= 0f) {
                    _Update_DesignWork_Info_InP = false;
                    if (_onUpdateDesignWork_WriteZip_TimeOut_Failed != null)
                        _onUpdateDesignWork_WriteZip_TimeOut_Failed(this);
                    yield break;
                }
                // Waits one frame before checking for the file again.
                yield return null;
            }
            
            //读Zip
            byte[] zipBytes = null;
            var filePath = zipPathName;

            //获取Data
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // The whole zip is loaded into memory with a single Read; an empty file gives a
            // readCount of 0 and ends with the read-failed callback.
            zipBytes = new byte[fs.Length];
            var readCount = fs.Read(zipBytes, 0, zipBytes.Length);
            fs.Dispose();
            fs.Close();
            if (readCount <= 0) {
                _Update_DesignWork_Info_InP = false;
                if (_onUpdateDesignWork_ReadZip_Failed != null)
                    _onUpdateDesignWork_ReadZip_Failed(this);
                yield break;
            }
            
            var url = FormRequiredBaseUrl("update_work");
            
            var form = new WWWForm();
            form.AddBinaryData("zip", zipBytes, filePath);
            var hRequest = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, res) => {
                // The coroutine ends right after Send, so the flag stays set until this response
                // callback runs.
                _Update_DesignWork_Info_InP = false;
                if (res != null && res.IsSuccess)
                {
                    var result = (string)res.DataAsText;
                    var jNode = JSONNode.Parse(result);
                    try
                    {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);
                        if (errCode == TbAbsoluteData.ErrType.None)
                        {
                            // Only a result of exactly 1 counts as success; any other value, or a
                            // missing one, yields false.
                            var isSucceed = (jNode["result"].AsInt == 1);
                            var msg = "update_work : Success";
                            _onUpdateDesignWorkInfo(RequestState.Succeed, errCode, msg, isSucceed);
                        }
                        else
                        {
                            // The message doesn't contain the code, but errCode is passed
                            // alongside it.
                            var msg = "update_work : Server Return Error Code";
                            _onUpdateDesignWorkInfo(RequestState.Succeed, errCode, msg, false);
                        }
                    }
                    catch (Exception exp)
                    {
                        var msg = "update_work parse return json error: " + exp.Message;
                        _onUpdateDesignWorkInfo(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, false);
                    }
                }
                else
                {
                    var msg = "update_work : null";
                    _onUpdateDesignWorkInfo(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, false);
                }
            });
            // The zip bytes go into the multipart field "zip", with the zip's local path as the
            // file name.
            hRequest.AddBinaryData("zip", zipBytes, filePath);
            hRequest.Send();
            yield break;
        }

        /// <summary>
        /// Posts an already-built zip from the given path with WWW instead of HTTPRequest, using
        /// the same flag and the same callback as the zip flow above.
        /// </summary>
        private IEnumerator ITb_Update_DesignWork_Info(string zipPath) {
            if (!P_IsServerBridgeInit)
                yield break;
            if (_Update_DesignWork_Info_InP)
                yield break;

            _Update_DesignWork_Info_InP = true;

            var url = FormRequiredBaseUrl("update_work");

            // 读取zip文件。
            var filePath = "file://" + zipPath;
            byte[] zipBytes = null;
            using (WWW wRead = new WWW(filePath)) {
                yield return wRead;
                // A read error is only logged, and the coroutine then continues to the post with
                // zipBytes still null.
                if (wRead.error == null) {
                    zipBytes = wRead.bytes;
                } else {
                    Debug.Log("Load Zip File Error:" + wRead.error);
                }
            }

            // 用zip data写到update work url。
            var form = new WWWForm();
            form.AddBinaryData("zip", zipBytes, filePath);
            using (WWW hPost = new WWW(url, form)) {
                // wait until the upload is done
                yield return hPost;

                if (hPost.error != null) {
                    var msg = "update_work : " + hPost.error;
                    _onUpdateDesignWorkInfo(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, false);
                } else {
                    var result = WWWReturnData(hPost);
                    try {
                        var jNode = JSONNode.Parse(result);
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            // Success is judged the same way as in the HTTPRequest flow: only a
                            // result of 1 counts.
                            var isSucceed = (jNode["result"].AsInt == 1);
                            var msg = "update_work : Success";
                            _onUpdateDesignWorkInfo(RequestState.Succeed, errCode, msg, isSucceed);
                        } else {
                            var msg = "update_work : Server Return Error Code";
                            _onUpdateDesignWorkInfo(RequestState.Succeed, errCode, msg, false);
                        }
                    } catch (Exception exp) {
                        var msg = "update_work parse return json error: " + exp.Message;
                        _onUpdateDesignWorkInfo(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, false);
                    }
                }
            }

            // The flag is cleared after the callback, once the post has finished either way.
            _Update_DesignWork_Info_InP = false;
            yield break;
        }

        #endregion

        #region Make Design Work Public

        /// <summary>
        /// Making a work public checks only initialisation and its own in-progress flag before
        /// handing the id to IMakeDesignWorkPublic.
        /// </summary>
        public void Tb_MakeDesignWorkPublic(string designWorkId) {
            if (!P_IsServerBridgeInit)
                return;

            if (_MakeDesignWorkPublic_InP)
                return;

            IMakeDesignWorkPublic(designWorkId);
        }
        #endregion
    }

}
