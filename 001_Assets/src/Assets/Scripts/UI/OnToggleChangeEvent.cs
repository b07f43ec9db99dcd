/*
 * Shows onStatuGo while the Toggle on this object is on and offStatuGo while it is off. The state
 * is applied once in Awake and again on every change; without a Toggle, nothing is wired.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnToggleChangeEvent : MonoBehaviour
{
    public GameObject onStatuGo;
    public GameObject offStatuGo;
    private Toggle tog;

    void Awake()
    {
        tog = GetComponent<Toggle>();
        if (tog == null)
        {
            return;
        }
        tog.onValueChanged.AddListener(OnTogValueChange);
        OnTogValueChange(tog.isOn);
    }

    private void OnTogValueChange(bool isOn)
    {
        onStatuGo.SetActive(isOn);
        offStatuGo.SetActive(!isOn);
    }

}
