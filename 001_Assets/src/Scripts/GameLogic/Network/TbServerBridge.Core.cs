// Core of the server bridge: the singleton, the session (set by app_login or by the native envelope), the request URL, the in-progress flags, paging state and the events.
using System;
using System.Text;
using UnityEngine;
using Oblavel.AssetBundleManager;
using Oblavel.HomeBarNative;

namespace Oblavel
{
    public partial class TbServerBridge : MonoBehaviour
    {
        /// <summary>
        /// Ten request names; each matches one prev/next pair of paging fields further down, such
        /// as ConstVal_GetDesignHot with prev_GetDesignHot and next_GetDesignHot.
        /// </summary>
        public const string ConstVal_GetGoodsListFromSupplier = "Tb_GetGoodsListFromSupplier";
        public const string ConstVal_GetCollectListFromSupplier = "Tb_GetCollectListFromSupplier";
        public const string ConstVal_GetCommentListFromSupplier = "Tb_GetCommentListFromSupplier";
        public const string ConstVal_GetBrandListFromSupplier = "Tb_GetBrandListFromSupplier";
        public const string ConstVal_GetSupplierList = "Tb_GetSupplierList";
        public const string ConstVal_GetABListFromCatId = "Tb_GetABListFromCatId";
        public const string ConstVal_GetDesignWorksStr = "Tb_GetDesignWorks";
        public const string ConstVal_GetMyDesignWorks = "Tb_GetMyDesignWorks";
        public const string ConstVal_GetDesignWeeklyNew = "Tb_GetDesignWeeklyNew";
        public const string ConstVal_GetDesignHot = "Tb_GetDesignHot";

        /// <summary>
        /// Prefix of every PlayerPrefs key the session values are kept under, e.g. the msg id is
        /// stored as PrefsKeyHead + "msgId"; changing it makes values stored earlier unreachable.
        /// </summary>
        private const string PrefsKeyHead = "telrorix1.0_";

        /// <summary>
        /// Filled lazily by Singleton; Unity's null check also treats a destroyed bridge as null,
        /// so the next access searches the scene again.
        /// </summary>
        private static TbServerBridge _singleton;

        public static TbServerBridge Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    // Stays null when no TbServerBridge is loaded, and the search repeats on each
                    // access until one is.
                    _singleton = FindObjectOfType<TbServerBridge>();
                }
                return _singleton;
            }
        }

        /// <summary>
        /// _msgId, _sessionId, _authCode, _UserId and _LoginCode are backed by PlayerPrefs through
        /// their Get_/Set_ pairs; _serverIp lives only in memory.
        /// </summary>
        private string _serverIp;
        private string _msgId;
        private string _sessionId;
        private string _authenKey;
        private string _authCode;
        private string _UserId;
        private string _LoginCode;
        private UserType _userType;
        private TbUserInfo _userInfo;
        /// <summary>
        /// Serialized so the scene can choose the UI type; NativeUI is the default when nothing is
        /// set.
        /// </summary>
        [SerializeField]
        private AppUIType _usingUIType = AppUIType.NativeUI;

        private bool _isNetworkOk;
        private bool _previouslyLogIn;
        private bool _isLocalEventsLoaded;
        private TbAssetsManager _tbassMan;
        private TbHomeBarNativeObj _tbNativeObj;
        private TestOnly_ForceAssetPlatform _forceAssetPlatform = TestOnly_ForceAssetPlatform.AUTO_SELECTED;
        private float _zipTimeOut = 30f;

        /// <summary>
        /// Request-in-progress flags, one field per name; as bool fields they all start false.
        /// </summary>
        private bool _AccountInfo_InP, _AddFavourDesign_InP, _AddFavourDesigner_InP, _AddGoodsComment_InP, _AddNewAddress_InP,
            _AddToCart_InP, _AddToOrder_InP, _CollectAddAndDelete_InP, _ConfirmOrder_InP, _DeleteMyDesignWork_InP,
            _DeleteUserAddress_InP, _DesignerDetail_InP, _DesignerDetail_NewA_InP, _EditUserAddress_InP, _EditUser_InP,
            _FavoriteDesignWorks_InP, _FavoriteDesigners_InP, _FindPassWord_InP, _GetABListFromCatId_InP, _GetABRelation_InP,
            _GetAptBuildingInBlock_InP, _GetArticleCategoryList_InP, _GetArticleDetail_InP, _GetArticle_InP, _GetBank_InP,
            _GetBlocks_InP, _GetBrandListFromSupplier_InP, _GetCaptCha_InP, _GetCollectCategories_InP, _GetCollectListFromSupplier_InP,
            _GetCollectState_InP, _GetCommentListFromSupplier_InP, _GetCommunityList_InP, _GetCommunity_InP, _GetDesignAssociatedGoodsList_InP,
            _GetDesignHot_InP, _GetDesignTypes_InP, _GetDesignWeeklyNew_InP, _GetDesignWorkDetail_InP, _GetDesignWorkPriceList_InP,
            _GetDesignWorkQueryList_InP, _GetDesignWorks_InP, _GetDesignerAssociatedWorks_InP, _GetGoodDetail_New_InP, _GetGoodsCategories_InP,
            _GetGoodsColor_InP, _GetGoodsDetail_InP, _GetGoodsListFromSupplier_InP, _GetGoodsMaterial_InP, _GetGoodsToList_InP,
            _GetHouseNumberList_InP, _GetHouseNumber_InP, _GetHouseRand_InP, _GetMattTexABCat_InP, _GetMyWorkNames_InP,
            _GetNewDesignWorkDetail_InP, _GetPayType_InP, _GetPromoCode_InP, _GetRegion_InP, _GetRoomImageTypes_InP,
            _GetRoomType_InP, _GetSpaceToGdCat_InP, _GetSupplierCategories_InP, _GetSupplierDetail_InP, _GetSupplierList_InP,
            _GetUserAddressDetail_InP, _GetUserAddressList_InP, _GetUserInfo_InP, _GetUserOrderInfo_InP, _GetUserOrderList_InP,
            _GetWorkGoodTo_InP, _IsUserRegister_InP, _MakeDesignWorkPublic_InP, _MyDesignWorks_InP, _PayLog_InP,
            _PayMoney_InP, _RegisterUser_InP, _RemovefavourDesign_InP, _RemovefavourDesigner_InP, _SearchWork_InP,
            _ShowFriends_InP, _StartServerBridge_InP, _Tb_GetAreaList_InP, _Update_DesignWork_Info_InP, _Upload3DSavedData_InP,
            _UserLogIn_InP, _UserLogOut_InP, _UserLogin_UsingMobile_InP, _VerifyUserMobile_InP, _VerifyUserPersonalId_InP,
            _getWorkSpace_InP, _GetCeShi, _PostCeShiPost, _PostAddCartPost;

        /// <summary>
        /// Paging state per paged list, the previous and next page values; as string fields they
        /// are null until assigned.
        /// </summary>
        private string prev_GetGoodsListFromSupplier, next_GetGoodsListFromSupplier;
        private string prev_GetCollectListFromSupplier, next_GetCollectListFromSupplier;
        private string prev_GetCommentListFromSupplier, next_GetCommentListFromSupplier;
        private string prev_GetBrandListFromSupplier, next_GetBrandListFromSupplier;
        private string prev_GetSupplierList, next_GetSupplierList;
        private string prev_GetABListFromCatId, next_GetABListFromCatId;
        private string getDesignWksPrev, getDesignWksNext;
        private string prev_GetMyDesignWorks, next_GetMyDesignWorks;
        private string prev_DesignWeeklyNew, next_DesignWeeklyNew;
        private string prev_GetDesignHot, next_GetDesignHot;

        /// <summary>
        /// Static events: subscribers hook them without an instance and must unhook, as
        /// CollectPanelManager does in OnDestroy, since the event keeps a reference to the
        /// handler's object and would still call into it after that object is destroyed.
        /// </summary>
        public static event OnAddCartPostData _OnAddCartPostData;
        public static event OnDeleteMyDesignWork _OnDeleteMyDesignWork;
        public static event OnGetPayType _OnGetPayType;
        public static event OnPayMoney _OnPayMoney;
        public static event OnShowFriendsReturn _OnShowFriendsReturn;
        public static event OnUpload3DSavedData _OnUpload3DSavedData;
        public static event OnAccountInfoReturn _onAccountInfoReturn;
        public static event OnAddFavourDesign _onAddFavourDesign;
        public static event OnAddFavourDesigner _onAddFavourDesigner;
        public static event OnAddGoodsComment _onAddGoodsComment;
        public static event OnAddNewAddressComplete _onAddNewAddressComplete;
        public static event OnAddToCart _onAddToCart;
        public static event OnAddToOrder _onAddToOrder;
        public static event OnCollectAddAndDelete _onCollectAddAndDelete;
        public static event OnConfirmOrderCompleted _onConfirmOrderCompleted;
        public static event OnDeleteFavourDesign _onDeleteFavourDesign;
        public static event OnDeleteFavourDesigner _onDeleteFavourDesigner;
        public static event OnDeleteUserAddress _onDeleteUserAddress;
        public static event OnEditAddressComplete _onEditAddressComplete;
        public static event OnEditUserCompleted _onEditUserCompleted;
        public static event OnFindPassword _onFindPassword;
        public static event OnGetABListFromCatId _onGetABListFromCatId;
        public static event OnGetABRelation _onGetABRelation;
        public static event OnGetAptBuildingInBlock _onGetAptBuildingInBlock;
        public static event OnGetAreaListReturn _onGetAreaListReturn;
        public static event OnGetArticle _onGetArticle;
        public static event OnGetArticleCategoryList _onGetArticleCategoryList;
        public static event OnGetArticleDetail _onGetArticleDetail;
        public static event OnGetBank _onGetBank;
        public static event OnGetBlocks _onGetBlocks;
        public static event OnGetBrandListFromSupplier _onGetBrandListFromSupplier;
        public static event OnGetCaptCha _onGetCaptCha;
        public static event OnGetCollectCategories _onGetCollectCategories;
        public static event OnGetCollectListFromSupplier _onGetCollectListFromSupplier;
        public static event OnGetCollectState _onGetCollectState;
        public static event OnGetCommentListFromSupplier _onGetCommentListFromSupplier;
        public static event OnGetCommunity _onGetCommunity;
        public static event OnGetCommunityList _onGetCommunityList;
        public static event OnGetDesignStyleListReturn _onGetDesignStyleListReturn;
        public static event OnGetDesignWorksDetailReturn _onGetDesignWorksDetailReturn;
        public static event OnGetDesignWorksHotReturn _onGetDesignWorksHotReturn;
        public static event OnGetDesignWorksReturn _onGetDesignWorksReturn;
        public static event OnGetDesignWorksWeeklyReturn _onGetDesignWorksWeeklyReturn;
        public static event OnGetDesignerAssociatedWorks _onGetDesignerAssociatedWorks;
        public static event OnGetDesignerDetail _onGetDesignerDetail;
        public static event OnGetDesignerDetail_NewA _onGetDesignerDetail_NewA;
        public static event OnGetFavourDesignWorksReturn _onGetFavourDesignWorksReturn;
        public static event OnGetFavourDesignersReturn _onGetFavourDesignersReturn;
        public static event OnGetGoodCategories _onGetGoodCategories;
        public static event OnGetGoodColor _onGetGoodColor;
        public static event OnGetGoodDetaill _onGetGoodDetaill;
        public static event OnGetGoodListFromSupplier _onGetGoodListFromSupplier;
        public static event OnGetGoodMaterial _onGetGoodMaterial;
        public static event OnGetGoodsListReturn _onGetGoodsListReturn;
        public static event OnGetGoodsToList _onGetGoodsToList;
        public static event OnGetHouseNumber _onGetHouseNumber;
        public static event OnGetHouseNumberList _onGetHouseNumberList;
        public static event OnGetHouseRand _onGetHouseRand;
        public static event OnGetMattTexABCat _onGetMattTexABCat;
        public static event OnGetMyDesignWorks _onGetMyDesignWorks;
        public static event OnGetMyWorkNames _onGetMyWorkNames;
        public static event OnGetNewDesignWorksDetailReturn _onGetNewDesignWorksDetailReturn;
        public static event OnGetPriceListReturn _onGetPriceListReturn;
        public static event OnGetPromoCode _onGetPromoCode;
        public static event OnGetQueryListReturn _onGetQueryListReturn;
        public static event OnGetRegion _onGetRegion;
        public static event OnGetRelationToABCategory _onGetRelationToABCategory;
        public static event OnGetRoomImageTypeListReturn _onGetRoomImageTypeListReturn;
        public static event OnGetRoomStyleListReturn _onGetRoomStyleListReturn;
        public static event OnGetSpaceToGdCat _onGetSpaceToGdCat;
        public static event OnGetSupplierCategories _onGetSupplierCategories;
        public static event OnGetSuppliersDetail _onGetSuppliersDetail;
        public static event OnGetSuppliersList _onGetSuppliersList;
        public static event OnGetUserAddressDetail _onGetUserAddressDetail;
        public static event OnGetUserAddressList _onGetUserAddressList;
        public static event OnGetUserInfoReturn _onGetUserInfoReturn;
        public static event OnGetUserOrderInfo _onGetUserOrderInfo;
        public static event OnGetUserOrderList _onGetUserOrderList;
        public static event OnGetWorkGoodsTo _onGetWorkGoodsTo;
        public static event OnGetWorkSpace _onGetWorkSpace;
        public static event OnGet_AB_Detail_Goods _onGet_AB_Detail_Goods;
        public static event OnGet_AB_Detail_Goods_Json _onGet_AB_Detail_Goods_Json;
        public static event OnGet_AB_Detail_HouseEmptyScene _onGet_AB_Detail_HouseEmptyScene;
        public static event OnGet_AB_Detail_HouseEmptyScene_Json _onGet_AB_Detail_HouseEmptyScene_Json;
        public static event OnGet_AB_Detail_MaterialOrTexture _onGet_AB_Detail_MaterialOrTexture;
        public static event OnGet_AB_Detail_MaterialOrTexture_Json _onGet_AB_Detail_MaterialOrTexture_Json;
        public static event OnGet_DesignWork_3DScene_Data _onGet_DesignWork_3DScene_Data;
        public static event OnGet_DesignWork_3DScene_Data_Json _onGet_DesignWork_3DScene_Data_Json;
        public static event OnIsUserRegisterReturn _onIsUserRegisterReturn;
        public static event OnLogInCompleted _onLogInCompleted;
        public static event OnLogOutCompleted _onLogOutCompleted;
        public static event OnMakeDesignWorkPublic _onMakeDesignWorkPublic;
        public static event OnPayLogReturn _onPayLogReturn;
        public static event OnRegisterUserReturn _onRegisterUserReturn;
        public static event OnSearchWorkReturn _onSearchWorkReturn;
        public static event OnServerBridge_NetworkBecameOk _onServerBridge_NetworkBecameOk;
        public static event OnServerBridge_NetworkNotOk _onServerBridge_NetworkNotOk;
        public static event OnStartServerBridgeCompleted _onStartServerBridgeCompleted;
        public static event OnUpdateDesignWorkInfo _onUpdateDesignWorkInfo;
        public static event OnUpdateDesignWork_ReadZip_Failed _onUpdateDesignWork_ReadZip_Failed;
        public static event OnUpdateDesignWork_WriteJson_Failed _onUpdateDesignWork_WriteJson_Failed;
        public static event OnUpdateDesignWork_WriteZip_TimeOut_Failed _onUpdateDesignWork_WriteZip_TimeOut_Failed;
        public static event OnVerifyUserIDReturn _onVerifyUserIDReturn;
        public static event OnVerifyUserMobileReturn _onVerifyUserMobileReturn;
        public static event On_Load3DScene_Requested _on_Load3DScene_Requested;
        public static event On_ProductIndieShow_Requested _on_ProductIndieShow_Requested;
        public static event On_ThereIsNoMorePage _on_ThereIsNoMorePage;

        /// <summary>
        /// Private setters; other code changes these flags through Set_IsServerBridgeInit and
        /// Set_IsUserLogIn.
        /// </summary>
        public bool P_IsServerBridgeInit { get; private set; }

        /// <summary>
        /// ClearLocalUserDataAfterLogOut leaves this flag alone, so logging out has to clear it
        /// separately through Set_IsUserLogIn.
        /// </summary>
        public bool P_IsUserLogIn { get; private set; }

        /// <summary>
        /// Holds default(DateTime) until assigned.
        /// </summary>
        public DateTime P_ConnectAtTime { get; private set; }

        /// <summary>
        /// Set_UserType changes the user type, and ClearLocalUserDataAfterLogOut resets it to
        /// Unknown.
        /// </summary>
        public UserType P_UserType { get { return _userType; } }

        public AppUIType P_UsingUIType { get { return _usingUIType; } }

        public TbUserInfo P_userInfo { get { return _userInfo; } }

        public bool AutoLogin { get; set; }

        /// <summary>
        /// Always UTF-8, whatever the platform.
        /// </summary>
        public Encoding UsingEncoding { get { return Encoding.UTF8; } }

        public string ServerIp { get { return "http://" + _serverIp; } }

        public string ServerAddress { get { return ServerIp + "/api/"; } }

        /// <summary>
        /// Reads the fields as they stand, without the PlayerPrefs fallback of the Get_ methods, so
        /// stored values reach the URL only after a Get_ or Set_ call has loaded them; a null field
        /// adds nothing after its '='.
        /// </summary>
        public string RequiredParams
        {
            get { return "&msgid=" + _msgId + "&session_id=" + _sessionId + "&authCode=" + _authCode; }
        }

        public string DoApi(string act)
        {
            return "?act=" + act;
        }

        public string FormRequiredBaseUrl(string act)
        {
            return ServerAddress + DoApi(act) + RequiredParams;
        }

        /// <summary>
        /// Plain setters; they change no stored value and raise no event.
        /// </summary>
        public void Set_IsServerBridgeInit(bool isInit)
        {
            P_IsServerBridgeInit = isInit;
        }

        public void Set_IsUserLogIn(bool isLogIn)
        {
            P_IsUserLogIn = isLogIn;
        }

        public void Set_UserType(UserType userType)
        {
            _userType = userType;
        }

        public string Get_ServerIp()
        {
            return _serverIp;
        }

        /// <summary>
        /// Kept in memory only, so it has to be set again in each run before any URL is built.
        /// </summary>
        public void Set_ServerIp(string serverIp)
        {
            _serverIp = serverIp;
        }

        /// <summary>
        /// Memory comes first, then PlayerPrefs when the field is null or empty; the same holds for
        /// each Get_ method below.
        /// </summary>
        public string Get_MsgId()
        {
            return LoadIfEmpty(ref _msgId, "msgId");
        }

        /// <summary>
        /// Writes memory and PlayerPrefs together, so Get_MsgId returns the value in the next run
        /// as well.
        /// </summary>
        public void Set_MsgId(string msgId)
        {
            Keep(ref _msgId, "msgId", msgId);
        }

        public string Get_SessionId()
        {
            return LoadIfEmpty(ref _sessionId, "sessionId");
        }

        public void Set_SessionId(string sessionId)
        {
            Keep(ref _sessionId, "sessionId", sessionId);
        }

        public string Get_AuthCode()
        {
            return LoadIfEmpty(ref _authCode, "authCode");
        }

        public void Set_AuthCode(string authCode)
        {
            Keep(ref _authCode, "authCode", authCode);
        }

        public string Get_UserId()
        {
            return LoadIfEmpty(ref _UserId, "userId");
        }

        public void Set_UserId(string userId)
        {
            Keep(ref _UserId, "userId", userId);
        }

        public string Get_LoginCode()
        {
            return LoadIfEmpty(ref _LoginCode, "loginCode");
        }

        public void Set_LoginCode(string loginCode)
        {
            Keep(ref _LoginCode, "loginCode", loginCode);
        }

        /// <summary>
        /// PlayerPrefs.GetString gives "" for a missing key, so the result is never null once this
        /// runs; an empty value is read from PlayerPrefs again on every call.
        /// </summary>
        private static string LoadIfEmpty(ref string field, string key)
        {
            if (string.IsNullOrEmpty(field))
            {
                field = PlayerPrefs.GetString(PrefsKeyHead + key);
            }
            return field;
        }

        /// <summary>
        /// Updates the field and the stored copy in one step; PlayerPrefs writes to disk on a
        /// normal quit or on an explicit PlayerPrefs.Save, and Save is not called here.
        /// </summary>
        private static void Keep(ref string field, string key, string value)
        {
            field = value;
            PlayerPrefs.SetString(PrefsKeyHead + key, value);
        }

        /// <summary>
        /// Forgets the user's info and type and stores an empty user id and login code, so
        /// Get_UserId and Get_LoginCode return "" afterwards; msg id, session id and auth code are
        /// left as they were.
        /// </summary>
        private void ClearLocalUserDataAfterLogOut()
        {
            _userInfo = null;
            _userType = UserType.Unknown;
            // These go through the setters, so the empty values also replace the stored ones, and
            // LoadIfEmpty cannot bring the old ones back.
            Set_UserId(string.Empty);
            Set_LoginCode(string.Empty);
        }
    }
}
