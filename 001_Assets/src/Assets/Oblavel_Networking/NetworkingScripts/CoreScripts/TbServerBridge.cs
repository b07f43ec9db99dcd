#pragma warning disable CS0618

using UnityEngine;
using System.Collections.Generic;
using BestHTTP;

namespace Oblavel
{
    /// <summary>
    /// Server bridge.
    /// This class derives from MonoBehaviour.
    /// </summary>
    ///
    public partial class TbServerBridge : MonoBehaviour
    {
        /// <summary>
        /// Handles the reply of a brand-list request. It first separates transport failure from a
        /// usable response. Inside a usable response it separates a server-side error from a JSON
        /// read failure. It always ends with exactly one call to _onGetBrandListFromSupplier, whose
        /// RequestState tells the caller which branch was taken. apiStr is used only to prefix the
        /// messages.
        /// </summary>
        void Handle_GetBrandListFromSupplier_WWWreturn(HTTPResponse res, string apiStr)
        {
            // A null response or a non-success HTTP status skips all parsing and falls through to
            // the WebRequestError branch at the bottom.
            if (res != null && res.IsSuccess)
            {
                string retVal = res.DataAsText;
                var reTun = SimpleJSON.JSONNode.Parse(retVal);
                try
                {
                    string err = reTun["error"].Value;
                    // The raw "error" string becomes an ErrType. Only AccessSucceed leads to
                    // reading "result". Any other code is passed on as is, with a null goods
                    // array.
                    var errType = TbAbsoluteData.GetTbServerError(err);
                    if (errType == TbAbsoluteData.ErrType.AccessSucceed)
                    {
                        var result = reTun["result"];
                        // The previous and next page markers are kept in class fields so they
                        // outlast this callback. An absent key yields the node's empty Value.
                        prev_GetBrandListFromSupplier = result["prev_page"].Value;
                        next_GetBrandListFromSupplier = result["next_page"].Value;
                        // The total count is read separately from goods_list and passed on as the
                        // last callback argument. It can therefore differ from the array length,
                        // for example a count of 120 with one page of 20 goods.
                        int count = result["count"].AsInt;
                        var goodsList = result["goods_list"];

                        TbProductInfoBase[] goodsArr = null;
                        // When goods_list is missing or empty, goodsArr stays null, yet the
                        // callback still reports success with the server's count.
                        if (goodsList != null && goodsList.Count > 0)
                        {
                            // The array is sized to the node's Count, so the loop fills every
                            // slot. No entry is skipped or left null.
                            goodsArr = new TbProductInfoBase[goodsList.Count];
                            for (int i = 0; i < goodsArr.Length; i++)
                            {
                                var sNode = goodsList[i];
                                string goodsId = sNode["goods_id"].Value;
                                string goodsName = sNode["goods_name"].Value;
                                string goodsThumb = sNode["goods_thumb"].Value;
                                string goodsPrice = sNode["shop_price"].Value;
                                // The loop index i is passed as the last constructor argument, so
                                // each product carries its position within this page, starting at
                                // 0.
                                goodsArr[i] = new TbProductInfoBase(goodsId, goodsName, goodsThumb, goodsPrice, i);
                            }
                        }

                        string succMsg = apiStr + " : Return Json Success";
                        _onGetBrandListFromSupplier(RequestState.Succeed, errType, succMsg, goodsArr, count);
                    }
                    else
                    {
                        string failMsg = apiStr + " : Server Return Error Code: " + errType;
                        // A server-reported error still uses RequestState.Succeed, because the
                        // HTTP exchange itself worked. As a result BuiltInHandleErrorCode marks
                        // the network as OK and acts only on errType.
                        _onGetBrandListFromSupplier(RequestState.Succeed, errType, failMsg, null, 0);
                    }
                }
                catch (System.Exception ex)
                {
                    string failMsg = apiStr + " parse return json error: " + ex.Message;
                    // ErrType.Ignored lands in the default case of the error switch, and
                    // RetValParseError matches neither network case, so a read failure leaves both
                    // the network flag and the session untouched.
                    _onGetBrandListFromSupplier(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, failMsg, null, 0);
                }
            }
            else
            {
                // The message is prefixed with apiStr only, and no request exception text is added
                // here, unlike the house-rand callback.
                string failMsg = apiStr + " : 没有数据";
                // WebRequestError is the one state that can turn _isNetworkOk false in
                // BuiltInHandleErrorCode.
                _onGetBrandListFromSupplier(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, failMsg, null, 0);
            }
        }


        /// <summary>
        /// Public entry for the house-rand request. It returns silently, with no callback, when the
        /// bridge is not initialised or a house-rand request is already pending, so duplicate calls
        /// are dropped rather than queued.
        /// </summary>
        public void Tb_GetHouseRand()
        {
            if (!P_IsServerBridgeInit) return;
            if (_GetHouseRand_InP) return;
            IGetHouseRand();
        }

        /// <summary>
        /// Repeats both guards so that it stays correct if called without Tb_GetHouseRand. The
        /// pending flag is set before the request is built, which blocks any re-entry until the
        /// callback runs.
        /// </summary>
        void IGetHouseRand()
        {
            if (!P_IsServerBridgeInit) return;
            if (_GetHouseRand_InP) return;
            _GetHouseRand_InP = true;

            // Only the endpoint name is given, so the request carries no extra query parameters.
            string _ = FormRequiredBaseUrl("get_house_rand");
            var request = new HTTPRequest(new System.Uri(_), HTTPMethods.Get, delegate (HTTPRequest req, HTTPResponse res)
            {
                // The pending flag is cleared first in the callback, so every outcome, including
                // transport and parse failures, allows the next Tb_GetHouseRand call.
                _GetHouseRand_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string retVal = res.DataAsText;
                    var reTun = SimpleJSON.JSONNode.Parse(retVal);
                    try
                    {
                        string err = reTun["error"].Value;
                        var errType = TbAbsoluteData.GetTbServerError(err);
                        if (errType == TbAbsoluteData.ErrType.AccessSucceed)
                        {
                            // "result" is read as a plain string value, not as an object. That
                            // string is the only payload handed to _onGetHouseRand.
                            string Rand = reTun["result"].Value;
                            string succMsg = "get_house_rand : Return Json Success";
                            _onGetHouseRand(RequestState.Succeed, errType, succMsg, Rand);
                        }
                        else
                        {
                            string failMsg = "get_house_rand : Server Return Error Code: " + errType;
                            // A server error code is reported with RequestState.Succeed and a null
                            // value, matching how the brand-list handler reports it.
                            _onGetHouseRand(RequestState.Succeed, errType, failMsg, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string failMsg = "get_house_rand parse return json error: " + ex.Message;
                        _onGetHouseRand(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, failMsg, null);
                    }
                }
                else
                {
                    // Uses the request's exception message when BestHTTP recorded one. Otherwise a
                    // generic text is used, so the message is never just the prefix.
                    string failMsg = "get_house_rand : " + (req.Exception != null ? req.Exception.Message : "request failed");
                    _onGetHouseRand(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, failMsg, null);
                }
            });
            // Send starts the request and returns at once. The delegate above runs later, when the
            // response or failure arrives.
            request.Send();
        }


        //-----------------------------------------------------------------------------------------//
        // A.2 - PART III-a - Internally handle some core system events
        //-----------------------------------------------------------------------------------------//
        /// Error handlers
        void onStartServerBridgeCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isServerBridgeInit) { BuiltInHandleErrorCode(reqState, err); }
        /// <summary>
        /// Most handlers in this block ignore their result arguments and only forward reqState and
        /// err to BuiltInHandleErrorCode. Each API outcome therefore updates the shared network
        /// flag and can trigger a session restart in one place.
        /// </summary>
        void onIsUserRegisterReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isRegister, UserType type) { BuiltInHandleErrorCode(reqState, err); }
        void onVerifyUserMobileReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed) { BuiltInHandleErrorCode(reqState, err); }
        void onVerifyUserIdReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, IdCardAuthResult result) { BuiltInHandleErrorCode(reqState, err); }
        void onFindPassword(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSent) { BuiltInHandleErrorCode(reqState, err); }
        void onRegisterUserReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, RegisterState state, bool isRegisterSucceed) { BuiltInHandleErrorCode(reqState, err); }
        void onEditUserCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed) { BuiltInHandleErrorCode(reqState, err); }

        /// <summary>
        /// Like its neighbours, it drops the user info it receives. Only the state and error code
        /// are used.
        /// </summary>
        void onGetUserInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserInfo info) { BuiltInHandleErrorCode(reqState, err); }
        void onGetBank(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBankInfoLite[] bankInfo) { BuiltInHandleErrorCode(reqState, err); }
        void onGetPayType(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbPayTypeInfo payTypeInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onPayMoney(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed) { BuiltInHandleErrorCode(reqState, err); }

        void onShowFriendsReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ShowFriendResult result, string[] friendsNames) { BuiltInHandleErrorCode(reqState, err); }
        void onGetPromoCode(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed, string promoCode) { BuiltInHandleErrorCode(reqState, err); }
        void onGetRegion(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRegionNode[] regions) { BuiltInHandleErrorCode(reqState, err); }
        void onGetCommunity(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbCommunityNode[] communities) { BuiltInHandleErrorCode(reqState, err); }
        void onGetBlocks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBlockNode[] blocks) { BuiltInHandleErrorCode(reqState, err); }
        void onGetAptBuildingInBlock(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBuildingNode[] buildings) { BuiltInHandleErrorCode(reqState, err); }
        void onGetHouseNumber(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbHouseNode[] houses) { BuiltInHandleErrorCode(reqState, err); }
        void onGetCommunityList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRegionNode[] cities) { BuiltInHandleErrorCode(reqState, err); }
        void onGetHouseNumberList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbHouseNode_Full[] houses) { BuiltInHandleErrorCode(reqState, err); }

        /// <summary>
        /// Always runs the shared error handling. Only when both the transport and the server code
        /// report success does it then request the user's info and store the returned user type.
        /// </summary>
        void onLogInCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, UserType userType, bool isLoginSusscee, int loginFailTimes)
        {
            BuiltInHandleErrorCode(reqState, err);

            if (reqState == RequestState.Succeed &&
                err == TbAbsoluteData.ErrType.AccessSucceed)
            {
                // Tb_GetUserInfo is called before _userType is assigned in this method.
                Tb_GetUserInfo();
                _userType = userType;
            }
        }
        /// <summary>
        /// Local user data is cleared only when the transport succeeded, the server returned
        /// AccessSucceed, and the flag reports the logout as done. Any failure keeps the local
        /// data.
        /// </summary>
        void onLogOutCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isLogOutSuccess)
        {
            BuiltInHandleErrorCode(reqState, err);

            if (reqState == RequestState.Succeed &&
                err == TbAbsoluteData.ErrType.AccessSucceed &&
                isLogOutSuccess)
            {
                ClearLocalUserDataAfterLogOut();
            }
        }

        /// <summary>
        /// Takes no ErrType and does nothing, so captcha results never reach BuiltInHandleErrorCode
        /// or change the network flag.
        /// </summary>
        void OnGetCaptCha(RequestState reqState, string msg, Texture2D captChaImg) { }

        void onGetUserOrderList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoLite[] productList) { BuiltInHandleErrorCode(reqState, err); }
        void onDeleteMyDesignWork(RequestState reqState, TbAbsoluteData.ErrType err, string msg, DeleteDesignWorkResult result) { BuiltInHandleErrorCode(reqState, err); }

        void onAddToCart(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddResult aRes, string[] gIds) { BuiltInHandleErrorCode(reqState, err); }
        void onAddToOrder(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed, string[] failedIdsOrNull) { BuiltInHandleErrorCode(reqState, err); }
        void onConfirmOrderCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ConfirmOrderResult result) { BuiltInHandleErrorCode(reqState, err); }

        void OnGetUserOrderInfo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbOrderInfo[] orderInfos) { BuiltInHandleErrorCode(reqState, err); }

        void onAccountInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBasicAccountInfo accInfo) { BuiltInHandleErrorCode(reqState, err); }
        void onPayLogReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg) { BuiltInHandleErrorCode(reqState, err); }

        void onAddFavourDesign(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddFavourResult result) { BuiltInHandleErrorCode(reqState, err); }
        void onGetFavourDesignWorksReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoLite[] infosLite) { BuiltInHandleErrorCode(reqState, err); }
        void onDeleteFavourDesign(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted) { BuiltInHandleErrorCode(reqState, err); }

        void onAddFavourDesigner(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddFavourResult result) { BuiltInHandleErrorCode(reqState, err); }
        void onGetFavourDesignersReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserInfoLite[] infos) { BuiltInHandleErrorCode(reqState, err); }
        void onDeleteFavourDesigner(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted) { BuiltInHandleErrorCode(reqState, err); }

        void onGetDesignerDetailNewA(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignerDetail_NewA designerDetailNewA) { BuiltInHandleErrorCode(reqState, err); }
        void onGetDesignWorksReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetMyDesignWorks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ShowMyWorkOption option, string identifier, TbDesignWorkInfo[] infos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetDesignWorksWeeklyReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetDesignWorksHotReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos) { BuiltInHandleErrorCode(reqState, err); }
        void onMakeDesignWorkPublic(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed) { BuiltInHandleErrorCode(reqState, err); }
        void onGetDesignWorksDetailReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoDetail detailInfo) { BuiltInHandleErrorCode(reqState, err); }
        void onGetNewDesignWorksDetailReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo_NewDetail newDetail) { BuiltInHandleErrorCode(reqState, err); }
        /// <summary>
        /// callFromWhichObj is ignored here. Only the request state and error code matter to this
        /// handler.
        /// </summary>
        void onGetWorkGoodsTo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] products, object callFromWhichObj) { BuiltInHandleErrorCode(reqState, err); }

        void onGet_DesignWork_3DScene_Data_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultString, object callFromWhich, string effectUrl) { BuiltInHandleErrorCode(reqState, err); }
        /// <summary>
        /// The optional url parameter defaults to empty and is not used by this handler.
        /// </summary>
        void onGetDesignWork_3DSceneData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultString, object callFromWhich, string url = "") { BuiltInHandleErrorCode(reqState, err); }
        void onGet_AB_Detail_HouseEmptyScene_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultString, object callFromWhich) { BuiltInHandleErrorCode(reqState, err); }
        void OnGet_AB_Detail_HouseEmptyScene(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abDataObj, SimpleJSON.JSONNode playerTransNode, object callFromWhich, string cameraEffect) { BuiltInHandleErrorCode(reqState, err); }

        void onSearchWorkReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSearchInfo[] roomStyleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetWorkSpace(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomSpaceLite[] designStyleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetDesignStyleListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignStyleInfoLite[] styleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetRoomStyleListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomStyleInfoLite[] styleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetRoomImageTypeListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomImageTypeLite[] styleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetAreaListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAreaStyleInfoLite[] styleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetPriceListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbPriceInfoLite[] styleInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetQueryListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbQueryInfoLite[] queryInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onGetGoodsListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] queryInfos) { BuiltInHandleErrorCode(reqState, err); }
        void onAddCartPostData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddCartOption result, int fail_goodsNum) { BuiltInHandleErrorCode(reqState, err); }
        void onGetCollectState(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectStateOption state) { BuiltInHandleErrorCode(reqState, err); }
        /// <summary>
        /// Receives the house-rand outcome sent from IGetHouseRand and keeps only its state and
        /// error code.
        /// </summary>
        void onGetHouseRand(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string RandId) { BuiltInHandleErrorCode(reqState, err); }
        void onGetGoodsToList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbGoodsToList[] goodtolist) { BuiltInHandleErrorCode(reqState, err); }
        void onUpload3DSavedData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, Upload3DDataResult result, string newOrOverWrittenDesignWorkId) { BuiltInHandleErrorCode(reqState, err); }
        /// <summary>
        /// Runs the shared error handling and then CheckToDeleteUpdateZipFile on every outcome,
        /// whether the update succeeded or failed.
        /// </summary>
        void onUpdateDesignWorkInfo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed) { BuiltInHandleErrorCode(reqState, err); CheckToDeleteUpdateZipFile(); }

        void onGetDesignerDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignerInfoLite designerDetail) { BuiltInHandleErrorCode(reqState, err); }
        void onGetDesignerAssociatedWorks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoSimple[] designerDetail) { BuiltInHandleErrorCode(reqState, err); }

        void onGetGoodListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length) { BuiltInHandleErrorCode(reqState, err); }
        void onGetCollectListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length) { BuiltInHandleErrorCode(reqState, err); }
        /// <summary>
        /// Receives the result of Handle_GetBrandListFromSupplier_WWWreturn. length is the server's
        /// count, not the array length.
        /// </summary>
        void onGetBrandListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length) { BuiltInHandleErrorCode(reqState, err); }
        void onAddGoodsComment(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string ContentId) { BuiltInHandleErrorCode(reqState, err); }
        void onGetCommentListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoComment[] commentInfo, int count) { BuiltInHandleErrorCode(reqState, err); }
        void onGetAbListFromCatId(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbMattOrTexABBasicInfo[] abInfo, int length) { BuiltInHandleErrorCode(reqState, err); }
        void onGetGoodCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString) { BuiltInHandleErrorCode(reqState, err); }
        void onGetCollectCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString) { BuiltInHandleErrorCode(reqState, err); }
        void onGetSupplierCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString) { BuiltInHandleErrorCode(reqState, err); }
        void onCollectAddAndDelete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectOption state) { BuiltInHandleErrorCode(reqState, err); }
        void onGetSpaceToGdCat(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString) { BuiltInHandleErrorCode(reqState, err); }
        void onGetMattTexAbCat(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString) { BuiltInHandleErrorCode(reqState, err); }

        /// <summary>
        /// Beyond the shared error handling, on full success it prints each received category entry
        /// through the TbUtils debug helper.
        /// </summary>
        void onGetRelationToAbCategory(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAbCategoryInfoLite[] abCatInfos)
        {
            BuiltInHandleErrorCode(reqState, err);

            if (reqState == RequestState.Succeed &&
                err == TbAbsoluteData.ErrType.AccessSucceed)
            {
                // Runs only on full success. Each element is passed to the print helper in array
                // order.
                foreach (var foo in abCatInfos)
                {
                    TbUtils.TbDebugOnly_PrintOutThisTbAbCategoryInfoLite(foo);
                }
            }
        }

        void onGetAbRelation(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAbRelationNode[] relationNodes) { BuiltInHandleErrorCode(reqState, err); }

        void onGetGoodDetaill(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoDetail_NewA goodsDetail) { BuiltInHandleErrorCode(reqState, err); }
        void onGetGoodColor(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbGoodColorInfo[] goodsColor) { BuiltInHandleErrorCode(reqState, err); }
        void onGetGoodMaterial(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbGoodMaterialInfo[] goodsMatts) { BuiltInHandleErrorCode(reqState, err); }
        void onGet_AB_Detail_MaterialOrTexture_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultJsonString, object callFromWhich) { BuiltInHandleErrorCode(reqState, err); }
        void OnGet_AB_Detail_MaterialOrTexture(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abObj, object callFromWhich) { BuiltInHandleErrorCode(reqState, err); }
        void onGet_AB_Detail_Goods_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString, object callFromWhich) { BuiltInHandleErrorCode(reqState, err); }
        void OnGet_AB_Detail_Goods(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abObj, object callFromWhich) { BuiltInHandleErrorCode(reqState, err); }

        void onGetSuppliersList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSupplierInfoLite[] supplierList) { BuiltInHandleErrorCode(reqState, err); }
        void onGetSuppliersDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSupplierInfoDetail[] supplierList) { BuiltInHandleErrorCode(reqState, err); }
        void onGetUserAddressList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserAddressInfoLite[] supplierList) { BuiltInHandleErrorCode(reqState, err); }
        void onGetUserAddressDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserAddressInfoDetail addressInfoDetail) { BuiltInHandleErrorCode(reqState, err); }
        void onDeleteUserAddress(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted) { BuiltInHandleErrorCode(reqState, err); }
        void onAddNewAddressComplete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isChangedSucceed, string addId) { BuiltInHandleErrorCode(reqState, err); }
        void onEditAddressComplete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isChangedSucceed, string addId) { BuiltInHandleErrorCode(reqState, err); }
        void onGetArticleCategoryList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbArticleInfoLite[] articleInfo) { BuiltInHandleErrorCode(reqState, err); }
        void onGetArticle(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbArticleInfo[] articles) { BuiltInHandleErrorCode(reqState, err); }
        void onGetArticleDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbArticleInfoDetail articles) { BuiltInHandleErrorCode(reqState, err); }

        /// <summary>
        /// Has no request state or error code, so it does nothing here.
        /// </summary>
        void OnOnThereIsNoMorePage(bool isWantNext, string forWhichApiCall) { }

        //-----------------------------------------------------------------------------------------//
        // A.2 - PART III-b - Network methods
        //-----------------------------------------------------------------------------------------//
        public bool P_IsNetworkOk { get { return _isNetworkOk; } }
        /// <summary>
        /// In this code the flag is set only from BuiltInHandleErrorCode, which calls this setter
        /// only when the value actually changes.
        /// </summary>
        void Set_IsNetworkOk(bool isOk) { _isNetworkOk = isOk; }

        /// <summary>
        /// Handles two separate concerns in order. The first switch tracks connectivity from
        /// reqState. The second acts on the server error code. A response with Succeed and a
        /// session error therefore both marks the network OK and restarts the bridge.
        /// </summary>
        void BuiltInHandleErrorCode(RequestState reqState, TbAbsoluteData.ErrType err)
        {
            switch (reqState)
            {
                case RequestState.WebRequestError:
                    // The check on the current value makes the NetworkNotOk event fire only on the
                    // change from OK to not OK. Ten failures in a row raise it once.
                    if (_isNetworkOk)
                    {
                        Set_IsNetworkOk(false);
                        if (_onServerBridge_NetworkNotOk != null) _onServerBridge_NetworkNotOk();
                    }
                    break;
                // Succeed covers any completed HTTP exchange, including server error codes.
                // Reaching it while offline raises NetworkBecameOk once.
                case RequestState.Succeed:
                    if (!_isNetworkOk)
                    {
                        Set_IsNetworkOk(true);
                        if (_onServerBridge_NetworkBecameOk != null) _onServerBridge_NetworkBecameOk();
                    }
                    // Other states, such as RetValParseError, match no case and leave the network
                    // flag as it is.
                    break;
            }

            switch (err)
            {
                // These server error codes take no action in this handler. Each caller still
                // receives the code through its own callback.
                case TbAbsoluteData.ErrType.DatabaseError:
                case TbAbsoluteData.ErrType.ServerSystemError:
                case TbAbsoluteData.ErrType.VerificationCodeIncorrect:
                case TbAbsoluteData.ErrType.ParamsIncorrect:
                case TbAbsoluteData.ErrType.RequestNotAvailable:
                    break;

                case TbAbsoluteData.ErrType.UserHasLoggedOut:
                    break;

                // Session invalid! Restart StartServerBridge
                case TbAbsoluteData.ErrType.MsgIdIncorrect:
                case TbAbsoluteData.ErrType.SessionIdIncorrect:
                case TbAbsoluteData.ErrType.UnauthorizedAccess:
                    // A restart happens for every response carrying one of these three codes, so
                    // several failing responses each call Tb_RestartServerBridge.
                    Tb_RestartServerBridge();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stops and then starts the bridge through Singleton. In between it saves the current
        /// login state into _previouslyLogIn before clearing P_IsUserLogIn. Reversing those two
        /// steps would always save false.
        /// </summary>
        public void Tb_RestartServerBridge()
        {
            Singleton.Tb_StopServerBridge();
            _previouslyLogIn = P_IsUserLogIn;
            P_IsUserLogIn = false;
            Singleton.Tb_StartServerBridge();
        }




        /// 根据是否选择了 , 进行获取物品信息
        public void Get_New_Goods(TbProduct_Rep_Obj tbpb, string goods_id, string color, string size, string material, System.Action<string, TbProduct_Rep_Obj> callback)
        {
            // A value of "0" for color or material counts as no choice and is sent as an empty
            // value. Size is sent unchanged.
            color = color == "0" ? string.Empty : color;
            material = material == "0" ? string.Empty : material;
            // Holds exactly the five query parameters. The four caller values are URL-escaped with
            // UsingEncoding, and is3d is always the literal "1".
            KeyValuePair<string, string>[] redPacketPair = new KeyValuePair<string, string>[5];


            redPacketPair[0] = new KeyValuePair<string, string>("goods_id", WWW.EscapeURL(goods_id, UsingEncoding));
            redPacketPair[1] = new KeyValuePair<string, string>("color", WWW.EscapeURL(color, UsingEncoding));
            redPacketPair[2] = new KeyValuePair<string, string>("size", WWW.EscapeURL(size, UsingEncoding));
            redPacketPair[3] = new KeyValuePair<string, string>("material", WWW.EscapeURL(material, UsingEncoding));
            redPacketPair[4] = new KeyValuePair<string, string>("is3d", "1");

            // MakeParamsString turns the pairs into a query suffix that is appended to the
            // endpoint's base URL.
            string _ = FormRequiredBaseUrl("get_new_goods") + MakeParamsString(redPacketPair);
            // The full request URL is logged at error level on every call.
            Debug.LogError("url===" + _);
            var request = new HTTPRequest(new System.Uri(_), HTTPMethods.Get, delegate (HTTPRequest req, HTTPResponse res)
            {
                if (res != null && res.IsSuccess)
                {
                    string retVal = res.DataAsText;
                    // Unlike the other handlers in this part, the body is deserialized with
                    // Newtonsoft into ServerBackData, and its error string is then mapped through
                    // the same GetTbServerError lookup.
                    ServerBackData serverBackData = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerBackData>(retVal);
                    var _errType = TbAbsoluteData.GetTbServerError(serverBackData.error);
                    if (_errType == TbAbsoluteData.ErrType.AccessSucceed)
                    {
                        // On success the callback gets the ToString text of the result field along
                        // with the caller's tbpb, unchanged, so the caller can match the reply to
                        // its request object.
                        if (callback != null)
                            callback(serverBackData.result.ToString(), tbpb);
                    }
                    else
                    {
                        // A server error code is only logged. The callback receives null as its
                        // signal of failure, with the same tbpb.
                        Debug.LogError("数据返回错误" + _errType);
                        if (callback != null)
                            callback(null, tbpb);
                    }

                }
                else
                {
                    // A transport failure logs the exception message when there is one. The
                    // callback again gets null, so the caller cannot tell a transport failure from
                    // a server error code.
                    Debug.LogError("get_new_goods : " + (req.Exception != null ? req.Exception.Message : "request failed"));
                    if (callback != null)
                        callback(null, tbpb);
                }
            }
            );
            // Sends without any pending guard, so overlapping calls each produce their own request
            // and callback.
            request.Send();
        }



    } // Class TbServerBridge
} // Namespace Oblavel
