// Stand-in for the Mojing SDK's cross-platform input (MojingSample.CrossPlatformInput): named buttons and the pad's x value, set by the Player/tests.
using System.Collections.Generic;
using UnityEngine;

namespace MojingSample.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        class Button
        {
            public bool next;
            public bool current;
            public bool previous;
            public int frame = -1;
        }

        static readonly Dictionary<string, Button> s_Buttons = new Dictionary<string, Button>();

        // Hook for the Player/tests: press or release a named button ("OK", "C", "MENU", "UP" ...), taken up at the first query in a later frame.
        public static void SetButton(string name, bool pressed)
        {
            Get(name).next = pressed;
        }

        public static bool GetButton(string name)
        {
            return Get(name).current;
        }

        public static bool GetButtonDown(string name)
        {
            Button b = Get(name);
            return b.current && !b.previous;
        }

        public static bool GetButtonUp(string name)
        {
            Button b = Get(name);
            return !b.current && b.previous;
        }

        static Button Get(string name)
        {
            Button b;
            if (!s_Buttons.TryGetValue(name, out b))
            {
                b = new Button();
                s_Buttons[name] = b;
            }
            if (b.frame != Time.frameCount)
            {
                b.frame = Time.frameCount;
                b.previous = b.current;
                b.current = b.next;
            }
            return b;
        }
    }
}

namespace MojingSample.CrossPlatformInput.MojingInput
{
    public class MojingInputManager : MonoBehaviour
    {
        public static MojingInputManager Instance { get; private set; }

        public float x;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
