using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu tab: its sprite follows the ButtonStatus as an ImageSetter, and its label turns
/// activeColor while the tab is Active.
/// </summary>
public class ButtonStyleSetter : ImageSetter
{
    [SerializeField]
    protected Text label;
    [SerializeField]
    protected Color normalColor = Color.white;
    [SerializeField]
    protected Color activeColor = Color.white;

    public override void SetStatus(ButtonStatus status)
    {
        base.SetStatus(status);
        label.color = status == ButtonStatus.Active ? activeColor : normalColor;
    }
}
