/*
 * Holds the panels of the VR material menu (main, first, second, third, fourth) and the flags
 * other code reads to know which level is open. ShowBuildFirstMenu labels the first panel from the
 * layer VrController hit. It also places the main menu 0.7 units in front of the camera's parent,
 * disables Mojing1stController and sets buildFirstMenuShow after 0.05 seconds. ReturnScene3D hides
 * every panel, destroys generated buttons, clears the flags and selection highlights, and
 * re-enables the controller. It needs the second-, third- and fourth-level controller instances to
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using com.welvilin;

using Oblavel;
using Oblavel.AssetBundleManager;

public class BuildingMaterialUiEvent : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake. Awake runs before any Start, so BuildFourMenuController.Start can read
	/// buildFourMenu through it.
	/// </summary>
	public static BuildingMaterialUiEvent instance;
	//定义点击材质按钮出现界面
	public GameObject buildMainMenu;
	public GameObject buildFirstMenu;		//按钮选项
	public GameObject buildSecondMenu;	//子菜单
	public GameObject buildThreeMenu;	//子菜单
	public GameObject buildFourMenu;		//换材质界面

	private bool buildFirstMenuShow;
	public bool BuildFirstMenuShow
	{
		get
		{
			return buildFirstMenuShow;
		}
		set
		{
			buildFirstMenuShow = value;
		}
	}

	private bool enterSecondMenu;
	public bool EnterSecondMenu
	{
		get
		{
			return enterSecondMenu;
		}
		set
		{
			enterSecondMenu = value;
		}
	}

	private bool enterThreeMenu;
	public bool EnterthreeMenu
	{
		get
		{
			return enterThreeMenu;
		}
		set
		{
			enterThreeMenu = value;
		}
	}

	private bool enterbuildFourMenu = false;
	public bool EnterbuildFourMenu
	{
		get
		{
			return enterbuildFourMenu;
		}
		set
		{
			enterbuildFourMenu = value;
		}
	}

	private bool showMenuOnce;

	void Awake()
	{
		instance = this;
		buildFirstMenuShow = false;
		enterSecondMenu = false;
		
		if (TSingleton<UtilParam>.Me.VrMode)
		{
			// Cached only in VR mode. Otherwise ReturnScene3D fetches the component when it first
			// needs it.
			moJing1St = VrController.Me.PlayerRoot.GetComponent<Mojing1stController>();
		}
	}

	void Start () 
	{
	}

	private Mojing1stController moJing1St;

	//平滑控制当前按钮菜单出现
	IEnumerator ControllerFirstMenuOpen(float waitTime)
	{
		// buildFirstMenuShow becomes true only after waitTime seconds, not in the frame the menu
		// opens.
		yield return new WaitForSeconds(waitTime);
		buildFirstMenuShow = true;
	}
	
	//平滑控制当前按钮菜单出现
	public IEnumerator ControllerThreeMenu(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// The same delayed switch for enterThreeMenu.
		enterThreeMenu = true;
	}
	
	//当前按钮菜单出现
	public void ShowBuildFirstMenu()
	{
		GameObject textOnfirstMenu = buildFirstMenu.transform.FindChild("Text").gameObject;
		// The label is chosen by the layer of the hit object: Wall or Floor. Any other layer
		// leaves the current text.
		if (VrController.Me.VrHitObject.layer == LayerMask.NameToLayer("Wall"))
		{
			if (textOnfirstMenu != null)
			{
				UnityEngine.UI.Text txt = textOnfirstMenu.GetComponent<UnityEngine.UI.Text>();
				txt.text = "更换墙纸";
			}
		}
		else if (VrController.Me.VrHitObject.layer == LayerMask.NameToLayer("Floor"))
		{
			if (textOnfirstMenu != null)
			{
				UnityEngine.UI.Text txt = textOnfirstMenu.GetComponent<UnityEngine.UI.Text>();
				txt.text = "更换地板";
			}
		}
		
		buildFirstMenu.SetActive(true);
		
		// Only the yaw of the camera's parent is copied, so the menu stays upright. TransformPoint
		// of forward × 0.7 puts it 0.7 units ahead in the parent's local space. For example, a
		// unit-scale parent at the origin with yaw 90 gives (0.7, 0, 0).
		buildMainMenu.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, VrController.Me.CenterCamera.transform.parent.localEulerAngles.y,0);
		buildMainMenu.transform.position = VrController.Me.CenterCamera.transform.parent.TransformPoint(Vector3.forward*0.7f);
		Mojing1stController mojingFirstController  = VrController.Me.PlayerRoot.GetComponent <Mojing1stController>();
		if (mojingFirstController != null)
		{
			mojingFirstController.enabled = false;
		}
		
		StartCoroutine(ControllerFirstMenuOpen(0.05f));
	}

	//当前按钮菜单隐藏
	public void HideBuildFirstMenu()
	{
		buildFirstMenu.SetActive(false);
		buildFirstMenuShow = false;
	}

	//点击屏幕返回当前3d场景
	public void ReturnScene3D()
	{
		HideBuildFirstMenu();
		buildSecondMenu.SetActive(false);
		buildThreeMenu.SetActive(false);
		buildFourMenu.SetActive(false);
		// Generated buttons and lists are removed before the flags and selection states are reset.
		InitializeBuildMenuBtn();
		
		enterSecondMenu = false;
		enterThreeMenu = false;
		enterbuildFourMenu = false;
		//选择建材退出时移除实体UI
		VrController.Me.ShowEntityUI = true;
		// Each reset reaches a controller through its static instance, so all three controllers
		// must have run Start.
		initializeBuildSecondMenu();
		initializeBuildThreeMenu();
		initializeBuildFourMenu();
		//重置陀螺仪
		if (moJing1St == null)
		{
			moJing1St = VrController.Me.PlayerRoot.GetComponent <Mojing1stController>();
		}
		moJing1St.enabled = true;
	}
	
	public void InitializeBuildMenuBtn()
	{
		// Destroys every root and child button recorded in SaveData.Button_DataVRAB, then empties
		// that list, VRABList and the second-level list. The next opening builds them again.
		if (SaveData.Button_DataVRAB.Count > 0)
		{
			for (int i=0; i<SaveData.Button_DataVRAB.Count; i++)
			{
				Destroy(SaveData.Button_DataVRAB[i].RootButton.gameObject);
				for (int j=0; j<SaveData.Button_DataVRAB[i].ChildButton.Count; j++)
				{
					Destroy(SaveData.Button_DataVRAB[i].ChildButton[j].gameObject);
				}
			}
			SaveData.Button_DataVRAB.Clear();
		}
		if (VRABMenu.Instance.VRABList.Count > 0)
		{
			VRABMenu.Instance.VRABList.Clear();
		}
		
		if (BuildSecondMenuController.instance != null && BuildSecondMenuController.instance.buildSecondMenuBtn != null)
		{
			BuildSecondMenuController.instance.buildSecondMenuBtn.Clear();
		}
	}

	//显示当前二级子菜单
	public void ShowBuildSecondMenu()
	{
		buildSecondMenu.SetActive(true);
		HideBuildFirstMenu();
		// Opening the second level hides the first-level panel and marks the second level as
		// entered.
		enterSecondMenu = true;
	}
	
	public void ShowBuildThreeMenu()
	{
		buildThreeMenu.SetActive(true);
	}
	
	//按下手柄触发器，出现当前子菜单
	public void SelectBuildSecondMenuBtn()
	{
		ShowBuildSecondMenu();
		// The second and third levels open together.
		ShowBuildThreeMenu();
	}
	
	//按下手柄的同时，隐藏 ThreeMenu
	public void ReturnBuildSecondMenu()
	{
		buildThreeMenu.SetActive(false);
		// The third level closes and the second-level panel is dimmed to alpha 0.8.
		buildSecondMenu.GetComponent<CanvasGroup>().alpha = 0.8f;
	}
	
	//初始化二级菜单
	public void initializeBuildSecondMenu()
	{
		for (int i = 0; i < BuildSecondMenuController.instance.buildSecondMenuBtn.Count; i++)
		{
			BuildSecondMenuController.instance.buildSecondMenuBtn[i].FindChild("Image").GetComponent<UnityEngine.UI.Image>().color = new Color32(0,0,0,255);
			BuildSecondMenuController.instance.buildSecondMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		// Reset to -1 so the next HoverNext selects index 0.
		BuildSecondMenuController.instance.BtnCurIndex = -1;
	}
	
	//初始化三级菜单
	public void initializeBuildThreeMenu()
	{
		for (int i = 0; i < BuildThreeMenuController.instance.buildThreeMenuBtn.Count; i++)
		{
			BuildThreeMenuController.instance.buildThreeMenuBtn[i].FindChild("Image").GetComponent<UnityEngine.UI.Image>().color = new Color32(0,0,0,255);
			BuildThreeMenuController.instance.buildThreeMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		// The same reset for the third level.
		BuildThreeMenuController.instance.BtnCurIndex = -1;
	}

	//初始化四级菜单
	public void initializeBuildFourMenu()
	{
		for (int i = 0; i < BuildFourMenuController.instance.buildFourMenuBtn.Count; i++)
		{
			// Sets every fourth-level button back to alpha 0.5 and scale 1.
			// BuildFourMenuController's buttonCurIndex is not changed here.
			BuildFourMenuController.instance.buildFourMenuBtn[i].GetComponent<CanvasGroup>().alpha = 0.5f;
			BuildFourMenuController.instance.buildFourMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f,1.0f,1.0f);
		}
	}
	
	//找到场景物体对应的id便使用此方法，获取该物体目录树数据信息
	public void GetGameObjectCatId(GameObject obj)
	{
		TbAssetBundle_Depend_Target targetDate;
		// Gets the depend target of the scene object and turns its target name into an int id.
		// That id is passed as a string to VRABMenu.GetABButtonData.
		targetDate = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToTry_GetDependTarget_For_SceneElement(obj);
		int idDate = TbAmConstantData.Tb_GetIntIdFromTargetNameString(targetDate.P_Target_Name);
		VRABMenu.Instance.GetABButtonData(idDate.ToString());
	}
}
