/*
 * Requests designer data: a designer's detail over GET and, through an obsolete entry, the
 * designer's works list over a POST form. Both follow the bridge's usual pattern. There is an
 * initialisation check and a per-endpoint pending flag, raised before sending and lowered first in
 * the response callback. A result event then reports transport failure, field-reading failure, a
 * server error code or success. The works request also needs a logged-in user, and its body comes
 * from StartPostForm, whose headers and raw data are copied onto the request before it is sent.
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
        private void IDesignerDetail(string designerId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // A detail request made while one is pending is dropped without any event.
            if (_DesignerDetail_InP)
            {
                return;
            }

            // Lowered again as the first step of the response callback, before any parsing.
            _DesignerDetail_InP = true;

            KeyValuePair<string, string>[] postParams = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("designer_id", WWW.EscapeURL(designerId,  UsingEncoding)),
            };
            // designer_id is escaped with UsingEncoding and sent in the query string of a GET,
            // despite the postParams name.
            string serverAddr = this.FormRequiredBaseUrl("designer_detail") + MakeParamsString(postParams);
            Uri serverUri = new Uri(serverAddr);
            new BestHTTP.HTTPRequest(serverUri, HTTPMethods.Get, (req, res) =>
            {
                _DesignerDetail_InP = false;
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

                            string user_id = resultObj["user_id"].Value;
                            string user_name = resultObj["user_name"].Value;
                            string user_img = resultObj["user_img"].Value;
                            string click_count = resultObj["click_count"].Value;
                            string collect_count = resultObj["collect_count"].Value;
                            string description = resultObj["description"].Value;

                            // selIndex is fixed at 0, because the reply describes a single
                            // designer.
                            TbDesignerInfoLite dataInstance = new TbDesignerInfoLite(user_id, user_name, user_img, click_count, collect_count, description, selIndex: 0);

                            string retCause = "designer_detail : Return Json Success";

                            _onGetDesignerDetail(RequestState.Succeed, err, retCause, dataInstance);
                        }
                        else
                        {
                            string retCause = "designer_detail : Server Return Error Code: " + err;
                            // A server error code reaches the listener as RequestState.Succeed
                            // with null data.
                            _onGetDesignerDetail(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "designer_detail parse return json error: " + ex.Message;
                        _onGetDesignerDetail(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    // The transport-failure message carries the request exception's message when
                    // there is one.
                    string errMsg = "designer_detail : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetDesignerDetail(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            }).Send();
        }

        /// <summary>
        /// Marked obsolete. Beyond the usual guards, it returns without a request when no user is
        /// logged in, and it is dropped silently while a works request is pending.
        /// </summary>
        [Obsolete("方法已经被弃用")]
        public void Tb_GetDesignerAssociatedWorks(string designerId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (!P_IsUserLogIn)
            {
                return;
            }

            if (_GetDesignerAssociatedWorks_InP)
            {
                return;
            }

            this.IGetDesignerAssociatedWorks(designerId);
        }
        //
        //  获取设计师 相关作品
        //  @designerId : 设计师的ID
        //
        private void IGetDesignerAssociatedWorks(string designerId)
        {

            if (!P_IsServerBridgeInit)
            {
                return;
            }

            // The login check is repeated here along with the other guards, so the flag is raised
            // only when the request will really be sent.
            if (!P_IsUserLogIn)
            {
                return;
            }

            if (_GetDesignerAssociatedWorks_InP)
            {
                return;
            }

            _GetDesignerAssociatedWorks_InP = true;

            // The POST goes to ServerAddress itself. The endpoint name works_list goes to
            // StartPostForm rather than being appended to the URL.
            string serverAddr = this.ServerAddress;

            var postForm = this.StartPostForm("works_list");
            // designer_id is added to the form body with UsingEncoding, not escaped into the URL.
            postForm.AddField("designer_id", designerId, UsingEncoding);

            // The request is built without Send so that the form's headers and body can be
            // attached first.
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(serverAddr), HTTPMethods.Post, (req, res) =>
            {
                _GetDesignerAssociatedWorks_InP = false;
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

                            // The result node is the works array itself. An empty result gives an
                            // empty array rather than null, unlike the goods handlers.
                            int count = resultObj.Count;
                            TbDesignWorkInfoSimple[] dataInstance = new TbDesignWorkInfoSimple[count];
                            for (int i = 0; i < dataInstance.Length; ++i)
                            {
                                string id = resultObj[i]["id"].Value;
                                string workDesignerId = resultObj[i]["designer_id"].Value;
                                string name = resultObj[i]["name"].Value;
                                string room_type = resultObj[i]["room_type"].Value;
                                string room_space = resultObj[i]["room_space"].Value;
                                string design_type = resultObj[i]["design_type"].Value;
                                string work_img = resultObj[i]["work_img"].Value;
                                string money = resultObj[i]["money"].Value;

                                // index is the work's position in the reply, starting at 0.
                                dataInstance[i] = new TbDesignWorkInfoSimple(id, workDesignerId, name, room_type, room_space, design_type, work_img, money, index: i);
                            }

                            string retCause = "works_list : Success";

                            _onGetDesignerAssociatedWorks(RequestState.Succeed, err, retCause, dataInstance);
                        }
                        else
                        {
                            // This message omits the code, but err is still passed to the
                            // listener.
                            string retCause = "works_list : Server Return Error Code";
                            _onGetDesignerAssociatedWorks(RequestState.Succeed, err, retCause, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = "works_list parse return json error: " + ex.Message;
                        _onGetDesignerAssociatedWorks(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
                    }
                }
                else
                {
                    string errMsg = "works_list : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetDesignerAssociatedWorks(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, errMsg, null);
                }
            });
            // The form's headers are copied onto the request, and its encoded bytes become the
            // body. Both must be set before Send.
            foreach (var header in postForm.headers)
                request.SetHeader(header.Key, header.Value);
            request.RawData = postForm.data;
            request.Send();

        }
    }
}
