/*
 * Hooks up the Button on this GameObject in Awake so each click pops the current panel through
 * ApplicationUiTool.PanelPop.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂载在BackBtn的身上(一般不特殊处理返回按钮的使用，直接召唤方法OnBackBtnClick)
/// </summary>
public class OnBackButtonClickEvent : MonoBehaviour
{
    private Button backBtn;
    private void Awake()
    {
        backBtn = GetComponent<Button>();
        backBtn.onClick.AddListener(OnBackBtnClick);
    }

    void OnBackBtnClick()
    {
        if (backBtn != null)
        {
            ApplicationUiTool.Singleton.PanelPop();
        }
        else
        {
            Debug.LogError("BackButton is Null");
        }
    }
}
