/*
 * Runs the main 3D-scene panel. It wires HUD and editor-tool buttons to saving a design, 360
 * sharing, checkout, screenshots, quick travel between stations, VR, help and exit. Awake stores
 * the instance in the static Me and subscribes to server-bridge and region events. Start adds the
 * tip-message and screenshot hooks, and OnEnable raises the permission event that
 * HanleTrigger3DPrivEvent turns into button visibility from UtilParam.current_3d_priv. Save and
 * cart requests are asynchronous: SaveProject or AddAllShoppingCart start them, and
 * OnUpload3DSavedData or OnAddCartPostData finish them. GetSpaceID fills the shared station and
 * space-id lists that checkout and sharing read.
 */
using Effect;
using LitJson;
using Network;
using static Network.MessageReceive;
using MideNex;
using Scene3D_JieSuan.JieSuanMain;
using SimpleJSON;
using TestCenter.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using com.welvilin;
using Oblavel;
using Oblavel.AssetBundleManager;
using Altelix.Debuger;
using Oblavel.HomeBarNative;

/// <summary>
/// One live instance is assumed: Awake overwrites Me and OnDestroy clears it, and many methods find
/// their children through Me rather than through this.
/// </summary>
public class Scene3D : PanelBase
{
    //绑定该脚本的对象实例
    public static Scene3D Me = null;

    /// <summary>
    /// 3d设计权限状态。1为展开信息。2为场景内信息
    /// </summary>
    public enum _3dPriv_OpenStates
    {
        /// <summary>
        /// ShowExtent selects the per-object button set in HanleTrigger3DPrivEvent, and ShowInScene
        /// selects the scene-level set that OnEnable requests; the handler compares the payload
        /// with these values as ints.
        /// </summary>
        ShowExtent = 1,
        ShowInScene = 2,
    }

    //保存图片的下拉菜单的状态
    public enum OnState
    {
        /// <summary>
        /// None is -1, so the following members take 0, 1 and 2 in declaration order; OnClickState
        /// starts at None.
        /// </summary>
        None = -1,
        Fitment,
        Wall,
        Curtain
    }

    public OnState OnClickState = OnState.None;

    //对象销毁时调用
    public override void OnDestroy()
    {
        // Removes the handler Awake registered, so the global event table no longer holds a
        // delegate to this destroyed panel.
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.UnregisterEvent((int)EVENT_TYPE.THREED_PRIV, HanleTrigger3DPrivEvent);
        }
        // Cleared so that code testing Scene3D.Me for null can tell the panel is gone.
        Me = null;
        base.OnDestroy();
    }

    //对象呈现激活状态
    public override void OnEnable()
    {
        //检测并显示快速导航按钮
        ShowOrHideQuickGoBtn();
        // Each activation asks for the scene-level button set; HanleTrigger3DPrivEvent returns at
        // once until current_3d_priv has been set.
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.TriggerEvent(((int)EVENT_TYPE.THREED_PRIV), _3dPriv_OpenStates.ShowInScene);
        }

        base.OnEnable();
    }

    //检测并显示快速导航按钮
    private void ShowOrHideQuickGoBtn()
    {
        // Uses the same station search as GetSpaceID: children of 'men' on the DoorTrigger layer
        // whose name contains 'default', or names containing 'zhandian' when none match. QuickGo
        // is shown only when at least one station is found and is hidden when 'men' is missing.
        // Nothing changes when SceneRoot is null.
        if (null != Util.SceneRoot)
            {
                var menObj = CoreUtility.findGameObject (Util.SceneRoot, "men");
                var quickGo = CoreUtility.findGameObject (gameObject, "HUDButton/HudBtn/QuickGo");
                if (null != menObj && null != quickGo) {
                    List<Transform> zhanList = new List<Transform> ();
                    for (int i = 0; i < menObj.transform.childCount; i++) {
                        Transform zhan = menObj.transform.GetChild (i);
                        if (zhan.name.Contains ("default") && zhan.gameObject.layer == LayerMask.NameToLayer ("DoorTrigger")) {
                            zhanList.Add (zhan);
                        }
                    }
                    // The second pattern is tried only when the first found nothing, so the list
                    // never mixes both naming styles.
                    if (zhanList.Count == 0) {
                        //夸赞的空间站点必须以‘zhandian’开头
                        for (int i = 0; i < menObj.transform.childCount; i++) {
                            Transform zhan = menObj.transform.GetChild (i);
                            if (zhan.name.Contains ("zhandian") && zhan.gameObject.layer == LayerMask.NameToLayer ("DoorTrigger")) {
                                zhanList.Add (zhan);
                            }
                        }
                    }
                    if (zhanList.Count == 0) {
                        if (null != quickGo) {
                            quickGo.SetActive (false);
                        }
                    } else {
                        if (null != quickGo) {
                            quickGo.SetActive (true);
                        }
                    }
                }else if (null != quickGo)
                {
                    quickGo.SetActive(false);
                }
            }
    }

    //对象唤醒时调用
    public override void Awake()
    {
        // Set before any subscription, so handlers that reach the panel through Me can run as soon
        // as events arrive.
        Me = this;

        //绑定请求事件
        TbServerBridge._OnUpload3DSavedData += OnUpload3DSavedData;
        // In this class these two bridge subscriptions and the region subscription are removed in
        // the public Destroy method, while OnDestroy removes only the THREED_PRIV handler.
        TbServerBridge._onGetMyWorkNames += OnGetMyWorkNames;

        //获取我的空间id回调事件
        Choose_City.OnGetRegionFinished += Choose_City_OnGetRegionFinished;
        
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.RegisterEvent((int)EVENT_TYPE.THREED_PRIV, HanleTrigger3DPrivEvent);
        }
    }

    //3d编辑UI权限检测事件响应堆堆栈
    public void HanleTrigger3DPrivEvent(object obj) {

        //如果没有初始化，就不接受回调事件。
        if (TSingleton<UtilParam>.Me.current_3d_priv == null)
        {return;}

        // Per-object set: Remove, Replace, Comment, Detail and the rotation circle follow their
        // privilege flags, Add is hidden, size is shown, and combine or un-combine depends on the
        // selected entity.
        if ((int)obj == ((int)_3dPriv_OpenStates.ShowExtent))
        {
            GameObject removebtn = CoreUtility.findGameObject(Me.gameObject, "EditorTool/Remove");
            if (null != removebtn)
            {
                removebtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.delete);
            }

            GameObject replacebtn = CoreUtility.findGameObject(Me.gameObject, "EditorTool/Replace");
            if (null != replacebtn)
            {
                replacebtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.goods_list);
            }

            GameObject addbtn = CoreUtility.findGameObject(Me.gameObject, "EditorTool/Add");
            if (null != addbtn)
            {
                addbtn.SetActive(false);
            }

            GameObject commentbtn = CoreUtility.findGameObject(Me.gameObject, "EditorTool/Comment");
            if (null != commentbtn)
            {
                commentbtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.comments);

                // The comment message box follows the comments flag. Its grid is then placed at a
                // fixed anchored position with zero height, whatever that flag is.
                EditorTool.Me.msgBox.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.comments);

                    EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-325, 444);
                    EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 0);

                var text = CoreUtility.findGameObjectComponent<Text>(commentbtn, "Text");
                // The counter in the button label is reset to 0, in red, every time this branch
                // runs.
                text.text = string.Format("评论(<color=#FF0000FF>{0}</color>)", "0");
            }

            GameObject detailbtn = CoreUtility.findGameObject(Me.gameObject, "EditorTool/Detail");
            if (null != detailbtn)
            {
                detailbtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.detail);
            }
            GameObject rotationUICircleBtn = CoreUtility.findGameObject(Me.gameObject, "RotationUICircle");
            if (null != rotationUICircleBtn)
            {
                rotationUICircleBtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.rotating);
            }

            // A null result from Object_to_Combine shows combine and hides un-combine, and a
            // non-null result does the reverse, so one of the two is visible whenever both objects
            // exist.
            CombineData combineData = TSingleton<CombineUtil>.Me.Object_to_Combine(Util.SpecialEntity);
            if (combineData == null)
            {
                GameObject combine = CoreUtility.findGameObject(Me.gameObject, "EditorTool/combine");
                if (null != combine)
                {
                    combine.SetActive(true);
                }

                GameObject unCombine = CoreUtility.findGameObject(Me.gameObject, "EditorTool/un-combine");
                if (null != unCombine)
                {
                    unCombine.SetActive(false);
                }


            }
            else
            {
                GameObject combine = CoreUtility.findGameObject(Me.gameObject, "EditorTool/combine");
                if (null != combine)
                {
                    combine.SetActive(false);
                }

                GameObject unCombine = CoreUtility.findGameObject(Me.gameObject, "EditorTool/un-combine");
                if (null != unCombine)
                {
                    unCombine.SetActive(true);
                }


            }

            GameObject Zoombtn = CoreUtility.findGameObject(Me.gameObject, "EditorTool/size");
            if (null != Zoombtn)
            {
                Zoombtn.SetActive(true);
            }
        }

        else if ((int)obj == ((int)_3dPriv_OpenStates.ShowInScene))
        {
            // Scene-level set: Add follows goods_list, OneKeyLayout follows one_key and Replace is
            // hidden. Buttons not named here keep whatever state the previous event left them in.
            GameObject addbtn = CoreUtility.findGameObject(gameObject, "EditorTool/Add");
            if (null != addbtn)
            {
                addbtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.goods_list); 
            }

            GameObject replacebtn = CoreUtility.findGameObject(gameObject, "EditorTool/Replace");
            if (null != replacebtn)
            {
                replacebtn.SetActive(false); 
            }

            GameObject oneKeyLayoutbtn = CoreUtility.findGameObject(gameObject, "EditorTool/OneKeyLayout");
            if (null != oneKeyLayoutbtn)
            {
                oneKeyLayoutbtn.SetActive(TSingleton<UtilParam>.Me.current_3d_priv.one_key);
            }
        }
    }

    //对象激活时调用
    public void Start()
    {
        // TIP_MESSAGE payloads are strings that TipMessage displays; ScreenShot and its completion
        // callback raise this event too.
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.RegisterEvent((int)EVENT_TYPE.TIP_MESSAGE, TipMessage);
        }
        // Pairs with ScreenShot. The completion callback reopens the panels that ScreenShot closed
        // and shows a success tip.
        Oblavel.TbUCamObj._onTbScreenShotCompleted += TbUCamObj__onTbScreenShotCompleted;
        // The watermark child starts hidden every time the panel starts.
        var shuiyin = transform.FindChild("ShuiYin").gameObject;
        if (null != shuiyin)
        {
            shuiyin.SetActive(false);
        }
    }

    /// <summary>
    /// (智能布局功能)
    /// 读取本地保存的布局列表并触发布局消息
    /// </summary>
    /// <param name="designWorkIdOrEmptySceneId">设计方案Id或一个空的场景Id</param>
    public void GetIntelliSpaceLayoutEntity(string designWorkIdOrEmptySceneId)
    {


        // Reads the layout list stored in PlayerPrefs under the design or empty-scene id and
        // broadcasts it as a string array for the layout logic to load.
        List<string> channel_Intelli_list = new List<string>(); 
        //**************************************************************************************
        //根据designId或emptySceneId取出保存在本地的json数据，返回一个channel_Intelli_list    *
        //**************************************************************************************

        string dataString = PlayerPrefs.GetString(designWorkIdOrEmptySceneId);  

        Debug.LogErrorFormat("dataString:{0}", dataString);
        // A missing key reads as an empty string, so parsing is skipped but the event is still
        // raised, with an empty array.
        if (!String.IsNullOrEmpty(dataString))
        {
            // The stored value must be a JSON array; each element's string value becomes one
            // entry, e.g. ["a","b"] yields two entries.
            var jd = SimpleJSON.JSONNode.Parse(dataString);
            var jsonArray = jd.AsArray;
            for (int i = 0; i < jsonArray.Count; i++)
            {  
                channel_Intelli_list.Add(jsonArray[i].Value);
            }

        }
        if (UtilGlobalEvent.Me != null)
        {
            Debug.LogErrorFormat("dataString:{0}", channel_Intelli_list.ToArray().Length);
            UtilGlobalEvent.Me.TriggerEvent((int)EVENT_TYPE.LOAD_LEGACY_INTELLISPACELAYOUT, channel_Intelli_list.ToArray()); //触发布局消息
        }
    }

    /// <summary>
    /// Runs when TbUCamObj reports a finished capture. It calls CloseXPanelShowOther with an empty
    /// name, undoing the ShowXPanelCloseOther call in ScreenShot, then shows the success tip.
    /// </summary>
    void TbUCamObj__onTbScreenShotCompleted(object obj)
    {
        //先关闭遮罩层和扩展
        if (null != UIManagerController.Me)
        {
            UIManagerController.Me.CloseXPanelShowOther(string.Empty);
        }
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)EVENT_TYPE.TIP_MESSAGE, "截图成功");
    }

    /// <summary>
    /// Set only by LoadInMyHome just before it opens the city chooser, so region results from any
    /// other use of the chooser are ignored.
    /// </summary>
    private bool selectFinish = false;  //选择区域后是否成功
    public bool IsShare;
    //选择区域是否成功并进入自己选择的方案
    private void Choose_City_OnGetRegionFinished(bool isFinished,string EmptySceneID,string address)
    {
        // Both the chooser's success and a request from LoadInMyHome are required. The flag is
        // cleared on every result, so one selection loads at most one scene.
        if (isFinished && selectFinish)
        {
            //进入我的方案
            TSingleton<UtilParam>.Me.startOption = Start3DSceneOption.Start_LoadToMyHome;
            selectFinish = false;
            TbAssetsManager.Singleton.AskToLoad_NewEmptyScene_KeepExistingProducts(EmptySceneID, true);
            
        }
        selectFinish = false;
    }

    //对象销毁
    public void Destroy()
    {
        //解绑请求事件
        TbServerBridge._OnUpload3DSavedData -= OnUpload3DSavedData;
        // Removes the three subscriptions made in Awake. Unity does not call a method named
        // Destroy on its own, so callers must invoke it explicitly.
        TbServerBridge._onGetMyWorkNames -= OnGetMyWorkNames;
        Choose_City.OnGetRegionFinished -= Choose_City_OnGetRegionFinished;
    }

    //空间
    public List<int> SpaceId = new List<int>();
    /// <summary>
    /// Filled by GetSpaceID along with SpaceId. Share360Choose removes entries from both lists at
    /// the same index, treating them as parallel.
    /// </summary>
    public List<Transform> zhanList = new List<Transform>();

    //有家具的空间Id
    public List<int> HavObjSpaceId = new List<int>();

    //每个房间的家具总价
    public List<int> RoomGoodsNum = new List<int>();
    /// <summary>
    /// WorkRoom, RoomGoodsNum and HavObjSpaceId are filled together by JieSuanBtn, one entry per
    /// space with at least one qualifying product, so index i refers to the same space in all
    /// three.
    /// </summary>
    public List<List<TbProduct_Rep_Obj>> WorkRoom = new List<List<TbProduct_Rep_Obj>>();
    /// <summary>
    /// Holds the product list of the space JieSuanBtn is currently examining; it is replaced on
    /// each pass of that loop.
    /// </summary>
    List<TbProduct_Rep_Obj> WorkRoomLS = new List<TbProduct_Rep_Obj>();
    //所有家具Id
    private string AllGoodsId = string.Empty;



    /// <summary>
    /// Filled by ScaleHudBtn with each active HUD button and the x position the layout group gave
    /// it.
    /// </summary>
    public Dictionary<Transform, float> m_hud_btn = new Dictionary<Transform, float>();

    /// <summary>
    /// Share target parsed in Share360Choose; -1 means no choice has been made yet.
    /// </summary>
    public int space_num = -1;
    /// <summary>
    /// 在我的方案中加载
    /// </summary>
    public void LoadInMyHome()
    {
        // Collapses the editor-tool tree and closes the extension before loading, like most HUD
        // actions here.
        ScaleAnimator();
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展

        // A known personal city id loads that empty scene at once while keeping current products.
        // Without one, the city chooser opens and Choose_City_OnGetRegionFinished continues the
        // load when a region is picked.
        string id = null != PersonalCenterPanelManager.instance ? PersonalCenterPanelManager.instance.PersonCityID : null;
        if (id != null && id != string.Empty)
        {
            //进入我的方案
            TSingleton<UtilParam>.Me.startOption = Start3DSceneOption.Start_LoadToMyHome;
            TbAssetsManager.Singleton.AskToLoad_NewEmptyScene_KeepExistingProducts(id, true);
        }
        else
        {
            selectFinish = true;  // 监听一个标识量为真
            Choose_City.GetInstance().Choose_City_OnBtnClick(gameObject.transform, Choose_City.RightOrPortrait.Right);
        }
    }

    /// <summary>
    /// 全景
    /// </summary>
    public void quanjing()
    {
        ScaleAnimator();
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展

        // Switches from the main root to the entity root and hides the touch controls. It then
        // places a fresh copy of SceneEntity at the origin under the 'Product' node and points the
        // rotate/scale controller at the scene root, using the entity camera.
        Util.MainRootObj.SetActive(false);
        Util.EntityRoot.SetActive(true);
        EasyTouchControls.Me.visible = false;

        Transform tr = CoreUtility.findGameObject(Util.EntityRoot, "Product").transform;
        var mc = Instantiate(Util.SceneEntity, Vector3.zero, Quaternion.identity) as GameObject;
        if (null != tr)
        {
            mc.transform.SetParent(tr);
            RotateScaleController3D.Instance.InitSceneData(Util.EntityCameraObject.GetComponent<Camera>(), Util.SceneRoot, true);
        }
    }

    /// <summary>
    /// 漫游
    /// </summary>
    public void manyou()
    {
        // Only logs, collapses the editor-tool tree and closes the extension; no other mode change
        // happens in this method.
        Debug.LogErrorFormat("manyou()");
        ScaleAnimator();
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展
    }

    /// <summary>
    /// 设置家具缩放按钮父节点的缩放。
    /// </summary>
    public void ScaleAnimator()
    {
        // Called first by most HUD actions. It finds EditorTool under Me and asks it to scale its
        // tree only while that tool object is active.
        if (null != Me)
        {
            EditorTool edt = CoreUtility.findGameObjectComponentX<EditorTool>(Me.gameObject, "EditorTool");
            if (edt.gameObject.activeSelf)
            {
                edt.ScaleTree();
            }
        }
    }

    /// <summary>
    /// 截图
    /// </summary>
    public void ScreenShot()
    {
        // Closes the extension and, through UIManagerController, the other panels before the
        // capture. If the capture call throws, a failure tip is shown; otherwise the completion
        // callback reopens the panels.
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展 
        if (null != UIManagerController.Me)
        {
            UIManagerController.Me.ShowXPanelCloseOther(string.Empty);
        }

        ScaleAnimator();

        try {

            //添加截图并移动到相册消息的具体执行部分

            Oblavel.TbUCamObj.Singleton.UnityScreenShotAndMoveToPhotoAlbum(Oblavel.TbScreenShotEncode.Png);
        } 
        catch (Exception) {
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent ((int)EVENT_TYPE.TIP_MESSAGE, "截图失败");
        }
        
    }

    Texture2D CaptureCamera2(Camera camera, Rect rect)
    {
        // Renders the camera once into a temporary RenderTexture of the rect's size and copies it
        // into an RGB24 texture without mipmaps. The rect size is truncated to ints, e.g. 1280.7
        // becomes 1280.
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        camera.targetTexture = rt;
        camera.Render(); //这里是直接获取摄像机画面，如果需要的话， 你也可以读取屏幕像素  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        // Both the camera target and the active render target are reset before the RenderTexture
        // is destroyed, so neither is left pointing at a destroyed texture.
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        // Writes a PNG to persistentDataPath/Screenshot.png, replacing any earlier file of that
        // name, and returns the texture to the caller.
        byte[] bytes = screenShot.EncodeToPNG();
        string filename = Application.persistentDataPath + "/Screenshot.png";
        System.IO.File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));

        return screenShot;
    }

    /// <summary>
    /// 提示消息
    /// </summary>
    public void TipMessage(object obj)
    {
        // Shows a string payload in the TipMessage object; non-string or empty payloads are
        // ignored.
        var msg = CoreUtility.findGameObject(Me.gameObject, "TipMessage");
        if (null != msg)
        {
            string name = obj as string;
            if (!string.IsNullOrEmpty(name) && null != msg)
            {
                msg.SetActive(true);
                var text = CoreUtility.findGameObjectComponentX<Text>(msg, "Text");
                if (null != text)
                {
                    text.text = name;
                    // After one second the tip hides itself and its text is cleared.
                    TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(1, () =>
                    {
                        msg.SetActive(false);
                        text.text = string.Empty;
                    });
                    //调节背景大小使其与文字大小相匹配
                    GameObject BG = CoreUtility.findGameObject(msg, "Image");
                    if (null != BG)
                    {
                        // Background width grows with the text, height unchanged: 60 per character
                        // plus 120, so '截图成功' (4 characters) gives 4 * 60 + 120 = 360.
                        BG.GetComponent<RectTransform>().sizeDelta = new Vector2(text.text.Length * 60 + 120, BG.GetComponent<RectTransform>().sizeDelta.y);
                    }
                }
            }
        }
    }

    private void CaptureCamera(Camera camera, Rect rect)
    {
        //截取屏幕图片
        if (camera == null)
            return;
        // Same render-and-read steps as CaptureCamera2; a null camera returns before anything is
        // allocated.
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        camera.targetTexture = rt;
        camera.Render(); //这里是直接获取摄像机画面，如果需要的话， 你也可以读取屏幕像素  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        byte[] bytes = screenShot.EncodeToPNG();
        //截屏照片存储
        string storagePath = string.Empty;
        // Mobile players store under persistentDataPath, Windows players under dataPath, and the
        // Windows editor under dataPath with '/Assets' removed; other platforms keep the empty
        // string.
        if (Application.platform == RuntimePlatform.Android || Application.platform==RuntimePlatform.IPhonePlayer)
        {
            storagePath = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            storagePath = Application.dataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            //把取出来的最后一个"/Assets"去掉再赋值  
            storagePath = Application.dataPath;
            storagePath = storagePath.Replace("/Assets", "");
        }
        // realtimeSinceStartup and the random number (1 to 999) are added as numbers before the
        // extension is appended, e.g. 12.25 + 7 gives '19.25.png' and a file named
        // 'screencapture19.25.png'.
        string fileName = Time.realtimeSinceStartup + UnityEngine.Random.Range(1, 1000) + ".png";
        storagePath = storagePath + "/screencapture" + fileName;
        System.IO.File.WriteAllBytes(storagePath, bytes);

        // The path is announced through SHOW_MESSAGE and also in a five-second native message.
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)EVENT_TYPE.SHOW_MESSAGE, string.Format("截屏了一张照片: {0}", storagePath));
        TbHomeBarNativeObj.Singleton.ShowMessage("截图路径保存在我的相册里！" + storagePath, 5f);
        // The texture is destroyed and unused assets unloaded once the bytes are written, so the
        // capture does not stay in memory.
        DestroyImmediate(screenShot);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 保存工作完成的回调逻辑
    /// </summary>
    /// <param name="reqState">请求结果</param>
    /// <param name="err">错误信息</param>
    /// <param name="msg">消息</param>
    /// <param name="result">结果值</param>
    /// <param name="newOrOverWrittenDesignWorkId">是否得到新的设计方案id，-1表示未得到，否则得到id</param>
    private void OnUpload3DSavedData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, Upload3DDataResult result, string newOrOverWrittenDesignWorkId)
    {
        // Answers a save request. The loading image from SaveNewProject is closed first, whatever
        // the result.
        LoadingPanel.Me.CloseLoadingImgs();

        GameObject SaveProjectTip = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip");

        if (reqState ==RequestState.RS_Success)
        {
            Debug.LogErrorFormat("newOrOverWrittenDesignWorkId:{0}", newOrOverWrittenDesignWorkId);

            // Stored so Share360 can tell that an empty scene has been saved before sharing.
            TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId = newOrOverWrittenDesignWorkId;
            GameObject success = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/SuccessOrError/success");
            if (null != success)
            {
                // The success tip and its SaveProjectTip container stay visible for 2.5 seconds,
                // and then both are hidden.
                success.SetActive(true);

                if (null != SaveProjectTip) {
                    SaveProjectTip.SetActive (true);
                }
                ///2.5秒后自动关闭
                TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(2.5f, () =>
                {
                    success.SetActive(false);
                    if (null != SaveProjectTip) {
                        SaveProjectTip.SetActive (false);
                    }
                });
            }

        }
        else
        {
            // JsonRequireError reports the error type before the error tip is shown for the same
            // 2.5 seconds.
            UtilToolFunction.JsonRequireError(err);
            GameObject error = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/SuccessOrError/error");
            if (null != error)
            {
                    error.SetActive(true);

                    if (null != SaveProjectTip) {
                       SaveProjectTip.SetActive (true);
                    }
                    ///2.5秒后自动关闭
                    TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(2.5f, () =>
                        {
                            error.SetActive(false);
                             if (null != SaveProjectTip) {
                               SaveProjectTip.SetActive (false);
                            }
                        });
            }
        }

        //保存结束后移除保存组件
        SaveOneKeyLayout layout = gameObject.GetComponent<SaveOneKeyLayout>();
        // SaveProject adds this component before saving. It is removed here whatever the outcome,
        // and the next save adds it again.
        if (null != layout)
        {
            DestroyImmediate(layout);
        }
    }

    /// <summary>
    /// 获取我的方案回调事件
    /// </summary>
    /// <param name="reqState"></param>失败成功请求
    /// <param name="err"></param>错误信息提醒
    /// <param name="msg"></param>消息提醒
    /// <param name="returnJsonString"></param>
    private void OnGetMyWorkNames(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString)
    {
        // On success the returned JSON is only searched for the typed name as plain text and a
        // match is logged; every path ends in a SaveNew request with that name.
        if (reqState == RequestState.RS_Success && err == TbAbsoluteData.ErrType.ET_OK)
        {

            //判断返回的json中是否含有正在保存的方案名称
            InputField currentSavedName = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/InputNewProjectName/ProjectText").GetComponent<InputField>();
            if (null != currentSavedName)
            {
                if (returnJsonString.Contains(currentSavedName.text))
                {
                    Debug.LogError("是否替换原有方案");
                    
                    /// 当保存是使用SaveOneKeyLayout时，系统会覆盖该保存方案名，参看'assetsmanger'下的保存
                    TbAssetsManager.Singleton.AskToSave_SceneData(TbSaveOption.SaveNew,currentSavedName.text);

                }
                else
                {
                    TbAssetsManager.Singleton.AskToSave_SceneData(TbSaveOption.SaveNew,currentSavedName.text);
                }
            }
        }
        else
        {
            //直接上传
            InputField currentSavedName = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/InputNewProjectName/ProjectText").GetComponent<InputField>();
            
            /// 当保存是使用SaveOneKeyLayout时，系统会覆盖该保存方案名，参看'assetsmanger'下的保存
            TbAssetsManager.Singleton.AskToSave_SceneData(TbSaveOption.SaveNew,currentSavedName.text);
        }
    }

    /// <summary>
    /// 保存工程
    /// </summary>
    public void SaveProject()
    {
        // Without a login only a toast is shown, plus the native login view when the app runs with
        // native UI.
        if (TbServerBridge.Singleton.P_IsUserLogIn == false)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录后保存");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {         
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }
            return;
        }

        /// <summary>
        /// 因为保存是异步操作，还需要使用该组件的某个方法，等结果回传过来再销毁。
        /// </summary>
        SaveOneKeyLayout layout = gameObject.GetComponent<SaveOneKeyLayout>();
        // At most one SaveOneKeyLayout is kept on the object, because OnUpload3DSavedData destroys
        // it when the upload answers.
        if (null == layout) 
        {
            gameObject.AddComponent<SaveOneKeyLayout>();
        }

        ScaleAnimator();
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展
        
        Debug.LogErrorFormat("UtilParam.Me.startOption:{0}  UtilParam.Me.editOption:{1}",TSingleton<UtilParam>.Me.startOption,TSingleton<UtilParam>.Me.editOption);
        // A scene that isn't editable gets the noEditor tip for 2.5 seconds instead of a save
        // dialog.
        if (TSingleton<UtilParam>.Me.editOption != EditOption.CanEdit)
        {
                GameObject noEditor = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/SuccessOrError/noEditor");
                if (null != noEditor)
                {
                    noEditor.SetActive(true);

                    GameObject SaveProjectTip = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip");
                    if (null != SaveProjectTip)
                    {
                        SaveProjectTip.SetActive(true);
                    }
                    //2.5秒后自动关闭
                    TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(2.5f, () =>
                    {
                        noEditor.SetActive(false);
                        if (null != SaveProjectTip)
                        {
                            SaveProjectTip.SetActive(false);
                        }
                    });
                }
        }
        else
        {
            // Designs opened from a set or from my works are saved as new only when is_other_works
            // is set. Empty scenes and scenes loaded into my home always start a new design, and
            // other start options open no dialog.
            switch(TSingleton<UtilParam>.Me.startOption)
            {
                case Start3DSceneOption.Start_DesignSet:  //  进入aa扩展见方案
                case Start3DSceneOption.Start_MyWorks:   //   进入我的方案
                    if (TSingleton<UtilParam>.Me.is_other_works)
                    {                  
                        SaveView(true);

                    }
                    else
                    {
                        SaveView(false);
                    }
                    break;
                case Start3DSceneOption.Start_EmptyScene:  //  进入一个新的空的场景
                case Start3DSceneOption.Start_LoadToMyHome:  //  在我的方案中加载aa扩展halla
                            SaveView(true);
                    break;
            }  
        }
    }

    public void SaveView(bool isNew)
    {
        // isNew shows the name input, prefilled with work_name when that is set. Otherwise the
        // name is still prefilled but the new-or-override choice is shown. Either way the
        // SaveProjectTip container opens only if the inner panel was found.
        GameObject loadpp = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/InputNewProjectName");
        if (isNew)
        {
            if (null != loadpp)
            {
                loadpp.SetActive(true);

                if (!string.IsNullOrEmpty(TSingleton<UtilParam>.Me.work_name))
                {
                    GameObject ProjectText = CoreUtility.findGameObject(loadpp, "ProjectText");
                    if (null != ProjectText)
                    {
                        InputField inputX = ProjectText.GetComponent<InputField>();
                        if (null != inputX)
                        {
                            inputX.text = TSingleton<UtilParam>.Me.work_name;
                        }
                    }
                }
                GameObject SaveProjectTip = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip");
                if (null != SaveProjectTip)
                {
                    SaveProjectTip.SetActive(true);
                }
            }
        }
        else
        {
            if (null != loadpp)
            {
                if (!string.IsNullOrEmpty(TSingleton<UtilParam>.Me.work_name))
                {
                    GameObject ProjectText = CoreUtility.findGameObject(loadpp, "ProjectText");
                    if (null != ProjectText)
                    {
                        InputField inputX = ProjectText.GetComponent<InputField>();
                        if (null != inputX)
                        {
                            inputX.text = TSingleton<UtilParam>.Me.work_name;
                        }
                    }
                }
            }
            GameObject SaveOriginalProject = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/NewOrOverRideProject");
            if (null != SaveOriginalProject)
            {
                SaveOriginalProject.SetActive(true);

                GameObject SaveProjectTip = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip");
                if (null != SaveProjectTip)
                {
                    SaveProjectTip.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// 保存新方案
    /// </summary>
    public void SaveNewProject()
    {
        // The loading image is shown here and closed by OnUpload3DSavedData when the server
        // answers.
        LoadingPanel.Me.showLoadingImgs(false);

        GameObject loadpp = CoreUtility.findGameObject(Me.gameObject, "SaveProjectTip/InputNewProjectName/ProjectText");
        InputField ProjectNameInputField = loadpp.GetComponent<InputField>();
        if (null != ProjectNameInputField)
        {
            /// 当保存是使用SaveOneKeyLayout时，系统会覆盖该保存方案名，参看'assetsmanger'下的保存
            TbAssetsManager.Singleton.AskToSave_SceneData(TbSaveOption.SaveNew, ProjectNameInputField.text);
        }
    }

    /// <summary>
    /// 覆盖保存方案
    /// </summary>
    /// <param name="Name"></param> 方案名
    public void OverideProject(string Name)
    {
        /// 当保存是使用SaveOneKeyLayout时，系统会覆盖该保存方案名，参看'assetsmanger'下的保存
        TbAssetsManager.Singleton.AskToSave_SceneData(TbSaveOption.OverrideCurrent, Name);
    }

    /// <summary>
    /// 360分享
    /// </summary>
    public void Share360()
    {
        // Quality level 0, the first entry in the quality settings, is refused before the login
        // check.
        int quality = QualitySettings.GetQualityLevel();
        if (quality == 0)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("改设备配置过低，建议用更高级的的设备！");
            return;
        }

        // Without a login only a toast is shown, plus the native login view in native UI mode.
        if (TbServerBridge.Singleton.P_IsUserLogIn == false)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请先登录后再分享");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }

            return;
        }

        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展

        //如果是在空场景或方案进入，如果没保存，就弹出提示对话框
        if (TSingleton<UtilParam>.Me.startOption == Start3DSceneOption.Start_EmptyScene
            && string.IsNullOrEmpty(TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId))
        {
            // An empty scene can be shared only after a save has stored
            // newOrOverWrittenDesignWorkId; scenes started in other ways skip this check.
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请先保存后再分享");
            return;
        }

        // Only opens ShareChoose; the capture itself starts in Share360Choose.
        Me.transform.FindChild("ShareChoose").gameObject.SetActive(true);
    }

    /// <summary>
    /// 360分享选择
    /// </summary>
    /// <param name="space"></param>
    public void Share360Choose(GameObject space)
    {
        space_num = -1;
        // The choice is the number after the first underscore in the clicked object's name, e.g.
        // 'Space_1' gives 1. Values other than 0 and 1 only hide the chooser, toggle the HUD and
        // set IsShare.
        space_num = int.Parse(space.name.Split('_')[1]);

        Me.transform.FindChild("ShareChoose").gameObject.SetActive(false);

        HUDAnimator.Me.ShowOrHide();
        IsShare = true;
        // 0 captures only the current space, with the loading panel reused as progress display.
        if (space_num == 0)
        {
            Me.ShowLoadProgress();

            CubemapMaker2.Instance.is_All = false;
            CubemapMaker2.Instance.CreateCubemap();
        }
        else if (space_num == 1)
        {
            // 1 captures all spaces. GetSpaceID(true) collects station ids without the extra ids
            // used by checkout, and the listed ids are then dropped from both lists, stepping i
            // back so the following element is not skipped.
            CubemapMaker2.Instance.is_All = true;
            GetSpaceID(true);
            for (int i = 0; i < SpaceId.Count; i++)
            {
                if (SpaceId[i] == 5 || SpaceId[i] == 10 || SpaceId[i] == 11 || SpaceId[i] == 12 || SpaceId[i] == 13 || SpaceId[i] == 14 || SpaceId[i] == 15)
                {
                    SpaceId.RemoveAt(i);
                    zhanList.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < SpaceId.Count; i++)
            {
                // The current channel's entry is taken out of both lists and its capture is
                // started with the progress display; the other entries remain in SpaceId and
                // zhanList.
                if (SpaceId[i] == TSingleton<UtilParam>.Me.channel)
                {
                    SpaceId.RemoveAt(i);
                    zhanList.RemoveAt(i);
                    Me.ShowLoadProgress();
                    
                    CubemapMaker2.Instance.CreateCubemap();
                }
            }
        }

    }

    /// <summary>
    /// 关闭360分享
    /// </summary>
    public void CloseShare360()
    {
        // Clears the flag set in Share360Choose; Exit3DScene clears it as well.
        IsShare = false;
    }

    /// <summary>
    /// 点击快速导航的按钮
    /// </summary>
    /// <param name="spaceid">空间id</param>
    /// <param name="zhan">空间站点</param>
    public void QuickGoUIBtnClick(byte spaceid, Transform zhan)
    {
        // Teleports the player to a station: its position, only its yaw and unit scale. The camera
        // is placed at playHigh above the player root.
        if (null != zhan)
        {
            Util.PlayerRoot.transform.position = zhan.position;
            Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, zhan.localEulerAngles.y, 0);
            Util.PlayerRoot.transform.localScale = Vector3.one;

            Util.MainCameraObj.transform.localPosition = new Vector3(0f, TSingleton<UtilParam>.Me.playHigh, 0f);
            Util.MainCameraObj.transform.localRotation = Quaternion.Euler(zhan.rotation.x, 0f, 0f);
            UtilToolFunction.CloseExtent(false);   //  关闭方案扩展 

            if (null != LoadingPanel.Me)
            {
                // The loading panel is told which channel is now entered, then MainLogic removes
                // its buttons.
                LoadingPanel.Me.LoadWhichChannel(spaceid);
            }

            MainLogic.Instance.DestoryMyAllButton();
        }
    }

    /// <summary>
    /// Both fields are read by SelectionPlatform; platform is parsed from the clicked object's name
    /// in the same way as space_num.
    /// </summary>
    public int platform = -1;
    public string Share360Url = string.Empty;
    /// <summary>
    /// 选择分享平台
    /// </summary>
    /// <param name="s_platform"></param>
    public void SelectionPlatform(GameObject s_platform)
    {
        platform = -1;
        // e.g. a name 'Platform_2' gives 2. The share call is made only in native UI mode and
        // sends whatever Share360Url currently holds.
        platform = int.Parse(s_platform.name.Split('_')[1]);
        if(TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            //170414修改360分享接口调用
            TbHomeBarNativeObj.Singleton.Tb_U2A_Share360(Share360Url, platform);
        }
    }

    /// <summary>
    /// 展示加载进度
    /// </summary>
    public void ShowLoadProgress()
    {
        // Reuses LoadingPanel as a capture progress display: Download and its progress image on,
        // background off, Bg on, cancel hidden, text '截图中..' and 0 percent.
        LoadingPanel.Me.gameObject.SetActive(true);
        GameObject download = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "Download");
        download.SetActive(true);
        GameObject bg = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "background");
        bg.SetActive(false);
        GameObject bg2 = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "Bg");
        bg2.SetActive(true);
        GameObject img = CoreUtility.findGameObject(download, "DownloadProgress");
        img.SetActive(true);
        GameObject cancel = CoreUtility.findGameObject(download, "CancelDownload");
        if (null != cancel)
        {
            cancel.SetActive(false);
        }
        LoadingPanel.Me.detail.text = "截图中..";
        // Mathf.Floor(0) converts to the text '0', the same form SetLoadProgress writes.
        LoadingPanel.Me.percent.text = Convert.ToString(Mathf.Floor(0));
        LoadingPanel.Me.percentImg.fillAmount = 0;
        if (null != UIManagerController.Me)
        {
            // The touch controls and this panel are closed, so the HUD is out of the way while the
            // capture runs.
            UIManagerController.Me.ClosePanel("EasyTouchControls");
            UIManagerController.Me.ClosePanel("Scene3D");
        }
    }

    /// <summary>
    /// 设置加载进度
    /// </summary>
    /// <param name="detail"></param>
    /// <param name="percent"></param>
    /// <param name="percentImg"></param>
    public void SetLoadProgress(string detail, float percent, float percentImg)
    {
        // percent is a 0–1 fraction shown floored as a whole percentage, e.g. 0.456 gives 45.6 and
        // then '45'. percentImg is passed straight to the fill amount.
        LoadingPanel.Me.detail.text = detail;
        LoadingPanel.Me.percent.text = Convert.ToString(Mathf.Floor(percent * 100));
        LoadingPanel.Me.percentImg.fillAmount = percentImg;
    }

    /// <summary>
    /// 关闭加载进度
    /// </summary>
    public void CloseLoadProgress()
    {
        // Undoes ShowLoadProgress and resets the bar to 0. LoadingPanel itself stays active, and
        // the panels ShowLoadProgress closed are not reopened here.
        GameObject bg = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "background");
        bg.SetActive(false);
        GameObject bg2 = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "Bg");
        bg2.SetActive(false);
        GameObject download = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "Download");
        GameObject img = CoreUtility.findGameObject(download, "DownloadProgress");
        img.SetActive(false);
        LoadingPanel.Me.percentImg.fillAmount = 0;
        LoadingPanel.Me.percent.text = "0";
        GameObject cancel = CoreUtility.findGameObject(download, "CancelDownload");
        if (null != cancel)
        {
            cancel.SetActive(false);
        }
        download.SetActive(false);

    }

    /// <summary>
    /// 加入购物车回调
    /// </summary>
    /// <param name="reqState">请求结果</param>
    /// <param name="err">错误信息</param>
    /// <param name="msg">返回信息</param>
    /// <param name="result">数据</param>
    /// <param name="fail_goodsNum">失败家具数量</param>
    private void OnAddCartPostData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddCartOption result, int fail_goodsNum)
    {
        // Any failure, of the request or of the add result, unsubscribes, clears IsAddCart and
        // shows a failure toast. On success the result panel named '2' is shown and the other
        // checkout panels are hidden.
        if (reqState == RequestState.RS_Success && err == TbAbsoluteData.ErrType.ET_OK)
        {
            if (result == AddCartOption.AddSuccess)
            {
                foreach (Transform tranIndex in JieSuanTranArray)
                {
                    if (tranIndex.name == "2")
                    {
                        LoadingPanel.Me.CloseLoadingImgs();
                        tranIndex.gameObject.SetActive(true);
                        TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("加入购物车成功");
                        // Unsubscribing and clearing IsAddCart happen inside the loop on the
                        // success path, so they take place only when a panel named '2' is among
                        // JieSuanTranArray.
                        IsAddCart = false;
                        TbServerBridge._OnAddCartPostData -= OnAddCartPostData;
                    }
                    else
                    {
                        tranIndex.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                TbServerBridge._OnAddCartPostData -= OnAddCartPostData;
                IsAddCart = false;
                TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("加入购物车失败");
            }
        }
        else
        {
            TbServerBridge._OnAddCartPostData -= OnAddCartPostData;
            IsAddCart = false;
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("加入购物车失败");
        }
    }



    /// <summary>
    /// Filled on first use by JieSuanBtn from JieSuanUI's children named 0, 1 and 2, and reused
    /// after that.
    /// </summary>
    private RectTransform[] JieSuanTranArray;
    /// <summary>
    /// 进入结算
    /// </summary>
    public void JieSuanBtn()
    {
        ScaleAnimator();
		UtilToolFunction.CloseExtent(false);   //  关闭方案扩展

		// The three per-space lists are rebuilt on each call. GetSpaceID without share appends ids
		// 17, 14 and 0 when missing, so SpaceId has at least three entries here.
		WorkRoom.Clear();
		RoomGoodsNum.Clear();
		GetSpaceID();

		HavObjSpaceId.Clear();

        Debug.LogError("准备加入购物车,空间数目"+ SpaceId.Count);

		if (SpaceId.Count != 0)
		{
            Debug.LogError("2准备加入购物车,空间数目" + SpaceId.Count);
            for (int i = 0; i < SpaceId.Count; i++)
			{
                Debug.LogError("2准备加入购物车, TbAssetsManager.Singleton=" + TbAssetsManager.Singleton);
                // A null product list is logged, and that space adds nothing to the lists.
                WorkRoomLS = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(SpaceId[i]);
                if (null != WorkRoomLS)
                {
                    Debug.LogError(string.Format("当前空间{0}有{1}家具", SpaceId[i], WorkRoomLS.Count));
                }
                else
                {
                    Debug.LogError("无法检查当前空间"+SpaceId[i]);
                }

				List<TbProduct_Rep_Obj> WorkRoomCopy = new List<TbProduct_Rep_Obj>();
				int GoodsNum = 0;
                if (null != WorkRoomLS && WorkRoomLS.Count > 0)
				{
					// Products marked not for sale are skipped. With no vipId every other product
					// counts; with one, only products whose supplier id equals it. Example: three
					// products, one not for sale and one from another supplier, give GoodsNum 1.
					for (int f = 0; f < WorkRoomLS.Count; f++)
					{
                        Debug.LogError(WorkRoomLS[f].P_ABData.P_AB_Name + "是否非卖品？" + WorkRoomLS[f].P_ABData.P_NotSale);
						//如果不是非卖品添加到购物车
                        if (!WorkRoomLS[f].P_ABData.P_NotSale)
						{
							//判断商品供应商是否和保存的一样
                            if (string.IsNullOrEmpty(MainLogic.Instance.vipId))
							{
								WorkRoomCopy.Add(WorkRoomLS[f]);
								GoodsNum++;
							}
                            else if (MainLogic.Instance.vipId.Equals(WorkRoomLS[f].P_ABData.P_Suppliers_id))
							{
								WorkRoomCopy.Add(WorkRoomLS[f]);
								GoodsNum++;
							}
							else
							{
                                Debug.LogError(MainLogic.Instance.vipId + "商品供应商和产品供应商不匹配，不添加" + WorkRoomLS[f].P_ABData.P_Suppliers_id);
							}
						}
                        else 
                        {
                            Debug.LogError("！！！！是否非卖品？" + WorkRoomLS[f].P_ABData.P_NotSale);
                        }
					}
					// Spaces with no qualifying product are left out of all three lists, which
					// keeps their indexes aligned.
					if (GoodsNum > 0)
					{
						HavObjSpaceId.Add(SpaceId[i]);
						WorkRoom.Add(WorkRoomCopy);
						RoomGoodsNum.Add(GoodsNum);
					}
				}
			}
		}

		// HavObjSpaceId was cleared above and so is not null here. An empty result shows a toast
		// and returns before any checkout UI opens.
		if (null == HavObjSpaceId || HavObjSpaceId.Count == 0)
		{
            Debug.LogError("havespaceid" + HavObjSpaceId);
            if(null != HavObjSpaceId) {
                Debug.LogError(HavObjSpaceId.Count);
            }
			TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("你没有添加任何家具");
			return;
		}

		if (null == JieSuanTranArray)
		{
			JieSuanTranArray = new RectTransform[3];
			for (int i = 0; i < 3; i++)
			{
                JieSuanTranArray[i] = transform.Find("JieSuanUI/" + i).GetComponent<RectTransform>();
			}
		}

		transform.Find("JieSuanUI").gameObject.SetActive(true);
		transform.Find("JieSuanUI").localScale = Vector3.one;
        foreach (Transform itemTran in JieSuanTranArray)
		{
            // Only panel '0' is shown. Its scroller gets one row per space with goods, and the
            // total price line gets the sum over all collected products.
            itemTran.gameObject.SetActive(itemTran.name == "0");
            if (itemTran.name == "0")
			{
                itemTran.FindChild("Scroller").GetComponent<Controller>().LoadData(HavObjSpaceId.Count);
				float pricetotal = 0;
                for (int j = 0; j < WorkRoom.Count; j++)
				{
					for (int k = 0; k < WorkRoom[j].Count; k++)
					{
                        // Prices are stored as strings and parsed as floats, e.g. '12.5' and '3'
                        // give 15.5, shown as '￥15.50'.
                        pricetotal += float.Parse(WorkRoom[j][k].P_ABData.P_Object_ShopPrice);
					}
				}
                itemTran.FindChild("jiesuan/总价").GetComponent<Text>().text = string.Format("￥{0}", pricetotal.ToString("0.00"));
			}
		}
    }

    /// <summary>
    /// True from sending the cart request until OnAddCartPostData handles the answer; while it is
    /// true, AddAllShoppingCart does nothing.
    /// </summary>
    bool IsAddCart = false;//是否正在加入购物车
    /// <summary>
    /// 把一键添加的家具加入购物车
    /// </summary>
    public void AddAllShoppingCart()
    {
        if (TbServerBridge.Singleton.P_IsUserLogIn == false)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("你还没有登录");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }
            return;
        }
        //获取sceneMarker的再3d设计方案配置id
        AllGoodsId = "";
        // Every cart row carries this id: sceneData's design-set id when sceneData exists, the
        // fixed string otherwise.
        string designId = TSingleton<UtilParam>.Me.sceneData == null ? "63" : TSingleton<UtilParam>.Me.sceneData.P_DesignSet_Id;

        if (!IsAddCart)
        {
            if (null != WorkRoom && WorkRoom.Count > 0)
            {
                // The body has the form
                // {"goods_list":[{"goods_id":…,"designer_id":…,"goods_number":1},…]}, one row per
                // collected product, so two copies of one product give two rows of quantity 1.
                JSONClass goodsList = new JSONClass();
                JSONArray goodsArray = new JSONArray();
                for (int i = 0; i < WorkRoom.Count; i++)
                {
                    for (int j = 0; j < WorkRoom[i].Count; j++)
                    {
						// Each id is followed by a comma, e.g. 'a,b,'; GoToJieSuan passes this
						// string to the native cart.
						AllGoodsId += WorkRoom[i][j].P_ABData.P_ID + ",";
                        var goods = new JSONClass();
						goods.Add("goods_id", new JSONData(WorkRoom[i][j].P_ABData.P_ID));
                        goods.Add("designer_id", new JSONData(designId));
                        goods.Add("goods_number", new JSONData(1));
                        goodsArray.Add(goods);
                    }
                }
                goodsList.Add("goods_list", goodsArray);
                // The flag and the handler are set before the request is sent, so the answer finds
                // them in place; the handler detaches itself.
                IsAddCart = true;
                TbServerBridge._OnAddCartPostData += OnAddCartPostData;
                TbServerBridge.Singleton.AddCartPost(goodsList);
                LoadingPanel.Me.showLoadingImgs(false);
            }
            else
            {
                // Reached when JieSuanBtn has not filled WorkRoom since the lists were last
                // cleared.
                TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("当前房间内没有家具！");
            }
        }
    }

    /// <summary>
    /// 去结算
    /// </summary>
    public void GoToJieSuan()
    {
        // The checkout UI is hidden in every mode, but the ids are handed to the native cart only
        // in native UI mode.
        transform.Find("JieSuanUI").gameObject.SetActive(false);
        
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            TbHomeBarNativeObj.Singleton.Tb_U2A_UnityToShoppingCart(AllGoodsId);
        }
    }

    /// <summary>
    /// 获取所有的空间id
    /// </summary>
    public void GetSpaceID(bool share = false)
    {
		// Clears both lists, then collects stations under 'men' using the same two naming patterns
		// as ShowOrHideQuickGoBtn.
		if (null != SpaceId && SpaceId.Count > 0)
		{
			SpaceId.Clear();
		}
		if (null != zhanList && zhanList.Count > 0)
		{
			zhanList.Clear();
		}
		if (null != Util.SceneRoot)
		{
			var menObj = CoreUtility.findGameObject(Util.SceneRoot, "men");   // 'men' 表示空间站，每个空间站是一个 GameObject.
			if (null != menObj)
			{
				for (int i = 0; i < menObj.transform.childCount; i++)
				{
                    Transform zhan = menObj.transform.GetChild(i);
                   
                    //方式一：
                    //直接通过名称判断来获取编号
                    if (zhan.name.Contains("default") && zhan.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                    {
                        zhanList.Add(zhan);
                    }
				}

				//方式二：
                if (zhanList.Count == 0)
                {
                    //夸赞的空间站点必须以‘zhandian’开头
                    for (int i = 0; i < menObj.transform.childCount; i++)
                    {
                        Transform zhan = menObj.transform.GetChild(i);
                        if (zhan.name.Contains("zhandian") && zhan.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                        {
                            zhanList.Add(zhan);
                        }
                    }
                }

				for (int i = 0; i < zhanList.Count; i++)
				{
                  
                        string Idstring;

                        //从站点gameObject的名称获取
                        int index = zhanList[i].name.LastIndexOf('-');
                        // The id is the text after the last '-', e.g. 'zhandian-3' gives '3' and
                        // 'a-b-12' gives '12'; a name without '-' is parsed whole.
                        if (index == -1)
                        {
                            Idstring = zhanList[i].name;
                        }
                        else
                        {
                            Idstring = zhanList[i].name.Substring(index + 1, zhanList[i].name.Length - index - 1);//得到的是房间id
                        }
                    
					int spaceid = -1;
					int.TryParse(Idstring, out spaceid);
					if (spaceid != -1)
					{
                        SpaceId.Add(spaceid);
                    }
				}
			}
		}

		// These ids are added to SpaceId without a station in zhanList; with share true they are
		// not added, which is how Share360Choose calls this.
		if (!share)
		{
			if (SpaceId.IndexOf(17)==-1)
			{
				SpaceId.Add(17);
			}
			if (SpaceId.IndexOf(14)==-1)
			{
				SpaceId.Add(14);
			}
			if (SpaceId.IndexOf(0)==-1)
			{
				SpaceId.Add(0);
			}
		}
    }

    /// <summary>
    /// 转换到虚拟
    /// </summary>
    public void ConvertVirtual()
    {
        // Hides the touch controls and resets the loading panel, then hands over to the
        // VrController on MojingRoot. If that object or controller is not found, the method just
        // ends.
        Debug.LogError("开始进入VR");
        ScaleAnimator();
        Util.EasyTouch.SetActive(false);

        if (LoadingPanel.Me != null)
        {
            LoadingPanel.Me.Reset();
        }

        
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展 

        if (null != Util.MainRootObj)
        {
            var vrCtr = CoreUtility.findGameObject(Util.MainRootObj, "MojingRoot");
            if (null != vrCtr)
            {
                VrController ctr = vrCtr.GetComponent<VrController>();
                if (null != ctr)
                {
                    ctr.ConvertVirtualVRPattern();
                }
                else
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Shows the centre cross and the VR button UI under the UI root, each only if it is found.
    /// </summary>
    private void OpenNewVrOperationCall()
    {
        //打开中心视角
        GameObject vrCross = CoreUtility.findGameObject(Util.UIRootObject, "VrCenterCross");
        if (null != vrCross)
        {
            vrCross.SetActive(true);
        }

        //打开按钮界面
        GameObject vrUI = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI");
        if (null != vrUI)
        {
            vrUI.SetActive(true);
        }
    }

    /// <summary>
    /// 帮助按钮
    /// </summary>
    private RectTransform[] detailTranArray;
    /// <summary>
    /// HelpUI children 0 to 4 are cached on the first call. Every call shows HelpUI with only page
    /// 0 visible.
    /// </summary>
    public void Help()
    {
        ScaleAnimator();
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展

        if (null == detailTranArray)
        {
            detailTranArray = new RectTransform[5];
            for (int i = 0; i < 5; i++)
            {
                detailTranArray[i] = transform.Find("HelpUI/" + i).GetComponent<RectTransform>();
            }
        }

        transform.Find("HelpUI").gameObject.SetActive(true);

        foreach (Transform itemTran in detailTranArray)
        {
            itemTran.gameObject.SetActive(itemTran.name == "0");
        }
    }

    //监听帮助界面的菜单事件
    public void OnDetalBtnClick(int detailIndex)
    {
        // Keeps page 0 visible and adds the page named by detailIndex, e.g. 3 shows pages 0 and 3.
        // It needs Help to have filled detailTranArray first.
        foreach (Transform itemTran in detailTranArray)
        {
            itemTran.gameObject.SetActive(itemTran.name == "0" || itemTran.name == detailIndex.ToString());
        }
    }

    /// <summary>
    /// 退出3d场景
    /// </summary>
    public void Exit3DScene()
    {
		       // Clearing the privileges first makes HanleTrigger3DPrivEvent ignore any permission
		       // events raised during teardown.
		       TSingleton<UtilParam>.Me.current_3d_priv = null;  //动态改变权限的代码(150170706加入)


		       Util.EasyTouch.SetActive(false);
		        
		       //关闭场景,但界面会销毁所以要放前面
		       TbAssetsManager.Singleton.AskTo_Close_3DScene();

               //GuidancePanel取消初始化，放在动态赋值权限前
               if (null != GuidancePanel.Me)
               {
                   // GuidancePanel is re-initialised only when it exists.
                   GuidancePanel.Me.InitDate();
               }

                  // In the Windows editor only, the design UI is made visible again.
                  if (Application.platform == RuntimePlatform.WindowsEditor)
                  {
                      if (null != DesignUI.Me)
                      {
                          DesignUI.Me.visible = true;
                      }
                  }

                  if (null != Scene3D.Me)
                  {
                      GameObject hudBtn = CoreUtility.findGameObject(Scene3D.Me.gameObject, "HUDButton");
                      if (null != hudBtn)
                      {
                          HUDAnimator hud = hudBtn.GetComponent<HUDAnimator>();
                          if (null != hud)
                          {
                              // The HUD buttons are scaled through the HUDAnimator on HUDButton,
                              // when both are found.
                              hud.ScaleHudBtn();
                          }
                      }
                  }

            if (EasyTouchControls.Me != null)
            {
                EasyTouchControls.Me.visible = false; ;
            }
		       //必要的关闭，打开处理
		       UtilToolFunction.CloseExtent(false);   //  关闭方案扩展
		       // The player root is switched off and the screen is turned to landscape-left.
		       Util.PlayerRoot.SetActive(false);
		       Screen.orientation = ScreenOrientation.LandscapeLeft; //退出时转换为横屏
		       
		       if (null != LoadingPanel.Me)
		       {
			       // LoadingPanel drops its 3D-scene event hooks and update data and resets. The
			       // FPS display is closed only inside this block, so it stays open when
			       // LoadingPanel is missing.
			       LoadingPanel.Me.UnRegistScene3DEvent();
			       LoadingPanel.Me.Clear3DUpdateData();
			       LoadingPanel.Me.Reset();

                   
               if (null != ShowFPS.ME)
               {
                   ShowFPS.ME.Close();
               }
		       }
		       
               MainLogic.Instance.DestoryMyAllButton();
               
                   SideBarMenuButtonController.Instance.ClickStateButton = SideBarMenuButtonController.StateButton.Furniture;
        

		       //关闭缩放按钮位置，生成所以不用储存位置
		        GameObject AddTree = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree");
		        // An x scale of 0 collapses the add-entity tree while y and z stay 1.
		        AddTree.transform.localScale = new Vector3(0f, 1f, 1f);  //  Scale Tools.

		       IsShare = false;

		       // Layout data sits on TbSceneMarkers or, without it, on the scene root. Each
		       // PlayerPrefs key listed in channel_Intelli_list is set to an empty string, the
		       // value GetIntelliSpaceLayoutEntity treats as nothing stored.
		       GameObject SpaceObj = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
		       
		       if (null == SpaceObj)
		       {
			       SpaceObj = Util.SceneRoot;
		       }
		       
		       if (null != SpaceObj)
		       {
			       IntelligenceLayout layout = SpaceObj.GetComponent<IntelligenceLayout>();
			       if (null != layout)
			       {
				       if (layout.channel_Intelli_list.Count > 0)
				       {
					       for (int i = 0; i < layout.channel_Intelli_list.Count; i++)
					       {
						       
						       PlayerPrefs.SetString(layout.channel_Intelli_list[i], string.Empty);  //有还是算会有问题，因为相当于重置，页面关闭失去意义，
					       }
				       }
			       }
		       }

		       if (LoadingPanel.Me != null)
		       {
			       LoadingPanel.Me.Reset();
		       }


                if (null != TbAssetsManager.Instance)
                {
                    // The asset manager's GameObject is destroyed. After that the panel is hidden
                    // and the native side is asked to show its main UI.
                    Destroy(TbAssetsManager.Instance.gameObject);
                }


		       //父节点改变状态为不可见。
		       Scene3D.Me.visible = false;

                TbHomeBarNativeObj.Singleton.TbU2A_AskToShow_MainUI ();
    }

    /// <summary>
    /// 退出3d场景
    /// </summary>
    public void Exit3DSceneBtn()
    {
        // Does not leave the scene. It collapses the tree, closes the extension and hides
        // LoadingPanel's background, loading image, download and error message, each only if
        // found.
        ScaleAnimator();
        UtilToolFunction.CloseExtent(false);   //  关闭方案扩展

        //关闭提示
        if (null != LoadingPanel.Me)
        {
            GameObject bg = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "background");
            if (null != bg)
            {
                bg.SetActive(false);
            }

            GameObject img = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "LoadingImg");
            if (null != img)
            {
                img.SetActive(false);
            }

            GameObject dload = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "Download");
            if (null != dload)
            {
                dload.SetActive(false);
            }

            GameObject error = CoreUtility.findGameObject(LoadingPanel.Me.gameObject, "TipErrorMsg");
            if (null != error)
            {
                error.SetActive(false);
            }
        }
    }


    private bool load = true;

    /// <summary>
    /// 还原方案的初始布局
    /// </summary>
    public void InitPosAndRot()
    {
        // Toggles the HUD first. A diy_project scene is simply emptied, the add mode reset to
        // standard and layout analysis switched off when LoadingPanel exists.
        HUDAnimator hud = gameObject.GetComponentInChildren<HUDAnimator>();
        hud.ShowOrHide();

        if (TSingleton<UtilParam>.Me.currentScene == SceneOpe.diy_project)
        {
            //自定义方案直接清空所有家具
            TbAssetsManager.Singleton.AskToRemove_AllProduct();
            TSingleton<UtilParam>.Me.opeAddEntity = AddEntityPattern.StardardOpe;
            if (null != LoadingPanel.Me)
            {
                ResetIntelligenceLayoutAnalysis();
            }
            return;
        }

        //从服务器获取方案原有的家具布局
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("work_id", TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId);
        // Otherwise the design's saved layout is requested by work_id. The callback receives
        // either an ErrType, shown as a message, or the array of saved products.
        TSingleton<Network.Message>.Me.SendCommand(NetWorkMessageEvent.get_work_ab, HttpSendType.Get, param, (object data) =>
        {
            if (data is TbAbsoluteData.ErrType)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)EVENT_TYPE.SHOW_MESSAGE, string.Format("网格请求有误ErrorType:{0}", (TbAbsoluteData.ErrType)data));
                return;
            }

            ret_get_work_ab_data.included_prod[] workProducts = (ret_get_work_ab_data.included_prod[])data;
            Dictionary<int, List<TbProduct_Rep_Obj>> sceneProducts = TbAssetsManager.Singleton.AskToGet_AllChannelProductsDictionary();
            Dictionary<int, List<TbProduct_Rep_Obj>> keptProducts = new Dictionary<int, List<TbProduct_Rep_Obj>>();
            Dictionary<int, List<ret_get_work_ab_data.included_prod>> missingProducts = new Dictionary<int, List<ret_get_work_ab_data.included_prod>>();
            List<Add_NewProduct_Struct> addInCurrentChannel = new List<Add_NewProduct_Struct>();

            //已在场景中的家具还原位置，其余的记录下来稍后添加
            foreach (ret_get_work_ab_data.included_prod workProduct in workProducts)
            {
                // Each saved product is matched to the first scene product in the same channel
                // with the same id. The match gets the saved position, rotation and scale and
                // moves from sceneProducts to keptProducts, so two saved entries with one id claim
                // two instances. E.g. two saved copies of A in channel 3 against one in the scene:
                // the second goes to missingProducts.
                bool matched = false;
                List<TbProduct_Rep_Obj> channelProducts;
                if (sceneProducts.TryGetValue(workProduct.channel, out channelProducts))
                {
                    foreach (TbProduct_Rep_Obj product in channelProducts)
                    {
                        if (product.P_ID != workProduct.AB_id)
                        {
                            continue;
                        }
                        product.SetTransform_Pos(new Vector3(workProduct.AB_trans.posX, workProduct.AB_trans.posY, workProduct.AB_trans.posZ));
                        product.SetTransform_Rot(new Vector3(workProduct.AB_trans.rotX, workProduct.AB_trans.rotY, workProduct.AB_trans.rotZ));
                        product.SetTransform_Scal(new Vector3(workProduct.AB_trans.scaX, workProduct.AB_trans.scaY, workProduct.AB_trans.scaZ));
                        if (!keptProducts.ContainsKey(workProduct.channel))
                        {
                            keptProducts[workProduct.channel] = new List<TbProduct_Rep_Obj>();
                        }
                        keptProducts[workProduct.channel].Add(product);
                        // Removing from the list during the foreach is followed at once by break,
                        // so the enumerator is never advanced after the change.
                        channelProducts.Remove(product);
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                {
                    if (!missingProducts.ContainsKey(workProduct.channel))
                    {
                        missingProducts[workProduct.channel] = new List<ret_get_work_ab_data.included_prod>();
                    }
                    missingProducts[workProduct.channel].Add(workProduct);
                }
            }

            //移除方案中没有的家具，并解除它们的附着关系
            foreach (KeyValuePair<int, List<TbProduct_Rep_Obj>> pair in sceneProducts)
            {
                // After matching, sceneProducts holds only products that are not in the saved
                // design. Each is iterated from a copy of its list, removed from the attach list
                // of every object in its tag's attached list, and then removed from the scene.
                List<TbProduct_Rep_Obj> extraProducts = new List<TbProduct_Rep_Obj>(pair.Value);
                foreach (TbProduct_Rep_Obj product in extraProducts)
                {
                    if (null != product.P_MainAssetObject)
                    {
                        BaseTag tag = product.P_MainAssetObject.GetComponent<BaseTag>();
                        if (null != tag)
                        {
                            foreach (GameObject attachedObj in tag.attached)
                            {
                                BaseTag attachedTag = attachedObj.GetComponent<BaseTag>();
                                if (null != attachedTag && attachedTag.attach.Contains(product.P_MainAssetObject))
                                {
                                    attachedTag.attach.Remove(product.P_MainAssetObject);
                                }
                            }
                        }
                    }
                    TbAssetsManager.Singleton.AskToRemove_Product(product);
                }
            }

            // Kept products are merged back into sceneProducts under their channel, creating a
            // channel list if none is left.
            foreach (KeyValuePair<int, List<TbProduct_Rep_Obj>> pair in keptProducts)
            {
                if (!sceneProducts.ContainsKey(pair.Key))
                {
                    sceneProducts[pair.Key] = new List<TbProduct_Rep_Obj>();
                }
                sceneProducts[pair.Key].AddRange(pair.Value);
            }

            //添加缺少的家具：当前空间的交给加载界面，其它空间直接添加
            foreach (KeyValuePair<int, List<ret_get_work_ab_data.included_prod>> pair in missingProducts)
            {
                // Missing products of the current channel are collected with its space name and
                // channel and handed to LoadingPanel in one batch. Those of other channels are
                // added directly with their saved space name, and each gets its category as layout
                // type.
                if (pair.Key == TSingleton<UtilParam>.Me.channel)
                {
                    foreach (ret_get_work_ab_data.included_prod workProduct in pair.Value)
                    {
                        Add_NewProduct_Struct newProduct = new Add_NewProduct_Struct();
                        newProduct.productId = workProduct.AB_id;
                        newProduct.spaceName = TSingleton<UtilParam>.Me.spaceName;
                        newProduct.channel = TSingleton<UtilParam>.Me.channel;
                        newProduct.pos = new Vector3(workProduct.AB_trans.posX, workProduct.AB_trans.posY, workProduct.AB_trans.posZ);
                        newProduct.rot = new Vector3(workProduct.AB_trans.rotX, workProduct.AB_trans.rotY, workProduct.AB_trans.rotZ);
                        newProduct.LayoutType = workProduct.cat_id;
                        addInCurrentChannel.Add(newProduct);
                    }
                }
                else
                {
                    foreach (ret_get_work_ab_data.included_prod workProduct in pair.Value)
                    {
                        TbProduct_Rep_Obj added = TbAssetsManager.Singleton.AskToAdd_NewProduct(workProduct.AB_id, workProduct.space_name, pair.Key,
                            new Vector3(workProduct.AB_trans.posX, workProduct.AB_trans.posY, workProduct.AB_trans.posZ),
                            new Vector3(workProduct.AB_trans.rotX, workProduct.AB_trans.rotY, workProduct.AB_trans.rotZ), false);
                        added.P_LayoutType = workProduct.cat_id;
                    }
                }
            }

            // Layout analysis is switched off before the batch is handed over; when LoadingPanel
            // is absent, neither step happens.
            if (null != LoadingPanel.Me)
            {
                ResetIntelligenceLayoutAnalysis();
                LoadingPanel.Me.AskToAdd_NewProduct(addInCurrentChannel);
            }
        });
    }

    //关闭智能布局对已有布局的分析
    private static void ResetIntelligenceLayoutAnalysis()
    {
        // Same lookup as Exit3DScene: TbSceneMarkers first, the scene root otherwise. It only
        // switches off analysis of the existing layout.
        GameObject SpaceObj = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
        if (null == SpaceObj)
        {
            SpaceObj = Util.SceneRoot;
        }
        if (null != SpaceObj)
        {
            IntelligenceLayout layout = SpaceObj.GetComponent<IntelligenceLayout>();
            if (null != layout)
            {
                layout.analysis_exist_layout = false;
            }
        }
    }

    /// <summary>
    /// Set by BlockButton for ScaleHudBtn; the coroutine stops early while it is null.
    /// </summary>
    GameObject hudBtn;
    public void BlockButton()
    {
        // Hides the HUD bar by alpha, then shows only the buttons that current_3d_priv allows,
        // plus Exit. current_3d_priv must already be set, since its flags are read directly.
        hudBtn = CoreUtility.findGameObject(gameObject,"HudBtn");
        hudBtn.GetComponent<CanvasGroup>().alpha = 0;
        // Alpha was just set to 0, so this block runs on every call.
        if (hudBtn.GetComponent<CanvasGroup>().alpha == 0)
        {
            List<string> names = new List<string>();
            foreach (Transform tran in hudBtn.transform)
            {
                names.Add(tran.name);
            }
            List<string> onlyKeys = new List<string>();
            if (TSingleton<UtilParam>.Me.current_3d_priv.return_back)
            {
                onlyKeys.Add("Init");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.quick_go)
            {
                onlyKeys.Add("QuickGo");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.save)
            {
                onlyKeys.Add("Save");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.share)
            {
                onlyKeys.Add("Share360");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.immersion)
            {
                onlyKeys.Add("Inscene");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.settlement)
            {
                onlyKeys.Add("jiesuan");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.help)
            {
                onlyKeys.Add("Help");
            }
            if(TSingleton<UtilParam>.Me.current_3d_priv.save_img)
            {
                onlyKeys.Add("jietu");
            }
            // Exit is added without a privilege check, unlike every other button.
            onlyKeys.Add("Exit");

            // Child names must match the keys exactly, e.g. 'jiesuan' and 'jietu' are lower case;
            // unmatched children are hidden.
            foreach (Transform tran in hudBtn.transform)
            {
                if (onlyKeys.Contains(tran.name))
                {
                    
                    tran.gameObject.SetActive(true);
                }else
                {
                    tran.gameObject.SetActive(false);
                }
            }
        }
        //先修改按钮List的布局为左布局：
       
            hudBtn.transform.GetComponent<HorizontalLayoutGroup>().enabled = true;


        //始终让HUD菜单变为左对齐，但是有动画，直接赋值然后才去左布局。（此方法有效省事）
        StartCoroutine(ScaleHudBtn());
    }
    /// <summary>
    /// Waits until the end of the frame, so the layout group enabled in BlockButton has already
    /// placed the visible buttons.
    /// </summary>
    public IEnumerator ScaleHudBtn()
    {

        yield return new WaitForEndOfFrame();

        /// <summary>
        /// 加载动画
        /// </summary>
        m_hud_btn.Clear ();
        if (null == hudBtn) {
            yield break;
        }
        
        // Records each active button's laid-out x in m_hud_btn, then moves every button, active or
        // not, to x 0. The layout group is turned off so those positions stay. E.g. a button laid
        // out at x 240 is stored as 240 and placed at 0.
        foreach (Transform btn in hudBtn.transform)
        {
            if (btn.gameObject.activeSelf)
            {
                m_hud_btn.Add(btn, btn.GetComponent<RectTransform>().anchoredPosition.x);
            }
            btn.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, btn.GetComponent<RectTransform>().anchoredPosition.y, 0);
        }
        hudBtn.transform.GetComponent<HorizontalLayoutGroup>().enabled = false;

        hudBtn.GetComponent<CanvasGroup>().alpha = 0f;    //渐变时间

        // The bar stays transparent. HUDAnimator's load flag is set only after m_hud_btn holds the
        // recorded positions.
        GameObject hudButton_1 = CoreUtility.findGameObject(Me.gameObject, "HUDButton");
        hudButton_1.GetComponent<HUDAnimator>().load = true;

    }
}
