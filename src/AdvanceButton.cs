using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that also tells when a finger goes down on it and when it lifts, for holds.
/// </summary>
public class AdvanceButton : Button, IPointerDownHandler, IPointerUpHandler
{
    [Serializable]
    public class AdvanceButtonEvent : UnityEvent<AdvanceButton> { }

    public AdvanceButtonEvent OnPointerDownEvent = new AdvanceButtonEvent();
    public AdvanceButtonEvent OnPointerUpEvent = new AdvanceButtonEvent();

    [SerializeField]
    protected ImageSetter apparence;

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerDownEvent.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPointerUpEvent.Invoke(this);
    }

    /// <summary>
    /// Draws the button as usable or not; it stays touchable either way.
    /// </summary>
    public void SetApparenceActive(bool isActive)
    {
        apparence.SetStatus(isActive ? ButtonStatus.Normal : ButtonStatus.Deactive);
    }
}
