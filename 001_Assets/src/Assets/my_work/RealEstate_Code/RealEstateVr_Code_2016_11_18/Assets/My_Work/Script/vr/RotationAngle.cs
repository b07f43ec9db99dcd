// The VR rotation read-out: shows the selected product's angle (set directly, or by the RotationAngle global event).
using UnityEngine;
using UnityEngine.UI;

public class RotationAngle : MonoBehaviour
{
    /// <summary>
    /// Registers only if UtilGlobalEvent.Me exists at enable time; OnDisable unregisters the same
    /// handler.
    /// </summary>
    void OnEnable()
    {
        if (null != UtilGlobalEvent.Me)
        {
            UtilGlobalEvent.Me.RegisterEvent((int)UtilGlobalEvent.EventType.RotationAngle, OnRotationAngle);
        }
    }

    void OnDisable()
    {
        if (null != UtilGlobalEvent.Me)
        {
            UtilGlobalEvent.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.RotationAngle, OnRotationAngle);
        }
    }

    private void OnRotationAngle(object angle)
    {
        // Only a boxed float is used; any other payload, even an int or double, is ignored.
        if (angle is float)
        {
            SetAngle((float)angle);
        }
    }

    public void SetAngle(float angle)
    {
        Text text = GetComponentInChildren<Text>();
        if (null != text)
        {
            // F0 rounds to whole degrees, e.g. 37.6 shows as 38.
            text.text = angle.ToString("F0");
        }
    }
}
