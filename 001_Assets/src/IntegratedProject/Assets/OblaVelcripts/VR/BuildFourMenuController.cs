/*
 * Drives the fourth-level material menu, whose buttons are children of BuildingMaterialUiEvent's
 * buildFourMenu named by index. HoverNext and HoverPrev move buttonCurIndex within VRABMenu's
 * VRABList range, highlight the button with that name and scroll VRABMenu. GetData stores the
 * depend target of a scene object. PressCurBtn starts loading the selected asset bundle and shows
 * a loading status. The static completion event, subscribed in Start and removed in OnDestroy,
 * then assigns the loaded material or texture to the stored target. GetData therefore has to run
 * before the completion event arrives.
 */
using UnityEngine;
using System.Collections.Generic;

using com.welvilin;

using Oblavel;
using Oblavel.AssetBundleManager;

public class BuildFourMenuController : MonoBehaviour
{
	/// <summary>
	/// Set in Start; the menu controllers reach this component through it.
	/// </summary>
	public static BuildFourMenuController instance;
	public List<Transform> buildFourMenuBtn;

	/// <summary>
	/// -1 means nothing is selected yet. Buttons are matched by comparing their names with this
	/// value as a string.
	/// </summary>
	private int buttonCurIndex;

	public int ButtonCurIndex
	{
		get
		{
			return buttonCurIndex;
		}

		set
		{
			buttonCurIndex = value;
		}
	}

	/// <summary>
	/// currentTargetDate comes from GetData, while sceneDate and abDate come from PressCurBtn. The
	/// completion callback reads all three.
	/// </summary>
	TbAssetBundle_Depend_Target currentTargetDate;
	TbEmptyScene_Rep_Obj sceneDate;
	TbAssetBundle_Data_Obj abDate;
	
	void Start()
	{
		TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed += _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;
		
		instance = this;
		buttonCurIndex = -1;//用于切换当前选中图标

		if (buildFourMenuBtn != null)
		{
			buildFourMenuBtn.Clear();
		}
		// Fills the list with the current children of buildFourMenu in hierarchy order.
		// BuildingMaterialUiEvent.instance must already be set, which its Awake does.
		foreach (Transform obj in BuildingMaterialUiEvent.instance.buildFourMenu.transform)
		{
			buildFourMenuBtn.Add(obj);
		}
	}
	
	void OnDestroy()
	{
		TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed -= _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;
	}
	
	/// <summary>
	/// 隐藏换材质
	/// </summary>
	public void Hide()
	{
		BuildingMaterialUiEvent.instance.buildFourMenu.SetActive(false);
	}
	/// <summary>
	/// 显示换材质
	/// </summary>
	public void Show()
	{
		BuildingMaterialUiEvent.instance.buildFourMenu.SetActive(true);
	}

	//遥控器切换按钮
	public void HoverNext()
	{
		buttonCurIndex++;
		// Scrolling is skipped when the new index is 0 (the first step from -1) or past the last
		// entry. For example, with 5 entries and index 4, the index becomes 5, there is no scroll,
		// and it is clamped back to 4.
		if (buttonCurIndex <= (VRABMenu.Instance.VRABList.Count - 1) && buttonCurIndex > 0)
		{
			JoystickDownMoveFourMenu();
		}
		if (buttonCurIndex > (VRABMenu.Instance.VRABList.Count - 1))
		{
			buttonCurIndex = VRABMenu.Instance.VRABList.Count - 1;
		}

		// The button whose name equals the index gets alpha 1 and scale 1.2. Every other button
		// gets alpha 0.5 and scale 1.
		for (int i = 0; i < buildFourMenuBtn.Count; i++)
		{
			if (buildFourMenuBtn[i].name == buttonCurIndex.ToString())
			{
				buildFourMenuBtn[i].GetComponent<CanvasGroup>().alpha = 1.0f;
				buildFourMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}
			else
			{
				buildFourMenuBtn[i].GetComponent<CanvasGroup>().alpha = 0.5f;
				buildFourMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
		VRABMenu.Instance.ABButtonDrag(buttonCurIndex);
	}
	
	//遥控器切换按钮
	public void HoverPrev()
	{
		buttonCurIndex--;
		// Stepping back from 0 gives -1, which skips the scroll and is clamped to 0.
		if (buttonCurIndex >= 0)
		{
			JoystickUpMoveUpFourMenu();
		}
		if (buttonCurIndex < 0)
		{
			buttonCurIndex = 0;
		}
		for (int i = 0; i < buildFourMenuBtn.Count; i++)
		{
			if (buildFourMenuBtn[i].name == buttonCurIndex.ToString())
			{
				buildFourMenuBtn[i].GetComponent<CanvasGroup>().alpha = 1.0f;
				buildFourMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}
			else
			{
				buildFourMenuBtn[i].GetComponent<CanvasGroup>().alpha = 0.5f;
				buildFourMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
		VRABMenu.Instance.ABButtonDrag(buttonCurIndex);
	}
	
	///使用右手柄控制向下滚动换材质按钮
	public void JoystickDownMoveFourMenu()
	{
		VRABMenu.Instance.UpMove();
	}
	
	///使用右手柄控制向上滚动换材质按钮
	public void JoystickUpMoveUpFourMenu()
	{
		VRABMenu.Instance.DownMove();
	}

	public void GetData(GameObject Obj)
	{
		currentTargetDate = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToTry_GetDependTarget_For_SceneElement(Obj);
	}
	
	public void PressCurBtn()
	{
		int objName = 0;
		foreach (Transform childObj in buildFourMenuBtn)
		{
			// int.Parse of a name equal to buttonCurIndex.ToString() gives buttonCurIndex back. If
			// no button matches, objName stays 0 and the first VRABList entry is used.
			if (childObj.name == buttonCurIndex.ToString())
			{
				objName = int.Parse(childObj.name);
			}
		}

		sceneDate = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj();
		// The completion callback recognises this object by reference, so a newer PressCurBtn
		// replaces the load that the callback will accept.
		abDate = new TbAssetBundle_Data_Obj(VRABMenu.Instance.VRABList[objName].info.P_AB_ID,TestOnly_ForceAssetPlatform.DefaultOption);
		ApplicationUiTool.Singleton.ShowLoadingStatu(false);
	}
	
	void _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(TbAssetBundle_Data_Obj dataObj, bool isSucceed)
	{
		// The static event fires for every data object. Any event not for the current abDate is
		// ignored.
		if(abDate!=dataObj)
		{
			return;
		}
		
		// The loading status is closed on both success and failure. On failure a network tip is
		// shown.
		ApplicationUiTool.Singleton.ClossLoadingStatu();

		if(isSucceed)
		{
			if(sceneDate==null || abDate==null)
			{
				return;
			}

			SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToAssign_MaterialOrTexture_ToDependTarget(sceneDate,currentTargetDate,abDate);
		}
		else
		{
			ApplicationUiTool.Singleton.ShowTip("网络异常，稍后再试");
		}
	}
}
