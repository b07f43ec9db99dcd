/*
 * Declares the callback signatures and enum value sets used by the app's server API calls, its
 * messaging with the native host, UI click handling, a task scheduler and compression settings.
 * Most API callbacks share a leading RequestState, TbAbsoluteData.ErrType and message string,
 * followed by either a typed payload or a raw JSON string. A handler therefore checks the state
 * and error before it reads the payload. Only types are declared, so no state is shared and no
 * call order applies. Several enums do carry explicit, implicit or aliased numeric values, and
 * their order matters wherever those numbers are compared, stored or exchanged.
 */
using System;
using UnityEngine;
using SimpleJSON;
using Flyingo;

namespace Oblavel
{
    #region ===== Call-Back Delegates

    /// <summary>
    /// The reply arrives as an unparsed JSON string, so each handler parses it itself.
    /// </summary>
    public delegate void OnGetMyWorkNames(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString);

    /// <summary>
    /// The ShowMyWorkOption and identifier come back together with the results, so one handler can
    /// tell apart replies to requests made with different options.
    /// </summary>
    public delegate void OnGetMyDesignWorks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ShowMyWorkOption option, string identifier, TbDesignWorkInfo[] infos);

    public delegate void OnGetUserAddressList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserAddressInfoLite[] addressInfo);

    public delegate void OnGetUserAddressDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserAddressInfoDetail addressInfoDetail);

    public delegate void OnGetUserOrderList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoLite[] productList);

    public delegate void OnGetPriceListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbPriceInfoLite[] priceInfos);

    public delegate void OnGetQueryListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbQueryInfoLite[] queryInfos);

    public delegate void OnGetRoomStyleListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomStyleInfoLite[] roomStyleInfos);
    
    public delegate void OnGetRoomImageTypeListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomImageTypeLite[] roomImageStyleInfos);

    /// <summary>
    /// This callback and the two after it share one shape, passing raw JSON rather than typed
    /// objects.
    /// </summary>
    public delegate void OnGetSupplierCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString);

    public delegate void OnGetMattTexABCat(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString);

    public delegate void OnGetSpaceToGdCat(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString);

    public delegate void OnGetUserInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserInfo info);

    public delegate void OnPayMoney(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed);

    public delegate void OnGetPayType(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbPayTypeInfo payTypeInfos);

    public delegate void OnPayLogReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg);
    /// <summary>
    /// loginFailTimes comes in addition to isLoginSusscee, so a failed login can also report a
    /// count.
    /// </summary>
    public delegate void OnLogInCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, UserType userType, bool isLoginSusscee, int loginFailTimes);

    public delegate void OnStartServerBridgeCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isServerBridgeInit);
    public delegate void OnLogOutCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isLogOutSuccess);

    public delegate void OnRegisterUserReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, RegisterState resultState, bool isRegisterSucceed);
    public delegate void OnVerifyUserIDReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, IdCardAuthResult result);
    public delegate void OnVerifyUserMobileReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed);
    public delegate void OnIsUserRegisterReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isRegister, UserType type);
    public delegate void OnUpdateDesignWorkInfo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed);
    public delegate void OnMakeDesignWorkPublic(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed);
    /// <summary>
    /// The returned id is the design work that was created or overwritten; check the result enum
    /// before using it.
    /// </summary>
    public delegate void OnUpload3DSavedData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, Upload3DDataResult result, string newOrOverWrittenDesignWorkId);

    public delegate void OnShowFriendsReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ShowFriendResult result, string[] friendsNames);

    public delegate void OnGetRegion(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRegionNode[] regions);
    public delegate void OnGetSuppliersList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSupplierInfoLite[] supplierList);
    public delegate void OnGetSuppliersDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSupplierInfoDetail[] supplierList);

    #endregion

    #region ===== Asset Bundle Related Delegate

    public delegate void OnGetRelationToABCategory(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAbCategoryInfoLite[] abCatInfos);
    /// <summary>
    /// The parameter typed object is passed through untouched, so handlers must cast it back to
    /// whatever type they expect.
    /// </summary>
    public delegate void OnGet_AB_Detail_Goods(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abDataObj, object callFromWhich);
    /// <summary>
    /// cameraEffectUrl is optional, so an invocation may omit it. C# applies the delegate type's
    /// default at the call site, not any default a handler's own method declares.
    /// </summary>
    public delegate void OnGet_AB_Detail_HouseEmptyScene(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abDataObj, JSONNode playerDefaultPos, object callFromWhich, string cameraEffectUrl = "");
    public delegate void OnGet_AB_Detail_MaterialOrTexture(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abDataObj, object callFromWhich);

    /// <summary>
    /// The three _Json variants mirror the typed callbacks above. They hand over the raw result
    /// string instead of a TbAssetBundle_Data_Obj.
    /// </summary>
    public delegate void OnGet_AB_Detail_Goods_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultJsonString, object callFromWhich);
    public delegate void OnGet_AB_Detail_HouseEmptyScene_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultString, object callFromWhich);
    public delegate void OnGet_AB_Detail_MaterialOrTexture_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultJsonString, object callFromWhich);

    #endregion

    public delegate void OnGetNewDesignWorksDetailReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo_NewDetail newDetailInfo);

    /// <summary>
    /// This pair differs only in name, yet the two are distinct delegate types. A method fits
    /// either one, but an instance of one cannot be assigned to the other.
    /// </summary>
    public delegate void OnGet_DesignWork_3DScene_Data(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultString, object callFromWhich, string cameraEffectUrl = "");
    public delegate void OnGet_DesignWork_3DScene_Data_Json(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string resultString, object callFromWhich, string cameraEffectUrl = "");

    public delegate void OnSearchWorkReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSearchInfo[] roomStyleInfos);
    /// <summary>
    /// This callback has no RequestState or error. It reports only the paging direction and a
    /// string naming the API call.
    /// </summary>
    public delegate void On_ThereIsNoMorePage(bool isWantNext, string forWhichApiCall);

    public delegate void On_Load3DScene_Requested(string designWorkIdOrEmptySceneId, Start3DSceneOption startOption, EditOption editOption, int startingChannel, bool isHall);
    public delegate void On_ProductIndieShow_Requested(ProductShowOption showOption, GameObject go, string prodId);

    public delegate void OnGetPromoCode(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed, string promoCode);

    /// <summary>
    /// These two network notifications take no arguments, so a handler learns only that the state
    /// changed.
    /// </summary>
    public delegate void OnServerBridge_NetworkBecameOk();
    public delegate void OnServerBridge_NetworkNotOk();

    // ---- Enums --------

    public enum RequestState
    {
        /// <summary>
        /// Succeed has the value 0, so default(RequestState) and any unset field of this type read
        /// as success.
        /// </summary>
        Succeed,
        /// <summary>
        /// WebRequestError is 1 and RetValParseError is 2. These two are the only failure values.
        /// </summary>
        WebRequestError,
        RetValParseError,
        /// <summary>
        /// Every name on these two lines is an alias for Succeed, with value 0. A switch cannot
        /// list two of them as separate cases because the labels would be duplicates. Enum.ToString
        /// on 0 may return any of these names, so do not compare the text of the name.
        /// </summary>
        Done = Succeed, Completed = Succeed, Success = Succeed, Complete = Succeed, RS_Success = Succeed, Finished = Succeed, REQ_SUCCESS = Succeed,
        eRequestState_Success = Succeed, Succeeded = Succeed, Open = Succeed, Ok = Succeed, Has_Response = Succeed, DONE = Succeed, CallSuc = Succeed
    }

    public enum RegisterState
    {
        /// <summary>
        /// Unknow is 0 and therefore the default when nothing has set the state.
        /// </summary>
        Unknow,
        Succeed,
        VeriCodeError,
        PhoneNumberHasRegistered
    }

    /// <summary>
    /// Used in <see cref="OnGetMyDesignWorks"/>
    /// </summary>
    public enum ShowMyWorkOption
    {
        /// <summary>
        /// The numbering starts at 1, so default(ShowMyWorkOption) is 0, which matches no named
        /// member. Both is 3, the same number as PublishedOnly | DraftOnly.
        /// </summary>
        PublishedOnly = 1,
        DraftOnly = 2,
        Both = 3
    }

    public enum PayType
    {
        /// <summary>
        /// The numbering starts at 1, so a zero value here is not a valid pay type.
        /// </summary>
        Alipay = 1,
        WXPay = 2,
        BankCardPay = 3,
    }

    public enum UserType
    {
        /// <summary>
        /// Unknown is 0, the default before a login or registration reports a type.
        /// </summary>
        Unknown,
        Consumer,
        DesignerOrMerchant
    }

    public enum Start3DSceneOption
    {
        /// <summary>
        /// Unknown is 0, so an unset option means none was chosen.
        /// </summary>
        Unknown,
        Start_DesignSet,
        Start_EmptyScene,
        Start_LoadToMyHome,
        Start_MyWorks,
    }

    public enum OrderStatus
    {
        /// <summary>
        /// The numbering starts at 1, so a value of 0 matches no status.
        /// </summary>
        PendingPayment = 1,
        Paid = 2,
        Refunded = 3
    }

    public enum Upload3DDataResult
    {
        /// <summary>
        /// Unknown is 0, so it is the default. The NotExist_ and NullJsonData members describe
        /// specific failures.
        /// </summary>
        Unknown,
        Succeed,
        NotExist_HouseAB,
        NotExist_ProductAB,
        NotExist_AB,
        NullJsonData
    }

    /// <summary>
    /// Show Friends' People Search Result
    /// </summary>
    public enum ShowFriendResult
    {
        /// <summary>
        /// Unknown is 0. Succeed is 1, and the other two members are separate non-success outcomes.
        /// </summary>
        Unknown,
        Succeed,
        NotEMchatUser,
        HasNoFriendsYet
    }

    public enum TypeMark
    {
        Model,
        SceneModel,
        PlayerController
    }

    /// <summary>
    /// This enum different types of choosing product
    /// </summary>
    public enum ProductShowOption
    {
        /// <summary>
        /// FromGameObject goes with the GameObject argument of On_ProductIndieShow_Requested, and
        /// FromProductId with its prodId string.
        /// </summary>
        FromGameObject,
        FromProductId
    }

    #region ----- OblaVelerverApi New Classes new Delegates -----

    /// <summary>
    /// As in the asset bundle callbacks, callFromWhichObj reaches the handler unchanged and must be
    /// cast back.
    /// </summary>
    public delegate void OnGetWorkGoodsTo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] products, object callFromWhichObj);
    public delegate void OnGetUserOrderInfo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbOrderInfo[] orderInfos);

    public delegate void OnGetWorkSpace(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomSpaceLite[] roomSpace);

    #endregion
}

namespace Oblavel.HomeBarNative
{
    #region ----- HomeBar and Native's interaction delegates

    public delegate void OnNativeCallBack_ComeBackFrom_DetailPage_Product(TbHomeBarNativeObj nativeObj, string productId);

    /// <summary>
    /// The outcome is in selectResult; a handler should check it before using emptySceneId.
    /// </summary>
    public delegate void OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence(TbHomeBarNativeObj nativeObj, 
                                                                                      object fromWhichObj, 
                                                                                      TbSelectEmptyHouseSequenceResult selectResult, 
                                                                                      string emptySceneId);

    /// <summary>
    /// Unlike the server callbacks, these native callbacks carry no RequestState or error and start
    /// with the TbHomeBarNativeObj instead.
    /// </summary>
    public delegate void OnNativeCallBack_Request3D_DesignSet(TbHomeBarNativeObj nativeObj,
                                                              string designSetId,
                                                              Start3DSceneOption sceneOption,
                                                              EditOption isEdit,
                                                              bool isHall);

    public delegate void OnNativeCallBack_Request3D_EmptyScene(TbHomeBarNativeObj nativeObj,
                                                               string emptySceneId);

    public delegate void OnNativeCallBack_Request3D_IndieShow(TbHomeBarNativeObj nativeObj,
                                                                string productId);

    public delegate void OnNativeCallBack_Request3D_ThemeToMyHome(TbHomeBarNativeObj nativeObj,
                                                                  string emptySceneId,
                                                                  string themeId);

    /// <summary>
    /// </summary>
    /// <param name="nativeObj"></param>
    /// <param name="isLogin">Indicate user has successfully log in or not</param>
    public delegate void OnNativeCallBack_ComeBackFrom_LoginView(TbHomeBarNativeObj nativeObj, bool isLogin);

    public delegate void OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene(TbHomeBarNativeObj nativeObj);

    public enum TbPageOrientationOption
    {
        Landscape = 0x00,
        Portrait = 0x01,
        /// <summary>
        /// Land and Port are aliases with the same values 0 and 1, so they compare equal to
        /// Landscape and Portrait.
        /// </summary>
        Land = Landscape, Port = Portrait
    }

    public enum TbSelectEmptyHouseSequenceResult
    {
        /// <summary>
        /// The numbering starts at 1, so 0 means neither success nor cancellation.
        /// </summary>
        Succeed = 0x01,
        UserCancelled = 0x02
    }

    /// <summary>
    /// Used in HomeBar-Native messaging
    /// </summary>
    public enum TbNativeCommand
    {
        /// <summary>
        /// The first six commands have explicit values from 0 to 5.
        /// </summary>
        Request3D_DesignSet = 0x00,
        Request3D_EmptyScene = 0x01,
        Request3D_IndieShow = 0x02,

        OnComeBackFrom_DetailPage_Product = 0x03,
        OnComeBackFrom_SelectEmptyHouseIdPageSequence = 0x04,
        OnComeBackFrom_WantQuickStartWithRandomEmptyScene = 0x05,

        /// <summary>
        /// The last three take the next implicit values: OnNativeRequest_QuitApp is 6,
        /// OnComeBackFrom_LogInView is 7 and Request3D_ThemeToMyHome is 8. Inserting a member above
        /// them shifts these numbers.
        /// </summary>
        OnNativeRequest_QuitApp,
        OnComeBackFrom_LogInView,
        Request3D_ThemeToMyHome
    }

    /// <summary>
    /// This tells wether we are in Unity context or NativeContext now
    /// </summary>
    public enum TbAppContext
    {
        /// <summary>
        /// Unity is 0, so the default context is Unity.
        /// </summary>
        Unity,
        Native
    }

    #endregion
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Declared inside UnityEngine.UI, so Button here resolves to UnityEngine.UI.Button without a
    /// using directive. The args parameter is untyped and needs a cast.
    /// </summary>
    public delegate void UnityUIClickEvent(Button sender, object args);
}

namespace UnityThreading
{
    /// <summary>
    /// System.Threading.Tasks is not imported, so Task is looked up through UnityThreading and the
    /// file's using directives.
    /// </summary>
    public delegate void TaskEndedEventHandler(Task sender);

    public enum TaskSortingSystem
    {
        /// <summary>
        /// NeverReorder is 0, so it is the default value.
        /// </summary>
        NeverReorder,
        ReorderWhenAdded,
        ReorderWhenExecuted
    }
}

namespace cyroria.com.Common
{
    public enum CompressionType
    {
        /// <summary>
        /// GZip is 0 and thus the default compression type.
        /// </summary>
        GZip,
        BZip2,
        Zip
    }
}
