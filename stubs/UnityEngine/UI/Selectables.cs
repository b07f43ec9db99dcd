// Stand-in for Unity's UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField, Dropdown): state and events are real.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Selectable handles pointer, selection and submit events and shows colour
    /// transitions; this one only keeps interactable, and none of the controls below implement any
    /// pointer handler, so clicks and drags never reach them.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// onClick fires only when code invokes it; Unity's Button invokes it from OnPointerClick and
    /// OnSubmit, and only while the button is active and interactable.
    /// </summary>
    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool m_IsOn;
        ToggleGroup m_Group;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.m_Toggles.Remove(this);
                }
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.m_Toggles.Add(this);
                    if (m_IsOn && isActiveAndEnabled)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && isActiveAndEnabled)
                {
                    if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        internal bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }

    public class Slider : Selectable
    {
        float m_Value;
        float m_MinValue;
        float m_MaxValue = 1f;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();

        public UnityEvent<string> onValueChange
        {
            get { return onValueChanged; }
            set { onValueChanged = value; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Dropdown : Selectable
    {
        int m_Value;

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
            {
                this.options.Add(new OptionData(s));
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
