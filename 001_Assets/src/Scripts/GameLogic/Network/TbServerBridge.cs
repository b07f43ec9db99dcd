/*
 * Connects the Unity client to its HTTP backend: this part of the class covers the MonoBehaviour
 * lifecycle, the app_login handshake, a keep-alive ping and two account requests. Awake stores the
 * singleton and helper objects. Start runs Initialize, which subscribes the class's own handler
 * methods to its result events and then posts app_login. The login reply supplies the session id,
 * auth key and message id that later requests carry. The two account requests follow one pattern:
 * a public entry checks that login is done and that no call of the same kind is being set up, a
 * private method builds the URL and body and sends it with BestHTTP, and the callback maps the
 * JSON error field through TbAbsoluteData and raises the matching event with a RequestState.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Oblavel;
using com.welvilin;
using Effect;
using Oblavel.AssetBundleManager;
using Oblavel.HomeBarNative;
using Oblavel.UI;
using BestHTTP;
using SimpleJSON;

// ReSharper disable once CheckNamespace
namespace Oblavel
{
	public partial class TbServerBridge : MonoBehaviour
	{
		#region 非静态方法与属性

		/// <summary>
		/// Exposes the TbHomeBarNativeObj singleton captured in Awake, so it is only meaningful
		/// once Awake has run.
		/// </summary>
		public TbHomeBarNativeObj P_TbNativeObj { get { return _tbNativeObj; } }

		/// <summary>
		/// Concatenates ServerIp, the page path and the id with no escaping; for id "42" the result
		/// is "{ServerIp}/designer.php?user_id=42", so an id containing &amp; or spaces reaches the
		/// URL unchanged.
		/// </summary>
		public string Tb_GetShareLink_For_Designer(string designerId)
		{
			return string.Format("{0}{1}{2}", ServerIp, "/designer.php?user_id=", designerId);
		}

		public string Tb_GetShareLink_For_DesigneWork(string designWorkId)
		{
			return string.Format("{0}{1}{2}", ServerIp, "/work_show.php?work_id=", designWorkId);
		}
		
		/// <summary>
		/// Only forwards the request to whoever subscribed to _on_Load3DScene_Requested; with no
		/// subscriber nothing loads and only the log line is written. The channel defaults to 0 and
		/// isHall to false.
		/// </summary>
		public void TbCommand_To_Load_Scene(string designWorkIdOrEmptySceneId, Start3DSceneOption sceneOption, EditOption editOpt, int startingChannel = 0, Boolean isHall = false )
		{
			Debug.LogError("Fuck designWorkIdOrEmptySceneId: " + designWorkIdOrEmptySceneId + "马上进入场景" + _on_Load3DScene_Requested + "   ?");
			if (_on_Load3DScene_Requested != null)
			{
				_on_Load3DScene_Requested.Invoke(designWorkIdOrEmptySceneId, sceneOption, editOpt, startingChannel, isHall);
			}
		}
		
		/// <summary>
		/// Same relay pattern as scene loading: with no subscriber to
		/// _on_ProductIndieShow_Requested the call does nothing.
		/// </summary>
		public void TbCommand_To_IndieShowProduct(ProductShowOption showOption, GameObject go, String prodId)
		{
			if (_on_ProductIndieShow_Requested != null)
			{
				_on_ProductIndieShow_Requested.Invoke(showOption, go, prodId);
			}
		}

		/// <summary>
		/// Starts a form carrying the four session fields that IStartServerBridge fills from the
		/// app_login reply, so a form built before login finishes carries whatever those fields
		/// held before.
		/// </summary>
		private WWWForm StartPostForm(string apiCall)
		{
			WWWForm retForm = new WWWForm();
			retForm.AddField("act", apiCall, UsingEncoding);
			retForm.AddField("msgid", _msgId, UsingEncoding);
			retForm.AddField("session_id", _sessionId, UsingEncoding);
			retForm.AddField("authCode", _authCode, UsingEncoding);
			return retForm;
		}

		/// <summary>
		/// Turns each pair into "&amp;key=value" and appends them in enumeration order, so
		/// ("mobile","123") gives "&amp;mobile=123" and an empty dictionary gives an empty string.
		/// Values are not escaped here, which is why callers such as IVerifyUserMobile escape them
		/// first.
		/// </summary>
		private string MakeParamsString(Dictionary<string, string> pairs)
		{
			StringBuilder retStr = new StringBuilder();
			foreach (KeyValuePair<string, string> p in pairs)
			{
				retStr.Append(String.Format("&{0}={1}", p.Key, p.Value));
			}

			return retStr.ToString();
		}

		/// <summary>
		/// Params overload of the dictionary version with the same "&amp;key=value" output; calling
		/// it with no pairs returns an empty string.
		/// </summary>
		private string MakeParamsString(params KeyValuePair<string, string>[] pairs)
		{
			StringBuilder retStr = new StringBuilder();
			foreach (KeyValuePair<string, string> p in pairs)
			{
				retStr.Append(String.Format("&{0}={1}", p.Key, p.Value));
			}
			
			return retStr.ToString();
		}

		private string WWWReturnData(WWW wObj)
		{
			return wObj.text;
		}

		/// <summary>
		/// Sent to the server as SERIAL_NO in the app_login body.
		/// </summary>
		public string UniqueId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public string CurrentPlatform()
		{
			return SystemInfo.deviceModel;
		}

		public string CurrentOsVersion()
		{
			return SystemInfo.operatingSystem;
		}

		/// <summary>
		/// The custom format drops trailing zeros, so 326.0 becomes "326" and 441.5 becomes
		/// "441.5". A dpi of 0, which Unity reports when it cannot tell, formats as an empty string
		/// because every digit placeholder is optional.
		/// </summary>
		private string CurrentDisplayDpi()
		{
			return string.Format("{0:#####.##}", Screen.dpi);
		}

		private string AppVersion()
		{
			return Application.version;
		}
		
		/// <summary>
		/// Order matters: RegisterEvents must run before Tb_StartServerBridge because the login
		/// callback raises _onStartServerBridgeCompleted without a null check. The early return
		/// keeps a second call from re-registering or re-sending login once the bridge is up.
		/// </summary>
		private void Initialize()
		{
			if (P_IsServerBridgeInit)
			{
				return;
			}
			Set_IsNetworkOk(true);
			Application.targetFrameRate = 60;
			RegisterEvents();
			Tb_StartServerBridge();
		}
		
		/// <summary>
		/// Only unsubscribes handlers and clears the init flag; requests already sent are left to
		/// complete on their own.
		/// </summary>
		private void ShutDown()
		{
			if (!P_IsServerBridgeInit)
			{
				return;
			}
			UnRegisterEvents();
			P_IsServerBridgeInit = false;
		}
		/// <summary>
		/// The _isLocalEventsLoaded guard stops a second call from subscribing every handler twice,
		/// which would make each handler run twice per event.
		/// </summary>
		private void RegisterEvents()
		{
			if (_isLocalEventsLoaded)
			{
				return;
			}
			_onStartServerBridgeCompleted	+= onStartServerBridgeCompleted;

			_onIsUserRegisterReturn			+= onIsUserRegisterReturn;
			_onVerifyUserMobileReturn		+= onVerifyUserMobileReturn;
			_onVerifyUserIDReturn			+= onVerifyUserIdReturn;
			_onFindPassword					+= onFindPassword;
			_onRegisterUserReturn			+= onRegisterUserReturn;
			_onEditUserCompleted			+= onEditUserCompleted;
			_onGetUserInfoReturn			+= onGetUserInfoReturn;
			_onGetBank						+= onGetBank;
			_OnGetPayType					+= onGetPayType;
			_OnPayMoney						+= onPayMoney;
			_OnShowFriendsReturn			+= onShowFriendsReturn;
			_onGetPromoCode					+= onGetPromoCode;
			_onGetRegion					+= onGetRegion;
			_onGetCommunity					+= onGetCommunity;
			_onGetBlocks					+= onGetBlocks;
			_onGetAptBuildingInBlock		+= onGetAptBuildingInBlock;
			_onGetHouseNumber				+= onGetHouseNumber;
			_onGetCommunityList				+= onGetCommunityList;
			_onGetHouseNumberList			+= onGetHouseNumberList;
			_onLogInCompleted				+= onLogInCompleted;
			_onLogOutCompleted				+= onLogOutCompleted;
			_onGetCaptCha					+= OnGetCaptCha;
			_onGetUserOrderList				+= onGetUserOrderList;
			_OnDeleteMyDesignWork			+= onDeleteMyDesignWork;
			_onAddToCart					+= onAddToCart;
			_onAddToOrder					+= onAddToOrder;
			_onConfirmOrderCompleted		+= onConfirmOrderCompleted;
			_onGetUserOrderInfo				+= OnGetUserOrderInfo;
			_onAccountInfoReturn			+= onAccountInfoReturn;
			_onPayLogReturn					+= onPayLogReturn;
			_onAddFavourDesign				+= onAddFavourDesign;
			_onGetFavourDesignWorksReturn	+= onGetFavourDesignWorksReturn;
			_onDeleteFavourDesign			+= onDeleteFavourDesign;
			_onAddFavourDesigner			+= onAddFavourDesigner;
			_onGetFavourDesignersReturn		+= onGetFavourDesignersReturn;
			_onDeleteFavourDesigner			+= onDeleteFavourDesigner;
			_onGetDesignerDetail_NewA		+= onGetDesignerDetailNewA;
			_onGetDesignWorksReturn			+= onGetDesignWorksReturn;
			_onGetMyDesignWorks				+= onGetMyDesignWorks;
			_onGetDesignWorksWeeklyReturn	+= onGetDesignWorksWeeklyReturn;
			_onGetDesignWorksHotReturn		+= onGetDesignWorksHotReturn;
			_onMakeDesignWorkPublic			+= onMakeDesignWorkPublic;
			_onGetDesignWorksDetailReturn	+= onGetDesignWorksDetailReturn;
			_onGetNewDesignWorksDetailReturn+= onGetNewDesignWorksDetailReturn;
			_onGetWorkGoodsTo				+= onGetWorkGoodsTo;
			_onSearchWorkReturn				+= onSearchWorkReturn;
			_onGetWorkSpace					+= onGetWorkSpace;
			_onGetDesignStyleListReturn		+= onGetDesignStyleListReturn;
			_onGetRoomStyleListReturn		+= onGetRoomStyleListReturn;
			_onGetRoomImageTypeListReturn	+= onGetRoomImageTypeListReturn;
			_onGetAreaListReturn			+= onGetAreaListReturn;
			_onGetPriceListReturn			+= onGetPriceListReturn;
			_onGetQueryListReturn			+= onGetQueryListReturn;
			_onGetGoodsListReturn			+= onGetGoodsListReturn;
			_OnUpload3DSavedData			+= onUpload3DSavedData;
			_OnAddCartPostData				+= onAddCartPostData;
			_onGetCollectState				+= onGetCollectState;
			_onGetHouseRand					+= onGetHouseRand;
			_onGetGoodsToList				+= onGetGoodsToList;
			_onUpdateDesignWorkInfo			+= onUpdateDesignWorkInfo;
			_onGetDesignerDetail			+= onGetDesignerDetail;
			_onGetDesignerAssociatedWorks	+= onGetDesignerAssociatedWorks;
			_onGetGoodListFromSupplier		+= onGetGoodListFromSupplier;
			_onGetCollectListFromSupplier	+= onGetCollectListFromSupplier;
			_onGetBrandListFromSupplier		+= onGetBrandListFromSupplier;
			_onAddGoodsComment				+= onAddGoodsComment;
			_onGetCommentListFromSupplier	+= onGetCommentListFromSupplier;
			_onGetABListFromCatId			+= onGetAbListFromCatId;
			_onGetGoodCategories			+= onGetGoodCategories;
			_onGetCollectCategories			+= onGetCollectCategories;
			_onGetSupplierCategories		+= onGetSupplierCategories;
			_onCollectAddAndDelete			+= onCollectAddAndDelete;
			_onGetSpaceToGdCat				+= onGetSpaceToGdCat;
			_onGetMattTexABCat				+= onGetMattTexAbCat;
			_onGetRelationToABCategory		+= onGetRelationToAbCategory;
			_onGetABRelation				+= onGetAbRelation;
			_onGetGoodDetaill				+= onGetGoodDetaill;
			_onGetGoodColor					+= onGetGoodColor;
			_onGetGoodMaterial				+= onGetGoodMaterial;
			_onGetSuppliersList				+= onGetSuppliersList;
			_onGetSuppliersDetail			+= onGetSuppliersDetail;
			_onGetUserAddressList			+= onGetUserAddressList;
			_onGetUserAddressDetail			+= onGetUserAddressDetail;
			_onDeleteUserAddress			+= onDeleteUserAddress;
			_onAddNewAddressComplete		+= onAddNewAddressComplete;
			_onEditAddressComplete			+= onEditAddressComplete;
			_onGetArticleCategoryList		+= onGetArticleCategoryList;
			_onGetArticle					+= onGetArticle;
			_onGetArticleDetail				+= onGetArticleDetail;
			
			//error
			_on_ThereIsNoMorePage			+= OnOnThereIsNoMorePage;
			
			// Set only after all subscriptions, so UnRegisterEvents knows there is something to
			// remove.
			_isLocalEventsLoaded = true;
		}
		
		/// <summary>
		/// Runs connetHeard on frames 900, 1800 and so on; at the 60 fps target set in Initialize
		/// that is roughly every 15 seconds, and less often when the frame rate drops.
		/// </summary>
		void Update()
		{
			//heard
			if (Time.frameCount%900 == 0)
			{
				connetHeard();
			}
		}
		//被动防止session死亡。
		void connetHeard()
		{
			// No session exists before login completes, so the ping is skipped until then.
			if (!P_IsServerBridgeInit)
			{
				return;
			}
			// A plain GET on connect_session keeps the server session alive between other calls.
			string url = FormRequiredBaseUrl("connect_session");
			HTTPRequest request = new HTTPRequest(new System.Uri(url), HTTPMethods.Get, (req, res) =>
				{
					if (res != null && res.IsSuccess)
					{
						string received = res.DataAsText;
						JSONNode jsonVer = JSONNode.Parse(received);
						string isConnected = jsonVer["result"].Value;
						// Any value other than "1" is only logged; a failed or missing response is
						// ignored, and no event is raised either way.
						if (isConnected != "1")
						{
							Debug.LogError("session 过期！");
						}
					}
				});
			request.Send();
		}

		
		/// <summary>
		/// Must mirror RegisterEvents handler for handler, or a removed pairing leaves a
		/// subscription behind after ShutDown.
		/// </summary>
		private void UnRegisterEvents()
		{
			if (!_isLocalEventsLoaded)
			{
				return;
			}
			_onStartServerBridgeCompleted	-= onStartServerBridgeCompleted;

			_onIsUserRegisterReturn			-= onIsUserRegisterReturn;
			_onVerifyUserMobileReturn		-= onVerifyUserMobileReturn;
			_onVerifyUserIDReturn			-= onVerifyUserIdReturn;
			_onFindPassword					-= onFindPassword;
			_onRegisterUserReturn			-= onRegisterUserReturn;
			_onEditUserCompleted			-= onEditUserCompleted;
			_onGetUserInfoReturn			-= onGetUserInfoReturn;
			_onGetBank						-= onGetBank;
			_OnGetPayType					-= onGetPayType;
			_OnPayMoney						-= onPayMoney;
			_OnShowFriendsReturn			-= onShowFriendsReturn;
			_onGetPromoCode					-= onGetPromoCode;
			_onGetRegion					-= onGetRegion;
			_onGetCommunity					-= onGetCommunity;
			_onGetBlocks					-= onGetBlocks;
			_onGetAptBuildingInBlock		-= onGetAptBuildingInBlock;
			_onGetHouseNumber				-= onGetHouseNumber;
			_onGetCommunityList				-= onGetCommunityList;
			_onGetHouseNumberList			-= onGetHouseNumberList;
			_onLogInCompleted				-= onLogInCompleted;
			_onLogOutCompleted				-= onLogOutCompleted;
			_onGetCaptCha					-= OnGetCaptCha;
			_onGetUserOrderList				-= onGetUserOrderList;
			_OnDeleteMyDesignWork			-= onDeleteMyDesignWork;
			_onAddToCart					-= onAddToCart;
			_onAddToOrder					-= onAddToOrder;
			_onConfirmOrderCompleted		-= onConfirmOrderCompleted;
			_onGetUserOrderInfo				-= OnGetUserOrderInfo;
			_onAccountInfoReturn			-= onAccountInfoReturn;
			_onPayLogReturn					-= onPayLogReturn;
			_onAddFavourDesign				-= onAddFavourDesign;
			_onGetFavourDesignWorksReturn	-= onGetFavourDesignWorksReturn;
			_onDeleteFavourDesign			-= onDeleteFavourDesign;
			_onAddFavourDesigner			-= onAddFavourDesigner;
			_onGetFavourDesignersReturn		-= onGetFavourDesignersReturn;
			_onDeleteFavourDesigner			-= onDeleteFavourDesigner;
			_onGetDesignerDetail_NewA		-= onGetDesignerDetailNewA;
			_onGetDesignWorksReturn			-= onGetDesignWorksReturn;
			_onGetMyDesignWorks				-= onGetMyDesignWorks;
			_onGetDesignWorksWeeklyReturn	-= onGetDesignWorksWeeklyReturn;
			_onGetDesignWorksHotReturn		-= onGetDesignWorksHotReturn;
			_onMakeDesignWorkPublic			-= onMakeDesignWorkPublic;
			_onGetDesignWorksDetailReturn	-= onGetDesignWorksDetailReturn;
			_onGetNewDesignWorksDetailReturn-= onGetNewDesignWorksDetailReturn;
			_onGetWorkGoodsTo				-= onGetWorkGoodsTo;
			_onSearchWorkReturn				-= onSearchWorkReturn;
			_onGetWorkSpace					-= onGetWorkSpace;
			_onGetDesignStyleListReturn		-= onGetDesignStyleListReturn;
			_onGetRoomStyleListReturn		-= onGetRoomStyleListReturn;
			_onGetRoomImageTypeListReturn	-= onGetRoomImageTypeListReturn;
			_onGetAreaListReturn			-= onGetAreaListReturn;
			_onGetPriceListReturn			-= onGetPriceListReturn;
			_onGetQueryListReturn			-= onGetQueryListReturn;
			_onGetGoodsListReturn			-= onGetGoodsListReturn;
			_OnUpload3DSavedData			-= onUpload3DSavedData;
			_OnAddCartPostData				-= onAddCartPostData;
			_onGetCollectState				-= onGetCollectState;
			_onGetHouseRand					-= onGetHouseRand;
			_onGetGoodsToList				-= onGetGoodsToList;
			_onUpdateDesignWorkInfo			-= onUpdateDesignWorkInfo;
			_onGetDesignerDetail			-= onGetDesignerDetail;
			_onGetDesignerAssociatedWorks	-= onGetDesignerAssociatedWorks;
			_onGetGoodListFromSupplier		-= onGetGoodListFromSupplier;
			_onGetCollectListFromSupplier	-= onGetCollectListFromSupplier;
			_onGetBrandListFromSupplier		-= onGetBrandListFromSupplier;
			_onAddGoodsComment				-= onAddGoodsComment;
			_onGetCommentListFromSupplier	-= onGetCommentListFromSupplier;
			_onGetABListFromCatId			-= onGetAbListFromCatId;
			_onGetGoodCategories			-= onGetGoodCategories;
			_onGetCollectCategories			-= onGetCollectCategories;
			_onGetSupplierCategories		-= onGetSupplierCategories;
			_onCollectAddAndDelete			-= onCollectAddAndDelete;
			_onGetSpaceToGdCat				-= onGetSpaceToGdCat;
			_onGetMattTexABCat				-= onGetMattTexAbCat;
			_onGetRelationToABCategory		-= onGetRelationToAbCategory;
			_onGetABRelation				-= onGetAbRelation;
			_onGetGoodDetaill				-= onGetGoodDetaill;
			_onGetGoodColor					-= onGetGoodColor;
			_onGetGoodMaterial				-= onGetGoodMaterial;
			_onGetSuppliersList				-= onGetSuppliersList;
			_onGetSuppliersDetail			-= onGetSuppliersDetail;
			_onGetUserAddressList			-= onGetUserAddressList;
			_onGetUserAddressDetail			-= onGetUserAddressDetail;
			_onDeleteUserAddress			-= onDeleteUserAddress;
			_onAddNewAddressComplete		-= onAddNewAddressComplete;
			_onEditAddressComplete			-= onEditAddressComplete;
			_onGetArticleCategoryList		-= onGetArticleCategoryList;
			_onGetArticle					-= onGetArticle;
			_onGetArticleDetail				-= onGetArticleDetail;
		
			//error
			_on_ThereIsNoMorePage			-= OnOnThereIsNoMorePage;
			
			_isLocalEventsLoaded = false;
		}

		/// <summary>
		/// Records this instance as the singleton and takes the asset-manager and native-object
		/// singletons before any Start method runs.
		/// </summary>
		private void Awake()
		{
			_singleton = this;
			_tbassMan = TbAssetsManager.Singleton;
			_tbNativeObj = TbHomeBarNativeObj.Singleton;
		}

		/// <summary>
		/// Starting in Start rather than Awake lets other objects finish their own Awake before the
		/// login request goes out.
		/// </summary>
		private void Start()
		{
			Initialize();
		}

		private void OnDestroy()
		{
			ShutDown();
		}

		/// <summary>
		/// HTTPManager.Setup prepares BestHTTP before the first request; the guard skips both steps
		/// if login already succeeded.
		/// </summary>
		public void Tb_StartServerBridge()
		{
			if (P_IsServerBridgeInit)
			{
				return;
			}
			HTTPManager.Setup ();
			IStartServerBridge();
		}

		/// <summary>
		/// Posts device details as JSON to app_login. On success it stores the session credentials,
		/// persists them in PlayerPrefs, records the server time and sets P_IsServerBridgeInit,
		/// which every account request checks before sending.
		/// </summary>
		private void IStartServerBridge()
		{
			if (P_IsServerBridgeInit)
			{
				return;
			}

			// Blocks re-entry while this method is building and sending the request.
			if (_StartServerBridge_InP)
			{
				return;
			}
			_StartServerBridge_InP = true;

			string apiUrl = ServerAddress + DoApi("app_login");
			Dictionary<string, string> postHeader = new Dictionary<string, string> {{"Content-Type", "application/json"}};
			
			JSONClass jsonVer = new JSONClass();
			jsonVer.Add("OS", CurrentPlatform());
			jsonVer.Add("OS_VERSION", CurrentOsVersion());
			jsonVer.Add("OS_DPI", CurrentDisplayDpi());
			jsonVer.Add("APP_VERSION", AppVersion());
			jsonVer.Add("SERIAL_NO", UniqueId());
			
			// The JSON text is sent as raw UTF-8 bytes in the body, matching the Content-Type
			// header added below.
			byte[] postJson = Encoding.UTF8.GetBytes(jsonVer.ToString().ToCharArray());

			HTTPRequest request = new HTTPRequest(new System.Uri(apiUrl), HTTPMethods.Post, (req, res) =>
			{
				if(res != null && res.IsSuccess)
				{
					string received = res.DataAsText;
					JSONNode jSonRecv = JSONNode.Parse(received);
					try {
						
						string retMsg = jSonRecv ["error"].Value;
						// The server's error string is mapped to an ErrType; only ErrType.None
						// counts as success.
						TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError (retMsg);
						
						if (tbErr == TbAbsoluteData.ErrType.None) {
							JSONNode resultNode = jSonRecv ["result"];
							
							_sessionId = resultNode ["session_id"].Value;
							_authenKey = resultNode ["authKey"].Value;
							_msgId = resultNode ["msgId"].Value;
							// authCode is an MD5 value from TbUtils.MakeMd5_Mod over msgId
							// followed by authKey; StartPostForm sends it together with the
							// message id.
							_authCode = TbUtils.MakeMd5_Mod (_msgId + _authenKey);
							
							// The four credentials are saved under fixed PlayerPrefs keys so they
							// outlive the running session.
							PlayerPrefs.SetString ("telrorix1.0_sessionId", _sessionId);
							PlayerPrefs.SetString ("telrorix1.0_authenKey", _authenKey);
							PlayerPrefs.SetString ("telrorix1.0_msgId", _msgId);
							PlayerPrefs.SetString ("telrorix1.0_authCode", _authCode);
							
							// 拿到链接成功时间！连接成功SERVER时间
							string connectTime = resultNode ["time"].Value;
							// Converts the server's "time" field through TbUtils.GetTime to record
							// when the connection was made.
							P_ConnectAtTime = TbUtils.GetTime (connectTime);
							Debug.Log (P_ConnectAtTime);
							P_IsServerBridgeInit = true;
							
							const string letMsg = "app_login : Return Json Success";
							// The init flag is already true here, so listeners get true as the
							// last argument.
							_onStartServerBridgeCompleted (RequestState.Succeed, tbErr, letMsg, P_IsServerBridgeInit);

						} else {
							Debug.LogError ("没有网络result" + received); 
							string letMsg = "app_login : Server Return Error Code: " + tbErr;
							// A reply that arrived but carries an error code still reports
							// RequestState.Succeed. The ErrType tells listeners what went wrong,
							// and the init flag stays false.
							_onStartServerBridgeCompleted (RequestState.Succeed, tbErr, letMsg, P_IsServerBridgeInit);
						}
					} catch (Exception e) {
						// received data parse error
						string letMsg = "app_login parse return json error: " + e.Message;
						// An exception while reading fields reports RetValParseError with
						// ErrType.Ignored.
						_onStartServerBridgeCompleted (RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, letMsg, P_IsServerBridgeInit);
					}
				}
				else
				{
					// received webrequest Error
					Debug.LogError("链接超时！重新连接" + apiUrl);
					// On a transport failure the same request object is sent again instead of
					// raising the completion event, so listeners hear nothing until a reply
					// finally arrives.
					req.Send();
				}

			});
			foreach (KeyValuePair<string, string> header in postHeader)
				request.AddHeader(header.Key, header.Value);
			request.RawData = postJson;
			request.Send ();
			
			// Cleared right after Send, so the flag covers only the synchronous setup above and
			// not the time until the reply arrives.
			_StartServerBridge_InP = false;
		}

		/// <summary>
		/// Only clears P_IsServerBridgeInit, which makes the account requests return early. It
		/// refuses while a login is being set up and leaves event subscriptions in place.
		/// </summary>
		public void Tb_StopServerBridge()
		{
			if (!P_IsServerBridgeInit)
			{
				return;
			}

			if (_StartServerBridge_InP)
			{
				return;
			}
			P_IsServerBridgeInit = false;
		}
		
		/// <summary>
		/// The public entry checks login state and the in-progress flag before delegating;
		/// IisUserRegister repeats both checks so it stays guarded on its own.
		/// </summary>
		public void Tb_IsUserRegister(string celNumber)
		{
			if (!P_IsServerBridgeInit)
			{
				return;
			}

			if (_IsUserRegister_InP)
			{
				return;
			}

			IisUserRegister(celNumber);
		}

		/// <summary>
		/// Posts {"mobile": number} to is_register and raises _onIsUserRegisterReturn with whether
		/// the number is registered and, when the server sends it, the user type.
		/// </summary>
		private void IisUserRegister(string celNumber)
		{
			if (!P_IsServerBridgeInit)
			{
				return;
			}

			if (_IsUserRegister_InP)
			{
				return;
			}

			_IsUserRegister_InP = true;
			string apiUrl = FormRequiredBaseUrl("is_register");
			Dictionary<string, string> postHeader = new Dictionary<string, string> {{"Content-Type", "application/json"}};
		
			JSONClass jsonVer = new JSONClass();
			jsonVer.Add("mobile", celNumber);
			byte[] postJson = Encoding.UTF8.GetBytes(jsonVer.ToString().ToCharArray());

			HTTPRequest request = new HTTPRequest(new System.Uri(apiUrl), HTTPMethods.Post, (req, res) => 
				{
					if (res != null && res.IsSuccess) 
					{
						string received = res.DataAsText;
						JSONNode jSonRecv = JSONNode.Parse (received);
						try {
							string retMsg = jSonRecv ["error"].Value;
							TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError (retMsg);
							
							if (tbErr == TbAbsoluteData.ErrType.None) {
								JSONNode resultNode = jSonRecv ["result"];
								
								// Here the flag sits inside the result object (result.result),
								// unlike sms_auth where "result" is read from the top level; 1
								// means registered and any other value means not.
								bool result = resultNode ["result"].AsInt == 1;
								UserType uType = UserType.Unknown;
								
								var user_type = resultNode ["user_type"];
								// When user_type is absent the type stays UserType.Unknown;
								// otherwise its integer value is cast straight to UserType.
								if (user_type != null) {
									uType = (UserType)user_type.AsInt;
								}
								
								const string letMsg = "is_register : Return Json Success";
								_onIsUserRegisterReturn (RequestState.Succeed, tbErr, letMsg, result, uType);
							} else {
								string letMsg = "is_register : Server Return Error Code: " + tbErr;
								_onIsUserRegisterReturn (RequestState.Succeed, tbErr, letMsg, false, UserType.Unknown);
							}
						} catch (Exception e) {
							// received data parse error
							string letMsg = "is_register parse return json error: " + e.Message;
							_onIsUserRegisterReturn (RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, letMsg, false, UserType.Unknown);
						}
					} else {
						// received webrequest Error
						string letMsg = "is_register : " + (req.Exception != null ? req.Exception.Message : "request failed");
						// Transport failures report WebRequestError with the request exception's
						// message if there is one; unlike app_login, there is no resend.
						_onIsUserRegisterReturn (RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, letMsg, false, UserType.Unknown);
					}
				});
			foreach (KeyValuePair<string, string> header in postHeader)
				request.AddHeader(header.Key, header.Value);
			request.RawData = postJson;
			request.Send ();
			
			// Cleared right after Send, as in IStartServerBridge, so a second call can start
			// before this reply arrives.
			_IsUserRegister_InP = false;
		}
		
		/// <summary>
		/// Guards the sms_auth request the same way Tb_IsUserRegister guards is_register.
		/// </summary>
		public void Tb_VerifyUserMobile(string mobileNumber)
		{
			if (!P_IsServerBridgeInit)
			{
				return;
			}

			if (_VerifyUserMobile_InP)
			{
				return;
			}
			
			IVerifyUserMobile(mobileNumber);
		}

		private void IVerifyUserMobile(string mobileNumber)
		{
			if (!P_IsServerBridgeInit)
			{
				return;
			}
			
			if (_VerifyUserMobile_InP)
			{
				return;
			}
			
			_VerifyUserMobile_InP = true;

			// The number is URL-escaped with UsingEncoding because MakeParamsString inserts values
			// unchanged into the GET query string.
			KeyValuePair<string, string> postMobile = new KeyValuePair<string, string>("mobile", 
				WWW.EscapeURL(mobileNumber, UsingEncoding));
			string apiUrl = FormRequiredBaseUrl("sms_auth") + MakeParamsString(postMobile);

			HTTPRequest request = new HTTPRequest(new System.Uri(apiUrl), HTTPMethods.Get, (req, res) => 
				{
					if (res != null && res.IsSuccess) 
					{
						string received = res.DataAsText;
						JSONNode jSonRecv = JSONNode.Parse (received);
						
						try {
							string retMsg = jSonRecv ["error"].Value;
							TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError (retMsg);
							
							if (tbErr == TbAbsoluteData.ErrType.None) {
								// Success is a top-level "result" equal to 1; any other value,
								// including a missing field, reports false.
								bool result = jSonRecv ["result"].AsInt == 1;
								const string letMsg = "sms_auth : Return Json Success";
								_onVerifyUserMobileReturn (RequestState.Succeed, tbErr, letMsg, result);
							} else {
								string letMsg = "sms_auth : Server Return Error Code: " + tbErr;
								_onVerifyUserMobileReturn (RequestState.Succeed, tbErr, letMsg, false);
							}
						} catch (Exception e) {
							// received data parse error
							string letMsg = "sms_auth parse return json error: " + e.Message;
							_onVerifyUserMobileReturn (RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, letMsg, false);
						}
					} else {
						// received webrequest Error
						string letMsg = "sms_auth : " + (req.Exception != null ? req.Exception.Message : "request failed");
						_onVerifyUserMobileReturn (RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, letMsg, false);
					}
				});
			request.Send ();
			// Released as soon as the GET is sent, not when its reply comes back.
			_VerifyUserMobile_InP = false;
		}
		

		#endregion
	}
}
