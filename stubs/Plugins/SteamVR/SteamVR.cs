// Stand-in for SteamVR's legacy controller API (SteamVR_Controller, SteamVR_TrackedObject, Valve.VR.EVRButtonId): no headset; button and touchpad state is set by the Player/tests through SteamVR_Controller.SetState.
using UnityEngine;

namespace Valve.VR
{
    /// <summary>
    /// Only three buttons are defined here, with Valve.VR's numbers; the real enum also lists the
    /// system, menu, A and other axis buttons.
    /// </summary>
    public enum EVRButtonId
    {
        k_EButton_Grip = 2,
        k_EButton_SteamVR_Touchpad = 32,
        k_EButton_SteamVR_Trigger = 33
    }
}

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex
    {
        None = -1,
        Hmd = 0,
        Device1,
        Device2,
        Device3,
        Device4,
        Device5,
        Device6,
        Device7,
        Device8,
        Device9,
        Device10,
        Device11,
        Device12,
        Device13,
        Device14,
        Device15
    }

    public EIndex index = EIndex.None;
}

public class SteamVR_Controller
{
    public static class ButtonMask
    {
        public const ulong Grip = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_Grip;
        public const ulong Touchpad = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad;
        public const ulong Trigger = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger;
    }

    public class Device
    {
        ulong m_NextPressed;
        ulong m_NextTouched;
        Vector2 m_NextAxis;
        ulong m_Pressed;
        ulong m_Touched;
        ulong m_PrevPressed;
        ulong m_PrevTouched;
        Vector2 m_Axis;
        int m_Frame = -1;

        public Device(uint i)
        {
            index = i;
        }

        public uint index { get; private set; }

        internal void Set(ulong pressed, ulong touched, Vector2 axis)
        {
            Update();
            m_NextPressed = pressed;
            m_NextTouched = touched;
            m_NextAxis = axis;
        }

        // State set in one frame becomes current at the first query of a later frame.
        void Update()
        {
            if (m_Frame != Time.frameCount)
            {
                m_Frame = Time.frameCount;
                m_PrevPressed = m_Pressed;
                m_PrevTouched = m_Touched;
                m_Pressed = m_NextPressed;
                m_Touched = m_NextTouched;
                m_Axis = m_NextAxis;
            }
        }

        public bool GetPressDown(ulong buttonMask)
        {
            Update();
            return (m_Pressed & buttonMask) != 0 && (m_PrevPressed & buttonMask) == 0;
        }

        public bool GetPressUp(ulong buttonMask)
        {
            Update();
            return (m_Pressed & buttonMask) == 0 && (m_PrevPressed & buttonMask) != 0;
        }

        public bool GetTouch(ulong buttonMask)
        {
            Update();
            return (m_Touched & buttonMask) != 0;
        }

        public bool GetTouchDown(ulong buttonMask)
        {
            Update();
            return (m_Touched & buttonMask) != 0 && (m_PrevTouched & buttonMask) == 0;
        }

        public bool GetTouchUp(ulong buttonMask)
        {
            Update();
            return (m_Touched & buttonMask) == 0 && (m_PrevTouched & buttonMask) != 0;
        }

        /// <summary>
        /// Only the touchpad reports an axis in this stub, so asking for the trigger gives zero,
        /// whereas SteamVR reports how far the trigger is pulled.
        /// </summary>
        public Vector2 GetAxis(Valve.VR.EVRButtonId buttonId)
        {
            Update();
            return buttonId == Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad ? m_Axis : Vector2.zero;
        }
    }

    static readonly Device[] s_Devices = new Device[16];

    public static Device Input(int deviceIndex)
    {
        if (deviceIndex < 0 || deviceIndex >= s_Devices.Length)
        {
            return null;
        }
        if (s_Devices[deviceIndex] == null)
        {
            s_Devices[deviceIndex] = new Device((uint)deviceIndex);
        }
        return s_Devices[deviceIndex];
    }

    // Hook for the Player/tests: buttons pressed and touched (ButtonMask bits) and the touchpad axis of a device, taken up at the first query in a later frame.
    public static void SetState(int deviceIndex, ulong pressed, ulong touched, Vector2 touchpadAxis)
    {
        Input(deviceIndex).Set(pressed, touched, touchpadAxis);
    }
}
