/*
 * Shows a fairy countdown panel. SetTimer fills in the icon, value and time text, OnCounting
 * rewrites only the remaining time on each tick, and OnTimeIsUp fades the panel out. totalTime and
 * the int timer id are accepted but not used, matching the int callback shape that FairyAnimator's
 * Timer uses.
 */
using TMPro;
using CalviNor.UIAnimation;
using UnityEngine;
using UnityEngine.UI;

public class FairyTimer : MonoBehaviour
{
    [SerializeField]
    protected Image icon = null;
    [SerializeField]
    protected TextMeshProUGUI valueText = null;
    [SerializeField]
    protected TextMeshProUGUI timeText = null;

    [SerializeField]
    protected UITweenFadeCrossAnimation transitionAnimation = null;

    /// <summary>
    /// Update UI counting
    /// </summary>
    /// <param name="remainTime"></param>
    /// <param name="totalTime"></param>
    public void OnCounting(float remainTime, float totalTime)
    {
        timeText.text = remainTime.ToTimeFormat();
    }

    public void OnTimeIsUp(int timerId)
    {
        FadeOut();
    }

    public void SetTimer(Sprite icon, string sValue, string sTime)
    {
        this.icon.sprite = icon;
        this.valueText.text = sValue;
        this.timeText.text = sTime;
    }

    public void FadeIn()
    {
        transitionAnimation.FadeIn();
    }

    public void FadeOut()
    {
        transitionAnimation.FadeOut();
    }
}
