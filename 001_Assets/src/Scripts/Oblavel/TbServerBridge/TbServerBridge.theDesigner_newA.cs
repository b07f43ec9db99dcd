/*
 * Fetches a designer's detail together with their works from new_designer_detail. The result is
 * reported as one TbDesignerDetail_NewA through _onGetDesignerDetail_NewA. The public entry and
 * the private request method both check that the bridge is initialised and that no such request is
 * pending. The private method then raises the pending flag and sends a GET with the escaped
 * designer_id. The callback lowers the flag before sorting the reply into transport failure,
 * field-reading failure, a server error code or success.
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
        //
        // 设计详情
        // @designerId: 用户ID
        //
        /// <summary>
        /// 获取设计师详情
        /// </summary>
        /// <param name="designerId">设计师ID</param>
        public void Tb_DesignerDetail_NewA(string designerId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // A call made while a request is pending is dropped with no event, so the listener
            // hears only about the request already in flight.
            if (_DesignerDetail_NewA_InP)
            {
                return;
            }

            this.IDesignerDetail_NewA(designerId);
        }
        /// <summary>
        /// 获取设计师详情
        /// </summary>
        /// <param name="designerId">设计师ID</param>
        private void IDesignerDetail_NewA(string designerId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            if (_DesignerDetail_NewA_InP)
            {
                return;
            }

            // Raised only after both guards pass. It is lowered at the top of the response
            // callback, so a listener may request another designer from inside the event.
            _DesignerDetail_NewA_InP = true;

            KeyValuePair<string, string> pstParam = new KeyValuePair<string, string>("designer_id", WWW.EscapeURL(designerId, UsingEncoding));

            // The single designer_id pair is wrapped in an array for MakeParamsString and appended
            // to the base URL of new_designer_detail.
            string serverAddr = this.FormRequiredBaseUrl("new_designer_detail") + this.MakeParamsString(new KeyValuePair<string, string>[] { pstParam });
            Uri serverUri = new Uri(serverAddr);
            new HTTPRequest(serverUri, HTTPMethods.Get, (req, res) =>
            {
                _DesignerDetail_NewA_InP = false;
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

                            // Stays null when work_list is absent or empty. The detail object is
                            // still built and reported in that case.
                            TbDesignWorkInfoLite[] dataInstance = default;

                            JSONNode resultObj = jsonObj["result"];

                            string user_id = resultObj["user_id"].Value;
                            // Every string except user_id falls back to empty when its value is
                            // null.
                            string user_name = resultObj["user_name"].Value ?? string.Empty;
                            string user_img = resultObj["user_img"].Value ?? string.Empty;
                            string region_name = resultObj["region_name"].Value ?? string.Empty;
                            string order_count = resultObj["order_count"].Value ?? string.Empty;
                            string click_count = resultObj["click_count"].Value ?? string.Empty;
                            string collect_count = resultObj["collect_count"].Value ?? string.Empty;
                            string description = resultObj["description"].Value ?? string.Empty;

                            JSONNode wkListResultObj = resultObj["work_list"];

                            if (wkListResultObj != null && wkListResultObj.Count > 0)
                            {
                                // The array has one slot per entry in work_list, filled in order.
                                dataInstance = new TbDesignWorkInfoLite[wkListResultObj.Count];

                                for (int i = 0; i < dataInstance.Length; ++i)
                                {
                                    string id = wkListResultObj[i]["id"].Value;
                                    string name = wkListResultObj[i]["name"].Value ?? string.Empty;
                                    string work_img = wkListResultObj[i]["work_img"].Value ?? string.Empty;
                                    string wk_click_count = wkListResultObj[i]["click_count"].Value ?? string.Empty;
                                    string wk_collect_count = wkListResultObj[i]["collect_count"].Value ?? string.Empty;

                                    // sv_time is converted by TbUtils.GetTime into the DateTime
                                    // stored as the work's release time.
                                    string sv_time = wkListResultObj[i]["sv_time"].Value;
                                    DateTime released = TbUtils.GetTime(sv_time);

                                    // selIndex is the work's position in work_list, starting at 0.
                                    dataInstance[i] = new TbDesignWorkInfoLite(id, name, work_img, wk_click_count, wk_collect_count, released, selIndex: i);
                                }

                            }

                            TbDesignerDetail_NewA designerDetailInfo = new TbDesignerDetail_NewA(user_id, user_name, user_img, region_name, order_count, click_count, collect_count, description, dataInstance);

                            string retCause = "new_designer_detail : Return Json Success";

                            _onGetDesignerDetail_NewA(RequestState.Succeed, err, retCause, designerDetailInfo);
                        }
                        else
                        {
                            string retCause = "new_designer_detail : Server Return Error Code: " + err;
                            // A server error code reaches the listener as RequestState.Succeed
                            // with null data.
                            _onGetDesignerDetail_NewA(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "new_designer_detail parse return json error: " + ex.Message;
                        // An exception while reading fields is reported as RetValParseError with
                        // ErrType.Ignored and no data.
                        _onGetDesignerDetail_NewA(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    // The transport-failure message includes the request exception's message when
                    // one exists, and otherwise a fixed text.
                    string errMsg = "new_designer_detail : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetDesignerDetail_NewA(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            }).Send();
        }
    }
}
