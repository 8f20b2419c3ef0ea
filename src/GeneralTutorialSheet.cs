using Evmevan;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The general tutorial step (Resources Tutorial/GeneralStep): an arrow pointing at a spot on the
/// screen and, when asked, a text bubble beside it.
/// </summary>
public class GeneralTutorialSheet : MonoBehaviour
{
    [SerializeField]
    protected RectTransform indicator;
    [SerializeField]
    protected GameObject textPanel;
    [SerializeField]
    protected Text text;

    public IndicatorDirection Direction { get; private set; }

    public void SetIndicator(Vector3 position, IndicatorDirection direction, Vector3 offset)
    {
        SetIndicator(position, direction, offset, string.Empty, false);
    }

    /// <summary>
    /// Puts the arrow at the world position moved by offset (in the sheet's own units) and turns
    /// it to point down, left or right; shows the "Game" text textKey when showText is set.
    /// </summary>
    public void SetIndicator(Vector3 position, IndicatorDirection direction, Vector3 offset, string textKey, bool showText)
    {
        Direction = direction;
        indicator.gameObject.SetActive(true);
        indicator.position = position;
        indicator.localPosition += offset;
        float angle = direction == IndicatorDirection.Left ? -90f : direction == IndicatorDirection.Right ? 90f : 0f;
        indicator.localRotation = Quaternion.Euler(0f, 0f, angle);

        bool hasText = showText && !string.IsNullOrEmpty(textKey);
        textPanel.SetActive(hasText);
        text.text = hasText ? Language.Get(textKey, "Game") : string.Empty;
    }
}
