/*
 * Handles the second-level menu. Its button list is filled by other code. Hover steps wrap around,
 * the selected button is tinted gold and scaled to 1.1, and VRABMenu and BuildThreeMenuController
 * are told to refresh. Enabling the object selects the first button when the list has entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildSecondMenuController : MonoBehaviour {
	public static BuildSecondMenuController instance;
	public List<Transform> buildSecondMenuBtn;
	int btnCurIndex;
	
	void OnEnable()
	{
		if(buildSecondMenuBtn.Count>0)
		{
			// Resetting to -1 and calling HoverNext lands on index 0.
			btnCurIndex = -1;
			HoverNext();
		}
	}

	// Use this for initialization
	void Start () {
		btnCurIndex = -1;
		instance = this;
	}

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

	void RefreshButtonColor()
	{
		for(int i=0; i<buildSecondMenuBtn.Count; i++)
		{
			if(i!=btnCurIndex)
			{
				buildSecondMenuBtn[i].FindChild("Image").GetComponent<UnityEngine.UI.Image>().color = new Color32(0,0,0,255);
				buildSecondMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.0f,1.0f,1.0f);
			}
			else
			{
				buildSecondMenuBtn[i].FindChild("Image").GetComponent<UnityEngine.UI.Image>().color = new Color32(240,186,65,255);
				buildSecondMenuBtn[i].GetComponent<RectTransform>().localScale = new Vector3(1.1f,1.1f,1.1f);
			}
		}
	}

	//控制手柄向下滑动，区块按钮向下滚动事件
	public void HoverNext()
	{
		btnCurIndex++;
		// Wraps forward: with 4 buttons, index 3 becomes 4, then 0.
		btnCurIndex = btnCurIndex % buildSecondMenuBtn.Count;
		
		//重新设置按钮的颜色
		RefreshButtonColor();
		VRABMenu.Instance.VRABMainButtonClick(buildSecondMenuBtn[btnCurIndex].gameObject);
		// Runs after VRABMainButtonClick, so the third-level list is rebuilt from whichever
		// children of buildThreeMenu are active at that moment.
		BuildThreeMenuController.instance.GetThreeMenuBtns();
	}
	
	//控制手柄向上滑动，区块按钮向上滚动事件
	public void HoverPrev()
	{
		btnCurIndex--;
		// Stepping back from 0 wraps to the last button.
		if (btnCurIndex < 0)
		{
			btnCurIndex = buildSecondMenuBtn.Count - 1;
		}
		
		//重新设置按钮的颜色
		RefreshButtonColor();
		VRABMenu.Instance.VRABMainButtonClick(buildSecondMenuBtn[btnCurIndex].gameObject);
		BuildThreeMenuController.instance.GetThreeMenuBtns();
	}

	public void SelectBuildSecondMenuBtn()
	{
		// Uses btnCurIndex as it stands, so a button must already be selected (index 0 or more).
		VRABMenu.Instance.VRABMainButtonClick(buildSecondMenuBtn[btnCurIndex].gameObject);	
		BuildingMaterialUiEvent.instance.ShowBuildThreeMenu ();		
	}

	// Update is called once per frame
	void Update () {
	
	}
}
