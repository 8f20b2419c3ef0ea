using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar with a caption: the fill (0 to 1) and the text shown over it.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    protected Image fill;
    [SerializeField]
    protected Text text;

    public void UpdateProgress(float fillAmount, string text)
    {
        fill.fillAmount = Mathf.Clamp01(fillAmount);
        this.text.text = text;
    }
}
