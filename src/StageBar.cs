/*
 * Shows a stage's text label and fills a bar image to the given progress.
 */
using DG.Tweening;
using CalviNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StageBar : MonoBehaviour
{
    [SerializeField]
    private Image bar;

    [SerializeField]
    private TextMeshProUGUI description;

    public void UpdateContent(string hp, float progress)
    {
        description.text = hp;
        // Image fillAmount uses 0 to 1, so progress is expected in that range.
        bar.fillAmount = progress;
    }
}
