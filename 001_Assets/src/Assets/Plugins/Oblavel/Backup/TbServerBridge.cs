/*
 * Sends requests to a remote web service and turns its JSON replies into typed results: building
 * and house-number lookups, community and house lists, the friend list, profile edits, login and
 * logout, captcha images, the order list and adding goods to the cart. Each public Tb_ method
 * checks that the bridge is initialised, checks the login state where needed, checks its own
 * in-progress flag and validates its arguments, then calls a private I-method. The I-method
 * repeats those checks, sets the flag, builds the URL with FormRequiredBaseUrl and
 * MakeParamsString, and sends a BestHTTP request (login uses a WWW coroutine instead). When the
 * reply arrives, the handler clears the flag, maps the reply's "error" string to an ErrType, and
 * reports through a stored callback with a RequestState. Login and logout change P_IsUserLogIn,
 * which later calls check before they run.
 */
using UnityEngine;
using System.Collections;
using Effect;
using MobileConsoleForUnity;
using System.Collections.Generic;
using Cms;
using System.Net.Sockets;
using System.Text;

using BestHTTP;
using SimpleJSON;
using System;

using HbLib;

namespace Oblavel {
    public partial class TbServerBridge : MonoBehaviour {
        #region WebHTTP服务器调用所需的参数对象

        #region 业务类: APIs

        /// <summary>
        /// 获取楼栋/室号
        /// </summary>
        /// <param name="communityId">
        /// 所属小区Id
        /// </param>
        public void Tb_GetAptBuildingInBlock(string blockId = null, string communityId = null) {
            // Every request first requires an initialised bridge, because it needs
            // FormRequiredBaseUrl and UsingEncoding. If the bridge is not ready the call returns
            // silently and no callback fires, so callers get no signal that nothing was sent.
            if (!this.P_IsServerBridgeInit)
                return;

            // At least one id is required. When both are null or empty, only a console hint is
            // logged and no request or callback follows.
            if (string.IsNullOrEmpty(blockId) && string.IsNullOrEmpty(communityId)) {
                Debug.Log("优先传楼区ID(blockId)，无楼区ID(blockId)，才选择楼盘ID(communityId)，两个参数中最少传一个");
                return;
            }

            // The in-progress flag drops repeat calls while a get_building request is outstanding.
            // Those dropped calls get no callback of their own; they learn the result only from
            // the single reply to the earlier request.
            if (_GetAptBuildingInBlock_InP)
                return;

            // Only this public wrapper logs a hint for missing ids. The private method repeats the
            // checks but returns without logging.
            IGetAptBuildingInBlock(blockId, communityId);
        }

        /// <summary>
        /// Sends the get_building request. If both ids are given, both are sent, with block_id
        /// added first. The reply is turned into an array of TbBuildingNode and passed to
        /// _onGetAptBuildingInBlock.
        /// </summary>
        private void IGetAptBuildingInBlock(string blockId = null, string communityId = null) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetAptBuildingInBlock_InP)
                return;

            if (string.IsNullOrEmpty(blockId) && string.IsNullOrEmpty(communityId)) {
                return;
            }

            // The flag is set only after every guard has passed. Because of this, a rejected call
            // never leaves it stuck at true; only the response handler below clears it.
            _GetAptBuildingInBlock_InP = true;

            //拼HTTP请求的Url地址
            Dictionary<string, string> paramsSet = new Dictionary<string, string>();
            // Each id is URL-escaped with the bridge's UsingEncoding before it goes into the
            // dictionary. An id that is null or empty is left out of the query completely rather
            // than sent as an empty value.
            if (!string.IsNullOrEmpty(blockId))
                paramsSet.Add("block_id", WWW.EscapeURL(blockId, this.UsingEncoding));
            if (!string.IsNullOrEmpty(communityId))
                paramsSet.Add("community_id", WWW.EscapeURL(communityId, this.UsingEncoding));

            // The endpoint name selects the base URL, and MakeParamsString appends the escaped
            // key/value pairs built above.
            var url = this.FormRequiredBaseUrl("get_building") + this.MakeParamsString(paramsSet);

            // BestHTTP runs this lambda once the request finishes. Every outcome ends in exactly
            // one invoke of the callback: a success result, a server error code, a parse error, or
            // a transport failure.
            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                // The flag is cleared before any result is delivered. A handler can therefore
                // issue the same request again from inside its callback.
                _GetAptBuildingInBlock_InP = false;
                // A null response or a status outside the success range takes the transport-error
                // branch at the end of this handler.
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        // Every reply carries an "error" string. GetTbServerError turns it into an
                        // ErrType, and only ErrType.None means "result" holds usable data.
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            // "result" is read as an array with one entry per building. An empty
                            // array gives a zero-length array, not null.
                            var inNode = (JSONNode)jNode["result"];
                            var retArr = new TbBuildingNode[inNode.Count];
                            for (var arrIdx = 0; arrIdx < retArr.Length; arrIdx++) {
                                var incJSONNode = inNode[arrIdx];
                                var buildingId = incJSONNode["building_id"].Value;
                                var buildingName = incJSONNode["building_name"].Value;
                                // The son field is compared with 1, so 1 gives true and any other
                                // value, including a missing one, gives false.
                                var hasSonNode = incJSONNode["son"].AsInt == 1;

                                retArr[arrIdx] = new TbBuildingNode(buildingId, buildingName, hasSonNode);
                            }

                            var msg = "get_building : Return Json Success";
                            // A successful reply passes the filled array together with
                            // ErrType.None.
                            _onGetAptBuildingInBlock.Invoke(RequestState.Succeed,
                                                                    errCode,
                                                                    msg,
                                                                    retArr);
                        //Error != None，则返回错误
                        } else {
                            // The transport worked but the server reported an error. RequestState
                            // stays Succeed, and the server's code is passed through with a null
                            // array, so callers must check errCode as well as the state.
                            var msg = "get_building : Server Return Error Code: " + errCode;
                            _onGetAptBuildingInBlock.Invoke(RequestState.Succeed,
                                                                    errCode,
                                                                    msg,
                                                                    null);
                        }
                    } catch (Exception exp) {
                        var msg = "get_building parse return json error: " + exp.Message;
                        // An exception while reading fields inside the try is reported as
                        // RetValParseError, with ErrType.Ignored and a null result.
                        _onGetAptBuildingInBlock.Invoke(RequestState.RetValParseError,
                                                                TbAbsoluteData.ErrType.Ignored,
                                                                msg,
                                                                null);
                    }
                } else {
                    // DescribeRequestFailure chooses the text that follows the endpoint prefix in
                    // this message.
                    var msg = "get_building : " + DescribeRequestFailure(req, res);
                    _onGetAptBuildingInBlock.Invoke(RequestState.WebRequestError,
                                                            TbAbsoluteData.ErrType.Ignored,
                                                            msg,
                                                            null);
                }
            }).Send();
        }

        /// <summary>
        /// 获取房屋门牌号（如101室，5101室）
        /// </summary>
        /// <param name="buildingId">
        /// 所属楼栋Id
        /// </param>
        public void Tb_GetHouseNumber(string buildingId) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetHouseNumber_InP)
                return;

            IGetHouseNumber(buildingId);
        }

        /// <summary>
        /// Sends get_house_number for one building and returns TbHouseNode entries (id, name,
        /// house_id) through _onGetHouseNumber.
        /// </summary>
        private void IGetHouseNumber(string buildingId) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetHouseNumber_InP)
                return;

            // The flag is set once the guards pass and is cleared only in the response handler.
            _GetHouseNumber_InP = true;

            //拼HTTP请求的Url地址
            var paramsSet = new KeyValuePair<string, string>[] {
                new KeyValuePair<string,string>("building_id", WWW.EscapeURL(buildingId, this.UsingEncoding))
            };

            // The single parameter is built as a KeyValuePair array, unlike the Dictionary used by
            // the other lookups. MakeParamsString is called with both shapes in this class.
            var url = this.FormRequiredBaseUrl("get_house_number") + this.MakeParamsString(paramsSet);

            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _GetHouseNumber_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = (JSONNode)jNode["result"];
                            var retArr = new TbHouseNode[inNode.Count];
                            for (var arrIdx = 0; arrIdx < retArr.Length; arrIdx++) {
                                var incJSONNode = inNode[arrIdx];
                                var nodeId = incJSONNode["id"].Value;
                                var nodeName = incJSONNode["name"].Value;
                                // Each entry carries its own "id" and a separate "house_id". Both
                                // are kept on the TbHouseNode.
                                var houseId = incJSONNode["house_id"].Value;

                                retArr[arrIdx] = new TbHouseNode(nodeId, nodeName, houseId);
                            }

                            var msg = "get_house_number : Return Json Success";
                            _onGetHouseNumber.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            retArr);
                        //Error != None，则返回错误
                        } else {
                            var msg = "get_house_number : Server Return Error Code: " + errCode;
                            _onGetHouseNumber.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            null);
                        }
                    } catch (Exception exp) {
                        var msg = "get_house_number parse return json error: " + exp.Message;
                        _onGetHouseNumber.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        null);
                    }
                } else {
                    var msg = "get_house_number : " + DescribeRequestFailure(req, res);
                    _onGetHouseNumber.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                null);
                }
            }).Send();
        }

        /// <summary>
        /// 获取小区列表
        /// </summary>
        public void Tb_GetCommunityList() {
            // The community list needs neither parameters nor a logged-in user; only
            // initialisation and the in-progress flag gate it.
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetCommunityList_InP)
                return;

            IGetCommunityList();
        }

        /// <summary>
        /// Sends get_community_list with no query string. Each entry becomes a TbRegionNode whose
        /// third constructor argument is always false.
        /// </summary>
        private void IGetCommunityList() {
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetCommunityList_InP)
                return;

            _GetCommunityList_InP = true;

            //拼HTTP请求的Url地址
            var url = this.FormRequiredBaseUrl("get_community_list");

            // The response handling matches the other list requests. Only the node type and the
            // fields read differ.
            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _GetCommunityList_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = (JSONNode)jNode["result"];
                            var retArr = new TbRegionNode[inNode.Count];
                            for (var arrIdx = 0; arrIdx < retArr.Length; arrIdx++) {
                                var incJSONNode = inNode[arrIdx];
                                var regionId = incJSONNode["id"].Value;
                                var regionName = incJSONNode["name"].Value;

                                // The reply gives only id and name per community, so the third
                                // argument is fixed to false here.
                                retArr[arrIdx] = new TbRegionNode(regionId, regionName, false);
                            }

                            var msg = "get_community_list : Return Json Success";
                            _onGetCommunityList.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            retArr);
                        //Error != None，则返回错误
                        } else {
                            var msg = "get_community_list : Server Return Error Code: " + errCode;
                            _onGetCommunityList.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            null);
                        }
                    } catch (Exception exp) {
                        var msg = "get_community_list parse return json error: " + exp.Message;
                        _onGetCommunityList.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        null);
                    }
                } else {
                    var msg = "get_community_list : " + DescribeRequestFailure(req, res);
                    _onGetCommunityList.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                null);
                }
            }).Send();
        }

        /// <summary>
        /// 获取房屋列表
        /// </summary>
        public void Tb_GetHouseNumberList(string regionId = null, string communityId = null, string houseTypeId = null) {
            // At least one of the three filters must be non-empty. If all three are missing, the
            // call returns with no log and no callback.
            if (!this.P_IsServerBridgeInit)
                return;

            // Requests are never sent without any filter.
            if (string.IsNullOrEmpty(regionId) && string.IsNullOrEmpty(communityId) && string.IsNullOrEmpty(houseTypeId)) {
                return;
            }

            if (_GetHouseNumberList_InP)
                return;

            IGetHouseNumberList(regionId, communityId, houseTypeId);
        }

        /// <summary>
        /// Sends get_house_number_list with any mix of region, community and house-type filters.
        /// Returns TbHouseNode_Full entries through _onGetHouseNumberList.
        /// </summary>
        private void IGetHouseNumberList(string regionId = null, string communityId = null, string houseTypeId = null) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (string.IsNullOrEmpty(regionId) && string.IsNullOrEmpty(communityId) && string.IsNullOrEmpty(houseTypeId)) {
                return;
            }

            if (_GetHouseNumberList_InP)
                return;

            _GetHouseNumberList_InP = true;

            //拼HTTP请求的Url地址
            var paramsSet = new Dictionary<string, string>();
            // Filters are added in a fixed order (region, community, house type), and empty ones
            // are skipped. For example, only communityId "c7" gives a single community_id pair.
            if (!string.IsNullOrEmpty(regionId))
                paramsSet.Add("region_id", WWW.EscapeURL(regionId, this.UsingEncoding));
            if (!string.IsNullOrEmpty(communityId))
                paramsSet.Add("community_id", WWW.EscapeURL(communityId, this.UsingEncoding));
            if (!string.IsNullOrEmpty(houseTypeId))
                paramsSet.Add("house_type_id", WWW.EscapeURL(houseTypeId, this.UsingEncoding));

            var url = this.FormRequiredBaseUrl("get_house_number_list") + this.MakeParamsString(paramsSet);

            // The full URL, including the escaped filters, is written to the Unity console each
            // time this request is sent.
            Debug.Log(url);

            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _GetHouseNumberList_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = (JSONNode)jNode["result"];
                            // Each entry provides eight string fields. house_img and house_area
                            // are kept as raw strings, without loading or number parsing.
                            var retArr = new TbHouseNode_Full[inNode.Count];
                            for (var arrIdx = 0; arrIdx < retArr.Length; arrIdx++) {
                                var incJSONNode = inNode[arrIdx];
                                var nodeId = incJSONNode["id"].Value;
                                var houseName = incJSONNode["house_name"].Value;
                                var houseId = incJSONNode["house_id"].Value;
                                var regionName = incJSONNode["region_name"].Value;
                                var communityName = incJSONNode["community_name"].Value;
                                var houseImg = incJSONNode["house_img"].Value;
                                var houseTypeName = incJSONNode["house_type_name"].Value;
                                var houseArea = incJSONNode["house_area"].Value;
                                // The constructor arguments follow the order the fields were read:
                                // id, house_name, house_id, region_name, community_name,
                                // house_img, house_type_name, house_area.
                                retArr[arrIdx] = new TbHouseNode_Full(nodeId, houseName, houseId, regionName, communityName
                                    , houseImg, houseTypeName, houseArea);
                            }

                            var msg = "get_house_number_list : Return Json Success";
                            _onGetHouseNumberList.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            retArr);
                        //Error != None，则返回错误
                        } else {
                            var msg = "get_house_number_list : Server Return Error Code: " + errCode;
                            _onGetHouseNumberList.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            null);
                        }
                    } catch (Exception exp) {
                        var msg = "get_house_number_list parse return json error: " + exp.Message;
                        _onGetHouseNumberList.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        null);
                    }
                } else {
                    var msg = "get_house_number_list : " + DescribeRequestFailure(req, res);
                    _onGetHouseNumberList.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                null);
                }
            }).Send();
        }

        /// <summary>
        /// 获取客户端设备显示的亲友账户账号列表
        /// </summary>
        public void Tb_ShowFriends() {
            // The friend list is for the current account, so the call stops unless P_IsUserLogIn
            // is true.
            if (!this.P_IsServerBridgeInit)
                return;

            // The login flag is set by the login reply and cleared after a successful logout.
            if (!this.P_IsUserLogIn)
                return;

            if (_ShowFriends_InP)
                return;

            IShowFriends();
        }

        /// <summary>
        /// Sends show_friends. The reply's "result" object holds its own "result" status code and,
        /// on success, a "user_list" array of user ids.
        /// </summary>
        private void IShowFriends() {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_ShowFriends_InP)
                return;

            _ShowFriends_InP = true;

            //拼HTTP请求的Url地址
            var url = this.FormRequiredBaseUrl("show_friends");

            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _ShowFriends_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = jNode["result"];
                            // The inner numeric status is cast directly to ShowFriendResult. A
                            // value with no matching member still casts, so compare it against
                            // known members.
                            ShowFriendResult fr = (ShowFriendResult)inNode["result"].AsInt;
                            string[] userIdArr = null;
                            // The user list is read only when the inner status is Succeed.
                            // Otherwise userIdArr stays null, even though the server-level error
                            // was None.
                            if (fr == ShowFriendResult.Succeed) {
                                var userListNode = inNode["user_list"];
                                userIdArr = new string[userListNode.Count];
                                for (var i = 0; i < userIdArr.Length; i++) {
                                    // Each list element is converted to string through
                                    // SimpleJSON's implicit conversion of the node's value.
                                    userIdArr[i] = userListNode[i];
                                }
                            }

                            var msg = "show_friends : Return Json Success";
                            // The callback receives the transport state, the server code, the
                            // inner status and the id array, so a success here can still carry a
                            // non-Succeed status with a null array.
                            _OnShowFriendsReturn.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                fr,
                                                                userIdArr);
                        //Error != None，则返回错误
                        } else {
                            var msg = "show_friends : Server Return Error Code: " + errCode;
                            _OnShowFriendsReturn.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                ShowFriendResult.Unknown,
                                                                null);
                        }
                    } catch (Exception exp) {
                        var msg = "show_friends parse return json error: " + exp.Message;
                        _OnShowFriendsReturn.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        ShowFriendResult.Unknown,
                                                        null);
                    }
                } else {
                    var msg = "show_friends : " + DescribeRequestFailure(req, res);
                    _OnShowFriendsReturn.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                ShowFriendResult.Unknown,
                                                null);
                }
            }).Send();
        }

        /// <summary>
        /// 编辑客户端的用户个人资料信息
        /// </summary>
        public void Tb_EditUser(string newName,
            string newRegionId = null,
            string newAddress = null,
            Texture2D newThumbImg = null) {
            // Profile edits need initialisation and a logged-in session. A missing name or a
            // request already in flight ends the call before any image encoding work.
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            // The new name is the one required field. The region, address and thumbnail are
            // optional and are sent only when given.
            if (string.IsNullOrEmpty(newName)) {
                Debug.Log("You need to atleast provide something for editing user info(参数全部为空，放弃编辑用户信息)");
                return;
            }

            if (_EditUser_InP)
                return;

            // The texture is encoded to JPG bytes here, on the caller's frame, before any request
            // starts. A texture that cannot be encoded will fail at this point rather than in the
            // request.
            byte[] bytesOfPNG = null;
            if (newThumbImg != null) {
                bytesOfPNG = newThumbImg.EncodeToJPG();
            }

            // The argument order changes here: the private method takes the name, then the bytes,
            // then region and address.
            IEditUser(newName, bytesOfPNG, newRegionId, newAddress);
        }

        /// <summary>
        /// Posts a JSON body to edit_user. The reply's inner "result" (1 means success) goes to
        /// _onEditUserCompleted, and the stored session id is replaced from the reply.
        /// </summary>
        private void IEditUser(string newName = null,
            byte[] newThumbImg = null,
            string newRegionId = null,
            string newAddress = null) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_EditUser_InP)
                return;

            if (string.IsNullOrEmpty(newName)) {
                Debug.Log("You need to atleast provide something for editing user info(参数全部为空，放弃编辑用户信息)");
                return;
            }

            // The in-progress flag is set only after all guards, including the name check, have
            // passed.
            _EditUser_InP = true;

            //拼HTTP请求的Url地址
            var url = this.FormRequiredBaseUrl("edit_user");

            //发送到服务器的数据
            var header = new Dictionary<string, string> {
                { "Content-Type", "application/json" },
            };


            // The body is a JSON object that always has user_name. The other keys appear only for
            // non-null arguments, so an empty string for region or address is still sent.
            JSONClass packJNode = new JSONClass();
            packJNode.Add("user_name", newName);
            if (newThumbImg != null) {
                // The image bytes are sent inside the JSON as a Base64 string under user_thumb,
                // not as a multipart upload.
                string encodedStr = System.Convert.ToBase64String(newThumbImg);
                packJNode.Add("user_thumb", encodedStr);
            }

            if (newRegionId != null) {
                packJNode.Add("region_id", newRegionId);
            }

            if (newAddress != null) {
                packJNode.Add("address", newAddress);
            }

            // The JSON text is sent as UTF-8 bytes. The same conversion is used for the login
            // body.
            var pData = Encoding.UTF8.GetBytes(packJNode.ToString().ToCharArray());

            // The body is attached through RawData on a POST. No Content-Type header is set on
            // this request object.
            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Post, (req, res) => {
                _EditUser_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = jNode["result"];
                            // Inside the "result" object, the numeric "result" equal to 1 means
                            // the edit was applied. Any other value reports false.
                            var isSucc = inNode["result"].AsInt == 1;
                            // The session id from the reply is written straight to _sessionId, not
                            // through Set_SessionId as login does. It is overwritten even when the
                            // inner result is not 1.
                            _sessionId = inNode["session_id"].Value;

                            var msg = "edit_user : Return Json Success";
                            _onEditUserCompleted.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                isSucc);
                        //Error != None，则返回错误
                        } else {
                            var msg = "edit_user : Server Return Error Code: " + errCode;
                            _onEditUserCompleted.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                false);
                        }
                    } catch (Exception exp) {
                        var msg = "edit_user parse return json error: " + exp.Message;
                        _onEditUserCompleted.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        false);
                    }
                } else {
                    var msg = "edit_user : " + DescribeRequestFailure(req, res);
                    _onEditUserCompleted.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                false);
                }
            }) { RawData = pData }.Send();
        }

        /// <summary>
        /// 客户端登录账户
        /// </summary>
        public void Tb_UserLogIn(string logInName, string passWord) {
            // Login is refused if the bridge is not ready or a user is already logged in. To log
            // in again, call Tb_UserLogOut first.
            if (!this.P_IsServerBridgeInit)
                return;

            // P_IsUserLogIn becomes true only after a login reply whose inner result is 1.
            if (this.P_IsUserLogIn)
                return;

            if (this.P_IsUserLogIn)
                return;

            if (_UserLogIn_InP)
                return;

            // Login runs as a coroutine on this MonoBehaviour. If the GameObject is disabled or
            // destroyed mid-request, the coroutine stops and _UserLogIn_InP may stay true.
            this.StartCoroutine(this.IUserLogIn(logInName, passWord));
        }

        /// <summary>
        /// Posts mobile and password as JSON through Unity's WWW, waits for it with yield, and then
        /// updates the login state, session id, user id and login code before calling
        /// _onLogInCompleted.
        /// </summary>
        private IEnumerator IUserLogIn(string logInName, string password) {
            if (!this.P_IsServerBridgeInit)
                yield break;

            if (this.P_IsUserLogIn)
                yield break;

            if (_UserLogIn_InP)
                yield break;

            // Unlike the BestHTTP requests, this flag is cleared at the very end of the coroutine,
            // after the callback has already run.
            _UserLogIn_InP = true;

            //拼HTTP请求的Url地址
            var url = this.FormRequiredBaseUrl("login");

            //发送到服务器的数据
            var header = new Dictionary<string, string> {
                { "Content-Type", "application/json" }
            };

            // The login name is sent under the key "mobile", and both values are wrapped as
            // JSONData strings.
            var pData = Encoding.UTF8.GetBytes(
                new JSONClass() {
                            {"mobile", new JSONData(logInName)},
                            {"password", new JSONData(password)}
                        }.ToString()
                        .ToCharArray());

            Debug.Log(url);
            // Passing post data makes WWW send a POST with the given headers. The using block
            // disposes the WWW object once the reply has been handled.
            using (WWW hPost = new WWW(url, pData, header)) {
                yield return hPost;

                // A non-null WWW error means the transport failed. The callback then gets
                // UserType.Unknown, a false login flag and zero failed attempts.
                if (hPost.error != null) {
                    var ta = TbAbsoluteData.ErrType.Ignored;
                    var msg = "login : " + hPost.error;
                    _onLogInCompleted.Invoke(RequestState.WebRequestError,
                        ta,
                        msg,
                        UserType.Unknown,
                        false,
                        0);
                } else {
                    // WWWReturnData extracts the reply text before it is parsed as JSON.
                    var result = this.WWWReturnData(hPost);

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = jNode["result"];
                            // The inner "result" equal to 1 is the only value that logs the user
                            // in. Any other value leaves P_IsUserLogIn false.
                            var isSucc = inNode["result"].AsInt == 1;
                            Debug.LogError("登录？" + isSucc);
                            // This flag gates every call in this class that needs a session:
                            // friends, profile edits, logout, orders and cart.
                            P_IsUserLogIn = isSucc;
                            // The session id, user id and login code are stored from the reply
                            // whether or not the inner result was 1. A missing field stores its
                            // empty value.
                            this.Set_SessionId(inNode["session_id"].Value);
                            var uType = inNode["user_type"].AsInt;
                            UserType userTy = (UserType)uType;
                            var failTimes = inNode["times"].AsInt;

                            var msg = "login : Return Json Success";
                            // The user id and login code are stored before the callback runs, so a
                            // handler can use them right away.
                            this.Set_UserId(inNode["user_id"].Value);
                            this.Set_LoginCode(inNode["login_code"].Value);

                            // The caller receives the user type as an enum cast from the raw
                            // number, along with the login flag and the "times" count from the
                            // reply.
                            _onLogInCompleted.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                userTy,
                                                                P_IsUserLogIn,
                                                                failTimes);

                        //Error != None，则返回错误
                        } else {
                            var msg = "login : Server Return Error Code: " + errCode;
                            _onLogInCompleted.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                UserType.Unknown,
                                                                false,
                                                                0);
                        }
                    } catch (Exception exp) {
                        var msg = "login parse return json error: " + exp.Message;
                        _onLogInCompleted.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        UserType.Unknown,
                                                        false,
                                                        0);
                    }
                }
            }

            // Reached after every branch above, so the next login attempt is allowed once this
            // coroutine finishes.
            _UserLogIn_InP = false;
        }

        /// <summary>
        /// 客户端退出登录账户
        /// </summary>
        public void Tb_UserLogOut() {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_UserLogOut_InP)
                return;

            IUserLogOut();
        }

        /// <summary>
        /// Sends logout with no body. P_IsUserLogIn is cleared only when the inner result is 1, so
        /// a refused logout keeps the user logged in.
        /// </summary>
        private void IUserLogOut() {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_UserLogOut_InP)
                return;

            _UserLogOut_InP = true;

            //拼HTTP请求的Url地址
            var url = this.FormRequiredBaseUrl("logout");

            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _UserLogOut_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;
                    // The raw logout reply is passed to TbUtils.TurboLog before it is parsed.
                    TbUtils.TurboLog("IUserLogOut WWW return: " + result);

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = jNode["result"];
                            var isSucc = inNode["result"].AsInt == 1;
                            // Only a confirmed logout clears the flag. Server errors, parse errors
                            // and transport failures all leave the client logged in.
                            if (isSucc) {
                                this.P_IsUserLogIn = false;
                            }

                            var msg = "logout : Return Json Success";
                            _onLogOutCompleted.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                isSucc);
                        //Error != None，则返回错误
                        } else {
                            var msg = "logout : Server Return Error Code: " + errCode;
                            _onLogOutCompleted.Invoke(RequestState.Succeed,
                                                                errCode,
                                                                msg,
                                                                false);
                        }
                    } catch (Exception exp) {
                        var msg = "logout parse return json error: " + exp.Message;
                        _onLogOutCompleted.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        false);
                    }
                } else {
                    var msg = "logout : " + DescribeRequestFailure(req, res);
                    _onLogOutCompleted.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                false);
                }
            }).Send();
        }

        /// <summary>
        /// 获取验证码图片
        /// </summary>
        public void Tb_GetCaptCha() {
            // The captcha needs only an initialised bridge, so it can be fetched before login.
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetCaptCha_InP)
                return;

            IGetCaptCha();
        }

        private void IGetCaptCha() {
            if (!this.P_IsServerBridgeInit)
                return;

            if (_GetCaptCha_InP)
                return;

            _GetCaptCha_InP = true;

            //拼HTTP请求的Url地址
            var url = this.FormRequiredBaseUrl("get_captcha");

            // The reply body is an image, not JSON, so no error code is parsed. The callback takes
            // only a state, a message and a texture.
            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _GetCaptCha_InP = false;
                if (res != null && res.IsSuccess) {
                    string msg = "get_captcha : WWW returned Capcha Bytes";
                    // DataAsTexture2D decodes the response bytes into a new texture each time this
                    // runs.
                    _onGetCaptCha.Invoke(RequestState.Succeed,
                                         msg, res.DataAsTexture2D);
                } else {
                    var msg = "get_captcha : " + DescribeRequestFailure(req, res);
                    _onGetCaptCha.Invoke(RequestState.WebRequestError,
                                                msg,
                                                null);
                }
            }).Send();
        }

        /// <summary>
        /// 获取订单列表
        /// </summary>
        public void Tb_GetUserOrderList(OrderStatus orderState) {
            // Orders belong to the logged-in account, so the request waits for P_IsUserLogIn.
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_GetUserOrderList_InP)
                return;

            IGetUserOrderList(orderState);
        }

        private void IGetUserOrderList(OrderStatus orderState) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_GetUserOrderList_InP)
                return;

            _GetUserOrderList_InP = true;

            //拼HTTP请求的Url地址
            var indexStr = string.Format("{0}", (int)orderState);
            // The enum's numeric value is sent as the filter. For example, a member whose value is
            // 2 gives order_status=2.
            var param = new KeyValuePair<string, string>("order_status", WWW.EscapeURL(indexStr, this.UsingEncoding));
            var url = this.FormRequiredBaseUrl("order_list") + this.MakeParamsString(new[] { param });

            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _GetUserOrderList_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = (JSONNode)jNode["result"];
                            var retArr = new TbProductInfoLite[inNode.Count];
                            // The loop runs over inNode.Count, which equals the array length set
                            // just above.
                            for (var arrIdx = 0; arrIdx < inNode.Count; arrIdx++) {
                                var incJSONNode = inNode[arrIdx];
                                var pId = incJSONNode["good_id"].Value;
                                var pName = incJSONNode["good_name"].Value;
                                var pPic = incJSONNode["good_thumb"].Value;
                                var pPrice = incJSONNode["good_price"].Value;
                                var pColor = incJSONNode["good_color"].Value;
                                // The hex colour text from the reply becomes a Unity Color through
                                // TbUtils.HexToColor before the node is built.
                                Color pColor_col = TbUtils.HexToColor(pColor);
                                var pubDt = incJSONNode["shipping_time"].Value;
                                // shipping_time is converted to a DateTime by TbUtils.GetTime.
                                DateTime dt = TbUtils.GetTime(pubDt);

                                // The last argument is the entry's position in the reply, so each
                                // TbProductInfoLite keeps the order the server returned.
                                retArr[arrIdx] = new TbProductInfoLite(pId
                                    , pName
                                    , pPic
                                    , pPrice
                                    , pColor_col
                                    , dt, arrIdx);
                            }

                            var msg = "order_list : Return Json Success";
                            _onGetUserOrderList.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            retArr);
                        //Error != None，则返回错误
                        } else {
                            var msg = "order_list : Server Return Error Code: " + errCode;
                            _onGetUserOrderList.Invoke(RequestState.Succeed,
                                                            errCode,
                                                            msg,
                                                            null);
                        }
                    } catch (Exception exp) {
                        var msg = "order_list parse return json error: " + exp.Message;
                        _onGetUserOrderList.Invoke(RequestState.RetValParseError,
                                                        TbAbsoluteData.ErrType.Ignored,
                                                        msg,
                                                        null);
                    }
                } else {
                    var msg = "order_list : " + DescribeRequestFailure(req, res);
                    _onGetUserOrderList.Invoke(RequestState.WebRequestError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                null);
                }
            }).Send();
        }

        /// <summary>
        /// Adds one or more goods to the cart. It needs a logged-in user and at least one id, and
        /// an empty call returns before any flag is set.
        /// </summary>
        public void Tb_AddToCart(params string[] goodIds) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_AddToCart_InP)
                return;

            // A null or empty params array stops the call with no callback.
            if (goodIds == null || goodIds.Length < 1)
                return;

            IAddToCart(goodIds);
        }

        private void IAddToCart(string[] goodIds) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_AddToCart_InP)
                return;

            _AddToCart_InP = true;

            //拼HTTP请求的Url地址
            var param = new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(TbUtils.ConcatStringArrayNoEncodingWith(goodIds, ","), this.UsingEncoding));
            // The joined and escaped id list is the only query parameter. For example, ids "a1"
            // and "b2" are combined by ConcatStringArrayNoEncodingWith using "," as the separator.
            var url = this.FormRequiredBaseUrl("add_cart") + this.MakeParamsString(new KeyValuePair<string, string>[] { param });

            new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) => {
                _AddToCart_InP = false;
                if (res != null && res.IsSuccess) {
                    var result = res.DataAsText;

                    var jNode = JSONNode.Parse(result);
                    try {
                        var err = jNode["error"].Value;
                        var errCode = TbAbsoluteData.GetTbServerError(err);

                        //Error == None，则请求成功
                        if (errCode == TbAbsoluteData.ErrType.None) {
                            var inNode = jNode["result"];
                            // The inner numeric result is cast to AddResult. The goods_id string
                            // in the reply is split to list the ids the server reports.
                            AddResult retV = (AddResult)(inNode["result"].AsInt);
                            // Empty segments are dropped, so "g1,,g2," gives two ids, and an empty
                            // or missing value gives an empty array.
                            var retGoodIds = inNode["goods_id"].Value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            var msg = "add_cart : Return Json Success";
                            _onAddToCart.Invoke(RequestState.Succeed,
                                                    errCode,
                                                    msg,
                                                    retV,
                                                    retGoodIds);
                        //Error != None，则返回错误
                        } else {
                            var msg = "add_cart : Server Return Error Code: " + errCode;
                            _onAddToCart.Invoke(RequestState.Succeed,
                                                    errCode,
                                                    msg,
                                                    AddResult.Ignored,
                                                    null);
                        }
                    } catch (Exception exp) {
                        var msg = "add_cart parse return json error: " + exp.Message;
                        _onAddToCart.Invoke(RequestState.RetValParseError,
                                                TbAbsoluteData.ErrType.Ignored,
                                                msg,
                                                AddResult.Ignored,
                                                null);
                    }
                } else {
                    var msg = "add_cart : " + DescribeRequestFailure(req, res);
                    _onAddToCart.Invoke(RequestState.WebRequestError,
                                            TbAbsoluteData.ErrType.Ignored,
                                            msg,
                                            AddResult.Ignored,
                                            null);
                }
            }).Send();
        }

        /// <summary>
        /// Shares the cart's gating: initialisation, login, its own in-progress flag and a
        /// non-empty id list, all checked before anything is sent.
        /// </summary>
        public void Tb_AddToOrder(bool isForce, params string[] goodIds) {
            if (!this.P_IsServerBridgeInit)
                return;

            if (!this.P_IsUserLogIn)
                return;

            if (_AddToOrder_InP)
                return;

            if (goodIds == null || goodIds.Length < 1)
                return;

            // The ids are passed first and the force flag second, the reverse of this method's own
            // parameter order.
            IAddToOrder(goodIds, isForce);
        }

        /// <summary>
        /// Builds the failure text used by every BestHTTP handler above.
        /// </summary>
        private static string DescribeRequestFailure(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) {
            // An exception recorded on the request, such as a connection or timeout failure, takes
            // priority and its message is returned alone.
            if (req != null && req.Exception != null)
                return req.Exception.Message;
            // If there is no exception but a response did arrive, the status code and reason are
            // joined with a space, giving for example "404 Not Found". If neither exists, a fixed
            // message is returned.
            if (res != null)
                return res.StatusCode + " " + res.Message;
            return "request failed";
        }

        #endregion

        #endregion
    }
}
