/*
 * Runs the single-product viewing mode. A server-bridge request shows one product on its own,
 * either taken from a clicked scene object or created from a product id. The class loads that
 * product under the product-show root and wires the info, group and equipment views and the
 * rotate/scale controller to it. A dictionary keyed by product id tracks the rep objects each
 * session creates; each show request builds a new one, and the entries are shut down on exit.
 * `_isSingleView` limits the load and failure callbacks to an active session, and `_showOption`,
 * chosen on entry, decides how `OnloseSingleViewed` restores the scene. The panel also sends
 * add-to-cart and collect requests, and both need a logged-in user.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Oblavel;
using Oblavel.HomeBarNative;
using Oblavel.AssetBundleManager;
using SimpleJSON;
using com.welvilin.Guide;

public class JhShowProInfoManager : PanelBase
{
    private GroupView groupView;
    private DateView dateView;
    private EquipView equipView;
    private SingleShpwProductInfo proInfo;
    private Transform proShowTran;
    private Transform singleShowTran;
    private Transform productDetailsPanel;
    /// <summary>
    /// Works as an in-flight flag for the cart post. It is set when a post is sent and cleared in
    /// every branch of the response handler, so repeated clicks are ignored until the reply
    /// arrives.
    /// </summary>
    private bool IsAddSucceed = false;
    /// <summary>
    /// Set when a show request starts a session and cleared on exit. While it is true, further show
    /// requests are ignored and load callbacks are handled.
    /// </summary>
    private bool _isSingleView = false;
    public bool IsCollectClick = true;
    public bool UseBoundCenter = true;
    public bool IsVIP=false;
    public float tempFloat = 0;

    /// <summary>
    /// Created anew in each show request and null before the first one. `OnEquipItemBtnClick` and
    /// the exit paths therefore assume a request has already run.
    /// </summary>
    private Dictionary<string, TbProduct_Rep_Obj> tbProduct_Rep_ObjDic;
	private string currentProId;
    private TbProduct_Rep_Obj _currentSelected;

    private Camera singleCam;

    /// <summary>
    /// Assigned in `Awake`, so if several instances exist, the one that woke last is returned.
    /// </summary>
    private static JhShowProInfoManager ms_instance = null;
    public static JhShowProInfoManager Me
    {
        get { return ms_instance; }
    }

    /// <summary>
    /// Child lookups use fixed names under "Cancvas_SingleShow", and a missing child throws here.
    /// The handlers subscribed to static events are removed again in `OnDestroy`; otherwise the
    /// static events would keep calling a destroyed component.
    /// </summary>
    public override void Awake()
    {
        ms_instance = this;

        singleShowTran = transform.Find("Cancvas_SingleShow");
        groupView = singleShowTran.Find("GroupView").GetComponent<GroupView>();
        dateView = singleShowTran.Find("DateView").GetComponent<DateView>();
        equipView = singleShowTran.Find("EquipView").GetComponent<EquipView>();
        proInfo = singleShowTran.Find("ProductInfoBg").GetComponent<SingleShpwProductInfo>();
        proShowTran = CoreUtility.findGameObject(Util.EntityRoot, "Product").transform;

        ApplicationUiTool.Singleton.GetButton(OnloseSingleViewed, singleShowTran, "SingleViewBackBtn");
        ApplicationUiTool.Singleton.GetButton(OnProductDetailsBtnClick, singleShowTran, "ProductDetailsBtn");
        ApplicationUiTool.Singleton.GetButton(OnAddToShoppingCartBtnClick, singleShowTran, "AddToShoppingCartBtn");
        ApplicationUiTool.Singleton.GetButton(OnCollectTogClick, singleShowTran, "CollectTog");

        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnProductLoadCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;

		TbServerBridge._on_ProductIndieShow_Requested		+= TbServerBridge__on_ProductIndieShow_Requested;
		TbServerBridge._onCollectAddAndDelete				+= TbServerBridge__onCollectAddAndDelete;
    }

    void OnDestroy()
    {
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnProductLoadCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;

        TbServerBridge._on_ProductIndieShow_Requested   -= TbServerBridge__on_ProductIndieShow_Requested;
        TbServerBridge._onCollectAddAndDelete           -= TbServerBridge__onCollectAddAndDelete;
    }

    void Start()
    {
        // Keeps the panel hidden until a show request arrives.
        HidePanel();
    }

    /// <summary>
    /// Subscribed just before each cart post. Every branch unsubscribes and clears `IsAddSucceed`,
    /// so one response is handled per click. Throughout this class, `Finished` together with
    /// `ErrType.UnknownError` is treated as the no-error case.
    /// </summary>
    void TbServerBridge__OnAddCartPostData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddCartOption result, int fail_goodsNum)
    {
        if (reqState == RequestState.Finished && err == TbAbsoluteData.ErrType.UnknownError)
        {
            if (AddCartOption.AddSuccess == result)
            {
                Debug.LogError("成功");
                TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("加入购物车成功");
                IsAddSucceed = false;
                TbServerBridge._OnAddCartPostData -= TbServerBridge__OnAddCartPostData;
            }
            else
            {
                IsAddSucceed = false;
                TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("加入购物车失败");
                Debug.LogError("失败2");
                TbServerBridge._OnAddCartPostData -= TbServerBridge__OnAddCartPostData;
            }
        }
        else
        {
            IsAddSucceed = false;
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("加入购物车失败");
            Debug.LogError("失败1");
            TbServerBridge._OnAddCartPostData -= TbServerBridge__OnAddCartPostData;
        }
    }

    /// <summary>
    /// Only a successful add or delete re-requests the collect state for the current product, with
    /// null callbacks. The other states and any failed request are ignored.
    /// </summary>
    void TbServerBridge__onCollectAddAndDelete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectOption state)
    {
        if (reqState == RequestState.Finished && err == TbAbsoluteData.ErrType.UnknownError)
        {
            switch (state)
            {
                case CollectOption.unknown:
                    break;
                case CollectOption.Success:
					TbServerBridge.Singleton.Tb_GetCollectState(null, null, currentProId); break;
                case CollectOption.Failure:
                    break;
            }
        }
    }

    void OnProductDetailsBtnClick()
    {
        // Only `ScreenOrientation.Portrait` maps to `Port`; every other orientation, including
        // portrait upside down, maps to `Land`.
        TbHomeBarNativeObj.Singleton.Tb_U2A_AskToShow_DetailPage_Product(currentProId, Screen.orientation == ScreenOrientation.Portrait ? TbPageOrientationOption.Port : TbPageOrientationOption.Land);
    }
    void OnAddToShoppingCartBtnClick()
    {
        // Without a login, a toast is shown. The native login view is also requested only when the
        // app uses the native UI.
        if (!TbServerBridge.Singleton.P_IsUserLogIn)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录..");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }
            
            return;
        }

        // The request body is {"goods_list":[{"goods_id":currentProId,"goods_number":1}]}. The
        // handler is attached before the post is sent so the reply cannot be missed.
        if (!IsAddSucceed)
        {
            JSONClass json = new JSONClass();
            JSONArray jA = new JSONArray();
            JSONClass item2 = new JSONClass
            {
                {"goods_id", new JSONData(currentProId)},
                {"goods_number", new JSONData(1)}
            };

            jA.Add(item2);
            json.Add("goods_list", jA);
            IsAddSucceed = true;
            TbServerBridge._OnAddCartPostData += TbServerBridge__OnAddCartPostData;
            TbServerBridge.Singleton.AddCartPost(json);
        }
    }

    void OnCollectTogClick()
    {
        if (!TbServerBridge.Singleton.P_IsUserLogIn)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录后在保存");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }
            
            return;
        }

        // The current state comes from `Main_ProductDetails`. `HasCollection` sends a delete
        // (false) and `NoCollection` sends an add (true); `unknown` and `NoId` do nothing.
        switch (Main_ProductDetails.GetInstance().ThisCollectState)
        {
            case CollectStateOption.unknown:
                break;
            case CollectStateOption.HasCollection:
				TbServerBridge.Singleton.Tb_CollectAddAndDelete(currentProId, false);
                IsCollectClick = true; break;
            case CollectStateOption.NoCollection:
				TbServerBridge.Singleton.Tb_CollectAddAndDelete(currentProId, true);
                IsCollectClick = true; break;
            case CollectStateOption.NoId:
                break;
        }
    }

    /// <summary>
    /// Reuses the rep object already registered for this id and only restarts its download and
    /// load. Otherwise it creates one from the space name, channel, position and rotation of
    /// `singleShowProTempObj`, linked to `proShowTran`. Either way the result comes back through
    /// `OnProductLoadCompleted`, so a show request must have set up the dictionary and template
    /// first.
    /// </summary>
    public void OnEquipItemBtnClick(string clickProId)
    {
        currentProId = clickProId;

        if (tbProduct_Rep_ObjDic.ContainsKey(currentProId))
        {
            TbProduct_Rep_Obj tbProduct_Rep_Obj = tbProduct_Rep_ObjDic[currentProId];
            tbProduct_Rep_Obj.Download_And_LoadAsset();
        }
        else
        {
            TbProduct_Rep_Obj tbProduct_Rep_Obj;
			Transform assetInThisLink = proShowTran;
            tbProduct_Rep_Obj = new TbProduct_Rep_Obj(currentProId, singleShowProTempObj.P_SpaceName, singleShowProTempObj.P_Channel, true, null, null, assetInThisLink, false, true);
            tbProduct_Rep_Obj.SetTransform_Pos(singleShowProTempObj.P_Pos);
            tbProduct_Rep_Obj.SetTransform_Rot(singleShowProTempObj.P_Rot);
            tbProduct_Rep_ObjDic.Add(currentProId, tbProduct_Rep_Obj);
        }
    }

    public void HidePanel()
    {
		singleShowTran.gameObject.SetActive(false);
    }

    public void ShowPanel()
    {
		singleShowTran.gameObject.SetActive(true);
    }

    /// <summary>
    /// Puts the player root at the channel object's position, keeping only its yaw, and gives the
    /// camera that object's pitch at the configured eye height.
    /// </summary>
    public void GetDoorIDAndName(GameObject channelObject)
    {
        if (null == channelObject)
        {
            return;
        }

        Util.PlayerRoot.transform.position = channelObject.transform.position;
        Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, channelObject.transform.eulerAngles.y, 0);
        Util.PlayerRoot.transform.localScale = Vector3.one;
        Util.MainCameraObj.transform.localPosition = new Vector3(0, TSingleton<UtilParam>.Me.playHigh, 0);
        Util.MainCameraObj.transform.localRotation = Quaternion.Euler(channelObject.transform.eulerAngles.x, 0, 0);

        // The channel number is the text after the last '-': "Door-3" gives 3, a name without a
        // dash is parsed whole ("7" gives 7), and a non-numeric result becomes -1, which skips
        // channel loading.
        int indexTowards = channelObject.name.LastIndexOf('-');

        string towards = string.Empty;
        if (indexTowards == -1)
        {
            towards = channelObject.name;
        }
        else
        {
            towards = channelObject.name.Substring(indexTowards + 1, channelObject.name.Length - indexTowards - 1);
        }

        int channel = -1;
        if (!int.TryParse(towards, out channel)) channel = -1;
        if (channel != -1)
        {
            UtilToolFunction.CloseExtent(false);
            if (null != LoadingPanel.Me)
            {
                LoadingPanel.Me.LoadWhichChannel((byte)channel);
            }
            
        }

        // The tree is expanded whether or not a channel was parsed.
        TreeAnimator tear = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree").GetComponent<TreeAnimator>();
        
        tear.Load = false;
        tear.ExpandTree();
    }

    /// <summary>
    /// Shared exit for both show modes; which teardown runs depends on the `_showOption` stored at
    /// entry.
    /// </summary>
    public void OnloseSingleViewed()
    {
        if(TSingleton<FingerManager>.Me != null)
        {
            TSingleton<FingerManager>.Me.ClearFingerStates();
        }

        WorldRootController.Me.RecoveryHideTransform();
        TSingleton<UtilParam>.Me.singlePattern = false;

        switch (_showOption)
        {
            // Restores the main scene root and occlusion camera and hides the entity root.
            case ProductShowOption.FromGameObject:
                UIManagerController.Me.CloseXPanelShowOther("Cancvas_SingleShow");
                if (null != Special3D.Me)
                {
                    Special3D.Me.visible = false;
                }
                Util.MainRootObj.SetActive(true);
                IOCcam.Instance.enabled = true;
                Util.EntityRoot.SetActive(false);

                // Set by the `ShowSingleProduce` path. The borrowed scene object is put back at
                // its saved world pose, and `_currentSelected` is cleared so the rep-object branch
                // below is skipped.
                if (lastSelectionGameobj != null)
                {
                    lastSelectionGameobj.transform.parent = null;
                    lastSelectionGameobj.transform.position = lastPositon;    
                    lastSelectionGameobj.transform.rotation = lastRotation;
                    lastSelectionGameobj = null;
                    _currentSelected = null;
                }

                if (null != _currentSelected)
                {
                    if (tbProduct_Rep_ObjDic.ContainsKey(_currentSelected.P_ID))
                    {
                        tbProduct_Rep_ObjDic.Remove(_currentSelected.P_ID);
                    }
                    // Removes the components added for viewing and returns the object to the
                    // "Entity" layer. It then places it at the scene object's original position,
                    // rotation and layout and asks the asset manager to swap it in for that scene
                    // product.
                    if (null != _currentSelected && null != scaneClickProTempObj && null != _currentSelected.P_MainAssetObject)
                    {
                        DestroyImmediate(_currentSelected.P_MainAssetObject.GetComponent<RotateScaleController3D>());
                        
                        CoreUtility.setGameObject_layer(_currentSelected.P_MainAssetObject.transform, LayerMask.NameToLayer("Entity"));
                        SplitProjectParts spp = _currentSelected.P_MainAssetObject.GetComponent<SplitProjectParts>();
                        if (null != spp)
                        {
                            DestroyImmediate(spp);
                        }

                        _currentSelected.P_MainAssetObject.transform.parent = null;
                        _currentSelected.SetTransform_Pos(scaneClickProTempObj.P_Pos);
                        _currentSelected.SetTransform_Rot(scaneClickProTempObj.P_Rot);
                        _currentSelected.P_LayoutType = scaneClickProTempObj.P_LayoutType;

                        TbAssetsManager.Singleton.AskToReplace_ProductWithNewProduct(scaneClickProTempObj, _currentSelected);
                    }


                    if (null != tbProduct_Rep_ObjDic && tbProduct_Rep_ObjDic.Count > 0)
                    {
                        foreach (KeyValuePair<string,TbProduct_Rep_Obj> keyValue in tbProduct_Rep_ObjDic)
                        {
                            keyValue.Value.ShutDown_RepObj_Completely();
                        }
                    }
                }

                EntityTapMe.lastSelect = null;
                UtilToolFunction.CloseExtent(false);
                if (EasyTouchControls.Me != null && EasyTouchControls.Me.gameObject.gameObject != null)
                {
                    EasyTouchControls.Me.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("EasyTouchControls.Me 无法还原!");
                }

                // Removes every child left under the entity product root.
                CoreUtility.DestroyAllChildrenImmediate(Util.EntityProductRoot);
                break;
            case ProductShowOption.FromProductId:
                HandleExit_ForIndieShowFromProductId();
                break;
        }
        

        // Runs after either branch, so a new show request is accepted again and the controller
        // stops.
        _isSingleView = false;
        RotateScaleController3D.Instance.isStart = false;
		HidePanel();

        if (IsVIP == true)
        {
            TbHomeBarNativeObj.Singleton.TbU2A_AskToShow_MainUI();
        }
        
        
    }

    /// <summary>
    /// Teardown for the product-id mode, also used when loading fails. It shuts down the current
    /// object and every other registered object, clears the dictionary and shows the "start" child
    /// again, which was hidden on entry.
    /// </summary>
    void HandleExit_ForIndieShowFromProductId()
    {
        if (tbProduct_Rep_ObjDic.ContainsKey(_currentSelected.P_ID))
        {
            tbProduct_Rep_ObjDic.Remove(_currentSelected.P_ID);
        }

        if (null != _currentSelected)
        {
            if (null != _currentSelected.P_MainAssetObject)
            {
                DestroyImmediate(_currentSelected.P_MainAssetObject.GetComponent<RotateScaleController3D>());
            }
            _currentSelected.ShutDown_RepObj_Completely();
        }

        if (null != tbProduct_Rep_ObjDic && tbProduct_Rep_ObjDic.Count > 0)
        {
            foreach (KeyValuePair<string, TbProduct_Rep_Obj> keyValue in tbProduct_Rep_ObjDic)
            {
                keyValue.Value.ShutDown_RepObj_Completely();
            }
        }

        tbProduct_Rep_ObjDic.Clear();
        _isSingleView = false;
        transform.Find("start").gameObject.SetActive(true);
		HidePanel();
    }

	public Vector3 useCenter {
		get; private set;
	}

    /// <summary>
    /// Ignores loads that happen outside a session or that belong to an object other than the one
    /// registered for its id.
    /// </summary>
    void OnProductLoadCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
    {
        if (!_isSingleView)
        {
            return;
        }
        
        if (!tbProduct_Rep_ObjDic.ContainsKey(whichProductObj.P_ID))
        {
            return;
        }

        if (tbProduct_Rep_ObjDic[whichProductObj.P_ID] != whichProductObj)
        {
            return;
        }

        // If the object is not loaded yet, the current object's loading is stopped and this object
        // is loaded and made current instead.
        if (!isLoaded)
        {
            _currentSelected.Stop_Download_Or_Unload_Assets();
            whichProductObj.Download_And_LoadAsset();
            _currentSelected = whichProductObj;
            currentProId = _currentSelected.P_ID;
        }
        else
        {
            // Once loaded, the object moves to the "SelectedEntity" layer, gains
            // `SplitProjectParts` if missing, and is centred at the `proShowTran` origin before
            // the controller and views are initialised.
            CoreUtility.setGameObject_layer(whichProductObj.P_MainAssetObject.transform, LayerMask.NameToLayer("SelectedEntity"));
            SplitProjectParts spp = whichProductObj.P_MainAssetObject.GetComponent<SplitProjectParts>();
            if (null == spp)
            {
                spp = whichProductObj.P_MainAssetObject.AddComponent<SplitProjectParts>();
            }
            

            whichProductObj.P_MainAssetObject.transform.parent = proShowTran;
            whichProductObj.P_MainAssetObject.transform.localPosition = Vector3.zero;
            whichProductObj.P_MainAssetObject.transform.localRotation = Quaternion.identity;

			// The entity camera is looked up once and cached for later loads.
			if (null == singleCam)
			{
				singleCam = Util.EntityCameraObject.GetComponent<Camera>();
			}
			RotateScaleController3D.Instance.InitData(singleCam, whichProductObj, UseBoundCenter);
			proInfo.SetProInfo(whichProductObj);
			groupView.SetGoupView(whichProductObj);
			// In scene-object mode the equipment view is built from the original scene rep object,
			// not the displayed copy.
			equipView.SetEquipView(_showOption == ProductShowOption.FromGameObject ? scaneClickProTempObj : whichProductObj);
		}
    }

    /// <summary>
    /// Marks the tag's object as selected now and defers the rest one frame via the coroutine.
    /// </summary>
    public void ShowSingleProduce(BaseTag bt)
    {
		ReflectFatory.Instance.selectionItem(bt.transform);

		this.StartCoroutine (ShowSingleProduce2 (bt));

    }
	public IEnumerator ShowSingleProduce2(BaseTag bt){
		yield return null;
		ShowPanel();
		GameObject g = bt.gameObject;

		// The world pose and the object are saved so that `OnloseSingleViewed` can put the object
		// back. `ChangeLastGameobj` lets the controller change which object is restored.
		lastPositon = g.transform.position;
		lastRotation = g.transform.rotation;
		lastSelectionGameobj = g;

		g.transform.parent = proShowTran;
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.identity;
		if (null == singleCam)
		{
			singleCam = Util.EntityCameraObject.GetComponent<Camera>();
		}
		RotateScaleController3D.Instance.InitData(singleCam, bt, UseBoundCenter,ChangeLastGameobj);
		TSingleton<UtilParam>.Me.singlePattern = false;
		currentProId = bt.ID;
	}
	private void ChangeLastGameobj(GameObject g){
		lastSelectionGameobj = g;
	}
	public void resetSingleProduce(GameObject g){
	}


	/// <summary>
	/// The scene's rep object found from the clicked object's root. On exit its position, rotation
	/// and layout place the returned product.
	/// </summary>
	TbProduct_Rep_Obj scaneClickProTempObj = null;
	/// <summary>
	/// Template for the session. Objects created from equipment clicks copy its space name,
	/// channel, position and rotation.
	/// </summary>
	TbProduct_Rep_Obj singleShowProTempObj = null;
	private ProductShowOption _showOption;

    /// <summary>
    /// A request during an active session is dropped. Otherwise a new dictionary is built, and the
    /// panel is shown even when the handler below started no session, for example when `go` is
    /// null.
    /// </summary>
    void TbServerBridge__on_ProductIndieShow_Requested(ProductShowOption showOption, GameObject go, string prodId)
    {
        if (_isSingleView)
        {
            return;
        }

        tbProduct_Rep_ObjDic = new Dictionary<string, TbProduct_Rep_Obj>();
        _showOption = showOption;
        

        switch (_showOption)
        {
            case ProductShowOption.FromGameObject:
                ProductIndieShow_HandleGameObject(go);
                break;

            case ProductShowOption.FromProductId:
                ProductIndieShow_HandleProductId(prodId);
                break;
        }



        ShowPanel();
    }

    //================================================================


	Vector3 lastPositon = Vector3.zero;
	/// <summary>
	/// These three fields record the object borrowed by `ShowSingleProduce2` and its world pose, so
	/// it can be restored on exit.
	/// </summary>
	Quaternion lastRotation = Quaternion.identity;
	GameObject lastSelectionGameobj = null;

    /// <summary>
    /// If no rep object is found for the root of the clicked object, no session starts. Otherwise a
    /// new rep object is made from the same asset data. It is placed at `proShowTran`'s world
    /// position with zero rotation, registered, made current, flagged as a single product and
    /// published to `UtilParam`.
    /// </summary>
    void ProductIndieShow_HandleGameObject(GameObject go)
    {
        if (null == go)
        {
            return;
        }
		
        scaneClickProTempObj = TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(go.transform.root.gameObject);
		//获取gameobject的根节点
        if (null != scaneClickProTempObj)
        {
            _isSingleView = true;
            Debug.Log("找到的物体为----" + go.name);
            gameObject.SetActive(true);
            currentProId = scaneClickProTempObj.P_ABData.P_ID;

            // Refreshes the scene object's stored transform info from its live object, so the
            // values used on exit match where it stands now.
            scaneClickProTempObj.TransInfo_RenewFrom_MainGameObj();

            singleShowProTempObj = new TbProduct_Rep_Obj(scaneClickProTempObj.P_ABData, scaneClickProTempObj.P_SpaceName, scaneClickProTempObj.P_Channel,
                true, null, null, null, false,false);
            singleShowProTempObj.SetTransform_Pos(proShowTran.position + new Vector3(0, 0.0f, 0));
            singleShowProTempObj.SetTransform_Rot(new Vector3(0f, 0f, 0f));

            // Any object already registered under the same id is shut down before it is replaced,
            // so the dictionary never holds two live objects for one id.
            if (tbProduct_Rep_ObjDic.ContainsKey(singleShowProTempObj.P_ID))
            {
                tbProduct_Rep_ObjDic[singleShowProTempObj.P_ID].ShutDown_RepObj_Completely();
				tbProduct_Rep_ObjDic.Remove(singleShowProTempObj.P_ID);
            }

            tbProduct_Rep_ObjDic.Add(singleShowProTempObj.P_ID, singleShowProTempObj);
            _currentSelected = singleShowProTempObj;
            _currentSelected.P_Single_Pro = true;
            TSingleton<UtilParam>.Me.prod_rep_in_single_pattern_list = _currentSelected;

        }
    }

    /// <summary>
    /// Creates the rep object from the id alone, with space and channel 0. It hides the "start"
    /// child and enables the entity root, which `HandleExit_ForIndieShowFromProductId` undoes.
    /// </summary>
    void ProductIndieShow_HandleProductId(string prodId)
    {
        _isSingleView = true;
        Util.EntityRoot.SetActive(true);
        transform.Find("start").gameObject.SetActive(false);



        TbProduct_Rep_Obj tbProduct_Rep_Obj = new TbProduct_Rep_Obj(prodId, 0, 0, true, null, null, null, false,true);
        tbProduct_Rep_Obj.SetTransform_Pos(proShowTran.position + new Vector3(0, 0.0f, 0));
        tbProduct_Rep_Obj.SetTransform_Rot(new Vector3(0f, 0f, 0f));

        if (tbProduct_Rep_ObjDic.ContainsKey(prodId))
        {
            tbProduct_Rep_ObjDic[prodId].ShutDown_RepObj_Completely();
            tbProduct_Rep_ObjDic.Remove(prodId);
        }

        tbProduct_Rep_ObjDic.Add(prodId, tbProduct_Rep_Obj);
        _currentSelected = tbProduct_Rep_Obj;
        singleShowProTempObj = tbProduct_Rep_Obj;

        currentProId = prodId;
    }





    /// <summary>
    /// Always logs the failure, but ends the session only for the current object in product-id
    /// mode. Failures in scene-object mode are ignored here.
    /// </summary>
    void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichProductObj)
    {
        Debug.LogError("下载失败"+whichProductObj.P_ID);

        if (!_isSingleView)
        {
            return;
        }

        if (_showOption != ProductShowOption.FromProductId)
        {
            return;
        }

        if (_currentSelected != whichProductObj)
        {
            return;
        }

        Debug.LogError("下载失败2"+whichProductObj.P_ID);

        HandleExit_ForIndieShowFromProductId();
    }

    /// <summary>
    /// Applies the same filter as the prepare-data failure, ending a product-id session when its
    /// current object fails to download.
    /// </summary>
    void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
    {
        if (!_isSingleView)
        {
            return;
        }

        if (_showOption != ProductShowOption.FromProductId)
        {
            return;
        }

        if (_currentSelected != whichProductObj)
        {
            return;
        }
        HandleExit_ForIndieShowFromProductId();
    }
}
