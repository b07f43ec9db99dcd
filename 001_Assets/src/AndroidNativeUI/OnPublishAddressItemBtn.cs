/*
 * Handles one toggle in the publish section. When the toggle turns on, it passes the Inspector-set
 * panelIdType to the PersonalCenterPanelManager found in the scene at Awake; turning the toggle
 * off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 个人中心->首页->发布->地址
/// </summary>
public class OnPublishAddressItemBtn : MonoBehaviour
{
    public PanelIDType panelIdType;

    PersonalCenterPanelManager pcPM;

    // Use this for initialization
    void Awake()
    {
        pcPM = FindObjectOfType<PersonalCenterPanelManager>();
        GetComponent<Toggle>().onValueChanged.AddListener(OnBtnClick);
    }

    void OnBtnClick(bool isOn)
    {
        if (isOn)
        {
            pcPM.OnPublishTogVC(panelIdType);
        }
    }
}
