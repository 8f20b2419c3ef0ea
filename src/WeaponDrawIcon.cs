/*
 * Weapon icon for draw results. It shows level and amount labels and sizes its frame for the spin
 * or the result view. When any resize animation stops, it plays the color tween, and also a swirl
 * around CenterPoint if Swirl is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CalviNor.UIAnimation;

public class WeaponDrawIcon: WeaponIcon{
    public bool Swirl { get; set; }
    public float Angle { get; set; }
    public float Distance { get; set; }
    public Vector3 CenterPoint { get; set; }
    
    [SerializeField] TextMeshProUGUI amountText;
    [SerializeField] UITweenColor colorAnim;
    [SerializeField] ParticleSystem upgradeEffect;
    [SerializeField] TextMeshProUGUI levelText;

    SwirlEffect swirlAnim;
    
    float duration = 1f;
    int loop = 1;

    private void OnEnable()
    {
        // Subscribed only while enabled. The event is static, so a stop on any resize animation
        // triggers this, not only one that belongs to this icon.
        UITweenResizeAnimation.OnAnimationEnd += OnFadeInCompleted;
    }

    private void OnDisable()
    {
        UITweenResizeAnimation.OnAnimationEnd -= OnFadeInCompleted;
    }

    void Start()
    {
        swirlAnim = gameObject.GetComponent<SwirlEffect>();
    }

    public void SetAmountText(string levelUp, int amount)
    {
        levelText.gameObject.SetActive(true);
        levelText.text = levelUp;
        amountText.gameObject.SetActive(true);
        amountText.text = "x " + amount;
    }

    void OnFadeInCompleted()
    {
        if(Swirl)
        {
            // Uses the swirl component found in Start, with one loop of 1 second.
            swirlAnim.Play(Angle, Distance, duration, loop, CenterPoint);
            colorAnim.PlayForward();
        }
        else
        {
            colorAnim.PlayForward();
        }
    }

    public void SetSpinIconSize()
    {
        iconImage.SetNativeSize();
        // Symmetric offsets make the frame extend 37 by 23 units past its anchors on each side;
        // the result view uses 22 by 12.
        frameImage.rectTransform.offsetMax = new Vector2(37f, 23f ); 
        frameImage.rectTransform.offsetMin = new Vector2(-37f, -23f);   
    }

    public void SetResultIconSize()
    {
        frameImage.rectTransform.offsetMax = new Vector2(22f, 12f ); 
        frameImage.rectTransform.offsetMin = new Vector2(-22f, -12f);   
    }

    public void DisableEffects()
    {
        colorAnim.gameObject.SetActive(false);
        upgradeEffect.Stop();
    }

    public void SetWeaponFrame()
    {
        SetFrame();
    }
}
