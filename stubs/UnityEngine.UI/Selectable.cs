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
        /// <summary>
        /// The component's own event: Instantiate copies fields as they are, and a copied component
        /// must not share the original's runtime listeners (Unity does not copy them either).
        /// </summary>
        internal T Own<T>(ref T e) where T : UnityEventBase, new()
        {
            if (e == null || e.owner != (object)this) e = new T { owner = this };
            return e;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        /// <summary>A tap: calls the onClick listeners when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) onClick.Invoke(); }

        ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get { return Own(ref m_OnClick); } set { m_OnClick = value; value.owner = this; } }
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
