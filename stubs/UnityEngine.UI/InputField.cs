// Stands in for UnityEngine.UI.InputField: keeps its text and calls onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        OnChangeEvent m_OnValueChanged;
        public OnChangeEvent onValueChanged { get { return Own(ref m_OnValueChanged); } }

        public string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }
}
