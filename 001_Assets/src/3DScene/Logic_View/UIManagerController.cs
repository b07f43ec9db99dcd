/*
 * Persistent Unity controller that sets up global services at startup and owns the UI panels found
 * under the UI camera. Awake creates the shared timer and event singletons, registers a save
 * handler, collects each PanelBase child into a name-keyed dictionary, subscribes to the bridge's
 * static scene-load request and starts binary data loading. OnDestroy undoes the subscription and
 * tears the singletons down. A scene-load request records its parameters in the shared UtilParam
 * object, shows the loading panel and asks TbAssetsManager to load. It then fetches privileges for
 * the chosen scene type; the reply is stored in UtilParam and broadcast as an event. Update ticks
 * the global timer every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Network;
using SimpleJSON;
using Douwan;
using UnityEngine.UI;
using Oblavel;
using com.welvilin;
using UnityEngine.SceneManagement;
using Common;
using System.Linq;
using Oblavel.AssetBundleManager;

public class UIManagerController : MonoBehaviour
{
    /// <summary>
    /// Reset to MaxRetryPreData (5) by every scene-load request in onLoad3DSceneRequested; no other
    /// code in this class assigns it.
    /// </summary>
    public int RetryTimes_PreData;//当前重试次数
    #region Singleton UIManagerController
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Me is null before the first Awake and after
	/// destruction; a later instance's Awake overwrites it.
	/// </summary>
	static UIManagerController ms_instance = null;
	public static UIManagerController Me
	{
		get
		{
			return ms_instance;
		}
	}
	#endregion

	private static RetUnserializeMessageHandler tf;//静态 like java import
    private const int MaxRetryPreData = 5;

    public static int P_MaxRetryPreData
    {
        get { return MaxRetryPreData; }
    }

    TbServerBridge tsb;
    private void Awake()
	{
        tsb = TbServerBridge.Singleton;
        // Each singleton is created only if absent, so an existing one is reused; the event
        // singleton must exist before RegisterEvent below.
        if (null == TSingletonX<UtilGlobalTimer>.Me)
        {
            TSingletonX<UtilGlobalTimer>.CreateSingleton();
        }
        if (null == TSingletonX<UtilGlobalEvent>.Me)
        {
            TSingletonX<UtilGlobalEvent>.CreateSingleton();
        }
        // The saved data goes through an 'as JSONClass' cast, so a payload of any other type
        // reaches the upload call as null.
        TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.AppSaveEmptyScene, data => TbServerBridge.Singleton.Tb_Upload3DSavedData(data as JSONClass));
        
        // BackgroundWorker and ResourceLoader are added to this persistent object, so they live
        // exactly as long as the controller.
        this.gameObject.AddComponent<BackgroundWorker> ();
		this.gameObject.AddComponent<ResourceLoader>();

		ms_instance = this;

		// Keeps this object, its added components and the singleton alive across scene loads,
		// including the LoadSceneMode.Single loads requested in onLoad3DSceneRequested.
		DontDestroyOnLoad (gameObject);
        // Only direct children of the UI camera are scanned, and only those carrying a PanelBase
        // are kept, keyed by GameObject name; Dictionary.Add throws on a duplicate child name,
        // which would end Awake before the subscription and LoadData below.
        if (Util.UICameraObject != null)
		{
			foreach (Transform child in Util.UICameraObject.transform) 
			{
				PanelBase x = child.gameObject.GetComponent<PanelBase>();
				if(x) m_panelDict.Add(child.name, x);
			}
		}

        // The event is static, so OnDestroy must remove this handler or the bridge would keep a
        // reference to a destroyed controller.
        TbServerBridge._on_Load3DScene_Requested += this.onLoad3DSceneRequested;
        LoadData();

    }

	private void Start()
	{
		// Start runs after Awake, so message receiving is registered once the timer and event
		// singletons and the panel dictionary exist.
		TSingleton<MessageReceive>.Me.register_receive_message ();
	}

    void LoadData()
    {
        // The loading coroutine runs on this object and would stop if it were destroyed;
        // DontDestroyOnLoad keeps it alive across scene changes.
        StartCoroutine(RCD.LoadAllBinaryFile_www());
    }

    /// <summary>
    /// 从服务器端获得对应作品的信息,最后调用call back
    /// </summary>
    /// <param name="curScene"></param>
	public void get_3d_priv(SceneOpe curScene , Scene3D._3dPriv_OpenStates open_states)//控制页面按钮状态
    {
        string name = string.Empty;
        // Maps the scene type to the name sent as the request's name parameter; any other value
        // logs an error and returns without sending anything.
        switch (curScene)
        {
            case SceneOpe.brands_project:
                name = "品牌";
                break;
            case SceneOpe.diy_project:
                name = "自定义场景";
                break;
            case SceneOpe.recommend_project:
                name = "推荐方案";
                break;
            default:
                Debug.LogErrorFormat("no exist project name:{0}", curScene.ToString());
                return;
        }

		Dictionary <string,string> dic = new Dictionary<string, string>();
		dic.Add("name",name.ToString ());

        // The callback receives either a TbAbsoluteData.ErrType, passed to the shared error
        // handler, or a ret_3d_priv_struct that becomes the current privilege data.
        TSingleton<Network.Message>.Me.SendCommand(NetWorkMessageEvent._3d_priv, HttpSendType.Get, dic, (data) =>
        {
            if (data is TbAbsoluteData.ErrType)
            {
                UtilToolFunction.JsonRequireError((TbAbsoluteData.ErrType)((int)data));
            }
            else
            {
                TSingleton<UtilParam>.Me.current_3d_priv = (MessageReceive.ret_3d_priv_struct)data;

                if (null != TSingletonX<UtilGlobalEvent>.Me)
                {
                    Debug.LogErrorFormat("----------------UIManagerController.EditorTool-------------");
                    // Event 211 carries the caller's open_states and fires only after the
                    // privileges are stored, so the new value is already in UtilParam when
                    // listeners run.
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(211, open_states);
                }

            }
        });//发信
    }

	

	void OnDestroy()
	{
		ms_instance = null;
		// Clearing drops this controller's references to the panels; the panel objects themselves
		// are not destroyed here.
		m_panelDict.Clear ();

        TbServerBridge._on_Load3DScene_Requested -= this.onLoad3DSceneRequested;

        if(null != TSingletonX<UtilGlobalEvent>.Me)
        {
            // Events and timers are cleared only when the event singleton exists; both singletons
            // are then destroyed either way.
            TSingletonX<UtilGlobalEvent>.Me.ClearAllEvent();
            TSingletonX<UtilGlobalTimer>.Me.Clear();
        }

        TSingletonX<UtilGlobalEvent>.DestroySingleton();
        TSingletonX<UtilGlobalTimer>.DestroySingleton();
	}

    public void ShowXPanelCloseOther(string name)//显示某个panel 其他关闭
    {
        // m_panel_list records the target plus every panel this call hides, so
        // CloseXPanelShowOther can reverse it. Example: A visible, B hidden, C visible;
        // ShowXPanelCloseOther("B") shows B, hides A and C and records all three. Clearing first
        // means a second call forgets what the first one hid.
        m_panel_list.Clear();
        foreach (KeyValuePair<string, PanelBase> kvp in m_panelDict)
        {
            if (kvp.Key == name)
            {
                m_panel_list.Add(kvp.Value);
                kvp.Value.visible = true;
            }
            else
            {
                // Panels that were already hidden are not recorded, so the matching close will not
                // show them.
                if (kvp.Value.visible)
                {
                    m_panel_list.Add(kvp.Value);
                    kvp.Value.visible = false;
                }
            }
        }
    }

    public void CloseXPanelShowOther(string name)//关闭某个panel 之前关闭现在显示
    {
        // Only panels recorded by the last ShowXPanelCloseOther are touched: the named one is
        // hidden and the rest shown. With the example above, CloseXPanelShowOther("B") hides B and
        // shows A and C. The comparison uses the GameObject name, which is also the dictionary key
        // set in Awake.
        foreach (PanelBase pb in m_panel_list)
        {
            if (pb.gameObject.name == name)
            {
                pb.visible = false;
            }
            else
            {
                pb.visible = true;
            }
        }
        // After clearing, a repeated close does nothing until the next ShowXPanelCloseOther.
        m_panel_list.Clear();
    }

	/// <summary>
	/// Gets the panel.通过名字获得panel的抽象基类
	/// </summary>
	/// <returns>The panel.</returns>
	/// <param name="name">Name.</param>
	//我将panel动态的加入到scene下面去了
	public PanelBase GetPanel(string name)//获得panel 通过名字
	{
		PanelBase pb = null;
		// An unknown name returns null, since TryGetValue leaves pb at its default.
		m_panelDict.TryGetValue(name, out pb);
		return pb;
	}

	public void CloseUI()//关闭所有ui
	{
		// m_panel_list is left untouched, so a later CloseXPanelShowOther can still reshow the
		// panels it recorded earlier.
		foreach (KeyValuePair<string, PanelBase> kvp in m_panelDict)
		{
            kvp.Value.visible = false;
		}
	}

	public PanelBase ShowPanel(string name)//显示Panel 通过名字
	{
		// Linear scan by key; returns the shown panel, or null with nothing changed when no panel
		// has that name.
		foreach (KeyValuePair<string, PanelBase> kvp in m_panelDict)
		{
			if (kvp.Key == name)
			{
                kvp.Value.visible = true;

                return kvp.Value;
            }
		}
        return null;
    }

    public PanelBase ClosePanel(string name) //关闭panel 通过名字
    {
        // Mirror of ShowPanel: hides the first panel whose key matches and returns it, or returns
        // null.
        foreach (KeyValuePair<string, PanelBase> kvp in m_panelDict)
        {
            if (kvp.Key == name)
            {
                kvp.Value.visible = false;
                return kvp.Value;
            }
        }
        return null;
    }

    #region For network request
    private void onLoad3DSceneRequested(string designWorkIdOrEmptySceneId, Start3DSceneOption startOption, EditOption editOption, int startingChannel, bool isHall)
    {
        TbAssetsManager.Singleton.Set_PreferedLoadSceneMethod(LoadSceneMode.Single);
        // Parameters are copied into UtilParam before any load starts, so code running during the
        // load reads this request's values.
        TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId = designWorkIdOrEmptySceneId;
        // Starts equal to the incoming id; only the empty-scene branch clears it.
        TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId = designWorkIdOrEmptySceneId;
        TSingleton<UtilParam>.Me.startOption = startOption;
        TSingleton<UtilParam>.Me.editOption = editOption;
        // Narrowing cast in an unchecked context: a channel outside 0–255 wraps, e.g. 300 becomes
        // 44.
        TSingleton<UtilParam>.Me.channel = (byte)startingChannel;
        TSingleton<UtilParam>.Me.isHall = isHall;
        if (null != Util.EasyTouch)
        {
            //禁用游戏
            Util.EasyTouch.SetActive(false);
            
        }

        // Each load request gets a fresh retry budget of 5.
        RetryTimes_PreData = MaxRetryPreData;

        // Every known option hides DesignUI and shows the loading panel before asking
        // TbAssetsManager to load, and isHall always selects brands_project. Design-set and
        // my-works requests load a design set; empty-scene and load-to-my-home requests load an
        // empty scene.
        switch (startOption)
        {
            case Start3DSceneOption.Start_DesignSet:
                if (isHall)
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.brands_project;
                }
                else
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.recommend_project;
                }

                DesignUI.Me.visible = false;
                var downloadScenePanelxx = Me.GetPanel("LoadingPanel") as LoadingPanel;
                downloadScenePanelxx.ShowDownloadScenePanel(true);
                TbAssetsManager.Singleton.AskToLoad_DesignSet(designWorkIdOrEmptySceneId, true);

                break;
            case Start3DSceneOption.Start_EmptyScene:
                //Here is for loading empty scene
                if (isHall)
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.brands_project;
                }
                else
                {
                    // Only this branch picks diy_project for a non-hall request; the others use
                    // recommend_project.
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.diy_project;
                }
                // Only this branch clears newOrOverWrittenDesignWorkId; every other option leaves
                // it equal to the incoming id.
                TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId = string.Empty;

                DesignUI.Me.visible = false;
                var downloadScenePanelxx2 = Me.GetPanel("LoadingPanel") as LoadingPanel;
                downloadScenePanelxx2.ShowDownloadScenePanel(true);
                TbAssetsManager.Singleton.AskToLoad_EmptyScene(designWorkIdOrEmptySceneId, true);

                break;
            case Start3DSceneOption.Start_MyWorks:
                if (isHall)
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.brands_project;
                }
                else
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.recommend_project;
                }

                DesignUI.Me.visible = false;
                var downloadScenePanelxx3 = Me.GetPanel("LoadingPanel") as LoadingPanel;
                downloadScenePanelxx3.ShowDownloadScenePanel(true);
                TbAssetsManager.Singleton.AskToLoad_DesignSet(designWorkIdOrEmptySceneId, true);

                break;
            case Start3DSceneOption.Start_LoadToMyHome:

                if (isHall)
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.brands_project;
                }
                else
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.recommend_project;
                }


                DesignUI.Me.visible = false;
                var downloadScenePanelxx4 = Me.GetPanel("LoadingPanel") as LoadingPanel;
                downloadScenePanelxx4.ShowDownloadScenePanel(true);
                TbAssetsManager.Singleton.AskToLoad_EmptyScene(designWorkIdOrEmptySceneId, true);

                break;
            // An unknown option still sets currentScene but returns before any load or privilege
            // request, leaving EasyTouch disabled and DesignUI as it was.
            default:
                if (isHall)
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.brands_project;
                }
                else
                {
                    TSingleton<UtilParam>.Me.currentScene = SceneOpe.recommend_project;
                }
                Debug.Log("Dont know what to do");
                return;
        }

        // Privileges are requested for the scene type chosen above, with ShowInScene as the open
        // state that event 211 will carry.
        if (null != Me)
        {
            Me.get_3d_priv(TSingleton<UtilParam>.Me.currentScene, Scene3D._3dPriv_OpenStates.ShowInScene);
        }
    }
    #endregion

    /// <summary>
    /// Panel lookup filled once in Awake from the UI camera's children, keyed by GameObject name.
    /// </summary>
    Dictionary<string, PanelBase> m_panelDict = new Dictionary<string, PanelBase>();
	/// <summary>
	/// Panels recorded by the last ShowXPanelCloseOther, consumed and cleared by
	/// CloseXPanelShowOther.
	/// </summary>
	List<PanelBase> m_panel_list = new List<PanelBase>();

    public void save()
    {
        // The designconvert component on the UI root is found or added once and then cached; here
        // the lookup happens only while Scene3D.Me exists.
        if (null == designConvert)
        {
            if (null != Scene3D.Me)
            {
                designConvert = (designconvert)Util.UIRootObject.GetComponent<designconvert>();
                if (null == designConvert)
                {
                    designConvert = Util.UIRootObject.AddComponent<designconvert>();
                }
            }
        }

        // design_Start runs before the upload, which receives the player's current position and a
        // fixed 2f argument.
        designConvert.design_Start();
        designConvert.Design_upload(Util.PlayerRoot.transform.position, 2f);
    }

    public void loadsence()
    {
        // Exits the current 3D scene before requesting an editable empty scene with the fixed id
        // "28".
        if (null != Scene3D.Me)
        {
            Scene3D.Me.Exit3DScene();
        }
        TbServerBridge.Singleton.TbCommand_To_Load_Scene("28", Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit);
    }


    public void loads()
    {
        // Same cached lookup as in save, but without the Scene3D check.
        if (null == designConvert)
        {
            designConvert = (designconvert)Util.UIRootObject.GetComponent<designconvert>();
            if (null == designConvert)
            {
                designConvert = Util.UIRootObject.AddComponent<designconvert>();
            }
        }

        designConvert.design_Start();
        // Loads a design at the player's position with two fixed string arguments, then removes
        // all products and fires event 113 with 0.
        designConvert.Design_load(Util.PlayerRoot.transform.position, "中式", "全屋");

        TbAssetsManager.Singleton.AskToRemove_AllProduct();
        if (null != TSingletonX<UtilGlobalEvent>.Me)
        {
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(113, 0);//加载场景
        }
    }

    void Update()
    {
        // Ticks the global timer created in Awake once per frame; Special3D registers its 0.02 s
        // camera-follow callback with this same timer.
        if (null != TSingletonX<UtilGlobalTimer>.Me)
        {
            TSingletonX<UtilGlobalTimer>.Me.Tick();
        }
    }
    //test case
    void Update2()
    {
        // Keyboard test handlers: apart from the timer tick and the designConvert display step,
        // each key press runs one fixed scenario with hard-coded ids.
        if (null != TSingletonX<UtilGlobalTimer>.Me)
        {
            TSingletonX<UtilGlobalTimer>.Me.Tick();
        }

        if (Input.GetKeyDown(KeyCode.Delete))
        {
            // Clears Unity's asset bundle cache.
            Caching.CleanCache();
        }

        if (Input.GetKeyDown(KeyCode.F5))
        {
            Debug.LogErrorFormat("KeyCode.F5");
            TbServerBridge.Singleton.TbCommand_To_Load_Scene("1273", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit);
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            MainLogic.Instance.vipId = "9";
            TbServerBridge.Singleton.TbCommand_To_Load_Scene("1273", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit);

        }
        if (Input.GetKeyDown(KeyCode.F7))
        {
            // Repeats the loads() sequence inline.
            if (null == designConvert)
            {
                designConvert = (designconvert)Util.UIRootObject.GetComponent<designconvert>();
                if (null == designConvert)
                {
                    designConvert = Util.UIRootObject.AddComponent<designconvert>();
                }
            }

            designConvert.design_Start();
            designConvert.Design_load(Util.PlayerRoot.transform.position, "中式", "全屋");

            TbAssetsManager.Singleton.AskToRemove_AllProduct();
            if (null != TSingletonX<UtilGlobalEvent>.Me)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(113, 0);//加载场景
            }
        }
        if (Input.GetKeyDown(KeyCode.F8))
        {
            WallSelectController.Singleton.SelectSingleTarget2(GameObject.Find("1_KT_qt006"));
            TbMattOrTexABBasicInfo data = new TbMattOrTexABBasicInfo("281",string.Empty,string.Empty);
            MatData matData = new MatData();
            matData.info = data;
            WallSelectController.Singleton.OnMaterialBtnClick2(matData);

        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            UtilToolFunction.ExtentToSinglePanel("1985");
        }

        if (Input.GetKeyDown(KeyCode.F12))
        {
            // F12 acts only once need_show_pro_gameobject has been assigned.
            if (null != need_show_pro_gameobject)
            {
                UtilToolFunction.ShowSinglePanel(need_show_pro_gameobject);
            }
        }


        // While designConvert reports runing == 1, Design_Display is called every frame with 5f.
        if ((null != designConvert) && (1 == designConvert.runing))
        {
            designConvert.Design_Display(5f);
        }


        if (Input.GetKeyDown(KeyCode.F10))
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("id", "1");
            // Same _3d_priv request as get_3d_priv but with an id parameter; the reply is logged
            // rather than stored.
            TSingleton<Network.Message>.Me.SendCommand(NetWorkMessageEvent._3d_priv, HttpSendType.Get, dic, (data) =>
            {
                if (data is TbAbsoluteData.ErrType)
                {
                    UtilToolFunction.JsonRequireError((TbAbsoluteData.ErrType)((int)data));
                }
                else
                {
                    MessageReceive.ret_3d_priv_struct _3d_req = (MessageReceive.ret_3d_priv_struct)data;
                    Debug.LogErrorFormat("ret_struct,id:{0},name:{1},return_back:{2},share:{3}", _3d_req.id, _3d_req.name, _3d_req.return_back, _3d_req.share);
                }
            });//发信
        }

        if (Input.GetKeyDown(KeyCode.F9))//品牌的样板间
        {
            TSingleton<UtilParam>.Me.themeId = "185";//品牌厅样板间
            TbServerBridge.Singleton.TbCommand_To_Load_Scene("28", Start3DSceneOption.Start_LoadToMyHome, EditOption.CanEdit);
        }

        if(Input.GetKeyDown(KeyCode.F4))
        {
            string[] arr = new string[]{"helloworl",
                                    "3444",
                                    "789004",
            };
            if (null != TSingletonX<UtilGlobalEvent>.Me)
            {
                var e = new System.Collections.Generic.KeyValuePair<string, string[]>("test1", arr);
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(
                    111, e
                );
            }

            if (null != Scene3D.Me)
            {
                Scene3D.Me.GetIntelliSpaceLayoutEntity("test1");
            }
        }



        if (Input.GetKeyDown(KeyCode.F1))
        {
            JSONArray alpha = new JSONArray();

            // Looks for TbSceneMarkers under the scene root and falls back to the root itself when
            // it is absent.
            GameObject obj4 = CoreUtility.findGameObject(Util.SceneRoot,"TbSceneMarkers");
            if (null == obj4)
            {
                obj4 = Util.SceneRoot;
            }
            if (null != obj4)
            {
                IntelligenceLayout lay0 = obj4.GetComponent<IntelligenceLayout>();
                if (null != lay0)
                {
                    if (lay0.channel_Intelli_list.Count > 0)
                    {
                        for (int i = 0; i < lay0.channel_Intelli_list.Count; i++)
                        {
                            string channel_tmp = lay0.channel_Intelli_list[i];
                            // Each channel name is used as a PlayerPrefs key; channels with no
                            // stored string are skipped, and the rest are parsed as JSON and
                            // collected as space/content pairs.
                            string key_val = PlayerPrefs.GetString(channel_tmp);
                            if (!string.IsNullOrEmpty(key_val))
                            {
                                JSONClass class_tmp = new JSONClass();
                                JSONNode node_tmp = JSONNode.Parse(key_val);
                                class_tmp.Add("space", lay0.channel_Intelli_list[i]);
                                class_tmp.Add("content", node_tmp);
                                alpha.Add(class_tmp);
                            }
                        }
                    }

                    for(int i=0;i<alpha.Count;i++)
                    {
                        Debug.LogErrorFormat("space:{0}, content:{1}", alpha[i]["space"], alpha[i]["content"]);
                    }
                }
            }
        }

        if(Input.GetKeyDown(KeyCode.F2))
        {
            if (null != Scene3D.Me)
            {
                Scene3D.Me.Exit3DScene();
            }
            TbServerBridge.Singleton.TbCommand_To_Load_Scene("28", Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit);
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            TbAssetsManager.Singleton.AskToRemove_AllProduct();
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            //样板间
            TSingleton<UtilParam>.Me.themeId = "9";//样板间
            TbServerBridge.Singleton.TbCommand_To_Load_Scene("28", Start3DSceneOption.Start_LoadToMyHome, EditOption.CanEdit);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            // progressValue is shared by this handler, which resets it and fires event 114, and by
            // Alpha4, which raises it by 0.05 per press and fires event 115.
            progressValue = 0f;
            if (null != TSingletonX<UtilGlobalEvent>.Me)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(114, 0);
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            if (null != TSingletonX<UtilGlobalEvent>.Me)
            {
                progressValue += 0.05f;
                // Clamped at 1, which is reached after about 20 presses, since twenty float steps
                // of 0.05 only approximate 1.0.
                if (progressValue >= 1f) progressValue = 1f;
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(115, progressValue);
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            Debug.LogErrorFormat("Alpha5");
            Log.WriteText("helloworld.txt","welcome to beijing");
        }

        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            ThemeStruct2 t = new ThemeStruct2();
            t.arr2 = new string[] { "afx1", "afx2", "afx3" };
            t.arr = new int[] { 1, 2,3 };
            // Alpha7 stores the serialized ThemeStruct2 in node and Alpha8 reads it back, so
            // Alpha7 must be pressed first for node to hold data.
            JsonSerialize js = new JsonSerialize();
            js.SerializeClass(string.Empty, t);
            this.node = js.Json;
            Debug.LogErrorFormat("alpha7:{0}",js.Json.ToString());
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            JsonHolder jh = new JsonHolder(this.node);
            ThemeStruct2 dt = (ThemeStruct2)jh.GetStruct(string.Empty, typeof(ThemeStruct2));
            if (null != dt)
            {
                if (null != dt.arr)
                {
                    for (int i = 0; i < dt.arr.Length; i++)
                    {
                        Debug.LogErrorFormat("data.arr[{0}]:{1}",i, dt.arr[i]);
                    }
                }

                if (null != dt.arr2)
                {
                    for (int i = 0; i < dt.arr2.Length; i++)
                    {
                        Debug.LogErrorFormat("data.arr[{0}]:{1}", i, dt.arr2[i]);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Progress value shared by the Alpha2 and Alpha4 handlers.
    /// </summary>
    private float progressValue;
    /// <summary>
    /// Holds the Alpha7 serialization result for Alpha8 to read back.
    /// </summary>
    private SimpleJSON.JSONNode node;
    public GameObject objxx;
    public int name;//假设这是调整true_Data_Page_depth
    public GameObject need_show_pro_gameobject;//希望滑动到指定位置的对象

    /// <summary>
    /// Cached designconvert component on the UI root, set lazily by save, loads and the F7 handler.
    /// </summary>
    private designconvert designConvert;

    /// <summary>
    /// Two-array test type used for the Alpha7/Alpha8 JSON round trip.
    /// </summary>
    public class ThemeStruct2
    {
        public int[] arr;
        public string[] arr2;
    }

    public class XX2
    {
        public int a;
        public int b;
    }
}
