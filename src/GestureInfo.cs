/*
 * Shows a gesture bonus panel. Reset stops the animator, hides the value text and collapses the
 * bar, then uses the shape's pattern data to fill in the icon and a "+X DPS" label from
 * DataCenter's gesture modifier. OnBarOpened and PlayAnimator undo the hiding and stopping later.
 * SetEffectActive swaps the icon for the tail object.
 */
using CalviNor.UIAnimation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GestureInfo : MonoBehaviour
{
    [SerializeField]
    protected Image icon = null;
    [SerializeField]
    protected TextMeshProUGUI valueText = null;

    [SerializeField]
    protected UITweenPopupAnimation transitionAnimation = null;

    [SerializeField]
    protected Animator animator = null;

    [SerializeField]
    protected RectTransform bar = null;

    [SerializeField]
    protected GameObject tail = null;

    public void Reset(GestureShape shape)
    {
        animator.enabled = false;
        valueText.enabled = false;
        bar.sizeDelta = new Vector2(0, 0);

        PatternData data;
        // If the shape has no entry, the previous icon and text are left unchanged.
        if (DataCenter.PatternDataMapDic.TryGetValue(shape, out data))
        {
            SetInfo(GestureDetector.Sprites.GetSpriteByName(data.UIImage), "+" + (DataCenter.Instance.GestureDPSModifier).ToPercentage() + " DPS");
        }
    }

    public void SetInfo(Sprite icon, string sValue)
    {
        this.icon.sprite = icon;
        this.valueText.text = sValue;
    }

    public void OnBarOpened()
    {
        valueText.enabled = true;
    }

    public void PlayAnimator()
    {
        animator.enabled = true;
    }

    public void FadeIn()
    {
        transitionAnimation.FadeIn();
    }

    public void FadeOut()
    {
        transitionAnimation.FadeOut();
    }

    public void SetEffectActive(bool isActive)
    {
        tail.SetActive(isActive);
        icon.enabled = !isActive;
    }
}
