// Two-finger pinch on the player: after TriggerTwoFingerHandle, zooms the main camera (field of view) while two fingers move.
using UnityEngine;

public class CameraAutoScale : MonoBehaviour
{
    private bool m_pinching;
    private float m_lastDistance;

    public void TriggerTwoFingerHandle()
    {
        if (Input.touchCount == 2)
        {
            m_pinching = true;
            // Starts from the fingers' current distance, so the first Update zooms only by the
            // movement made since this call.
            m_lastDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
        }
    }

    void Update()
    {
        if (!m_pinching)
        {
            return;
        }
        if (Input.touchCount != 2 || null == Util.MainCamera)
        {
            // Lifting or adding a finger ends the pinch, and a new pinch needs
            // TriggerTwoFingerHandle again.
            m_pinching = false;
            return;
        }
        float distance = (Input.touches[0].position - Input.touches[1].position).magnitude;
        // Skips the division when either distance is zero, as when two touches sit on one point.
        if (m_lastDistance > 0f && distance > 0f)
        {
            // Scales the field of view by old distance over new, so spreading the fingers narrows
            // it. For example, 60 with fingers moving from 100 px to 200 px apart gives 30, and
            // the result is kept within 20 to 90.
            Util.MainCamera.fieldOfView = Mathf.Clamp(Util.MainCamera.fieldOfView * m_lastDistance / distance, 20f, 90f);
        }
        m_lastDistance = distance;
    }
}
