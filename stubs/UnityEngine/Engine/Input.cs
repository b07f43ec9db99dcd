// Stand-in for Unity's Input: a device whose keys, mouse, axes and touches are set by the Player or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys and mouse buttons share one held set, with mouse button n kept as KeyCode Mouse0 + n.
    /// Down and Up edges come only from SetKey, so pressing a key that is already held adds no
    /// second Down.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_Held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Down.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_Up.Contains(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis that was never set reads 0 here, whereas Unity throws for a name missing
            // from its Input Manager. Set values also come back exactly as given, with none of
            // Unity's gravity or sensitivity smoothing.
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        // Device side: the Player and tests press and release keys and buttons, move the mouse, touch the screen.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key))
            {
                s_Down.Add(key);
            }
            else if (!pressed && s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        public static void SetMouse(Vector3 position, bool button0)
        {
            mousePosition = position;
            SetMouseButton(0, button0);
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
        }

        // Called by EngineLoop at the end of each frame: Down/Up edges and mouse deltas last one frame;
        // touches that began or moved become stationary, ended ones are lifted.
        public static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Axes.Remove("Mouse X");
            s_Axes.Remove("Mouse Y");
            s_Axes.Remove("Mouse ScrollWheel");
            List<Touch> kept = new List<Touch>();
            foreach (Touch t in s_Touches)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                Touch next = t;
                next.phase = TouchPhase.Stationary;
                next.deltaPosition = Vector2.zero;
                kept.Add(next);
            }
            s_Touches = kept.ToArray();
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
