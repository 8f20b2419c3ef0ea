using System.Collections;
using CalviNor.UIAnimation;
using Evmevan;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The label of a store multiplier that flies into the store bar: it pops when it arrives, and
/// fades out (back to the pool) when the next one comes.
/// </summary>
public class StoreMultiplierInfo : MonoBehaviour
{
    public enum StoreMultiplierType
    {
        DPS
    }

    [SerializeField]
    protected Text label;
    [SerializeField]
    protected GameObject effect;
    [SerializeField]
    protected UITweenPopupAnimation popAnimation;
    [SerializeField]
    protected float fadeDuration = 0.3f;

    public void Reset(StoreMultiplierType type)
    {
        StopAllCoroutines();
        label.text = Language.Get("txt_store_multiplier_" + type.ToString().ToLower(), "Game");
    }

    public void SetEffectActive(bool isActive)
    {
        effect.SetActive(isActive);
    }

    public void PlayAnimator()
    {
        popAnimation.SetInitStatus(false, true);
        popAnimation.FadeIn();
    }

    public void FadeOut()
    {
        StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(fadeDuration);
        gameObject.SetActive(false);
    }
}
