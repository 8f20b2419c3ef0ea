/*
 * Boss bar that adds a separate time bar and text, which UpdateTime sets from a preformatted
 * string and a fill fraction.
 */
using CalviNor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BossBarHandler : BarHandler
{
    [SerializeField]
    protected Image timeBar;
    [SerializeField]
    protected TextMeshProUGUI timeText;

    public virtual void UpdateTime(string time, float progress)
    {
        timeText.text = time;
        timeBar.fillAmount = progress;
    }
}
