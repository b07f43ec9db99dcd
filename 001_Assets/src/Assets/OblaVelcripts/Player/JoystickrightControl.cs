// The right (look) joystick of the touch controls: can be forbidden (disabled) while something else drives the view, and recovered.
using UnityEngine;

public class JoystickrightControl : MonoBehaviour
{
    public void ForbidJoystick()
    {
        SetJoystickEnabled(false);
    }

    public void RecoveryJoystick()
    {
        SetJoystickEnabled(true);
    }

    private void SetJoystickEnabled(bool on)
    {
        ETCJoystick joystick = GetComponent<ETCJoystick>();
        if (null != joystick)
        {
            joystick.enabled = on;
        }
    }
}
