// Stands in for UnityEngine.UI's Selectable, Button and Toggle: Button.onClick and
// Toggle.onValueChanged call their listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>The component's own event, made when first asked for (Instantiate gives a copy its own).</summary>
        internal T Own<T>(ref T e) where T : UnityEventBase, new() { return e ?? (e = new T()); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        /// <summary>A tap: calls the onClick listeners when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) onClick.Invoke(); }

        ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get { return Own(ref m_OnClick); } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        ToggleEvent m_OnValueChanged;
        public ToggleEvent onValueChanged { get { return Own(ref m_OnValueChanged); } }
        [SerializeField] bool m_IsOn = true;

        /// <summary>A change of state calls the onValueChanged listeners with the new state.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }
}
