// Stands in for UnityEngine.UI.Dropdown: options, the chosen value shown in captionText, and
// onValueChanged called when the value changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        DropdownEvent m_OnValueChanged;
        public DropdownEvent onValueChanged { get { return Own(ref m_OnValueChanged); } }

        /// <summary>The label showing the chosen option; one is made on a child when none was wired.</summary>
        public Text captionText
        {
            get
            {
                if (m_CaptionText == null)
                {
                    var label = new GameObject("Label");
                    label.transform.SetParent(transform, false);
                    m_CaptionText = label.AddComponent<Text>();
                    RefreshShownValue();
                }
                return m_CaptionText;
            }
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        /// <summary>Kept within the options; a change shows the option's text and calls the listeners.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Value < options.Count ? options[m_Value].text : "";
        }
    }
}
