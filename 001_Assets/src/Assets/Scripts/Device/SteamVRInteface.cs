/*
 * Routes controller events from SteamVRController to the movement and ray tools: one
 * SteamVRCharacterController for walking and turning, and for each hand a SteamVRRayCastController
 * plus a SteamVRSpaceController built on it. InitInteface must run before any other call, after
 * SteamVRController has found the tracked objects it reads through Me. Touchpad input either moves
 * the player or rotates the entity under that hand's ray. Per-hand flags choose between the two
 * and are refreshed only when a touch starts and on a grip press.
 */
using UnityEngine;

public class SteamVRInteface
{
    private SteamVRCharacterController m_steam_walk = null;
    private SteamVRRayCastController m_steam_left_raycast = null;
    private SteamVRRayCastController m_steam_right_raycast = null;
    private SteamVRSpaceController m_space_left_raycast = null;
    private SteamVRSpaceController m_space_right_raycast = null;

    /// <summary>
    /// True when that hand's ray held a selectable entity at the last touch start or grip press. It
    /// keeps its value until one of those runs again, so one touch keeps one mode.
    /// </summary>
    private bool isRayEntityInLeftRay = false;
    private bool isRayEntityInRightRay = false;

    private bool isPlaneMoveOrSpaceMoveInLeftRay = false;
    private bool isPlaneMoveOrSpaceMoveInRightRay = false;

    public void InitInteface()
    {
        m_steam_walk = new SteamVRCharacterController();
        m_steam_walk.Init();

        m_steam_left_raycast = new SteamVRRayCastController(SteamVRController.Me.LeftTrackObject);
        m_steam_left_raycast.Init();

        m_steam_right_raycast = new SteamVRRayCastController(SteamVRController.Me.RightTrackObject);
        m_steam_right_raycast.Init();

        m_space_left_raycast = new SteamVRSpaceController(m_steam_left_raycast);
        m_space_right_raycast = new SteamVRSpaceController(m_steam_right_raycast);
    }
    public void PressTouchpad(SteamVR_Controller.Device device)
    {

    }
    public void TouchNotPressTouchPad(SteamVR_Controller.Device device)
    {

    }

    /// <summary>
    /// A trigger press turns the hand's pointer on and acts on whatever it hits. Holding the
    /// trigger moves the selected plane each frame, and release stops it.
    /// </summary>
    public void PressLeftTriggerDown()
    {
        m_steam_left_raycast.CheckTogglePointer(true);

        m_space_left_raycast.TriggerRaycastPointerInGameObject();
    }
    public void PressLeftTriggerUp()
    {
        m_space_left_raycast.SteamVRPlaneStopMove();
    }
    public void TouchLeftTrigger()
    {
        m_space_left_raycast.SteamVRPlaneMove();
    }

    public void PressRightTriggerDown()
    {
        m_steam_right_raycast.CheckTogglePointer(true);

        m_space_right_raycast.TriggerRaycastPointerInGameObject();
    }
    public void PressRightTriggerUp()
    {
        m_space_right_raycast.SteamVRPlaneStopMove();
    }
    public void TouchRightTrigger()
    {
        m_space_right_raycast.SteamVRPlaneMove();
    }

    public void TouchTouchPad(SteamVR_Controller.Device device)
    {
        // The hand is found by matching the device index against each space controller's device
        // id, right hand first. A device that matches neither is ignored.
        if (m_space_right_raycast.DeviceID() == (int)device.index)
        {
            Vector2 axis = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
            if (!isRayEntityInRightRay)
            {
                m_steam_walk.walk(axis);
            }
            else
            {
                m_space_right_raycast.SteamVRPlaneRotation(axis);
            }
        }
        else if (m_space_left_raycast.DeviceID() == (int)device.index)
        {
            Vector2 axis = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
            if (!isRayEntityInLeftRay)
            {
                m_steam_walk.walk(axis);
            }
            else
            {
                m_space_left_raycast.SteamVRPlaneRotation(axis);
            }
        }
    }
    /// <summary>
    /// Same routing as TouchTouchPad, except that a free ray turns the view instead of walking.
    /// </summary>
    public void TouchPadAndGrip(SteamVR_Controller.Device device)
    {
        if (m_space_right_raycast.DeviceID() == (int)device.index)
        {
            Vector2 axis = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
            if (!isRayEntityInRightRay)
            {
                m_steam_walk.lookaround(axis);
            }
            else
            {
                m_space_right_raycast.SteamVRPlaneRotation(axis);
            }
        }
        else if (m_space_left_raycast.DeviceID() == (int)device.index)
        {
            Vector2 axis = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
            if (!isRayEntityInLeftRay)
            {
                m_steam_walk.lookaround(axis);
            }
            else
            {
                m_space_left_raycast.SteamVRPlaneRotation(axis);
            }
        }
    }

    public void StartLeftTouchPad(SteamVR_Controller.Device device)
    {
        // Samples the ray once when the touch starts, and if an entity is selected, starts
        // rotating it from the current axis.
        isRayEntityInLeftRay = m_space_left_raycast.IsRaySelectEntity();
        if (isRayEntityInLeftRay)
        {
            Vector2 axis = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
            m_space_left_raycast.SteamVRPlaneStartRotation(axis);
        }
    }
    public void StopLeftTouchPad(SteamVR_Controller.Device device)
    {

    }

    public void StartRightTouchPad(SteamVR_Controller.Device device)
    {
        isRayEntityInRightRay = m_space_right_raycast.IsRaySelectEntity();
        if (isRayEntityInRightRay)
        {
            Vector2 axis = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
            m_space_right_raycast.SteamVRPlaneStartRotation(axis);
        }
    }
    public void StopRightTouchPad(SteamVR_Controller.Device device)
    {

    }
    public void LeftToggleGrip(bool switchGrip)
    {
        // A grip press picks up the entity under the ray if there is one. Otherwise the grip mode
        // chosen by SteamVRController switches the ray.
        isRayEntityInLeftRay = m_space_left_raycast.IsRaySelectEntity();
        if (isRayEntityInLeftRay)
        {
            Debug.LogErrorFormat("isRayEntityInLeftRay:{0}", isRayEntityInLeftRay);

            m_space_left_raycast.TakeUpEntityInRay();
        }
        else
        {
            m_steam_left_raycast.SwitchToggleRayCast(switchGrip);
        }
    }
    public void RightToggleGrip(bool switchGrip)
    {
        isRayEntityInRightRay = m_space_right_raycast.IsRaySelectEntity();
        if (isRayEntityInRightRay)
        {
            Debug.LogErrorFormat("isRayEntityInRightRay:{0}", isRayEntityInRightRay);
            m_space_right_raycast.TakeUpEntityInRay();
        }
        else
        {
            m_steam_right_raycast.SwitchToggleRayCast(switchGrip);
        }
    }

    public void FixedUpdate()
    {
        // Order in each physics step: the collider under the headset, then both rays, then the
        // space controllers that use those rays.
        if (null != m_steam_walk)
        {
            m_steam_walk.Update();
        }

        if (null != m_steam_left_raycast)
        {
            m_steam_left_raycast.Update();
        }
        if (null != m_steam_right_raycast)
        {
            m_steam_right_raycast.Update();
        }

        if (null != m_space_left_raycast)
        {
            m_space_left_raycast.Update();
        }
        if (null != m_space_right_raycast)
        {
            m_space_right_raycast.Update();
        }
    }
    /// <summary>
    /// Called by SteamVRController before it destroys the VR objects; controllers that were never
    /// created are skipped.
    /// </summary>
    public void ExitHTCVRNormal()
    {
        if (null != m_space_left_raycast)
        {
            m_space_left_raycast.ExitSpaceRay();
        }
        if (null != m_space_right_raycast)
        {
            m_space_right_raycast.ExitSpaceRay();
        }
    }
}
