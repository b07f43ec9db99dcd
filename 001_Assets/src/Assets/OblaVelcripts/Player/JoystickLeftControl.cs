// The left (walk) joystick of the touch controls: while auto-stabilising (the player walks by itself), its axes are held at rest.
using UnityEngine;

public class JoystickLeftControl : MonoBehaviour
{
    private bool m_autoStabilisation;

    public void StartDoAutoStabilisation()
    {
        m_autoStabilisation = true;
    }

    public void StopDoAutoStabilisation()
    {
        m_autoStabilisation = false;
    }

    void LateUpdate()
    {
        if (!m_autoStabilisation)
        {
            return;
        }
        ETCJoystick joystick = GetComponent<ETCJoystick>();
        if (null != joystick)
        {
            joystick.axisX.axisValue = 0f;
            joystick.axisY.axisValue = 0f;
        }
    }
}
