/*
 * Plays a frame-by-frame loading animation by turning child objects on in turn, then runs the menu
 * action chosen by ButtonToSelect. On enable it gathers the children as frames and registers
 * ChangeSprite with a timer. When the frames run out, ChangeSprite calls AnimLogic, keeps the last
 * frame showing and removes the timer. EndLoadingImage hides every frame and removes the timer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Because of ExecuteInEditMode, OnEnable and the animation start also run in the editor.
/// </summary>
[ExecuteInEditMode]
public class LoadingImage : MonoBehaviour {

    /// <summary>
    /// Frames in the order GetAllChildren returns them; count indexes the frame currently shown.
    /// </summary>
    List<GameObject> ZhenList = new List<GameObject>();

    public enum ButtonSelect
    {
        GenHuan,            //替换
        XuanZhuan,          //旋转
        ShanChu,            //删除
        Loading,            //Loading动画
        Collection,         //我的收藏
        Close,              //关闭
        QueDing,            //确定
        QuXiao,             //取消
    }

    /// <summary>
    /// Chooses which VRNewMainMenu action AnimLogic runs when the animation ends.
    /// </summary>
    public ButtonSelect ButtonToSelect;         //输出给界面类型

    private int count;

    private void OnEnable()
    {
        // Frames are gathered again on each enable, so children added while the object was
        // disabled are picked up.
        ZhenList = CoreUtility.GetAllChildren(gameObject);

        StartLoadingImage();
    }

    private void Update()
    {
    }

    /// <summary>
    /// 开始加载动画
    /// </summary>
    public void StartLoadingImage()
    {
        // Restarts from the first frame.
        count = 0;

        if (ZhenList != null && ZhenList.Count > 0)
        {
            ZhenList[0].SetActive(true);
        }
        else
        {
            ZhenList[0].SetActive(true);
        }
        
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            // ChangeSprite is registered with a 0.08 second interval.
            TSingletonX<UtilGlobalTimer>.Me.AddTimer(0.08f, ChangeSprite);
        }
    }

    /// <summary>
    /// 结束加载动画
    /// </summary>
    public void EndLoadingImage()
    {
        for (int i = 0; i < ZhenList.Count; i++)
        {
            ZhenList[i].SetActive(false);
        }

        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(ChangeSprite);
        }
    }

    private void ChangeSprite()
    {
        // Advances only while the current frame is shown: it hides that frame and shows the next.
        // With 5 frames, the call that moves count from 4 to 5 runs AnimLogic instead.
        if (ZhenList[count].activeSelf)
        {
            ZhenList[count].SetActive(false);
            count++;

            if (count <= ZhenList.Count - 1)
            {
                ZhenList[count].SetActive(true);
            }
            else
            {
                AnimLogic();

                // The last frame is shown again, so the finished animation stays on its final
                // image.
                ZhenList[ZhenList.Count - 1].SetActive(true);

                if (TSingletonX<UtilGlobalEvent>.Me != null)
                {
                    TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(ChangeSprite);
                }
            }
        }
    }

    /// <summary>
    /// 动画播放完之后的逻辑
    /// </summary>
    public void AnimLogic()
    {
        // Loading, Close, QueDing and QuXiao play the animation without running an action.
        switch (ButtonToSelect)
        {
            case ButtonSelect.GenHuan:
                VRNewMainMenu.Instance.ClickReplacementFurniture();
                break;
            case ButtonSelect.XuanZhuan:
                VRNewMainMenu.Instance.ClickMoveAndRotation();
                break;
            case ButtonSelect.ShanChu:
                VRNewMainMenu.Instance.ClickDeleteFurniture();
                break;
            case ButtonSelect.Loading:
                break;
            case ButtonSelect.Collection:
                VRNewMainMenu.Instance.ClickFurnitureCollect();
                break;
            case ButtonSelect.Close:
                break;
            case ButtonSelect.QueDing:
                break;
            case ButtonSelect.QuXiao:
                break;
            default:
                break;
        }
    }
}
