/*
 * Drives the personal-center screens: Init finds each page and sub-panel under this object,
 * registers the pages with the shared ApplicationUiTool, and binds buttons and toggles to
 * handlers. Click handlers either push and pop panels through that tool or send a request through
 * TbServerBridge, whose replies come back on static events subscribed in RegisterEvent. The
 * callbacks clone prefab items into grids and fill lookup dictionaries. Several fields
 * (currentOrderStatus, isCreateAddress, editingTempItem, deleteTempItem, getChooseCityResultType)
 * are written on the request side and read by the matching callback, so each must be set before
 * its reply arrives. When the bridge reports native UI, Awake, Start and OnDestroy return at once
 * and nothing is built or subscribed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using MideNex;

/// <summary>
/// 获取城市结果 类型
/// </summary>
public enum GetChooseCityResultType
{
    /// <summary>
    /// 新的场景
    /// </summary>
    NewScene,
    /// <summary>
    /// 城市
    /// </summary>
    City,
    /// <summary>
    /// 住宅
    /// </summary>
    House
}

/// <summary>
/// 个人中心界面管理器
/// </summary>
public class PersonalCenterPanelManager : MonoBehaviour
{
    /// <summary>
    /// 个人中心界面管理器
    /// </summary>
    public static PersonalCenterPanelManager instance;

	#region 字段
	//UI工具
	private ApplicationUiTool ut;
	//相机/相册对象
	private static TbUCamObj tbucamobj;
	//用户信息
	private PlayerInfo playerInfo;
	//服务器桥
	private static TbServerBridge tsb;
	//Tb对象
	private OblavelEMObject tbObj;
	//加载面板
	private LoadingPanel loadingPanel;

	//个人中心各面板
	private Transform designerPersonalCenterP;
	/// <summary>
	/// Top-level pages under DesignerPersonalCenterPanel. Init finds each by name and adds it to
	/// the UI tool's panel storage, and the main-page buttons push them over personalMainP.
	/// </summary>
	private Transform personalMainP;
	private Transform personalMyWorksP;
	private Transform personalDateP;
	private Transform personalIndentSupP;
	private Transform personalMyAccountP;
	private Transform personalCouponP;
	private Transform personalSettingP;
	private Transform personalPublishP;

	//发布面板
	private Transform publishOneP;
	/// <summary>
	/// Publish step panels. OnPublishTogVC moves forward through them one at a time, from One to
	/// Two, Two to Three and Three to Four.
	/// </summary>
	private Transform publishTwoP;
	private Transform publishThreeP;
	private Transform publishFourP;
	private Transform sceneListP;
	private Transform editPublishCenterP;

	//个人信息面板
	private Transform changeNameP;
	private Transform changeHeadImaP;

	//订单管理
	private GameObject indentItemPrefab;
	/// <summary>
	/// These are template objects found inside the order page. ut.AddChild clones them into the
	/// grids, and the two Null prefabs fill a grid when a list comes back empty.
	/// </summary>
	private GameObject nullIndentPrefab;
	private GameObject receiveAddressItemPrefab;
	private GameObject nullReceiveAddressItemPrefab;
	/// <summary>
	/// One grid per order tab. The order-list callback fills the grid that matches
	/// currentOrderStatus. allIndentGridTran is instead rebuilt from IndentItemUIList, which
	/// gathers the items of every tab.
	/// </summary>
	private Transform allIndentGridTran;
	private Transform waitBuyGridTran;
	private Transform yetBuyGridTran;
	private Transform refundGridTran;
	private Transform yetEndGridTran;
	private Transform selectAddressGridTran;
	private Transform nowBuyP;
	private Transform selectAcceptAddressP;
	private Transform editAcceptAddressP;
	/// <summary>
	/// Kept so that opening the order page can force the pending-payment tab on.
	/// </summary>
	private Toggle waitBuySuperTog;
	private Text nowBuyPShowAddressTe;

	//我的账户
	private Transform withdrawDepositP;
	private Transform surePwInputP;
	private Transform seeCheckP;
	private Transform checkDetailsP;
	private Transform logisticsDetailsP;
	private Transform myAccounIdCheekP;

	//优惠券
	private Transform couponDetailsP;

	//设置
	private Transform feedBackP;
	private Transform connectionP;

	//登录面板
	private Transform loginP;
	//个人中心面板
	private Transform personalP;
	#endregion

	/// <summary>
	/// Unity runs Awake before Start, so Init has assigned ut, the panels and every collection by
	/// the time Start reads panel storage and subscribes to server events.
	/// </summary>
	void Awake()
	{
		//如果是原生UI，那么就没有要初始化的东西
		if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
		{
			// In native-UI mode Init is skipped, so instance stays null and no panel or handler is
			// wired.
			return;
		}
		Init();
	}

	/// <summary>
	/// The login and center panels are read from the tool's panel storage here rather than in Init.
	/// This lets other objects' Awake calls, which may fill that storage, run first.
	/// </summary>
	void Start()
	{
		//如果是原生UI，那么就没有要初始化的东西
		if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
		{
			return;
		}

		loginP = ut.GetPanelByPanelStorage("LoginPanel");
		personalP = ut.GetPanelByPanelStorage("DesignerPersonalCenterPanel");

		// Server events are subscribed only after Init has created the dictionaries and lists the
		// callbacks write to. The photo and region events are subscribed earlier, inside Init.
		RegisterEvent();
	}

	/// <summary>
	/// Static events hold a reference to this component through their delegates. Removing the
	/// handlers here keeps a destroyed manager from being called back.
	/// </summary>
	void OnDestroy()
	{
		//如果是原生UI，那么就没有要初始化的东西
		if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
		{
			return;
		}
		UnRegisterEvent();
	}

	#region 注册事件
	//注册事件
	private void RegisterEvent()
	{
		// Each subscription here has a matching removal in UnRegisterEvent. A handler added
		// without its removal would stay attached after this object is destroyed.
		PlayerInfo.OnPlayerInfoChanged += new OnPlayerInfoChangedEvent(OnPlayerInfoChange);

		TbServerBridge._onStartServerBridgeCompleted += TbServerBridge__onStartServerBridgeCompleted;
		TbServerBridge._onLogOutCompleted += TbServerBridge_onLogOutCompleted;
		// These handlers receive replies to requests sent from the click handlers below, such as
		// Tb_GetUserOrderList, Tb_AddToOrder and the address calls.
		TbServerBridge._onGetUserOrderList += TbServerBridge___onGetUserOrderList;//返回订单列表
		TbServerBridge._onAddToCart += TbServerBridge_onAddToCart;//添加商品到购物车(下订单)
		TbServerBridge._onAddToOrder += TbServerBridge_onAddToOrder; //添加商品到订单(下订单) 
		//以下地址有关
		TbServerBridge._onGetUserAddressList += TbServerBridge___onGetUserAddressList; // 获取用户地址列表
		TbServerBridge._onEditAddressComplete += TbServerBridge___onEditAddressComplete;// 编辑完成通知！
		TbServerBridge._onAddNewAddressComplete += TbServerBridge__onAddNewAddressComplete; //添加新地址完成
		TbServerBridge._onDeleteUserAddress += TbServerBridge___onDeleteUserAddress;
        TbServerBridge._onUpdateDesignWorkInfo += TbServerBridge___onUpdateDesignWorkInfo;//上传作品到服务器

        // These lookup-list replies are requested together in
        // TbServerBridge__onStartServerBridgeCompleted.
        TbServerBridge._onGetDesignStyleListReturn += TbServerBridge___onGetDesignStyleListReturn; //获取设计类型列表
		TbServerBridge._onGetRoomStyleListReturn += TbServerBridge__onGetRoomStyleListReturn; //获取居室类型(房间类型)
		TbServerBridge._onGetRoomImageTypeListReturn += TbServerBridge__onGetRoomImageTypeListReturn;//获取房间照片分类列表
		TbServerBridge._onGetAreaListReturn += TbServerBridge__onGetAreaListReturn;//获取面积列表 
		TbServerBridge._onGetPriceListReturn += TbServerBridge__onGetPriceListReturn; //获取价格列表
		TbServerBridge._onGetMyDesignWorks += TbServerBridge__onGetMyDesignWorks; //获取我的作品

	}
	//取消注册事件
	private void UnRegisterEvent()
	{
		// Removal works with a new delegate instance because delegates compare equal when they
		// have the same target and method.
		PlayerInfo.OnPlayerInfoChanged -= new OnPlayerInfoChangedEvent(OnPlayerInfoChange);

		TbServerBridge._onStartServerBridgeCompleted -= TbServerBridge__onStartServerBridgeCompleted;
		TbServerBridge._onLogOutCompleted -= TbServerBridge_onLogOutCompleted;
		TbServerBridge._onGetUserOrderList -= TbServerBridge___onGetUserOrderList;
		TbServerBridge._onAddToCart -= TbServerBridge_onAddToCart;
		TbServerBridge._onAddToOrder -= TbServerBridge_onAddToOrder;
		//以下地址有关
		TbServerBridge._onGetUserAddressList -= TbServerBridge___onGetUserAddressList;
		TbServerBridge._onEditAddressComplete -= TbServerBridge___onEditAddressComplete;
		TbServerBridge._onAddNewAddressComplete -= TbServerBridge__onAddNewAddressComplete;
		TbServerBridge._onDeleteUserAddress -= TbServerBridge___onDeleteUserAddress;

        TbServerBridge._onUpdateDesignWorkInfo -= TbServerBridge___onUpdateDesignWorkInfo;
        TbServerBridge._onGetDesignStyleListReturn -= TbServerBridge___onGetDesignStyleListReturn;
		TbServerBridge._onGetRoomStyleListReturn -= TbServerBridge__onGetRoomStyleListReturn;
		TbServerBridge._onGetRoomImageTypeListReturn -= TbServerBridge__onGetRoomImageTypeListReturn;
		TbServerBridge._onGetAreaListReturn -= TbServerBridge__onGetAreaListReturn;
		TbServerBridge._onGetPriceListReturn -= TbServerBridge__onGetPriceListReturn;
		TbServerBridge._onGetMyDesignWorks -= TbServerBridge__onGetMyDesignWorks;

		// These two were subscribed in Init rather than RegisterEvent, but they are removed here
		// together with the rest.
		TbUCamObj._onSavePhotoCompleted -= OnSavePhoto;
		Choose_City.OnGetRegionFinished -= Choose_City_OnGetRegionFinished;
	}

	#endregion

	#region 初始化
	//初始化
	private void Init()
	{
		// Other components call back into this manager through instance, for example the address
		// items' edit and delete buttons and the scene-list item clicks.
		instance = this;

		ut = ApplicationUiTool.Singleton;

		TbUCamObj._onSavePhotoCompleted += OnSavePhoto;//保存照片成功事件
		// The upload-complete callback closes the loading images on this panel, and the
		// publish-finish button shows them.
		loadingPanel = GameObject.FindObjectOfType<LoadingPanel>();
		//获取TbObj 单例（实体）
		tsb = TbServerBridge.Singleton;
		// tbObj is used for alert dialogs throughout this class. Some handlers reach the same
		// singleton directly through OblavelEMObject.Singleton instead.
		tbObj = OblavelEMObject.Singleton;
		tbucamobj = TbUCamObj.Singleton;
		//选择城市脚本
		C_C = Choose_City.Singleton;

		//注册事件
		Choose_City.OnGetRegionFinished += Choose_City_OnGetRegionFinished;
		//list
		IndentItemUIList = new List<IndentItemUI>();
		//订单信息Dic(订单状态,数据)
		indentArrayDic = new Dictionary<OrderStatus, TbProductInfoLite[]>();
		//收货地址列表
		AddressItemUIDic = new Dictionary<string, ReceiveAddressItemUI>();

		//获得风格信息列表Dic
		DesignStyleInfosDic = new Dictionary<string, TbDesignStyleInfoLite>();
		//获得居室信息列表Dic
		RoomStyleInfosDic = new Dictionary<string, TbRoomStyleInfoLite>();
		//获得房间风格图片分类列表（单子款式）
		RoomImageStyleInfosDic = new Dictionary<string, TbRoomImageTypeLite>();
		//获得面积列表Dic
		AreaStyleInfosDic = new Dictionary<string, TbAreaStyleInfoLite>();
		//获取价格范围Dic
		PriceInfosDic = new Dictionary<string, TbPriceInfoLite>();
		//---------------以上都是网络获取来的数据--------------------

		designerPersonalCenterP = transform.Find("DesignerPersonalCenterPanel");
		personalMainP = designerPersonalCenterP.Find("PersonalCenterPanel");
		personalMyWorksP = designerPersonalCenterP.Find("PersonalMyWorksPanel");
		personalDateP = designerPersonalCenterP.Find("PersonalDatePanel");
		personalIndentSupP = designerPersonalCenterP.Find("PersonalIndentSuperPanel");
		personalMyAccountP = designerPersonalCenterP.Find("PersonalMyAccountPanel");
		personalCouponP = designerPersonalCenterP.Find("PersonalCouponPanel");
		personalSettingP = designerPersonalCenterP.Find("PersonalSettingPanel");
		personalPublishP = designerPersonalCenterP.Find("PersonalPublishPanel");

		//P面板加入到管理 - 注意添加的时候不能重复 ！
		ut.AddPanelToPanelStorage(personalMainP);
		ut.AddPanelToPanelStorage(personalMyWorksP);
		ut.AddPanelToPanelStorage(personalDateP);
		ut.AddPanelToPanelStorage(personalIndentSupP);
		ut.AddPanelToPanelStorage(personalMyAccountP);
		ut.AddPanelToPanelStorage(personalCouponP);
		ut.AddPanelToPanelStorage(personalSettingP);
		ut.AddPanelToPanelStorage(personalPublishP);

		#region 主页面

		//个人主页中，发布按钮点击事件
		ut.GetButton(MainPOnPublishBtnClick, personalMainP, "TopBg/PublishBtn");
		//个人主页中，我的作品按钮点击事件
		ut.GetButton(MainPOnMyWorksBtnClick, personalMainP, "Bg/MyWorksBtn");
		//个人主页中，个人信息按钮点击事件
		ut.GetButton(MainPOnMyDateBtnClick, personalMainP, "Bg/InfoBtn");
		//个人主页中，订单管理按钮点击事件
		ut.GetButton(MainPOnIndentBtnClick, personalMainP, "Bg/IndentBtn");
		//个人主页中，我的账户按钮点击事件
		ut.GetButton(MainPOnMyAccountBtnClick, personalMainP, "Bg/MyAccountBtn");
		//个人主页中，优惠券点击事件
		ut.GetButton(MainPOnCouponBtnClick, personalMainP, "Bg/CouponBtn");
		//个人主页中，设置按钮点击事件
		ut.GetButton(MainPOnSetttingBtnClick, personalMainP, "Bg/SettingBtn");
		#endregion

		#region 发布界面
		//获得四种状态面板
		publishOneP = personalPublishP.Find("PublishOneP");
		publishTwoP = personalPublishP.Find("PublishTwoP");
		publishThreeP = personalPublishP.Find("PublishThreeP");
		publishFourP = personalPublishP.Find("PublishFourP");
		//发布已有场景的场景列表面板
		sceneListP = personalPublishP.Find("SceneListP");
		//编辑发布中心
		editPublishCenterP = personalPublishP.Find("EditPublishCenterP");

		//场景列表Grid
		sceneListPGridTran = sceneListP.Find("Grid");
		//我的作品列表Grid
		myWorkListGridTran = personalMyWorksP.Find("MyWorkListGrid");

		//公开发布按钮
		ut.GetButton(MyWorksPOnPublishBtnClick, personalMyWorksP, "TopBg/PublishBtn");
		//已有场景按钮
		ut.GetButton(PublishPOnYetSceneBtnClick, personalPublishP, "MainP/ButtonBg/YetSceneBtn");
		//新建场景按钮
		ut.GetButton(PublishPOnNewSceneBtnClick, personalPublishP, "MainP/ButtonBg/NewSceneBtn");
		//编辑作品中的发布完成按钮
		ut.GetButton(OnEditFinishPublishBtnClick, editPublishCenterP, "TopBg/EditFinishPublishBtn");
		#endregion

		#region 个人信息
		//改变的名字的面板
		changeNameP = personalDateP.Find("ChangeNamePanel");
		//切换头像的面板
		changeHeadImaP = personalDateP.Find("ChangeHeadImaPanel");

		//个人信息页面的头像按钮
		ut.GetButton(DatePOnHeadImaBtnClick, personalDateP, "Bg/HeadBtn");
		//个人信息页面的名字按钮
		ut.GetButton(DatePOnNameBtnClick, personalDateP, "Bg/UserNameBtn");
		//个人信息页面的城市按钮
		ut.GetButton(DatePOnCityBtnClick, personalDateP, "Bg/CityBtn");
		//个人信息页面的地址按钮
		ut.GetButton(DatePOnHouseAddressBtnClick, personalDateP, "Bg/HouseAddressBtn");

		//切换头像的打开相册按钮
		ut.GetButton(OnOpenPhotoAlbumBtnClick, changeHeadImaP, "OpenPhotoAlaumBtn");
		//切换头像的打开拍照按钮
		ut.GetButton(OnOpenPhotoBtnClick, changeHeadImaP, "OpenPhotoBtn");
		//切换名字的保存按钮
		ut.GetButton(OnChangeNameSaveBtnClick, changeNameP, "TopBg/SaveBtn");

		//城市显示
		showCityTe = ut.GetText(personalDateP, "Bg/CityBtn/CityTe");
		// These two texts show the address string returned by the region picker for the city and
		// house buttons.
		showHouseTe = ut.GetText(personalDateP, "Bg/HouseAddressBtn/HouseTe");
		#endregion

		#region 订单管理
		//订单item prefab
		indentItemPrefab = personalIndentSupP.Find("IndentItem").gameObject;
		//null订单itemPrefab
		nullIndentPrefab = personalIndentSupP.Find("NullIndentItem").gameObject;

		//收货item prefab
		receiveAddressItemPrefab = personalIndentSupP.Find("ReceiveAddressItem").gameObject;
		//null收货itemPrefab
		nullReceiveAddressItemPrefab = personalIndentSupP.Find("NullReceiveAddressItem").gameObject;

		//立即下单面板
		nowBuyP = personalIndentSupP.Find("NowBuyP");
		//选择收获地址面板
		selectAcceptAddressP = personalIndentSupP.Find("SelectAcceptAddressP");
		//编辑收获地址面板
		editAcceptAddressP = personalIndentSupP.Find("EditAcceptAddressP");

		//物品Grid
		allIndentGridTran = personalIndentSupP.Find("AllIndentSV/Grid");
		waitBuyGridTran = personalIndentSupP.Find("WaitBuySV/Grid");
		yetBuyGridTran = personalIndentSupP.Find("YetBuySV/Grid");
		refundGridTran = personalIndentSupP.Find("RefundSV/Grid");
		yetEndGridTran = personalIndentSupP.Find("YetEndSV/Grid");

		//收货地址的Grid
		selectAddressGridTran = selectAcceptAddressP.Find("Grid");

		//所有订单Tog
		ut.GetToggle(personalIndentSupP, "TopMenuBg/AllIndentSuperTog").onValueChanged.AddListener(IndentPOnAllIndentTogVC);
		//已购买订单Tog
		ut.GetToggle(personalIndentSupP, "TopMenuBg/YetButSuperTog").onValueChanged.AddListener(IndentPOnYetBuyTogVC);
		//待付款订单Tog
		waitBuySuperTog = ut.GetToggle(personalIndentSupP, "TopMenuBg/WaitBuySuperTog");
		// The field is needed because MainPOnIndentBtnClick sets isOn on this toggle directly.
		waitBuySuperTog.onValueChanged.AddListener(IndentPOnWaiBuyTogVC);
		//退款订单Tog
		ut.GetToggle(personalIndentSupP, "TopMenuBg/RefundSuperTog").onValueChanged.AddListener(IndentPOnRefundTogVC);
		//已完成订单Tog
		ut.GetToggle(personalIndentSupP, "TopMenuBg/YetEndSuperTog").onValueChanged.AddListener(IndentPOnYetEndTogVC);

		//立即下单按钮
		ut.GetButton(IndentPOnNowBuyBtnClick, personalIndentSupP, "WaitBuySV/NowBuyBtn");

		//选择地址中的显示
		nowBuyPShowAddressTe = ut.GetText(nowBuyP, "Grid/Info/AddAddress/Text");
		//选择地址按钮
		ut.GetButton(IndentPOnSelectAddressBtnClick, nowBuyP, "Grid/Info/AddAddress/Button");
		//确定按钮
		ut.GetButton(IndentPOnComfirmBtnClick, nowBuyP, "ComfirmBtn");

		//添加按钮
		ut.GetButton(IndentPOnAddAddressBtnClick, selectAcceptAddressP, "TopBg/AddNewAddressBtn");

		//------------------------------------------
		receiveNameInput = ut.GetInputField(editAcceptAddressP, "NameInput");
		receivePhoneInput = ut.GetInputField(editAcceptAddressP, "PhoneInput");
		receiveCityInput = ut.GetInputField(editAcceptAddressP, "CityInput");
		receiveAddressInput = ut.GetInputField(editAcceptAddressP, "AddressInput");

		//保存编辑按钮
		ut.GetButton(OnEditReceiveAddressSaveBtnClick, editAcceptAddressP, "TopBg/SaveBtn");
		#endregion

		#region 我的账户
		//提现P
		withdrawDepositP = personalMyAccountP.Find("WithdrawDepositPanel");
		//查看账单P
		seeCheckP = personalMyAccountP.Find("SeeCheckPanel");
		//输入支付密码面板
		surePwInputP = withdrawDepositP.Find("SurePwInputPanel");
		//账单详情
		checkDetailsP = personalMyAccountP.Find("CheckDetailsPanel");
		//物流详情
		logisticsDetailsP = personalMyAccountP.Find("LogisticsDetailsPanel");
		//身份认证面板
		myAccounIdCheekP = personalMyAccountP.Find("MyAccounIdCheekP");

		//我要提现按钮
		ut.GetButton(MyAccountPOnProposeBtnClick, personalMyAccountP, "Bg/WithdrawDepositBtn");
		//账单
		ut.GetButton(MyAccountPOnSeeCheckBtnClick, personalMyAccountP, "Bg/SeeBillBtn");
		//身份认证
		ut.GetButton(MyAccountPOnIDCheckBtnClick, personalMyAccountP, "Bg/IdentityAuthenticationBtn");
		//提现中的下一步按钮
		ut.GetButton(OnTiXianNextBtnClick, withdrawDepositP, "Bg/NextBtn");

		//查看账单详情
		int cCount = seeCheckP.Find("Bg").childCount;
		// Only direct children of Bg named exactly CheckItem get the listener. Every one opens the
		// same checkDetailsP, and items added to Bg after Init are not wired.
		for (int i = 0; i < cCount; i++)
		{
				if (seeCheckP.Find("Bg").GetChild(i).name=="CheckItem")
				{
					seeCheckP.Find("Bg").GetChild(i).GetComponent<Button>().onClick.AddListener(OnCheckItemBtnClick);
				}
		}
		//账单详情―物流详情
		ut.GetButton(OnCheckDetailsLogisticsBtnClick, checkDetailsP, "Bg/LogisticsInfoBtn");

		#endregion

		#region 我的优惠券
		//优惠券详情按钮
		couponDetailsP = personalCouponP.Find("DetailsPanel");
		// These buttons are bound with Find and GetComponent rather than ut.GetButton, so a
		// missing path throws NullReferenceException right here in Init.
		personalCouponP.transform.Find("Bg/DetailsBtn").GetComponent<Button>().onClick.AddListener(CouponPOnDetailsBtnClick);
		//邀请好友
		personalCouponP.transform.Find("Bg/InviteFriendsBtn").GetComponent<Button>().onClick.AddListener(CouponPOnInviteBtnClick);
		#endregion

		#region  设置
		//意见反馈P
		feedBackP = personalSettingP.Find("FeedBackPanel");

		//客服P
		connectionP = personalSettingP.Find("ConnectionP");

		//可以订阅消息Tog
		ut.GetToggle(personalSettingP, "Bg/ReceiveInformTog").onValueChanged.AddListener(SetPOnReceiveInformTogValueChange);
		//接受推送Tog
		ut.GetToggle(personalSettingP, "Bg/ReceiptPushTog").onValueChanged.AddListener(SetPOnReceivePushTogValueChange);
		//清楚图片缓存Btn
		personalSettingP.transform.Find("Bg/ClearCacheBtn").GetComponent<Button>().onClick.AddListener(SetPOnClearImaCacheBtnClick);
		//意见反馈btn
		personalSettingP.transform.Find("Bg/CoupleBackBtn").GetComponent<Button>().onClick.AddListener(SetPOnFeedBackBtnClick);
		//联系客服Btn
		personalSettingP.transform.Find("Bg/ConnectionServiceBtn").GetComponent<Button>().onClick.AddListener(SetPOnConnectionBtnClick);
		//关于btn
		personalSettingP.transform.Find("Bg/AboutBtn").GetComponent<Button>().onClick.AddListener(SetPOnAboatBtnClick);
		//当前版本Btn
		personalSettingP.transform.Find("Bg/VisionsBtn").GetComponent<Button>().onClick.AddListener(SetPOnCurrentVisionBtnClick);
		//退出当前Id 按钮
		personalSettingP.transform.Find("Bg/QuitCurrentIdBtn").GetComponent<Button>().onClick.AddListener(SetPOnQuitCurrentIdBtnClick);
		//是否自动登录Tog
		isAutoLoginTog = ut.GetToggle(personalSettingP, "Bg/IsAutoLoginTog");
		isAutoLoginTog.onValueChanged.AddListener(OnAutoLoginTogValueChange);

		//联系客服电话询问按钮
		ut.GetButton(PhoneQueryBtnClick, connectionP, "PhoneQueryBtn");

		#endregion

		//显示用户头像
		mianPHeadIma = ut.GetImage(personalMainP, "Bg/Name/HeadImaBg/HeadIma");
		//显示用户名字
		mainPNameTe = ut.GetText(personalMainP, "Bg/Name/Name");

		//作品页面中的头像
		myWorksPHeadP = ut.GetImage(personalMyWorksP, "MyWorkListGrid/TopIma/HeadImaBg/HeadIma");
		//作品页面中的名字
		myWorksPNameTe = ut.GetText(personalMyWorksP, "MyWorkListGrid/TopIma/Name");

		//个人信息页面中的头像
		dateMainPHeadIma = ut.GetImage(personalDateP, "Bg/HeadBtn/HeadIma");
		//个人信息页面中的名字
		dateMianPNameTe = ut.GetText(personalDateP, "Bg/UserNameBtn/Name");

		//账户余额
		myAccountPBalanceTe = ut.GetText(personalMyAccountP, "Bg/AccountBalanceBtn/Value");
		//账户金额
		myAccountPIncomeTe = ut.GetText(personalMyAccountP, "Bg/AccumulatedIncomeBtn/Value");
		//身份认证
		myAccountPIDCheckTe = ut.GetText(personalMyAccountP, "Bg/IdentityAuthenticationBtn/Value");
		//消息推送开关
		receiveInformTog = ut.GetToggle(personalSettingP, "Bg/ReceiveInformTog");
		//接受接受开关
		receivePushTog = ut.GetToggle(personalSettingP, "Bg/ReceiptPushTog");
	}
	#endregion

	#region 发布资料
		#region 发布
	//主页中的发布按钮
	void MainPOnPublishBtnClick()
	{
		// This is the login guard shared by all the main-page buttons. If the user is not logged
		// in, the login panel is reset and pushed over the whole center panel, and the requested
		// page is not opened.
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		// Unlike the other pages, this one is reset after it is pushed, so it always opens at its
		// initial state.
		ut.PanelPush(personalMainP, personalPublishP, false, true);
		ut.InitPanel(personalPublishP, 0, 1);
	}
	//主页中的我的作品按钮
	void MainPOnMyWorksBtnClick()
	{
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		// The works are requested with PublishedOnly, whose reply only appends items to
		// myWorkListGridTran.
		ut.PanelPush(personalMainP, personalMyWorksP, true, true);
		//获取我的作品
		tsb.Tb_GetMyDesignWorks(ShowMyWorkOption.PublishedOnly);
        //清除作品显示面板中的子件
        ut.ClearChild(myWorkListGridTran.transform, 1);
		Debug.Log("我的作品");
	}

	//主页中的个人信息按钮
	void MainPOnMyDateBtnClick()
	{
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		ut.PanelPush(personalMainP, personalDateP, true, true);
		ut.InitPanel(personalDateP, 0, 2);
	}

	//主页中的订单管理按钮
	void MainPOnIndentBtnClick()
	{
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		// The page opens on the pending-payment tab.
		ut.PanelPush(personalMainP, personalIndentSupP, true, true);
		//默认显示待付款订单
		waitBuySuperTog.isOn = true;
		// The status must be set before the request, because the order-list callback files its
		// reply under currentOrderStatus.
		currentOrderStatus = OrderStatus.PendingPayment;
		tsb.Tb_GetUserOrderList(currentOrderStatus);
	}

	//主页中的我的账户按钮
	void MainPOnMyAccountBtnClick()
	{
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		ut.PanelPush(personalMainP, personalMyAccountP, true, true);
		// The account page is reset to its initial state each time it opens.
		ut.InitPanel(personalMyAccountP, 0, 2);
		//获取账户信息
		tsb.Tb_AccountInfo();
	}

	//主页中的优惠券按钮
	void MainPOnCouponBtnClick()
	{
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		ut.PanelPush(personalMainP, personalCouponP, true, true);
	}

	//主页中的设置按钮
	void MainPOnSetttingBtnClick()
	{
		if (!ut.HaveLogin)
		{
			ut.InitPanel(loginP, 0, 1);
			ut.PanelPush(personalP, loginP, false, true);
			return;
		}
		ut.PanelPush(personalMainP, personalSettingP, true, true);
	}

	//In 个人信息资料 P 中的发布按钮
	void MyWorksPOnPublishBtnClick()
    {
        //进入发布P
        ut.PanelPush(personalMyWorksP, personalPublishP, false, true);
    }

    //In 发布页 发布已有场景按钮
    void PublishPOnYetSceneBtnClick()
    {
        Debug.Log("发布已有场景--按钮");

        // The Both option routes the reply into sceneListPGridTran instead of the My Works grid.
        tsb.Tb_GetMyDesignWorks(ShowMyWorkOption.Both);
        ut.PanelPush(null, sceneListP, true, true);
        // The scene-list reply only appends, so this clear keeps results from earlier visits out.
        ut.ClearChild(sceneListPGridTran, 0);

    }

    //In 发布页  发布新场景按钮
    void PublishPOnNewSceneBtnClick()
    {
        Debug.Log("发布新场景--按钮");
        // The region picker opens over personalPublishP. The result type set below is what makes
        // its callback load a new empty scene.
        Choose_City.GetInstance().Choose_City_OnBtnClick(personalPublishP, Choose_City.RightOrPortrait.Portrait);
        //设置获取select 类型
        getChooseCityResultType = GetChooseCityResultType.NewScene;
    }
    //切换发布按钮面板事件
    public void OnPublishTogVC(PanelIDType idType)
    {
        // Each case pushes the next publish step over the current one. FourP is the last step and
        // only logs here.
        switch (idType)
        {
            case PanelIDType.OneP:
                ut.PanelPush(publishOneP, publishTwoP, true, true);
                break;
            case PanelIDType.TwoP:
                ut.PanelPush(publishTwoP, publishThreeP, true, true);
                break;
            case PanelIDType.ThreeP:
                ut.PanelPush(publishThreeP, publishFourP, true, true);
                break;
            case PanelIDType.FourP:
                Debug.Log("分别进入不同的3D场景  Call Mb");
                break;
            default:
                break;
        }
    }

    //图片Path 字典
    public Dictionary<int, string> publishImaPathDic = new Dictionary<int, string>();
    //图片Path 字典Key
    private ArrayList publishImaPathkeyList = new ArrayList();
    //Get Key
    public int GetPublishImaPathKey()
    {
        //产生key的值
        int keyIndex = UnityEngine.Random.Range(0, 100000);
        while (publishImaPathkeyList.Contains(keyIndex))
        {
            keyIndex = UnityEngine.Random.Range(0, 100000);
        }
        return keyIndex;

    }
		#endregion

		#region 个人信息
	//个人信息资料 P 中的头像按钮
	void DatePOnHeadImaBtnClick()
	{
		// A null from-panel opens the head-image chooser over the current page.
		ut.PanelPush(null, changeHeadImaP, true, true);

		Debug.Log("个人信息页面的头像按钮");
	}

	//个人信息资料 P 中的名字按钮
	void DatePOnNameBtnClick()
	{
		ut.PanelPush(null, changeNameP, true, true);

		Debug.Log("个人信息页面的名字按钮");
	}

	/// <summary>
	/// 选择城市脚本
	/// </summary>
	Choose_City C_C;

    //城市ID
    public string PersonCityID { get; private set; }
    //地址ID
    public string PersonHouseID { get; private set; }
	//个人信息资料 P 中的城市按钮
	void DatePOnCityBtnClick()
	{
		Debug.Log("个人信息页面的城市按钮");
		// Picks a city for the personal-info page. The callback writes the address into
		// showCityTe.
		Choose_City.GetInstance().Choose_City_OnBtnClick(personalDateP, Choose_City.RightOrPortrait.Portrait);
        //设置获取select 类型
        getChooseCityResultType = GetChooseCityResultType.City;
	}

	//个人信息资料 P 中的地址按钮
	void DatePOnHouseAddressBtnClick()
	{
		Debug.Log("个人信息页面的地址按钮");
        // The same picker is used for the house address. Only the result type differs, so the
        // callback writes into showHouseTe instead.
        Choose_City.GetInstance().Choose_City_OnBtnClick(personalDateP, Choose_City.RightOrPortrait.Portrait);
        //设置获取select 类型
        getChooseCityResultType = GetChooseCityResultType.House;
    }

	//切换头像中的打开拍照按钮事件
	void OnOpenPhotoBtnClick()
	{
		// The flag is raised before the camera starts, so OnSavePhoto accepts the next saved photo
		// as the new head image.
		isWaitingHeadImaRes = true;
		tbucamobj.StartPhotoFunctionality(TbUCamOption.OpenCamera, true);
		// Closes the head-image chooser panel while the camera or photo library is open.
		ut.PanelPop();
		Debug.Log("切换头像中的打开拍照按钮");
	}
	//切换头像中的打开相册按钮事件
	void OnOpenPhotoAlbumBtnClick()
	{
		// The photo library uses the same flag and the same OnSavePhoto path as the camera.
		isWaitingHeadImaRes = true;
		tbucamobj.StartPhotoFunctionality(TbUCamOption.OpenPhotoLibrary, true);
		ut.PanelPop();
		Debug.Log("切换头像中的打开相册按钮");
	}

	/// <summary>
	/// 是否等待头像资源响应
	/// </summary>
	bool isWaitingHeadImaRes;
	/// <summary>
	/// 新的名字
	/// </summary>
	InputField newNameInput;
	//切换名字中的保存按钮事件
	void OnChangeNameSaveBtnClick()
	{
		// The input is looked up again on every click instead of once in Init.
		newNameInput = changeNameP.Find("NameInput").GetComponent<InputField>();
		// Only an exactly empty string is rejected. A name made of spaces is still sent to
		// ChangeName.
		if (newNameInput != null && newNameInput.text!=string.Empty)
		{
			PlayerInfo.instance.ChangeName(newNameInput.text);
		}
		else
		{
			OblavelEMObject.Singleton.ShowAlertView("名字不能为空");
		}
		Debug.Log("切换名字中的保存按钮");
	}
		#endregion

		#region 订单管理
	#region 切换toggle事件
	//所有订单tog值改变事件
	void IndentPOnAllIndentTogVC(bool isOn)
	{
		// Besides the isOn check, this tab only logs and sends no request, so it does not change
		// currentOrderStatus.
		if (!isOn)
			return;
		Debug.Log("获取所有订单");
    }
    //待付款订单Tg值改变事件
    void IndentPOnWaiBuyTogVC(bool isOn)
    {
        if (!isOn)
            return;
        // Switching to this tab stores the new status first and then requests that tab's list.
        Debug.Log("获取待付款订单");
        currentOrderStatus = OrderStatus.PendingPayment;
        tsb.Tb_GetUserOrderList(currentOrderStatus);
	}
	/// <summary>
	/// 当前订单状态
	/// </summary>
	OrderStatus currentOrderStatus;
    //已购买订单Tg值改变事件
    void IndentPOnYetBuyTogVC(bool isOn)
    {
        if (!isOn)
            return;
        Debug.Log("获取已付款订单");
        // Same pattern as the pending tab, but the reply fills yetBuyGridTran.
        currentOrderStatus = OrderStatus.Paid;
        tsb.Tb_GetUserOrderList(currentOrderStatus);
	}

	//退款订单tog值改变事件
	void IndentPOnRefundTogVC(bool isOn)
	{
		if (!isOn)
			return;
		Debug.Log("获取退款订单");
		// The reply for this status fills refundGridTran.
		currentOrderStatus = OrderStatus.Refunded;
		tsb.Tb_GetUserOrderList(currentOrderStatus);
	}

	//已完成订单tog值改变事件
	void IndentPOnYetEndTogVC(bool isOn)
	{
		if (!isOn)
			return;
		// Like the all-orders tab, this one only logs and sends no request.
		Debug.Log("获取已结算订单");
	}
	#endregion

	/// <summary>
	/// 订单信息Dic(订单状态,数据)
	/// </summary>
	Dictionary<OrderStatus, TbProductInfoLite[]> indentArrayDic;
	/// <summary>
	/// 订单itemList
	/// </summary>
	List<IndentItemUI> IndentItemUIList;
	/// <summary>
	/// Rebuilds the all-orders grid from IndentItemUIList. An empty list leaves a single
	/// empty-order placeholder. If the list size equals the grid's child count, the grid is left as
	/// it is. For example, after a pending list of 2 and a paid list of 3 the list holds 5; a grid
	/// with 2 children is then cleared and filled with 5 new clones.
	/// </summary>
	void UpdateAllIndentGridTramChild()
	{
		if (IndentItemUIList.Count==0)
		{
			//清空原来的并显示空订单
			ut.ClearChild(allIndentGridTran, 0);
			ut.AddChild(allIndentGridTran.gameObject, nullIndentPrefab);
		}
		else
		{
			//如果个数相同就不添加新物体
			if (IndentItemUIList.Count== allIndentGridTran.childCount)
				return;
			//清空原来的
			ut.ClearChild(allIndentGridTran, 0);
			//按照列表列出物体
			for (int i = 0; i < IndentItemUIList.Count; i++)
			{
				GameObject indent = ut.AddChild(allIndentGridTran.gameObject, indentItemPrefab);
				// Each clone copies the data of an item that already sits in one of the per-tab
				// grids. The tab items themselves stay in IndentItemUIList.
				indent.GetComponent<IndentItemUI>().SetItem(IndentItemUIList[i]);
			}
		}
	}
	#region 立即下单
	//立即下单Btn事件
	void IndentPOnNowBuyBtnClick()
	{
		Debug.Log("立即下单");
		ut.PanelPush(null, nowBuyP, true, true);
	}
	/// <summary>
	/// 收获地址item Dic
	/// </summary>
	Dictionary<string, ReceiveAddressItemUI> AddressItemUIDic;
	/// <summary>
	/// 获取选中的待付款订单
	/// </summary>
	/// <returns></returns>
	string GetSelectWaitBuyIndentsGoodsId()
	{
		// Collects the goods IDs of every selected pending-payment item. If no pending list was
		// ever cached, the user is warned and an empty string is returned.
		string str = string.Empty;
		TbProductInfoLite[] info;
		// A cached empty array still counts as present here, so the check passes and the selection
		// check below gives the warning instead.
		if (!indentArrayDic.TryGetValue(OrderStatus.PendingPayment, out info))
		{
			tbObj.ShowAlertView("待付款订单为空，不能下单");
			Debug.Log("待付款订单为空，不能下单");
			return string.Empty;
		}
		if (IndentItemUIList !=null)
		{
			//如果不是目标订单状态
			foreach (var indent in IndentItemUIList)
			{
				// Items from other tabs and unselected items are skipped. Only selected
				// pending-payment items count.
				if (indent.orderStatus != OrderStatus.PendingPayment || !indent.isSelect)
				{
					continue;
				}
				else
				{
					// Each ID is followed by a slash, so selecting goods A and B gives "A/B/".
					str = str + indent.goodID + '/';
				}
			}
		}

		// The empty string is used as the "nothing to order" signal, and IndentPOnComfirmBtnClick
		// checks for exactly that value.
		if (str == string.Empty)
		{
			tbObj.ShowAlertView("未选中需付款的订单");
			Debug.Log("未选中需付款的订单");
		}
		return str;
	}
	//选择地址 按钮事件
	void IndentPOnSelectAddressBtnClick()
	{
		Debug.Log("选择地址L:Tb_GetUserAddressList");
		// The list is requested before the panel is pushed. The reply rebuilds
		// selectAddressGridTran, unless its count already matches AddressItemUIDic.
		tsb.Tb_GetUserAddressList();
		ut.PanelPush(nowBuyP, selectAcceptAddressP, true, true);
	}
	/// <summary>
	/// 目标ID
	/// </summary>
	string goodsIdStr;
	//确认Btn事件
	void IndentPOnComfirmBtnClick()
	{
		Debug.Log("确定订单:Tb_AddToOrder");
		// The result is kept in goodsIdStr as well as being used right away.
		goodsIdStr = GetSelectWaitBuyIndentsGoodsId();
		if (goodsIdStr!=string.Empty)
		{
			// The slash-joined string is split back into an array of IDs for the order request.
			// The reply only logs its outcome.
			tsb.Tb_AddToOrder(true, goodsIdStr.Split('/'));
		}
	}
	/// <summary>
	/// 设置下单时显示的收货地址
	/// </summary>
	/// <param name="tempItem">选中的地址item</param>
	public void SetNomalReceiveAddress(ReceiveAddressItemUI tempItem)
	{
		// Writes the name, two spaces and the phone number on the first line. City, country and
		// address follow on the second line, joined with no separator.
		TbUserAddressInfoLite info = tempItem.AddressInfo;
		nowBuyPShowAddressTe.text = info.AddressName + "  " + info.MobileNumber + '\n' + info.City + info.Country + info.Address;
		Debug.Log(nowBuyPShowAddressTe.text);
	}
	#endregion
	#region 编辑地址
	//接收人名称输入
	private InputField receiveNameInput;
	//接收人电话输入
	private InputField receivePhoneInput;
	//接收人城市输入
	private InputField receiveCityInput;
	//接收人地址输入
	private InputField receiveAddressInput;
	//添加地址btn事件
	void IndentPOnAddAddressBtnClick()
	{
		Debug.Log("添加地址");
		// Switches the shared inputs to add mode. The fields are cleared so values from an earlier
		// edit do not carry over.
		ut.PanelPush(selectAcceptAddressP, editAcceptAddressP, true, true);
		//清空输入框
		receiveNameInput.text = string.Empty;
		receivePhoneInput.text = string.Empty;
		receiveCityInput.text = string.Empty;
		receiveAddressInput.text = string.Empty;

		//设置现在是添加模式
		isCreateAddress = true;
	}
    /// <summary>
    /// 当前需要编辑item
    /// </summary>
	private ReceiveAddressItemUI editingTempItem;
    /// <summary>
    /// 储存当前需要编辑的地址信息，或则添加新地址信息
    /// </summary>
    private TbUserAddressInfoLite addressTempInfo;
    /// <summary>
    /// 是否是添加新地址
    /// </summary>
    private bool isCreateAddress=false;
	//item上编辑按钮的事件
	public void OnReceiveItemEditBtnClick(ReceiveAddressItemUI tempItem)
	{
		// Called from an address item. It remembers the item and its data, switches to edit mode,
		// and prefills the inputs.
		Debug.Log("编辑地址");
		//保存编辑中的item
		editingTempItem = tempItem;
		//储存地址信息
		addressTempInfo = tempItem.AddressInfo;
		//设置是否是添加模式
		isCreateAddress = false;
		ut.PanelPush(selectAcceptAddressP, editAcceptAddressP, true, true);
		//填入处理
		receiveNameInput.text = addressTempInfo.AddressName;
		receivePhoneInput.text = addressTempInfo.MobileNumber;
		receiveCityInput.text = addressTempInfo.City;
		receiveAddressInput.text = addressTempInfo.Address;


	}
	//item上删除按钮的事件
	private ReceiveAddressItemUI deleteTempItem;
	/// <summary>
	/// The item is remembered so the delete callback can find its entry in AddressItemUIDic by
	/// AddressID.
	/// </summary>
	public void OnReceiveItemDeleteBtnClick(ReceiveAddressItemUI tempItem)
	{
		deleteTempItem = tempItem;
		tsb.Tb_DeleteUserAddress(tempItem.AddressInfo.AddressID);
	}

	//保存编辑地址按钮事件
	void OnEditReceiveAddressSaveBtnClick()
	{
		Debug.Log("保存编辑");
		//合法性检查
		if (receiveNameInput.text == string.Empty)
		{
			tbObj.ShowAlertView("收货人姓名不能为空");
			return;
		}
		// The phone must match the shared checkPhone pattern from ApplicationUiTool. The alert
		// asks for an eleven-digit mobile number.
		if (!ApplicationUiTool.checkPhone.IsMatch(receivePhoneInput.text))
		{
			tbObj.ShowAlertView("请填入十一位手机号码");
			return;
		}
		if (receiveCityInput.text == string.Empty)
		{
			tbObj.ShowAlertView("收货人城市信息不能为空");
			return;
		}
		if (receiveAddressInput.text == string.Empty)
		{
			tbObj.ShowAlertView("收货人详细地址不能为空");
			return;
		}

		if (isCreateAddress)
		{
			// In add mode the city and address inputs are joined into one string, and the add
			// reply triggers a fresh list request.
			Debug.Log(string.Format("添加地址:收货人={0},收货地址={1},联系方式={2}", receiveNameInput.text, receiveCityInput.text + receiveAddressInput.text, receivePhoneInput.text));
			//添加地址
			tsb.Tb_AddNewAddress(receiveNameInput.text //收货人名字
				, "2" //城市ID
				, "3" //街道Id
				, receiveCityInput.text + receiveAddressInput.text//城市名+收货人街道
				, receivePhoneInput.text);
		}
		else
		{
			//修改地址
			addressTempInfo = new TbUserAddressInfoLite(
				 addressTempInfo.AddressID, //addressId
				receiveNameInput.text, //Name
				addressTempInfo.UserID,
				addressTempInfo.Country,
				addressTempInfo.Province,
				receiveCityInput.text,	//City
				receiveAddressInput.text,	//address
				receivePhoneInput.text,	//mobileNum
				addressTempInfo.IsDefaultAddress, addressTempInfo.SelIndex);

			// Only this subset of the copy's fields is sent to the server. Country, province and
			// selection index are not passed.
			tsb.Tb_EditUserAddress(
				addressTempInfo.AddressID,
				addressTempInfo.AddressName, //Name
				addressTempInfo.UserID,
				addressTempInfo.City, //City
				addressTempInfo.Address, //address
				addressTempInfo.MobileNumber, //phone
				addressTempInfo.IsDefaultAddress);
		}
	}
			#endregion
	#endregion

		#region 我的账户
	//身份认证按钮事件
	void MyAccountPOnIDCheckBtnClick()
	{
		Debug.Log("身份认证");
		// The ID-check panel opens over the current page. Its result is shown in
		// myAccountPIDCheckTe through OnPlayerInfoChange.
		ut.PanelPush(null, myAccounIdCheekP, true, true);
	}
	//我要提现事件
	void MyAccountPOnProposeBtnClick()
	{
		//进入提现界面,初始化提现界面
		ut.PanelPush(null,withdrawDepositP,true,true);
		//因为从前面返回的界面需要初始化为初始状态
		ut.InitPanel(withdrawDepositP, 0, 2);
		Debug.Log("我要提现");
	}
	//查看账单事件
	void MyAccountPOnSeeCheckBtnClick()
	{
		ut.PanelPush(null, seeCheckP, true, true);

		Debug.Log("查看账单");
	}
	//提现中的下一步按钮事件
	void OnTiXianNextBtnClick()
	{
		// The password panel is a child of withdrawDepositP and opens over it with a null
		// from-panel.
		ut.PanelPush(null,surePwInputP,true,true);
		Debug.Log("提现中的下一步");
	}

	//查看账单Item点击 事件
	void OnCheckItemBtnClick()
	{
		// Every CheckItem wired in Init opens the same details panel. The handler takes no item
		// argument.
		ut.PanelPush(seeCheckP, checkDetailsP, true, true);

		Debug.Log("查看账单——里面的Item OnClick");
	}

	//账单详情界面，查看物流详情点击事件
	void OnCheckDetailsLogisticsBtnClick()
	{
		// The logistics panel is pushed over the check details, one level deeper than the bill
		// list.
		ut.PanelPush(checkDetailsP, logisticsDetailsP, true, true);

		Debug.Log("账单详情——物流详情");
	}

	#endregion

		#region 优惠券
	//详细信息按钮点击事件
	void CouponPOnDetailsBtnClick()
	{
		ut.PanelPush(null,couponDetailsP,true,true);

		Debug.Log("详细信息");
	}

	//邀请好友按钮点击事件
	void CouponPOnInviteBtnClick()
	{
		Debug.Log("邀请好友");
	}
	#endregion

		#region 设置
	//是接受通知事件
	void SetPOnReceiveInformTogValueChange(bool isOn)
	{
		Debug.Log("接受通知 " + isOn);
	}
	//接收推送事件
	void SetPOnReceivePushTogValueChange(bool isOn)
	{
		Debug.Log("接受推送 " + isOn);
	}
	//清除图片缓存事件
	void SetPOnClearImaCacheBtnClick()
	{
		Debug.Log("清除图片缓存 ");
	}
	//意见反馈按钮点击事件
	void SetPOnFeedBackBtnClick()
	{
		ut.PanelPush(null,feedBackP,true,true);
		Debug.Log("意见反馈");
	}
	//联系客服按钮点击事件
	void SetPOnConnectionBtnClick()
	{
		ut.PanelPush(null,connectionP,true,true);
		Debug.Log("联系客服");
	}
	//联系客服中的电话询问按钮点击事件
	void PhoneQueryBtnClick()
	{
		// The phone popup is found under connectionP on every click, not cached in Init.
		ut.PanelPush(null, connectionP.Find("ConnectionPopup"), true, true);
		Debug.Log("电话询问");
	}


	//关于按钮点击事件
	void SetPOnAboatBtnClick()
	{
		Debug.Log("关于");
	}
	//当前版本按钮点击事件
	void SetPOnCurrentVisionBtnClick()
	{
		Debug.Log("当前版本");
	}
	//退出当前账号btn按钮事件
	void SetPOnQuitCurrentIdBtnClick()
	{
		Debug.Log("退出当前账号");
		// The reply lands in TbServerBridge_onLogOutCompleted, which clears the order data and
		// pops the panel.
		tsb.Tb_UserLogOut();
	}
	//是否自动登录Tog值改变事件
	void OnAutoLoginTogValueChange(bool isOn)
	{
		// The choice is saved in PlayerPrefs as the string from bool.ToString, which is "True" or
		// "False".
		tsb.AutoLogin = isOn;
		PlayerPrefs.SetString("isAutoLogin", tsb.AutoLogin.ToString());
		Debug.Log("是否自动登录"+ "---------------" + tsb.AutoLogin.ToString());
	}
	//消息推送开关
	Toggle receiveInformTog;
	//接受接受开关
	Toggle receivePushTog;
	//是否自动登录Tog
	Toggle isAutoLoginTog;
	/// <summary>
	/// 设置是否是自动登录的Tog
	/// </summary>
	/// <param name="isOn"></param>
	public void SetIsAutoLoginTog(bool isOn)
	{
		// Setting isOn fires OnAutoLoginTogValueChange when the value actually changes, which also
		// writes the setting to PlayerPrefs.
		isAutoLoginTog.isOn = isOn;
	}
		#endregion

    #region 改变头像
    /// <summary>
    /// A null or empty path clears the waiting flag and nothing loads. A non-empty path is used
    /// only while a head-image request is pending. The flag is cleared before loading starts, so a
    /// second save event is ignored.
    /// </summary>
    void OnSavePhoto(string str)
	{
		//只要当前状态不是在等待从相机获取头像的回调，就直接返回
		if (str == null || str == string.Empty)
		{
			isWaitingHeadImaRes = false;
		}
		if (!isWaitingHeadImaRes)
		{
			return;
		}
		isWaitingHeadImaRes = false;
		StartCoroutine(LoadTexture(str));
	}

	IEnumerator LoadTexture(string name)
	{
		//本地图片地址
        string path = "file://" + name;
		WWW www = new WWW(path);
		while (!www.isDone) //还未加载好
		{
			//等待一帧
			yield return null;
		}
		yield return www;
		// The decoded texture goes to PlayerInfo. The new sprite reaches the UI through
		// OnPlayerInfoChange, not through this coroutine.
		Texture2D texture = www.texture;
		//把该图片设置为头像
		PlayerInfo.instance.ChangeHeadIma(texture);
	}
	#endregion
		#endregion

	#region 获取用户信息改变数据
	//用户余额
	Text myAccountPBalanceTe;
	//用户零金额
	Text myAccountPIncomeTe;
	//用户身份认证
	Text myAccountPIDCheckTe;
	//个人中心主页中的用户头像
	Image mianPHeadIma;
	//个人中心主页中的用户名
	Text mainPNameTe;
	//作品页面中的用户头像
	Image myWorksPHeadP;
	//作品页面中的用户名
	Text myWorksPNameTe;
	//个人信息界面用户头像
	Image dateMainPHeadIma;
	//个人信息界面用户名字
	Text dateMianPNameTe;
	/// <summary>
	/// Refreshes every account, toggle, head and name display, whatever change type is reported.
	/// Setting the two toggles also fires their logging handlers when the value changes.
	/// </summary>
	private void OnPlayerInfoChange(InfoChangeType infoChangeType)
	{
		PlayerInfo pInfo = PlayerInfo.instance;

		myAccountPBalanceTe.text = pInfo.Balance;
		myAccountPIncomeTe.text = pInfo.AccumulatedBalance;
		myAccountPIDCheckTe.text = pInfo.CheckIdStatus;
		receiveInformTog.isOn = pInfo.IsReceiveInform;
        receivePushTog.isOn = pInfo.IsReceivePush;

		//如果头像信息不为空
		Texture2D head = pInfo.HeadPortrait;
		if (head!=null)
		{
			// One sprite covers the whole texture with its pivot at the bottom-left corner. The
			// same sprite is shared by all three head images.
			Sprite s = Sprite.Create(head, new Rect(0, 0, head.width, head.height), new Vector2(0, 0));
			dateMainPHeadIma.sprite = s;
			mianPHeadIma.sprite = s;
			myWorksPHeadP.sprite =s;
		}

		//更换用户昵称
		string str;
		// The one name is written to the main page, the personal-info page and the works page.
		str = pInfo.PlayerName;
		dateMianPNameTe.text = str;
		mainPNameTe.text = str;
		myWorksPNameTe.text = str;
	}
	#endregion
	#region 获取服务器数据
	#region 获取风格信息列表Dic
	/// <summary>
	/// 获得风格信息列表Dic
	/// </summary>
	public Dictionary<string, TbDesignStyleInfoLite> DesignStyleInfosDic;
	#endregion
	#region 获得居室信息列表Dic
	/// <summary>
	/// 获得居室信息列表Dic
	/// </summary>
	public Dictionary<string, TbRoomStyleInfoLite> RoomStyleInfosDic;
	#endregion

	#region 获得房间风格图片分类列表（单子款式）
	/// <summary>
	/// 获得房间风格图片分类列表（单子款式）
	/// </summary>
	public Dictionary<string, TbRoomImageTypeLite> RoomImageStyleInfosDic;
	#endregion
	#region 获得面积列表Dic
	/// <summary>
	/// 获得面积列表Dic
	/// </summary>
	public Dictionary<string, TbAreaStyleInfoLite> AreaStyleInfosDic;
	#endregion
	#region 获取价格范围Dic
	/// <summary>
	/// 获取价格范围Dic
	/// </summary>
	public Dictionary<string, TbPriceInfoLite> PriceInfosDic;

	#endregion
	#endregion

	#region 服务器消息回调
	#region 初始化SDK完成回调
	/// <summary>
	/// 初始化ServerBridge完成回调
	/// </summary>
	/// <param name="reqState">请求状态</param>
	/// <param name="err">成功或则错误的状态</param>
	/// <param name="msg">错误信息或则成功的信息</param>
	/// <param name="isServerBridgeInit">是否完成初始化化</param>
	private void TbServerBridge__onStartServerBridgeCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isServerBridgeInit)
	{

		//如果是原生UI，那么就没有要初始化的东西
		if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
		{
			// Native UI builds no lookup dictionaries, so the lookup lists are not requested.
			return;
		}
		Debug.Log("TbServerBridge__onGetDesignStyleListReturn:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/isServerBridgeInit " + isServerBridgeInit);

		// Only a finished, successful and initialized start sends the five lookup-list requests.
		// Each reply refills one of the Name-keyed dictionaries below.
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success && isServerBridgeInit)
		{
			//获取风格信息
			tsb.Tb_GetDesignTypeList();
			//获得房高级信息各个分类列表
			tsb.Tb_GetRoomTypeList();
			//获得住宅风格分类列表
			tsb.Tb_GetRoomImageTypesList();
			//获得面积列表
			tsb.Tb_GetDesignWorkAreaList();
			//获得价格范围列表
			tsb.Tb_GetDesignWorkPriceList();
		}
	}
	#endregion
	#region 退出当前账号
	/// <summary>
	/// 退出当前账号回调
	/// </summary>
	/// <param name="reqState">请求状态</param>
	/// <param name="err">成功或则错误的状态</param>
	/// <param name="msg">错误信息或则成功的信息</param>
	/// <param name="isLogOutSuccess">是否退出当前账号成功</param>
	private void TbServerBridge_onLogOutCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isLogOutSuccess)
	{
		// A successful logout empties every order grid and both order caches, so the next user's
		// lists are fetched fresh.
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success && isLogOutSuccess)
		{
			//清楚所有信息Grid
			ut.ClearChild(allIndentGridTran, 0);
			ut.ClearChild(waitBuyGridTran, 0);
			ut.ClearChild(yetBuyGridTran, 0);
			ut.ClearChild(refundGridTran, 0);
			ut.ClearChild(yetEndGridTran, 0);
			//清除信息列表
			IndentItemUIList.Clear();
			indentArrayDic.Clear();
			//回到主界面
			ut.PanelPop();
		}
	}
	#endregion

	#region 返回的订单List
	/// <summary>
	/// 返回的订单List
	/// </summary>
	void TbServerBridge___onGetUserOrderList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoLite[] productList)
	{
		// Only finished, successful replies are handled. Others are dropped without a message.
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
		{
			//如果已经存在
			TbProductInfoLite[] temptarget;
			// A reply is skipped when the cached array for the current status has the same length.
			// For example, with 3 pending orders cached, a reply of 3 is ignored and a reply of 4
			// replaces it. This check compares only counts, not contents.
			if (indentArrayDic.TryGetValue(currentOrderStatus,out temptarget))
			{
				if (temptarget.Length==productList.Length)
				{
					return;
				}
			}
			//保存在字典里面
			indentArrayDic[currentOrderStatus] = productList;
			// Items whose GameObjects were destroyed by ClearChild compare equal to null under
			// Unity's overloaded operator. They are dropped here together with the items of the
			// current status.
			IndentItemUIList.RemoveAll(item => item == null || item.orderStatus == currentOrderStatus);

			// Only the pending, paid and refunded statuses fill a grid. Other statuses fall
			// through to the default case and add nothing.
			switch (currentOrderStatus)
			{
				case OrderStatus.PendingPayment://待付款--待接收
					ut.ClearChild(waitBuyGridTran, 0);
					// An empty reply shows the placeholder and returns at once, so the all-orders
					// grid is not rebuilt for this case.
					if (productList.Length == 0)
					{
						ut.AddChild(waitBuyGridTran.gameObject, nullIndentPrefab);
						return;
					}
					else
					{
						for (int i = 0; i < productList.Length; i++)
						{
							GameObject go = ut.AddChild(waitBuyGridTran.gameObject, indentItemPrefab);
							IndentItemUI indentItemUI = go.GetComponent<IndentItemUI>();
							// The status is stored on each item so GetSelectWaitBuyIndentsGoodsId
							// can filter the mixed list.
							indentItemUI.SetItem(productList[i], OrderStatus.PendingPayment);
							IndentItemUIList.Add(indentItemUI);
						}
					}
					break;
				case OrderStatus.Paid://已付款--已接收
					ut.ClearChild(yetBuyGridTran, 0);
					if (productList.Length == 0)
					{
						ut.AddChild(yetBuyGridTran.gameObject, nullIndentPrefab);
						return;
					}
					else
					{
						for (int i = 0; i < productList.Length; i++)
						{
							GameObject go = ut.AddChild(yetBuyGridTran.gameObject, indentItemPrefab);
							IndentItemUI indentItemUI = go.GetComponent<IndentItemUI>();
							indentItemUI.SetItem(productList[i], OrderStatus.Paid);
							IndentItemUIList.Add(indentItemUI);
						}
					}
					break;

				case OrderStatus.Refunded://已取消--退款中
					ut.ClearChild(refundGridTran, 0);
					if (productList.Length == 0)
					{
						ut.AddChild(refundGridTran.gameObject, nullIndentPrefab);
						return;
					}
					else
					{
						for (int i = 0; i < productList.Length; i++)
						{
							GameObject go = ut.AddChild(refundGridTran.gameObject, indentItemPrefab);
							IndentItemUI indentItemUI = go.GetComponent<IndentItemUI>();
							indentItemUI.SetItem(productList[i], OrderStatus.Refunded);
							IndentItemUIList.Add(indentItemUI);
						}
					}
					break;
				default:
					break;
			}
			//更新订单item的显示
			UpdateAllIndentGridTramChild();
		}
	}
	#endregion
	#region 添加商品到购物车(订单)
	/// <summary>
	/// 添加商品到购物车(订单)返回回调
	/// </summary>
	/// <param name="reqState">请求状态</param>
	/// <param name="err">成功或失败的状态</param>
	/// <param name="msg">错误信息或则成功信息</param>
	/// <param name="aRes">添加结果</param>
	/// <param name="gIds">商品ID列表</param>
	void TbServerBridge_onAddToCart(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddResult aRes, string[] gIds)
	{
		Debug.Log("TbServerBridge__onAddToCart:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/AddResult " + aRes + "/gIds " + gIds);
		// A successful add to the cart is only logged, and the UI does not change.
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success && aRes == AddResult.Succeed)
		{
			Debug.Log("添加到购物车成功");
		}
	}
	#endregion

	#region 添加商品到订单(相当于下单)
	/// <summary>   添加商品到订单(相当于下单)返回回调
	/// 
	/// </summary>
	/// <param name="reqState">请求状态</param>
	/// <param name="err">成功或失败</param>
	/// <param name="msg">错误信息或则成功信息</param>
	/// <param name="isSucceed">添加添加结果</param>
	/// <param name="failedGoodIdsOrNull">商品ID列表</param>
	void TbServerBridge_onAddToOrder(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed, string[] failedGoodIdsOrNull)
	{
		Debug.Log("TbServerBridge__onAddToCart:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/isSucceed " + isSucceed + "/failedGoodIdsOrNull " + failedGoodIdsOrNull);
		// On success the order is only logged. The order lists are not requested again here.
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success && isSucceed)
		{
			Debug.Log("下单成功");
		}
	}
	#endregion

	/// <summary>
	/// 收获地址List
	/// </summary>
	/// <param name="reqState"></param>
	/// <param name="err"></param>
	/// <param name="msg"></param>
	/// <param name="addressInfo"></param>
	void TbServerBridge___onGetUserAddressList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserAddressInfoLite[] addressInfo)
	{
		Debug.Log("TbServerBridge__onGetUserAddressList:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/TbUserAddressInfoLite " + addressInfo);
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
		{
			// An empty list replaces the grid with the no-address placeholder and empties the
			// dictionary, so the next non-empty reply always rebuilds.
			if (addressInfo.Length == 0)
			{
				//清除列表
				ut.ClearChild(selectAddressGridTran, 0);
				//列出空号item
				ut.AddChild(selectAddressGridTran.gameObject, nullReceiveAddressItemPrefab);
                AddressItemUIDic.Clear();
                return;
			}
            //检查是否显示好
            if (addressInfo.Length == AddressItemUIDic.Count)
            {
                return;
            }
            ut.ClearChild(selectAddressGridTran, 0);
            AddressItemUIDic.Clear();
            foreach (var temp in addressInfo)
			{
				Debug.Log(string.Format("AddressID={0},AddressName={1},UserID={2},Country={3},Province={4},City={5},Address={6},MobileNumber={7},IsDefaultAddress={8},SelIndex={9}",
					temp.AddressID, temp.AddressName, temp.UserID, temp.Country, temp.Province, temp.City, temp.Address, temp.MobileNumber, temp.IsDefaultAddress, temp.SelIndex));

				GameObject go = ut.AddChild(selectAddressGridTran.gameObject, receiveAddressItemPrefab);
				ReceiveAddressItemUI receiveAddressItemUI = go.GetComponent<ReceiveAddressItemUI>();
				receiveAddressItemUI.SetItem(temp);
                // Dictionary.Add throws on a repeated AddressID, which would stop filling the grid
                // partway through.
                AddressItemUIDic.Add(temp.AddressID, receiveAddressItemUI);
            }
		}
		//否则服务器返回请求无效
		else if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.RequestNotAvailable)
		{
			//清除列表
			ut.ClearChild(selectAddressGridTran, 0);
            AddressItemUIDic.Clear();
            tbObj.ShowAlertView("没有收获地址，请添加");
		}
	}
	#region 编辑收货地址完成回调
	/// <summary>
	/// Applies the edited copy saved by OnEditReceiveAddressSaveBtnClick to the item saved by
	/// OnReceiveItemEditBtnClick, then files it under the returned ID.
	/// </summary>
	void TbServerBridge___onEditAddressComplete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isChangedSucceed, string addId)
	{
		Debug.Log("TbServerBridge__onEditAddressComplete:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/isChangedSucceed " + isChangedSucceed + "/addId " + addId);
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
		{
			if (isChangedSucceed)
			{
				//更新修改
				editingTempItem.SetItem(addressTempInfo);
                AddressItemUIDic[addId] = editingTempItem;
                //回退界面
                ut.PanelPop();
			}
			else
			{
				tbObj.ShowAlertView("编辑失败");
			}
		}
	}
	#endregion

	#region 添加新地址完成回调
	/// <summary>
	/// After a successful add, the dictionary is emptied so the list callback's count check cannot
	/// match and the grid is rebuilt with the new address.
	/// </summary>
	void TbServerBridge__onAddNewAddressComplete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isChangedSucceed, string addId)
	{
		Debug.Log("TbServerBridge__onAddNewAddressComplete:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/isChangedSucceed " + isChangedSucceed + "/addId " + addId);
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
		{
			if (isChangedSucceed)
			{
                //清楚Dic项目
                AddressItemUIDic.Clear();
                //服务器重新请求地址
                tsb.Tb_GetUserAddressList();
                //回退界面
                ut.PanelPop();
			}
			else
			{
				tbObj.ShowAlertView("添加失败");
			}
		}
	}
	#endregion
	#region 删除用户Item
	void TbServerBridge___onDeleteUserAddress(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted)
	{
		Debug.Log("TbServerBridge__onDeleteUserAddress:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/isDeleted " + isDeleted);
		// Replies with no delete started from this panel are ignored.
		if (deleteTempItem == null)
			return;
		if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
		{
            if (isDeleted)
            {
                // The dictionary entry stays after its object is destroyed, so the count stays one
                // ahead. For example, 3 cached against a reply of 2 forces a rebuild.
                Destroy(AddressItemUIDic[deleteTempItem.AddressInfo.AddressID].gameObject);
                tsb.Tb_GetUserAddressList();
            }
			else
			{
				tbObj.ShowAlertView("删除失败");
				Debug.Log("删除失败");
			}
		}

	}
	#endregion

    #region 上传作品完成通知
    /// <summary>
    /// 上传3D程序储存的数据返回
    /// </summary>
    /// <param name="reqState">请求状态</param>
    /// <param name="err">请求结果的状态</param>
    /// <param name="msg">错误信息的提示</param>
    /// <param name="isSucceed">是否成功储存数据</param>
    void TbServerBridge___onUpdateDesignWorkInfo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed)
    {
		// The loading images shown by OnEditFinishPublishBtnClick are closed first, whatever the
		// outcome.
		loadingPanel.CloseLoadingImgs();
		Debug.Log("TbServerBridge__OnUpload3DSavedData:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/isSucceed " + isSucceed);
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            if (isSucceed)
            {
                Debug.Log("更新作品成功");
				OblavelEMObject.Singleton.ShowAlertView("发表作品成功");
            }
            else
            {
                Debug.Log("更新作品失败");
                OblavelEMObject.Singleton.ShowAlertView("发表作品失败");
            }
        }else
		{
			// The alert includes the error type when the request did not finish successfully.
			OblavelEMObject.Singleton.ShowAlertView("发表作品失败:"+err);
		}
    }
    #endregion
    /// <summary>
    /// 场景列表Grid
    /// </summary>
    Transform sceneListPGridTran;
    /// <summary>
    /// 我的作品列表Grid
    /// </summary>
    Transform myWorkListGridTran;
    #region 取得我的作品返回回调
    /// <summary>
    /// Loads the item prefabs on the first successful reply. PublishedOnly appends to the My Works
    /// grid, Both appends to the scene list, and DraftOnly adds nothing. Neither grid is cleared
    /// here.
    /// </summary>
    void TbServerBridge__onGetMyDesignWorks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ShowMyWorkOption option, string identifier, TbDesignWorkInfo[] infos)
    {
        Debug.Log("获取我的作品列表   ) TbServerBridge__onGetMyDesignWorks:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/ShowMyWorkOption " + option);
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            if (sceneListItemPrefab == null)
            {
                sceneListItemPrefab = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.SceneListItemUI);
            }
            if (myWorkPublishFinishItemPrefab == null)
            {
                myWorkPublishFinishItemPrefab = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.MyWorkPublishFinishItemUI);
            }
            switch (option)
            {
                case ShowMyWorkOption.PublishedOnly://显示仅已发表作品内容
                    for (int i = 0; i < infos.Length; i++)
                    {
                        GameObject go = ut.AddChild(myWorkListGridTran.gameObject, myWorkPublishFinishItemPrefab);
                        MyWorksPublishItemUI itemInfoUI = go.GetComponent<MyWorksPublishItemUI>();
                        itemInfoUI.SetItem(infos[i]);
                    }
                    break;
                case ShowMyWorkOption.DraftOnly:
                    break;
                case ShowMyWorkOption.Both://显示已发布的作品（和草稿）
                    for (int i = 0; i < infos.Length; i++)
                    {
                        GameObject go = ut.AddChild(sceneListPGridTran.gameObject, sceneListItemPrefab);
                        SceneListItemUI itemInfoUI = go.GetComponent<SceneListItemUI>();
                        itemInfoUI.SetItem(infos[i]);
                    }
                    break;
                default:
                    break;
            }
        }
        else if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.RequestNotAvailable)
        {
            ut.ShowTip("您的作品列表为空");
            Debug.Log("您的作品列表为空");
        }
        else
        {
            ut.ShowTip("获取作品列表失败，请检查网络设置");
            Debug.Log("获取作品列表失败，请检查网络设置");
        }

    }
    #endregion

    #region 获取设计类型列表
    /// <summary>
    /// 获取设计类型
    /// </summary>
    void TbServerBridge___onGetDesignStyleListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignStyleInfoLite[] designStyleInfos)
    {
        // The dictionary is cleared and refilled keyed by Name. A repeated name makes
        // Dictionary.Add throw and leaves the dictionary partly filled. The four callbacks below
        // follow the same pattern.
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            DesignStyleInfosDic.Clear();
            for (int i = 0; i < designStyleInfos.Length; i++)
            {
                DesignStyleInfosDic.Add(designStyleInfos[i].Name, designStyleInfos[i]);
            }
        }
    }
    #endregion

    #region 获取居室类型
    //获取居室类型(房间类型)
    void TbServerBridge__onGetRoomStyleListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomStyleInfoLite[] roomStyleInfos)
    {
        Debug.Log("TbServerBridge__onGetRoomStyleListReturn:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/roomStyleInfos " + roomStyleInfos);
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            RoomStyleInfosDic.Clear();
            for (int i = 0; i < roomStyleInfos.Length; i++)
            {
                RoomStyleInfosDic.Add(roomStyleInfos[i].Name, roomStyleInfos[i]);
            }

        }
    }
    #endregion
    #region 获取居室图片类型
    //获取房间照片分类列表
    void TbServerBridge__onGetRoomImageTypeListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomImageTypeLite[] roomImageStyleInfos)
    {
        Debug.Log("TbServerBridge__onGetRoomImageTypeListReturn:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/roomImageStyleInfos " + roomImageStyleInfos);
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            RoomImageStyleInfosDic.Clear();
            for (int i = 0; i < roomImageStyleInfos.Length; i++)
            {
                RoomImageStyleInfosDic.Add(roomImageStyleInfos[i].Name, roomImageStyleInfos[i]);
            }
        }
    }
    #endregion
    #region 获取面积和价格列表
    //获取面积列表
    void TbServerBridge__onGetAreaListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAreaStyleInfoLite[] areaStyleInfos)
    {
        Debug.Log("TbServerBridge__onGetAreaListReturn:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/areaStyleInfos " + areaStyleInfos);
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            AreaStyleInfosDic.Clear();
            for (int i = 0; i < areaStyleInfos.Length; i++)
            {
                AreaStyleInfosDic.Add(areaStyleInfos[i].Name, areaStyleInfos[i]);
            }
        }
    }
    //获取价格列表
    void TbServerBridge__onGetPriceListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbPriceInfoLite[] priceInfos)
    {
        Debug.Log("TbServerBridge__onGetPriceListReturn:" + "/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/priceInfos " + priceInfos);
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.Success)
        {
            PriceInfosDic.Clear();
            for (int i = 0; i < priceInfos.Length; i++)
            {
                PriceInfosDic.Add(priceInfos[i].Name, priceInfos[i]);
            }
        }
    }
    #endregion
    #endregion
    #region 获取选择城市回调
    //城市显示
    Text showCityTe;
    //住宅地址显示
    Text showHouseTe;
    //获取城市结果
    private GetChooseCityResultType getChooseCityResultType;
    /// <summary>
    /// EmptySceneID means different things by result type. It is the scene to load for NewScene, or
    /// the stored city or house ID. An unfinished selection changes nothing.
    /// </summary>
    void Choose_City_OnGetRegionFinished(bool isFinished, string EmptySceneID, string address)
    {
        Debug.Log(string.Format("isFinished={0}, EmptySceneID={1}, address={2}", isFinished, EmptySceneID, address));
        if (!isFinished)
            return;

        switch (getChooseCityResultType)
        {
            case GetChooseCityResultType.NewScene:
                //加载选出来的场景
                Oblavel.TbServerBridge.Singleton.TbCommand_To_Load_Scene(EmptySceneID, Oblavel.Start3DSceneOption.Start_EmptyScene, Oblavel.EditOption.CanEdit);
                break;
            case GetChooseCityResultType.City:
                showCityTe.text = address;
                PersonCityID = EmptySceneID;
                break;
            case GetChooseCityResultType.House:
                showHouseTe.text = address;
                PersonHouseID = EmptySceneID;
                break;
            default:
                break;
        }
    }
    #endregion

    #region 发表作品完成
    /// <summary>
    /// 编辑item
    /// </summary> 
    EditPublishCenterItemUI editPublishCenterItemUI;

    /// <summary>
    /// 完成发表按钮
    /// </summary>
    void OnEditFinishPublishBtnClick()
    {
        Debug.Log("编辑发布页面中的发布按钮");
        // GetComponentInChildren returns the first active EditPublishCenterItemUI under Grid.
        // Every active child item becomes one room entry.
        EditPublishCenterItemUI item = editPublishCenterP.Find("Grid").GetComponentInChildren<EditPublishCenterItemUI>();
        EditPublishCenterChildItemUI[] childitem = editPublishCenterP.Find("Grid").GetComponentsInChildren<EditPublishCenterChildItemUI>();
        //list
        List<TbUpdateWorkInfo_RoomInfo> roomList = new List<TbUpdateWorkInfo_RoomInfo>();
        //如果每个房间的信息不为空
        if (childitem.Length != 0 && childitem != null)
        {
            for (int i = 0; i < childitem.Length; i++)
            {
                roomList.Add(new TbUpdateWorkInfo_RoomInfo(childitem[i].Space_id, childitem[i].Space_name, childitem[i].Space_description, childitem[i].Space_thumb));
            }
        }

        //作品的信息
        TbUpdateWorkInfo_FullInfo designWorkInfo = new TbUpdateWorkInfo_FullInfo(item.WorkId, item.WorkName, item.DesignerId, item.DesignTypeId, item.PriceTypeId, item.AreaTypeId, item.WorkThumbUrl, item.WorkDes, roomList.ToArray());
        List<string> bit64String = null;
        //如果不是空
        if (publishImaPathDic != null && publishImaPathDic.Count > 0)
        {
            bit64String = new List<string>();
            //获取各个图片的总的地址列表
            foreach (string imgPath in publishImaPathDic.Values)
            {
                bit64String.Add(imgPath);
            }
        }
        string[] inpStrArr = null;
        //如果文件Path列表不为空
        if (bit64String != null && bit64String.Count > 0)
        {
            inpStrArr = bit64String.ToArray(); ;
        }

		for (int i = 0; inpStrArr != null && i < inpStrArr.Length; i++)
		{
			// Shows one alert per image path before the upload starts.
			OblavelEMObject.Singleton.ShowAlertView("inpStrArr : "+inpStrArr[i]);
		}
		// Sends the work data with the image paths, then shows the loading images.
		// TbServerBridge___onUpdateDesignWorkInfo closes them when the reply arrives.
		tsb.Tb_Update_DesignWork_Info(designWorkInfo, inpStrArr, true);
		loadingPanel.showLoadingImgs(true);
    }
	#endregion

	#region 场景列表
	/// <summary>
	/// 场景itemPrefab
	/// </summary>
	GameObject sceneListItemPrefab;
	GameObject myWorkPublishFinishItemPrefab;
	//点击场景列表item进入编辑
	public void OnSceneListItemImaClick(SceneListItemUI itemInfoUI)
	{
		// The edit panel is pushed first. FindObjectOfType searches only active objects, so the
		// one-time lookup below relies on the panel being shown.
		ut.PanelPush(sceneListP, editPublishCenterP, true, true);
		//找到编辑item
		if (editPublishCenterItemUI == null)
		{
			editPublishCenterItemUI = (EditPublishCenterItemUI)GameObject.FindObjectOfType(typeof(EditPublishCenterItemUI));
		}
		//设置item
		editPublishCenterItemUI.SetItem(itemInfoUI.itemInfo);
        //清楚以前的信息
        publishImaPathDic.Clear();
        // Image paths and keys from an earlier edit are cleared, so publishing sends only images
        // added for this work.
        publishImaPathkeyList.Clear();
		Debug.Log("进入编辑页面" + itemInfoUI.itemInfo.Id);
	}
	//直接进入3D场景便是
	public void OnSceneListItemTo3DSceneClick(TbDesignWorkInfo itemInfo)
	{
		//直接进入场景
		tsb.TbCommand_To_Load_Scene(itemInfo.Id, Start3DSceneOption.Start_MyWorks, EditOption.CanEdit);
	}
	#endregion
	#region 我的作品

	public void OnMyWorkItemClick(TbDesignWorkInfo date)
	{
		// A click on a published work only logs its ID.
		Debug.Log("点击我的作品  ID：" + date.Id);
	}
	#endregion
}
