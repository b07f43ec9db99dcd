/*
 * Loads a stored room layout into the current 3D scene and measures the open floor around a point.
 * A GET_THEME_MODEL_LIST event reaches RetIntelliSpaceLayoutEntity. That method reads the floor
 * tag under the player, picks the theme entry for that room, stores its content in fstrread,
 * resets scene state through design_Start and then calls Design_load. While runing is 1, Update
 * calls Design_Display, which asks the asset manager for names queued in loadmodelname in batches
 * and raises progress and end events. Separately, point_to_cube scans a grid of points with
 * raycasts to find rectangular floor regions bounded by walls, and find_doors_point lists door
 * objects. State lives in instance and static fields, and design_Start allocates hadload, which
 * Design_Display indexes, so it has to run before loading starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Effect;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine.Events;
using com.welvilin;

public partial class designconvert : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so when several instances exist, the one awakened last is the one other code
    /// reaches through Me.
    /// </summary>
    public static designconvert Me;
static int sigh = 1;

    private   void Awake()
    {
        Me = this;
    }

    /// <summary>
    /// Subscribes to the product-loading events and the theme-list event while enabled. OnDisable
    /// removes the same handlers, so each enable and disable pair leaves the event lists as they
    /// were.
    /// </summary>
    private void  OnEnable()
    {
        // These events are reached through the type name, so they are static. A handler left
        // subscribed would keep this component referenced after it is disabled.
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += this.TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;

        // Guarded because the global event singleton may be null. In that case the theme-list
        // handler is not registered for this enable.
        if (null != TSingletonX<UtilGlobalEvent>.Me) {
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent ((uint)UtilEventType.GET_THEME_MODEL_LIST, this.RetIntelliSpaceLayoutEntity);
        }
    }
    private void OnDisable()
    {
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -= this.TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;

        // Same guard as in OnEnable, so unregistering is skipped when the singleton is gone.
        if (null != TSingletonX<UtilGlobalEvent>.Me) {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent ((uint)UtilEventType.GET_THEME_MODEL_LIST, this.RetIntelliSpaceLayoutEntity);
        }

        UnityEngine.Debug.LogErrorFormat ("*******************************结束了designconvert.cs");
    }
    private void OnDestroy()
    {
    }

    /// <summary>
    /// Handles the theme-list event. data is cast straight to ThemeStruct, so a payload of any
    /// other type throws InvalidCastException before the null check runs. Only the intelli entries
    /// drive loading; product, wall and floor are only logged.
    /// </summary>
    public void RetIntelliSpaceLayoutEntity(object data)
    {
        SaveOneKeyLayout.ThemeStruct theme_item = (SaveOneKeyLayout.ThemeStruct)data;
        if (null != theme_item) {
            UnityEngine.Debug.LogErrorFormat ("null != theme_ite, product:{0}, wall:{1}, floor:{2}", theme_item.product.Length, theme_item.wall.Length, theme_item.floor.Length);
            if (theme_item.intelli != null) {
                UnityEngine.Debug.LogErrorFormat ("{0}", theme_item.intelli.Length);
                if (theme_item.intelli.Length > 0)
                    UnityEngine.Debug.LogErrorFormat (theme_item.intelli [0].space);

                // An empty intelli list ends the load with LOAD_THEME_FAILED and returns. A null
                // list skips everything and sends no event.
                if (theme_item.intelli.Length == 0) {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent ((uint)UtilEventType.LOAD_THEME_FAILED, string.Format ("主题没有智能空间摆放数据"));
                    return;
                }

                string str_pos = "none";
                UnityEngine.Debug.LogErrorFormat ("有数据");
                for (int i = 0; i < theme_item.intelli.Length; ++i) {
                    UnityEngine.Debug.LogErrorFormat ("theme_item.intelli[i].space:{0} {1}", theme_item.intelli [i].space, i);

                    str_pos = "none";
                    // The room is found by casting 10 units straight down from 2 units above the
                    // player root against maskfloor and reading the tag of the first collider hit.
                    // With no hit, str_pos stays "none".
                    Ray ray = new Ray (Util.PlayerRoot.transform.position + new Vector3 (0, 2, 0), new Vector3 (0, -1, 0));
                    RaycastHit hit;
                    if (Physics.Raycast (ray, out hit, 10, maskfloor)) {
                        str_pos = hit.collider.tag;
                    }

                    // With no floor under the player, the 客厅 tag is assumed only for the
                    // load-to-my-home start option. Otherwise "none" is compared against the
                    // entries as it is.
                    if (str_pos == "none") {
                        if (TSingleton<UtilParam>.Me.startOption == Start3DSceneOption.Start_LoadToMyHome)
                            str_pos = "客厅";
                    }
                    // The 餐厅, 入户花园 and InFloor tags are folded into 客厅. Example: standing on a
                    // floor tagged 餐厅 makes the loop look for the entry whose space is 客厅.
                    if (((TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId == "763") && (str_pos == "客厅"))
                        || str_pos == "餐厅" || str_pos == "入户花园" || str_pos == "InFloor") {
                        str_pos = "客厅";
                    }

                    // Only the first entry whose space matches is loaded, because of the break
                    // after the load starts.
                    if (theme_item.intelli [i].space.ToString () == str_pos) {

                        UnityEngine.Debug.LogErrorFormat ("找到空间数据:{0}", theme_item.intelli [i].space.ToString ());
                        if (theme_item.intelli [i].content != null) {
                            // Logs content entries 0 up to Length/35 − 1. For 70 entries that is
                            // two lines; fewer than 35 entries logs nothing.
                            for (int j = 0; j < (theme_item.intelli [i].content.Length) / 35; j++) {
                                UnityEngine.Debug.LogErrorFormat ("null != theme_item.intelli[i].content.length:{0},{1}", theme_item.intelli [i].content.Length, theme_item.intelli [i].content [j]);
                            }
                        }

                        // Order matters here. Existing products are removed, fstrread is set, and
                        // design_Start resets the arrays and prepares the scene. Only then is
                        // Design_load called with the player position.
                        com.welvilin.SingletonSpawningMonoBehaviour<Oblavel.AssetBundleManager.TbAssetsManager>.Singleton.AskToRemoveGameObjectProduct ();
                        fstrread = theme_item.intelli [i].content;
                        design_Start ();
                        Design_load (Util.PlayerRoot.transform.position, "中式", "全屋");
                        if (null != TSingletonX<UtilGlobalEvent>.Me) {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent ((uint)UtilEventType.BEGIN_LOAD_THEME, 0);
                        }
                        UnityEngine.Debug.LogErrorFormat ("loadmodel.Coun************" + loadmodel.Count + "," + modeli);

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empty handler: a failed data preparation is ignored by this component.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichProductObj)
    {
    }
    /// <summary>
    /// Empty handler: the preload notification is ignored.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad (TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly)
    {
    }
    /// <summary>
    /// Empty handler: a failed download is not handled here.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
    {
    }

    /// <summary>
    /// Resets load progress and reallocates the working arrays, then collects scene objects by tag.
    /// It then adjusts the scene: Door, Window and Wall layers are assigned by object name,
    /// colliders are added or disabled, helper walls are removed, and a few floors are retagged for
    /// specific scene ids. Call it before Design_Display runs, because Design_Display indexes the
    /// hadload array created here.
    /// </summary>
    public void design_Start()
    {
        // modeli is the index of the next queued product to request. runing is also reset below,
        // so Update does not drive loading until runing is set to 1.
        modeli = 0;
        loadsign = true;
        surroomi = 7;
        // A value of 1000 keeps the wall-material block in Update switched off, because that block
        // runs only while goThreadi is below 500.
        goThreadi = 1000;

        runing = 0;
        wardrobedirtimes = new float[10];
        // hadload is static and holds 1000 entries, so product indices 0 to 999 can be tracked. 0
        // means not yet requested and 2 means requested.
        hadload = new int[1000];
        texturestr = new string[100];
        texturestr2 = new string[100];
        texturestr3 = new string[100];
        walllist = new ArrayList();
        loadmodelscale = new ArrayList();
        tartexturestr = new Texture[20];
        tartexturestr2 = new Texture[20];
        timschane = new int[100];


        cubes = new Vector4[1000];
        transformscale = new Vector3[1000];
        transformpos = new Vector3[1000];
        tarobjs = new GameObject[100];
        tarobjs2 = new GameObject[100];
        tardir = new Vector3[100];
        tardir2 = new Vector3[100];
        tardir3 = new Vector3[100];
        col = new string[10];
        wardrobeobjs = new GameObject[30];
        wardrobestr = new string[30];

        // bron and bron2 are temporary markers at the player root. They serve as the centre for
        // the 20-unit door and wall searches below and are destroyed at the end of this method.
        bron = new GameObject();
        bron2 = new GameObject();
        bron.name = "bron";
        bron2.name = "bron2";
        bron.transform.position = Util.PlayerRoot.transform.position;
        bron2.transform.position = Util.PlayerRoot.transform.position;

        cubesi = -1;
        times = 0;
        // These overwrite the field defaults. mask and maskfloor stay as raw layer numbers 10 and
        // 11, while the other masks are looked up by layer name.
        mask = 1 << 10;
        maskfloor = 1 << 11;//floor
        maskwindow = 1 << LayerMask.NameToLayer("Window");
        maskceiling = 1 << LayerMask.NameToLayer("Ceiling");
        maskdoor = 1 << LayerMask.NameToLayer("Door");
        maskwindowandwall = 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall");
        maskdoorandwall = 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("Wall");
        windowsh = new float[100];
        windows2 = new GameObject[100];
        wardrobe = new GameObject[100];

        houseobjcube = new GameObject[100];
        houseobjcubei = 0;

        group_length = 1.5f;
        roomi = 4;
        livingroom = GameObject.FindGameObjectsWithTag("客厅");
        diningroom = GameObject.FindGameObjectsWithTag("餐厅");
        mainbadroom = GameObject.FindGameObjectsWithTag("主卧");
        badroom = GameObject.FindGameObjectsWithTag("次卧");
        badroom2 = GameObject.FindGameObjectsWithTag("次卧");
        writeroom = GameObject.FindGameObjectsWithTag("书房");
        childroom = GameObject.FindGameObjectsWithTag("儿童房");
        wardroberoom = GameObject.FindGameObjectsWithTag("衣帽间");


        loadmodel = new ArrayList();
        loadmodelname = new ArrayList();
        loadmodeltype = new ArrayList();

        // Objects tagged OnFloor, OnDesk, OnCeiling and OnWall are all kept. InFloor objects are
        // kept only when they are not on the Wall, Floor or Ceiling layer.
        items2 = GameObject.FindGameObjectsWithTag("OnFloor");
        items3 = GameObject.FindGameObjectsWithTag("OnDesk");
        items4 = GameObject.FindGameObjectsWithTag("OnCeiling");
        items5 = GameObject.FindGameObjectsWithTag("OnWall");
        items6 = GameObject.FindGameObjectsWithTag("InFloor");
        int point = 0;
        int cubeplus = 0;

        // The glass object is looked up under three spellings, and the first one found is used.
        BOLI = GameObject.Find("BOLI");
        if (BOLI == null) {
            BOLI = GameObject.Find("boli");
        }
        if (BOLI == null) {
            BOLI = GameObject.Find("boli01");
        }
        ArrayList itemstar = new ArrayList();
        for (int i = 0; i < items2.Length; i++)
            itemstar.Add(items2[i]);

        for (int i = 0; i < items3.Length; i++)
            itemstar.Add(items3[i]);

        for (int i = 0; i < items4.Length; i++)
            itemstar.Add(items4[i]);

        for (int i = 0; i < items5.Length; i++)
            itemstar.Add(items5[i]);

        for (int i = 0; i < items6.Length; i++)
        {
            if (items6[i].layer != LayerMask.NameToLayer("Wall") && items6[i].layer != LayerMask.NameToLayer("Floor") && items6[i].layer != LayerMask.NameToLayer("Ceiling"))
            {
                itemstar.Add(items6[i]);
            }
        }
        items = new GameObject[itemstar.Count];
        for (int i = 0; i < itemstar.Count; i++)
        {
            items[i] = itemstar[i] as GameObject;
        }


        // biger is square in the item count, so 100 tagged items allocate 10,000 slots.
        biger = new GameObject[items.Length, items.Length];
        objcube = new GameObject[items.Length];
        objmax = new float[items.Length];
        itemstag = new string[items.Length];
        itemstag2 = new string[items.Length];
        objcubei = 0;
        ray10 = new Ray[100, 100];
        Untager = GameObject.FindGameObjectsWithTag("GameController");
        // bron and bron2 share the player position here, so door and door2 are set by the same
        // test. When several Door-layer objects lie within 20 units, the last one in the array
        // wins. Wall-layer objects within that radius are collected into walllist.
        for (int ii = 0; ii < Untager.Length; ii++)
        {
            if (Untager[ii].layer == LayerMask.NameToLayer("Door")&&Vector3.Distance(bron.transform.position,Untager[ii].transform.position)< 20)
            {
                door = Untager[ii];
            }
            if (Untager[ii].layer == LayerMask.NameToLayer("Door") && Vector3.Distance(bron2.transform.position, Untager[ii].transform.position) < 20)
            {
                door2 = Untager[ii];
            }
            if (Untager[ii].layer == LayerMask.NameToLayer("Wall") && Vector3.Distance(bron2.transform.position, Untager[ii].transform.position) < 20)
            {
                walllist.Add(Untager[ii]);
            }
        }
        // When no nearby door was set, both references fall back to the object named 5_men, and
        // stay null if that object is absent.
        if (door == null)
        {
            door = GameObject.Find("5_men");
        }
        if (door2 == null)
        {
            door2 = GameObject.Find("5_men");
        }
        Debug.Log("BOLI:" + BOLI);
        if (BOLI != null)
        {

            // A MeshCollider is added when missing, so raycasts that include the Window layer,
            // such as those in point_to_cube, can hit the glass.
            if (BOLI.GetComponent<MeshCollider>() == null)
            {
                BOLI.AddComponent<MeshCollider>();
                BOLI.layer = LayerMask.NameToLayer("Window");
            }
            BOLI.layer = LayerMask.NameToLayer("Window");
        }
        // The colliders on MBS, waiqiang and WAIQIANG are disabled, so raycasts no longer stop on
        // them.
        if ((GameObject.Find("MBS") != null) && (GameObject.Find("MBS").GetComponent<MeshCollider>() != null))
        {
            GameObject.Find("MBS").GetComponent<MeshCollider>().enabled = false;
        }

        if ((GameObject.Find("1_UP") != null) && (GameObject.Find("1_UP").transform.parent).name == "Wall")
        {
            GameObject.Find("1_UP").AddComponent<MeshCollider>();
            GameObject.Find("1_UP").layer = LayerMask.NameToLayer("Wall");
        }
        if ((GameObject.Find("waiqiang") != null) && (GameObject.Find("waiqiang").GetComponent<MeshCollider>() != null))
        {
            GameObject.Find("waiqiang").GetComponent<MeshCollider>().enabled = false;
        }
        if ((GameObject.Find("WAIQIANG") != null) && (GameObject.Find("WAIQIANG").GetComponent<MeshCollider>() != null))
        {
            GameObject.Find("WAIQIANG").GetComponent<MeshCollider>().enabled = false;
        }
        ArrayList doorpoint = new ArrayList();
        if (GameObject.Find("men") != null)
        {
            foreach (Transform doorobj in GameObject.Find("men").gameObject.transform)
            {

                // Any child of men whose name contains men moves to the Door layer.
                if (doorobj.gameObject.name.ToString().Contains("men"))
                {
                    doorobj.gameObject.layer = LayerMask.NameToLayer("Door");
                }
            }
        }
        if (GameObject.Find("Window") != null)
        {

            foreach (Transform window in GameObject.Find("Window").gameObject.transform)
            {
                // The length check before Substring avoids ArgumentOutOfRangeException on names
                // shorter than the prefix. Children whose names start with chuang, or that are
                // already on the Wall layer, move to the Window layer.
                if (window.gameObject.name.ToString().Length >= "chuang".Length && window.gameObject.name.ToString().Substring(0, 6) == "chuang")
                {
                    window.gameObject.layer = LayerMask.NameToLayer("Window");
                }
                if (window.gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    window.gameObject.layer = LayerMask.NameToLayer("Window");
                }
            }
        }
        if (GameObject.Find("windows") != null)
        {

            foreach (Transform window in GameObject.Find("windows").gameObject.transform)
            {
                if (window.gameObject.name.ToString().Length >= "chuang".Length && window.gameObject.name.ToString().Substring(0, 6) == "chuang")
                {
                    window.gameObject.layer = LayerMask.NameToLayer("Window");
                }
                if (window.gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    window.gameObject.layer = LayerMask.NameToLayer("Window");
                }
            }
        }
        if (GameObject.Find("QT_pz") != null)
        {
            // Unity defers Destroy to the end of the frame, so removing children inside this
            // foreach leaves the iteration intact. The qiangti test alone also matches names
            // beginning with qiangti_pz.
            foreach (Transform qiangti in GameObject.Find("QT_pz").gameObject.transform)
            {
                if (qiangti.gameObject.name.ToString().Length >= "qiang_PZ".Length && qiangti.gameObject.name.ToString().Substring(0, 8) == "qiang_PZ")
                    Destroy(qiangti.gameObject);
                if (qiangti.gameObject.name.ToString().Length >= "qiang_pz".Length && qiangti.gameObject.name.ToString().Substring(0, 8) == "qiang_pz")
                    Destroy(qiangti.gameObject);
                if (qiangti.gameObject.name.ToString().Length >= "qiangti_pz".Length && qiangti.gameObject.name.ToString().Substring(0, 10) == "qiangti_pz")
                    Destroy(qiangti.gameObject);
                if (qiangti.gameObject.name.ToString().Length >= "qiangti".Length && qiangti.gameObject.name.ToString().Substring(0, 7) == "qiangti")
                    Destroy(qiangti.gameObject);
            }
        }
        if (GameObject.Find("QT_PZ") != null)
        {
            foreach (Transform qiangti in GameObject.Find("QT_PZ").gameObject.transform)
            {
                if (qiangti.gameObject.name.ToString().Length >= "qiang_PZ".Length && qiangti.gameObject.name.ToString().Substring(0, 8) == "qiang_PZ")
                    Destroy(qiangti.gameObject);
                if (qiangti.gameObject.name.ToString().Length >= "qiang_pz".Length && qiangti.gameObject.name.ToString().Substring(0, 8) == "qiang_pz")
                    Destroy(qiangti.gameObject);
                if (qiangti.gameObject.name.ToString().Length >= "qiangti_pz".Length && qiangti.gameObject.name.ToString().Substring(0, 10) == "qiangti_pz")
                    Destroy(qiangti.gameObject);
                if (qiangti.gameObject.name.ToString().Length >= "qiangti".Length && qiangti.gameObject.name.ToString().Substring(0, 7) == "qiangti")
                    Destroy(qiangti.gameObject);
            }
        }
        // Scene ids 14, 230 and 28 get specific floor objects retagged. This can change the tag
        // that the floor raycast in RetIntelliSpaceLayoutEntity reads.
        if ((TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId == "14") && GameObject.Find("1_KT_dm04") != null)
        {
            GameObject.Find("1_KT_dm04").tag = "餐厅";
        }
        if ((TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId == "230") && GameObject.Find("4_CT_dm") != null)
        {
            GameObject.Find("4_CT_dm").tag = "餐厅";
        }
        if ((TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId == "28") && GameObject.Find("4_KT_dm006") != null)
        {
            GameObject.Find("4_KT_dm006").tag = "入户花园";
        }

        // The first pair of blocks adds a collider only when one is missing. The second pair sets
        // the Wall layer even when a collider already existed.
        if ((GameObject.Find("QIANG") != null) && GameObject.Find("QIANG").GetComponent<MeshCollider>() == null)
        {
            GameObject.Find("QIANG").AddComponent<MeshCollider>();
            GameObject.Find("QIANG").layer = LayerMask.NameToLayer("Wall");
        }
        if ((GameObject.Find("qiang") != null) && GameObject.Find("qiang").GetComponent<MeshCollider>() == null)
        {
            GameObject.Find("qiang").AddComponent<MeshCollider>();
            GameObject.Find("qiang").layer = LayerMask.NameToLayer("Wall");
        }
        if ((GameObject.Find("QIANG") != null))
        {
            GameObject.Find("QIANG").layer = LayerMask.NameToLayer("Wall");
        }
        if ((GameObject.Find("qiang") != null))
        {
            GameObject.Find("qiang").layer = LayerMask.NameToLayer("Wall");
        }
        // Reading sharedMesh relies on the MeshCollider ensured above. A wall whose collider mesh
        // name starts with Combined is moved to a local height of −100.
        if (GameObject.Find("qiang") != null && GameObject.Find("qiang").GetComponent<MeshCollider>().sharedMesh.name.Length >= "Combined".Length && GameObject.Find("qiang").GetComponent<MeshCollider>().sharedMesh.name.Substring(0, 8) == "Combined")
            GameObject.Find("qiang").transform.localPosition = new Vector3(0, -100, 0);
        if (GameObject.Find("QIANG") != null && GameObject.Find("QIANG").GetComponent<MeshCollider>().sharedMesh.name.Length >= "Combined".Length && GameObject.Find("QIANG").GetComponent<MeshCollider>().sharedMesh.name.Substring(0, 8) == "Combined")
            GameObject.Find("QIANG").transform.localPosition = new Vector3(0, -100, 0);
        // The markers are needed only for the distance checks above. Destroy takes effect at the
        // end of the frame.
        Destroy(bron);
        Destroy(bron2);
    }
    /// <summary>
    /// Returns the fraction of queued names already passed. Example: modeli 3 with 12 names gives
    /// 0.25. An empty queue returns 0 instead of dividing by zero.
    /// </summary>
    public float Design_send_process()
    {
        return loadmodelname.Count > 0 ? (float)modeli / loadmodelname.Count : 0f;
    }
    /// <summary>
    /// Called from Update while runing is 1. The parameter times hides the int field of the same
    /// name. Work is limited to a time window; inside it, the method either requests products from
    /// the asset manager in batches or, on an object named bron, copies scene objects into place
    /// one per call.
    /// </summary>
    public void  Design_Display(float times)
    {
        UnityEngine.Debug.Log("Design_Display" + Time.time);
        // A zero interval is replaced by 1, so the modulo below never divides by zero.
        if (times == 0)
        {
            times = 1;
        }
        // Passes while the count of tenths of a second is a multiple of times×10. With times 2, it
        // passes on every frame from t=2.0 to 2.1, from 4.0 to 4.1, and so on. Several consecutive
        // frames can therefore run this body.
        if ((int)(Time.time * 10) % (int)(times * 10) == 0)
        {
            if (loadmodelname != null && modeli < loadmodelname.Count)

            {
                if (null != TSingletonX<UtilGlobalEvent>.Me) {
                    float process = (float)modeli / (float)(loadmodelname.Count);
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent ((uint)UtilEventType.LOAD_THEME_PROCESS, process);
                }

                // name is this component's GameObject name. Only an object named bron takes the
                // copy-in-place branch below.
                if (name != "bron")
                {
                    Debug.Log("errortime " + errortime);
                    // i runs from 0 to loadnum inclusive, so with loadnum 5 up to six products
                    // from modeli onward are requested. Marking them 2 stops them from being
                    // requested again on the next passing frame.
                    for (int i = 0; i <= loadnum; i++)
                    {
                        if (hadload[modeli + i] == 0 && modeli + i < loadmodelname.Count)
                        {
                            com.welvilin.SingletonSpawningMonoBehaviour<Oblavel.AssetBundleManager.TbAssetsManager>.Singleton.AskToAdd_NewProduct
                    (loadmodelname[modeli + i].ToString()
                        , TSingleton<UtilParam>.Me.spaceName, (int)TSingleton<UtilParam>.Me.channel, Vector3.zero, Vector3.zero, true);
                            hadload[modeli + i] = 2;
                        }
                    }
                    // In this branch modeli moves only by the jump below, and modelilast changes
                    // only with that jump. errortime therefore counts passing frames since the
                    // current batch started.
                    if (modeli == modelilast)
                    {
                        errortime++;
                    }
                    // After 12 such frames the batch is treated as done and modeli jumps by
                    // loadnum+1. Example with 14 names: batches start at 0, 6 and 12, and the
                    // third jump gives 18, which ends the load.
                    if (errortime >= 12)
                    {
                        modeli = modeli + loadnum+1;
                        errortime = 0;
                        // When the jump passes the end, modeli is first set back to the last batch
                        // start. If the global event singleton exists, the end event follows,
                        // modeli and runing become 0 so Update stops calling this method, and
                        // runing2 starts an 8-second countdown.
                        if (modeli >= loadmodelname.Count)
                        {
                            modeli = modelilast;
                            // Cleanup runs before the end is announced: wall selection is
                            // cancelled, and the GameController objects named help and the object
                            // cubehelp are destroyed.
                            WallSelectController.Singleton.CancelSelectWall();
                            GameObject[] gos = GameObject.FindGameObjectsWithTag("GameController");
                            foreach (GameObject go in gos)
                            {
                                if (go.name == "help")
                                {
                                    Destroy(go);
                                }
                            }
                            if (GameObject.Find("cubehelp") != null)
                            {
                                Destroy(GameObject.Find("cubehelp"));
                            }

                            if (null != TSingletonX<UtilGlobalEvent>.Me) {

                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent ((uint)UtilEventType.END_LOAD_THEME, 0);

                                modeli = 0;
                                runing = 0;
                                runing2 = 8;

                                if (null != BackgroundWorker.Me)
                                {
                                    LoadingPanel.Me.LoadisAttached();
                                    BackgroundWorker.Me.StartCoroutine(LoadingPanel.Me.AttachedOrAttachInWhichChannel());
                                }
                                Util.EasyTouch.SetActive(true);
                                // In VR mode the EasyTouchControls and Scene3D panels are not
                                // shown.
                                if (!TSingleton<UtilParam>.Me.VrMode)
                                    if (null != UIManagerController.Me)
                                    {
                                        Util.EasyTouch.SetActive(true);
                                        UIManagerController.Me.ShowPanel("EasyTouchControls");
                                        UIManagerController.Me.ShowPanel("Scene3D");
                                        if (null != Scene3D.Me)
                                        {
                                            Scene3D.Me.BlockButton();
                                            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree").transform.localScale =
                                                Vector3.one;
                                            // In a shared view, the entry matching the current
                                            // channel is removed from SpaceId and zhanList at the
                                            // same index, which keeps the two lists aligned.
                                            if (Scene3D.Me.IsShare)
                                            {
                                                for (int i = 0; i < Scene3D.Me.SpaceId.Count; i++)
                                                {
                                                    if (Scene3D.Me.SpaceId[i] == TSingleton<UtilParam>.Me.channel)
                                                    {
                                                        Scene3D.Me.SpaceId.RemoveAt(i);
                                                        Scene3D.Me.zhanList.RemoveAt(i);
                                                        Scene3D.Me.ShowLoadProgress();
                                                        CubemapMaker2.Instance.CreateCubemap();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                // Products in the current channel are combined after the end
                                // event, inside the same branch.
                                TSingleton<CombineUtil>.Me.AutoCombineProductsInCurrentChannel();
                            }
                        }
                        // Records the new batch start, so errortime counts from zero for that
                        // batch.
                        modelilast = modeli;
                    }

                }
                else
                {
                    // Copy-in-place branch. The scene object named by the current queue entry is
                    // cloned and given the position, rotation and scale of the matching loadmodel
                    // entry, whose parent is cleared first.
                    GameObject lobj = Instantiate(GameObject.Find(loadmodelname[modeli].ToString()));
                    GameObject zobj = loadmodel[modeli] as GameObject;
                    zobj.transform.parent = null;
                    if (lobj != null)
                    {
                        lobj.transform.position = zobj.transform.position;
                        lobj.transform.rotation = zobj.transform.rotation;
                        lobj.transform.localScale = zobj.transform.localScale;
                    }
                    // Unity appends (Clone) to instantiated names, so dropping the last 7
                    // characters gives the source name. That name is compared with wardrobe[4],
                    // and only that wardrobe gets the extra offset below.
                    if (lobj != null && lobj.name.ToString().Substring(0, lobj.name.ToString().Length - 7) == wardrobe[4].name.ToString().Substring(0, wardrobe[4].name.ToString().Length) && wardrobeobjs[4] != null)
                    {
                        float maxy = -10000;
                        float miny = 10000;
                        float minx = 10000;
                        float maxx = -10000;
                        float maxz = -10000;
                        float minz = 10000;
                        // Computes world-space bounds over the child meshes, skipping children
                        // whose names end in YY or yy. Each vertex is transformed by its child's
                        // transform before the min/max update.
                        foreach (Transform bar in lobj.gameObject.transform)
                        {
                            if (bar.GetComponent<MeshFilter>() != null)
                            {
                                string tag = bar.name;
                                if (tag.Length >= 2)
                                {
                                    tag = tag.Substring(tag.Length - 2);
                                }
                                if (tag != "YY" && tag != "yy")
                                {
                                    Mesh mesh = new Mesh();
                                    mesh = bar.GetComponent<MeshFilter>().mesh;
                                    Vector3[] vertices = mesh.vertices;
                                    for (int j = 0; j < vertices.Length; j++)
                                    {
                                        Vector3 pos = bar.transform.TransformPoint(vertices[j]);
                                        if (pos.x < minx)
                                            minx = pos.x;
                                        if (pos.x > maxx)
                                            maxx = pos.x;
                                        if (pos.y < miny)
                                            miny = pos.y;
                                        if (pos.y > maxy)
                                            maxy = pos.y;
                                        if (pos.z > maxz)
                                            maxz = pos.z;
                                        if (pos.z < minz)
                                            minz = pos.z;
                                    }
                                }
                            }
                        }
                        float ww = maxx - minx;
                        float hh = maxy - miny;
                        float dd = maxz - minz;
                        float l = 0.5f;
                        // The offset length follows the facing ray. A ray along x uses the width
                        // ww and a ray along z uses the depth dd; 0.5 stays only when both x and z
                        // are non-zero. Example: direction (1,0,0) gives l = ww.
                        if (ray10[4, 0].direction.x == 0)
                        {
                            l = dd;
                        }
                        if (ray10[4, 0].direction.z == 0)
                        {
                            l = ww;
                        }
                        // The copy is turned by wardrobedirtimes[4] quarter turns, the reversed
                        // ray direction is turned by the same angle, and the copy moves half of l
                        // that way. Example: one quarter turn with direction (1,0,0) turns
                        // (−1,0,0) into (0,0,1), so the copy moves +z by l/2.
                        lobj.transform.Rotate(0, wardrobedirtimes[4] * 90, 0);

                        Vector3 tarPos = Quaternion.Euler(0, (wardrobedirtimes[4] * 90), 0) * -ray10[4, 0].direction;
                        lobj.transform.position = lobj.transform.position + tarPos.normalized * l / 2;
                    }
                    // Advances one object per passing frame in this branch.
                    modeli++;

                }

            }
        }
    }
    /// <summary>
    /// Returns the children of the men group whose names start with door and are longer than 4
    /// characters, each carrying its tag as name and its world position. Returns an empty array
    /// when no object named men exists.
    /// </summary>
    public Point_door[] find_doors_point()
    {
        GameObject men = GameObject.Find("men");
        if (men == null)
        {
            return new Point_door[0];
        }
        // If Find returned a nested men object, the search climbs one level to its parent of the
        // same name.
        if (men.transform.parent != null && men.transform.parent.name.ToString() == "men")
        {
            men = men.transform.parent.gameObject;
        }
        ArrayList doorpoint = new ArrayList();
        ArrayList doorlist = new ArrayList();
        foreach (Transform doorobj in men.gameObject.transform)
        {
            if (doorobj.gameObject.name.ToString().Length > 4 && doorobj.gameObject.name.ToString().Substring(0, 4) == "door")
            {
                doorlist.Add(doorobj.gameObject);
            }
        }
        Point_door[] doorobjs = new Point_door[doorlist.Count];
        for (int ss = 0; ss < doorlist.Count; ss++)
        {
            doorobjs[ss] = new Point_door();
            doorobjs[ss].obj = doorlist[ss] as GameObject;
            doorobjs[ss].name = doorobjs[ss].obj.tag;
            doorobjs[ss].point = doorobjs[ss].obj.transform.position;
            Debug.Log(doorobjs[ss].name + " " + doorobjs[ss].point);
        }
        return doorobjs;
    }

    /// <summary>
    /// Finds rectangular open floor regions around brons. At ceiling height it scans a 201×201
    /// grid, grows a wall-bounded rectangle from each free point with horizontal raycasts, drops
    /// overlapping rectangles that are less square, and builds collider cubes for the survivors.
    /// This runs three times. Cubes from earlier passes stay in the scene on the Wall layer, so
    /// later passes can stop their rays on them.
    /// </summary>
    public Point_cube point_to_cube(Vector3 brons)
    {
        Point_cube allrect = new Point_cube();
        allrect.rect = new Rect[100];
        GameObject[] objcubes = new GameObject[100];
        GameObject mycubes = new GameObject();
        mycubes.name = "mycubes";
        houseobjcubei = 0;

        string posstr = string.Empty;
        Ray rays = new Ray(Util.PlayerRoot.transform.position + new Vector3(0, 1, 0), new Vector3(0, -1, 0));
        RaycastHit hitts;
        if (Physics.Raycast(rays, out hitts, 10, 1 << LayerMask.NameToLayer("Floor")))
        {
            posstr = hitts.collider.tag.ToString();
        }
        bron2 = new GameObject();
        bron2.name = "bron2";
        bron2.transform.position = brons;
        Ray ray1 = new Ray(bron2.transform.position, new Vector3(0, 1, 0));
        RaycastHit hit1;
        // The scan height is 0.1 below the first ceiling hit within 10 units above brons, or y =
        // 2.2 when no ceiling is hit.
        if (Physics.Raycast(ray1, out hit1, 10, maskceiling))
        {
            bron2.transform.position = new Vector3(bron2.transform.position.x, hit1.point.y-0.1f, bron2.transform.position.z);
        }
        else
        {
            bron2.transform.position = new Vector3(bron2.transform.position.x, 2.2f, bron2.transform.position.z);
        }
        for (int ss = 0; ss <= 2; ss++)
        {
            // Each pass starts with empty rectangle lists. houseobjcubei and the created cubes
            // carry over between passes.
            cubesi = -1;
            cubes = new Vector4[1000];
            transformscale = new Vector3[1000];
            transformpos = new Vector3[1000];
            times++;
            RaycastHit hit;
            Ray ray = Camera.allCameras[0].ScreenPointToRay(Input.mousePosition);
            int bigger = 100;
            checky = bigger;
            while (checky >= -bigger)
            {
                checkx = bigger;
                while (checkx >= -bigger)
                {
                    // checkx and checky step from 100 down to −100 and are divided by 8. Points
                    // therefore range from +12.5 to −12.5 units around bron2 in steps of 0.125.
                    checkpoint = new Vector3(bron2.transform.position.x + checkx / 8.0f, bron2.transform.position.y, bron2.transform.position.z + checky / 8.0f);
                    int sign2 = 1;
                    // A point strictly inside an already found rectangle is skipped. So is a point
                    // whose downward ray from 10 units above hits layer 10 within 20 units.
                    for (int i = 0; i <= cubesi; i++)
                    {
                        if (checkpoint.x < cubes[i].y && checkpoint.x > cubes[i].x && checkpoint.z < cubes[i].z && checkpoint.z > cubes[i].w)
                        {
                            sign2 = 0;
                        }
                    }
                    Ray raytt; RaycastHit hittt;
                    Vector3 checks = new Vector3(bron2.transform.position.x + checkx / 8.0f, bron2.transform.position.y + 10.0f, bron2.transform.position.z + checky / 8.0f);
                    raytt = new Ray(checks, new Vector3(0, -1, 0));
                    if (Physics.Raycast(raytt, out hittt, 20, mask))
                    {
                        sign2 = 0;
                    }
                    if (sign2 == 1)
                    {
                        // The ±10000 values stand for no wall or window found in that direction
                        // within the 10-unit ray length.
                        rights = new Vector3(10000, 0, 0);
                        lefts = new Vector3(-10000, 0, 0);
                        highs = new Vector3(0, 0, 10000);
                        lows = new Vector3(0, 0, -10000);
                        right = 10000;
                        left = -10000;
                        low = -10000;
                        high = 10000;
                        Ray ray2 = new Ray(checkpoint, new Vector3(1, 0, 0));
                        RaycastHit hit2;
                        if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                        {
                            right = hit2.point.x;
                            rights = hit2.point;
                        }
                        ray2 = new Ray(checkpoint, new Vector3(-1, 0, 0));
                        if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                        {
                            left = hit2.point.x;
                            lefts = hit2.point;
                        }
                        ray2 = new Ray(checkpoint, new Vector3(0, 0, 1));
                        if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                        {
                            high = hit2.point.z;
                            highs = hit2.point;
                        }
                        ray2 = new Ray(checkpoint, new Vector3(0, 0, -1));
                        if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                        {
                            low = hit2.point.z;
                            lows = hit2.point;
                        }
                        key = 0;
                        // Continues only when at least one axis is closed within 10 units. The
                        // shorter axis is then sampled to tighten the bounds of the longer one.
                        if (Mathf.Abs(high - low) < 10 || Mathf.Abs(right - left) < 10)
                        {
                            if (Mathf.Abs(high - low) < Mathf.Abs(left - right))
                            {
                                // f is one thirtieth of the z span. Rays at 29 evenly spaced z
                                // values shrink right and left to the nearest hit. Example: high 3
                                // and low 0 give f = 0.1 and rays at z = 2.9 down to 0.1.
                                float f = Mathf.Abs(high - low) / 30;
                                for (int ss2 = 1; ss2 <= 29; ss2++)
                                {
                                    ray2 = new Ray(new Vector3(left, highs.y, high) + new Vector3(0, 0, -1) * (float)ss2 * f, new Vector3(1, 0, 0));

                                    if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                                    {
                                        if (hit2.point.x < right)
                                        {
                                            right = hit2.point.x;
                                        }
                                    }
                                    ray2 = new Ray(new Vector3(right, highs.y, high) + new Vector3(0, 0, -1) * (float)ss2 * f, new Vector3(-1, 0, 0));

                                    if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                                    {
                                        if (hit2.point.x > left)
                                        {
                                            left = hit2.point.x;
                                        }
                                    }
                                }

                                // A rectangle is kept only if both spans are positive and at most
                                // 10, its area exceeds 0.5, the first +z hit lies between left and
                                // right, and fewer than 1000 are stored. Example: left −2, right
                                // 4, high 3, low 0 give scale (6,1,3) and centre (1,y,1.5).
                                if (!(Mathf.Abs(high - low) > 10) && !(Mathf.Abs(right - left) > 10))
                                    if ((Mathf.Abs(high - low) * Mathf.Abs(right - left) > 0.5f)
                                        && (highs.x < right) && (highs.x > left)
                                        && (right - left > 0.0f) && (high - low > 0.0f) && cubesi < 999)
                                    {
                                        cubesi++;
                                        transformscale[cubesi] = new Vector3(right - left, 1.0f, high - low);
                                        transformpos[cubesi] = new Vector3((left + right) / 2, bron2.transform.position.y, (high + low) / 2);
                                        cubes[cubesi] = new Vector4(left, right, high, low);
                                        key = 1;
                                    }


                            }
                            else
                            {
                                // Mirror of the branch above with the axes swapped. Here 29 x
                                // samples shrink high and low, and the first −x hit's z must lie
                                // between low and high.
                                float f = Mathf.Abs(left - right) / 30;
                                for (int ss2 = 1; ss2 <= 29; ss2++)
                                {
                                    ray2 = new Ray(new Vector3(left, lefts.y, low) + new Vector3(1, 0, 0) * (float)ss2 * f, new Vector3(0, 0, 1));
                                    if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                                    {
                                        if (hit2.point.z < high)
                                        {
                                            high = hit2.point.z;
                                        }
                                    }
                                    ray2 = new Ray(new Vector3(left, lefts.y, high) + new Vector3(1, 0, 0) * (float)ss2 * f, new Vector3(0, 0, -1));

                                    if (Physics.Raycast(ray2, out hit2, 10, maskwindowandwall))
                                    {
                                        if (hit2.point.z > low)
                                        {
                                            low = hit2.point.z;
                                        }
                                    }
                                }

                                if (!(Mathf.Abs(high - low) > 10) && !(Mathf.Abs(right - left) > 10))
                                    if ((Mathf.Abs(high - low) * Mathf.Abs(right - left) > 0.5f)
                                        && (lefts.z < high) && (lefts.z > low)
                                        && (right - left > 0.0f) && (high - low > 0.0f) && cubesi < 999)
                                    {
                                        cubesi++;
                                        transformscale[cubesi] = new Vector3(right - left, 1.0f, high - low);
                                        transformpos[cubesi] = new Vector3((left + right) / 2, bron2.transform.position.y, (high + low) / 2);
                                        cubes[cubesi] = new Vector4(left, right, high, low);
                                        key = 1;
                                    }
                            }

                        }
                        if (key == 1)
                        {
                            // Overlap test against each earlier live rectangle: an 11×11 grid of
                            // points across it is checked against the new rectangle, edges
                            // included.
                            int delet = 0;
                            for (int i = 0; i < cubesi; i++)//去除重复
                            {
                                if ((cubes[i].x != -9999) && (cubes[i].y != -9999) && cubesi > 0)
                                {
                                    float xlong = (Mathf.Abs(cubes[i].y - cubes[i].x)) / 10.0f;
                                    float zlong = (Mathf.Abs(cubes[i].z - cubes[i].w)) / 10.0f;
                                    for (int a = 0; a <= 10; a++)
                                    {
                                        for (int b = 0; b <= 10; b++)
                                        {
                                            Vector3 cpoint = new Vector3(cubes[i].x + xlong * a, 0, cubes[i].z - zlong * b);
                                            if (cpoint.x <= cubes[cubesi].y && cpoint.x >= cubes[cubesi].x && cpoint.z <= cubes[cubesi].z && cpoint.z >= cubes[cubesi].w)
                                            {
                                                delet = 1;
                                            }
                                        }
                                    }
                                    if (delet == 1)
                                    {
                                        // On overlap, the rectangle closer to square survives.
                                        // Each aspect ratio is folded to at least 1, and the old
                                        // rectangle is removed only when the new one is strictly
                                        // squarer. Example: old 6×3 gives 2 and new 2×2 gives 1,
                                        // so the old one becomes −9999. On a tie, the new one is
                                        // dropped and cubesi steps back.
                                        float n = Mathf.Abs((cubes[i].y - cubes[i].x) / (cubes[i].z - cubes[i].w));
                                        float ns = Mathf.Abs((cubes[cubesi].y - cubes[cubesi].x) / (cubes[cubesi].z - cubes[cubesi].w));
                                        if (n < 1)
                                        {
                                            n = 1 / n;
                                        }
                                        if (ns < 1)
                                        {
                                            ns = 1 / ns;
                                        }
                                        if (ns < n)
                                        {
                                            cubes[i] = new Vector4(-9999, -9999, -9999, -9999);
                                        }
                                        else
                                        {
                                            cubes[cubesi] = new Vector4(-9999, -9999, -9999, -9999);
                                            cubesi--;
                                            key = 0;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    checkx--;
                }
                checky--;
            }
            float lasty = -100;
            // Turns live rectangles wider than 0.3 in both x and z into Cube prefabs loaded from
            // Resources, up to 100 across all passes. Each one is placed on the Wall layer with
            // its BoxCollider enabled.
            for (int i = 0; i <= cubesi; i++)//合成cube
            {
                if (cubes[i].x != -9999 && cubes[i].y != -9999 && Mathf.Abs(transformscale[i].x) > 0.3f && Mathf.Abs(transformscale[i].z) > 0.3f && houseobjcubei < objcubes.Length)
                {
                    objcubes[houseobjcubei] = Instantiate(Resources.Load("Cube")) as GameObject;
                    objcubes[houseobjcubei].name = ss.ToString() + "cube" + i.ToString();
                    objcubes[houseobjcubei].transform.position = transformpos[i];

                    objcubes[houseobjcubei].transform.localScale = transformscale[i];
                    objcubes[houseobjcubei].layer = LayerMask.NameToLayer("Wall");
                    objcubes[houseobjcubei].GetComponent<BoxCollider>().enabled = true;
                    float sumdowncubey = 0;

                    // The Rect stores the cube's centre x and z as its position, not a corner,
                    // with width and depth as its size.
                    allrect.rect[houseobjcubei] = new Rect(objcubes[houseobjcubei].transform.position.x, objcubes[houseobjcubei].transform.position.z,
                        objcubes[houseobjcubei].transform.localScale.x, objcubes[houseobjcubei].transform.localScale.z);
                    houseobjcubei++;
                }
            }
        }
        Point_cube allrects = new Point_cube();
        allrects.rect = new Rect[houseobjcubei];
        for (int i = 0; i < houseobjcubei; i++)
        {
            if (objcubes[i] != null)
            {
                allrects.rect = allrect.rect;
                Destroy(objcubes[i]);
            }
        }
        // The scan objects are destroyed before returning, and Destroy takes effect at the end of
        // the frame.
        Destroy(mycubes);
        Destroy(bron2);
        return allrects;
    }
    /// <summary>
    /// Frame counter for the wall-material block in Update. That block runs only while the counter
    /// is below 500 and adds one per frame; design_Start sets it to 1000.
    /// </summary>
    int goThreadi = 1000;

    /// <summary>
    /// Runs each frame. It drives theme loading while runing is 1, counts runing2 down in seconds,
    /// and while goThreadi is below 500 re-applies a stored wall material for selection modes 2 and
    /// 3.
    /// </summary>
    private void Update()
    {
        if (runing == 1)
        {

          Design_Display(2.0f);
        }

        if (runing2 > 0)
        {
           Debug.LogErrorFormat("runing2  " + runing2);
            runing2 -= Time.deltaTime;
        }
        // Example: a goThreadi of 490 gives ten frames of this block before it stops at 500.
        if (goThreadi < 500)
        {

            if (WallSelectController.Singleton.currentSelectWallObjsign == 2 && goThreadi % 1 == 0)
            {

                string targetwall = string.Empty;
                string targetmaterial = string.Empty;
                string xishu = string.Empty;

                // The wall name, material name and tiling value come from PlayerPrefs keys for
                // mode 2. Mode 3 below reads its own keys.
                targetwall = PlayerPrefs.GetString("SelectSingleTarget2_2");
                targetmaterial = PlayerPrefs.GetString("OnMaterialBtnClick2_2");
                xishu = PlayerPrefs.GetString("TileOrOffset2");
                // The material is applied only when an object with that name exists on the Wall
                // layer and the asset manager resolves a dependency target for it. Otherwise an
                // error is logged.
                if (targetwall != null && GameObject.Find(targetwall) != null && GameObject.Find(targetwall).layer == LayerMask.NameToLayer("Wall"))
                {

                    if (TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(GameObject.Find(targetwall)) != null)
                    {
                        WallSelectController.Singleton.SelectSingleTarget2(GameObject.Find(targetwall));
                        TbMattOrTexABBasicInfo info = new TbMattOrTexABBasicInfo(targetmaterial, string.Empty, string.Empty);

                        MatData data = new MatData();
                        data.info = info;
                        WallSelectController.Singleton.OnMaterialBtnClick2(data);
                        // "*" keeps the current scale. Any other value goes through float.Parse,
                        // which throws FormatException on text that is not a number.
                        if (xishu != "*")
                        {
                            float number = 0;
                            number = float.Parse(xishu);
                            WallSelectController.Singleton.ScaleMeshRenderer2(number);
                        }

                    }
                    else
                    {
                        Debug.LogErrorFormat("被选中的target没有按正确的命名标准，请检查命名前是否追加类型ID ");

                    }

                }
            }
            // The same sequence for selection mode 3, using its own keys.
            if (WallSelectController.Singleton.currentSelectWallObjsign == 3 && goThreadi % 1 == 0)
            {

                string targetwall = string.Empty;
                string targetmaterial = string.Empty;
                string xishu = string.Empty;
                targetwall = PlayerPrefs.GetString("SelectSingleTarget2_3");
                targetmaterial = PlayerPrefs.GetString("OnMaterialBtnClick2_3");
                xishu = PlayerPrefs.GetString("TileOrOffset3");
                if (targetwall != null && GameObject.Find(targetwall) != null && GameObject.Find(targetwall).layer == LayerMask.NameToLayer("Wall"))
                {

                    if (TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(GameObject.Find(targetwall)) != null)
                    {
                        WallSelectController.Singleton.SelectSingleTarget2(GameObject.Find(targetwall));
                        TbMattOrTexABBasicInfo info = new TbMattOrTexABBasicInfo(targetmaterial, string.Empty, string.Empty);

                        MatData data = new MatData();
                        data.info = info;
                        WallSelectController.Singleton.OnMaterialBtnClick2(data);
                        if (xishu != "*")
                        {
                            float number = 0;
                            number = float.Parse(xishu);
                            WallSelectController.Singleton.ScaleMeshRenderer2(number);
                        }

                    }
                    else
                    {
                        Debug.LogErrorFormat("被选中的target没有按正确的命名标准，请检查命名前是否追加类型ID ");

                    }

                }
            }
            goThreadi++;
        }
    }
    /// <summary>
    /// ray10[4, 0] supplies the facing direction for the wardrobe offset in Design_Display.
    /// </summary>
    Ray[,] ray10;
    public GameObject BOLI;
    GameObject cubehelp;
    int times;
    /// <summary>
    /// Batch size minus one: Design_Display requests indices modeli to modeli+loadnum, which is six
    /// indices with the value 5.
    /// </summary>
    int loadnum = 5;
    int loadnumsign = 0;
    int roomi;
    Vector3 rights;
    Vector3 lefts;
    Vector3 lows;
    Vector3 highs;
    /// <summary>
    /// Static, so request marks are shared by all instances. design_Start replaces it with a fresh
    /// 1000-element array.
    /// </summary>
    static int[] hadload;
    int num;
    float right = 1;
    float left = 1;
    float low = 1;
    float high = 1;
    /// <summary>
    /// Defaults until design_Start runs. It overwrites all seven masks and keeps layers 10 and 11
    /// for mask and maskfloor.
    /// </summary>
    LayerMask mask = 1 << 10;
    LayerMask maskfloor = 1 << 11;
    LayerMask maskwindow = 1 << 10;
    LayerMask maskdoor = 1 << 10;
    LayerMask maskwindowandwall = 1 << 10;
    LayerMask maskceiling = 1 << 10;
    LayerMask maskdoorandwall = 1 << 10;
    /// <summary>
    /// Scan loop counters for point_to_cube, kept as fields rather than locals.
    /// </summary>
    float checkx, checky;
    Vector3 checkpoint;
    Vector3[] transformpos;
    Vector3[] transformscale;
    /// <summary>
    /// Rectangles are stored as (left, right, high, low) in x, y, z, w, and an all −9999 entry is a
    /// removed one. cubesi is the index of the last used slot, or −1 when the list is empty.
    /// </summary>
    Vector4[] cubes;
    int cubesi;
    static GameObject x1;
    static GameObject x2;
    static GameObject y1;
    static GameObject y2;
    GameObject bron;
    GameObject bron2;
    GameObject tvobj;
    GameObject[] objcube;
    int objcubei;
    string[] col;
    GameObject[] items;
    GameObject[,] biger;
    float[] objmax;
    GameObject[] tarobjs;

    GameObject[] tarobjs2;
    Vector3[] tardir;
    Vector3[] tardir2;
    Vector3[] tardir3;

    GameObject keting;
    GameObject canting;
    string[] itemstag;

    string[] itemstag2;
    GameObject woshi1;
    GameObject woshi2;
    GameObject A;
    GameObject door;
    GameObject door2;

    GameObject[] Untager;
    GameObject[] itemsketing;
    GameObject[] itemsfangjian;
    int[] timschane;
    GameObject[] windows;
    GameObject[] windows2;
    int signdeng;
    Vector3 doorvec;
    Vector3 doorvec2;
    int houseobjcubei;
    GameObject[] houseobjcube;
    GameObject[] wardrobe;
    GameObject[] wardrobeobjs;
    string[] wardrobestr;
    float[] windowsh;
    GameObject deng;
    int surroomi;
    string[] texturestr;
    string[] texturestr2;
    string[] texturestr3;
    Texture[] tartexturestr;
    Texture[] tartexturestr2;

    GameObject[] items6;
    GameObject[] items5;
    GameObject[] items4;
    GameObject[] items3;
    GameObject[] items2;
    Vector3[] windowspoint;
    float[] wardrobedirtimes;
    Vector4[] windowcubes;
    /// <summary>
    /// Index of the next queue entry. modelilast holds the start of the current batch for the stall
    /// counter.
    /// </summary>
    int modeli = 0;
    int modelilast;
    GameObject[] livingroom;
    GameObject[] diningroom;
    GameObject[] mainbadroom;
    GameObject[] badroom;
    GameObject[] badroom2;
    GameObject[] writeroom;
    GameObject[] childroom;
    GameObject[] wardroberoom;
    ArrayList loadmodel;
    ArrayList loadmodelname;
    ArrayList loadmodelscale;
    ArrayList loadmodeltype;
    bool loadsign = false;
    float group_length = 1;
    ArrayList walllist;
    int key;

    public UnityEvent myEvent = new UnityEvent();
    int times2 = 0;
    string design_typeid;
    string room_type;
    static int sign111 = 0;
    static int sign222 = 0;

    float runing2;
    /// <summary>
    /// Counts passing Design_Display frames without progress; reaching 12 advances the batch.
    /// </summary>
    float errortime;
    static Dictionary<string, int> tj;
    string namenow = string.Empty;
    float mixlen = 0.6f;
    float mixlen2 = 0.6f;
    Dictionary<string, string[]> designs = new Dictionary<string, string[]>();

    /// <summary>
    /// Set to 1 to make Update call Design_Display. It is set back to 0 when the load ends.
    /// </summary>
    public int runing = 0;
    /// <summary>
    /// Static content of the matched theme entry. RetIntelliSpaceLayoutEntity sets it before
    /// calling design_Start and Design_load.
    /// </summary>
    static string[] fstrread;
    public UnityAction action = null;
}
