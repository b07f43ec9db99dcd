/*
 * Handles the third-level menu. GetThreeMenuBtns rebuilds the button list from the active children
 * of buildThreeMenu. HoverNext and HoverPrev wrap the selection, highlight it and pass it to
 * VRABMenu.VRABTwoButtonClick. Unlike the second-level menu, enabling only resets the index to -1
 * and selects nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildThreeMenuController : MonoBehaviour {
	public static BuildThreeMenuController instance;
	public List<Transform> buildThreeMenuBtn;
	int btnCurIndex;

	//用于判断当前选中的按钮
	public int BtnCurIndex
	{
		get
		{
			return btnCurIndex;
		}
		set
		{
			btnCurIndex = value;
		}
	}
	
	void OnEnable()
	{
		btnCurIndex = -1;
	}

	// Use this for initialization
	void Start () {
		instance = this;
	}
	
	public void GetThreeMenuBtns()
	{
		if(BuildingMaterialUiEvent.instance.buildThreeMenu!=null)
		{
			// Clearing first drops buttons from an earlier selection. Inactive children are
			// skipped, so indices count only visible buttons.
			buildThreeMenuBtn.Clear();
			foreach(Transform childObj in BuildingMaterialUiEvent.instance.buildThreeMenu.transform)
			{
				if(childObj.gameObject.activeSelf)
				{
					buildThreeMenuBtn.Add(childObj);
				}
			}
		}
	}
	void RefreshButtonColor()
	{
		for(int i=0; i<buildThreeMenuBtn.Count; i++)
		{
			// Unselected buttons are black at scale 1, and the selected one is gold at scale 1.1.
			if(i!=btnCurIndex)
			{
				buildThreeMenuBtn[i].FindChild("Image").GetComponent<UnityEngine.UI.Image>().color = new Color32(0,0,0,255);
				buildThreeMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f,1.0f,1.0f);
			}
			else
			{
				buildThreeMenuBtn[i].FindChild("Image").GetComponent<UnityEngine.UI.Image>().color = new Color32(240,186,65,255);
				buildThreeMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.1f,1.1f,1.1f);
			}
		}
	}
	
	//控制手柄向下滑动，区块按钮向下滚动事件
	public void HoverNext()
	{
		btnCurIndex++;
		// Wraps forward: with 3 buttons, index 2 becomes 3, then 0.
		btnCurIndex = btnCurIndex % buildThreeMenuBtn.Count;
		
		//重新设置按钮的颜色
		RefreshButtonColor();
		VRABMenu.Instance.VRABTwoButtonClick(buildThreeMenuBtn[btnCurIndex].gameObject);
	}
	
	//控制手柄向上滑动，区块按钮向上滚动事件
	public void HoverPrev()
	{
		btnCurIndex--;
		if (btnCurIndex < 0)
		{
			// Stepping back from 0 or from -1 (nothing selected) goes to the last button.
			btnCurIndex = buildThreeMenuBtn.Count - 1;
		}
		
		//重新设置按钮的颜色
		RefreshButtonColor();
		VRABMenu.Instance.VRABTwoButtonClick(buildThreeMenuBtn[btnCurIndex].gameObject);
	}
}
