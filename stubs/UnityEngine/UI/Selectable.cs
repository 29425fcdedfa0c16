// Stand-in for the game engine's UI controls (outside library): buttons, sliders, input fields and drop-downs hold their state and raise their events; nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        // The engine's default range, 0 to 1, which src keeps.
        float m_Value;
        readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        // Clamped to the range; a change raises onValueChanged, as in the engine.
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
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        // Focused while it is the selected object of the current event system and can take input.
        public bool isFocused
        {
            get
            {
                EventSystem es = EventSystem.current;
                return interactable && isActiveAndEnabled && es != null && es.m_Selected == gameObject;
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                m_Image = image;
            }

            public string text { get; set; }
        }

        readonly List<OptionData> m_Options = new List<OptionData>();
        Text m_CaptionText;
        int m_Value;

        // The label showing the chosen option; made as a child the first time it is asked for, as the engine's default drop-down has one.
        public Text captionText
        {
            get
            {
                if (m_CaptionText == null)
                {
                    GameObject label = new GameObject("Label", typeof(RectTransform));
                    label.transform.SetParent(transform, false);
                    m_CaptionText = label.AddComponent<Text>();
                    RefreshShownValue();
                }
                return m_CaptionText;
            }
        }

        // Clamped to the options' range (ignored while there are none); the caption follows.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Math.Min(Math.Max(value, 0), m_Options.Count - 1);
                RefreshShownValue();
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
            }
        }
    }
}
