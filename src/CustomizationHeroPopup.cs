/*
 * Previews costume changes on a Spine hero and applies them to the main hero when the popup
 * closes. Opening resets the preview to the saved selection and shows level and damage, which
 * refresh on every DPS update. Each SetCustomization call updates the preview attachment, spawns
 * an effect, plays a sound and can play a preview animation. It also marks the preview as modified
 * unless the item is locked. Close refreshes the main hero only when something was modified, then
 * resets the preview to the saved selection.
 */
using CalviNor;
using Spine.Unity;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationHeroPopup : SimplePopup
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static CustomizationHeroPopup Instance;

    [SerializeField]
    protected Text nameText;

    [SerializeField]
    protected Text lvText;

    [SerializeField]
    protected Text dpsText;

    [SerializeField]
    protected TMPro.TextMeshProUGUI totalModifierText;

    [SerializeField]
    protected SpineCustomizationSetter spineSetter;

    [SerializeField]
    protected RectTransform effectContainer;

    /// <summary>
    /// True when the previewed weapon is long-range; it switches preview animations to their gun_
    /// variants.
    /// </summary>
    protected bool previewLongDistanceMode;

    /// <summary>
    /// Set by selecting an unlocked item, and checked and cleared by ApplyCustomization.
    /// </summary>
    protected bool isModifiedCustomization = false;
    public SpineCustomizationSetter SpineSetter
    {
        get { return spineSetter; }
    }

    protected void Awake()
    {
        Instance = this;
    }

    protected virtual void OnEnable()
    {
        DataCenter.OnMainHeroDPSUpdated += OnMainHeroDPSUpdated;
    }

    private void OnMainHeroDPSUpdated(double dps)
    {
        UpdateInfo();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DataCenter.OnMainHeroDPSUpdated -= OnMainHeroDPSUpdated;
    }

    protected override void InitPopup()
    {
        base.InitPopup();
        UpdateInfo();
        ResetPreviewCustomizationToSelected();
    }

    public void ResetPreviewCustomizationToSelected()
    {
        // Each customization type listed in the helper dictionary's entry 0 gets its saved
        // selection applied.
        foreach (string type in DataCenter.CustomizationContentHelperDic[0].Keys)
        {
            SpineSetter.SetAttachment(GameSave.GetSelectedCustomization(type));
        }
        string weapon = GameSave.GetSelectedCustomization("weapon");
        // If no weapon is saved or it isn't found, previewLongDistanceMode keeps its previous
        // value.
        if (!string.IsNullOrEmpty(weapon))
        {
            if (DataCenter.CustomizationContentDic.TryGetValue(weapon, out CustomizationContentData weaponData))
            {
                previewLongDistanceMode = weaponData.WeaponSystem == "long";
                if (weaponData.Catergory == "weapon" && weaponData.WeaponSystem == "long")
                {
                    previewLongDistanceMode = true;
                }
            }
            else
            {
                Debug.Log(GameSave.GetSelectedCustomization("weapon") + " not found!");
            }
        }
    }

    // 유저가 장비를 선택하는 patch (preview임)
    public void SetCustomization(CustomizationContentData data, bool isLockedItem)
    {
        // Locked items can be previewed but don't mark the customization modified, so closing
        // won't refresh the main hero for them.
        if (!isLockedItem)
        {
            isModifiedCustomization = true;
        }
        // Only weapon items change the long-range mode; other categories keep it.
        if (data.Catergory == "weapon")
        {
            previewLongDistanceMode = data.WeaponSystem == "long";
        }

        SpineSetter.SetAttachment(data.Mark);
        ChangeEffect();
        if(!isLockedItem)
        {
            SFXController.Instance.CustomizationSFX(data.Catergory);
        }
        else
        {
            SoundManager.Instance.Play("UIButtonClick");
        }

        // "na" means no preview animation.
        if (data.SetAnimationInPreview != "na")
        {
            var skeletonAnim = spineSetter.Skeleton as SkeletonAnimation;
            if (skeletonAnim != null)
            {
                string animationName = data.SetAnimationInPreview;
                string idle = "idle";
                // Long-range preview uses gun variants: "attack" becomes "gun_attack", followed by
                // a looping "gun_idle".
                if(previewLongDistanceMode)
                {
                    animationName = "gun_" + animationName;
                    idle = "gun_" + idle;
                }
                // Plays the preview once on track 0, then queues the idle loop with no delay.
                skeletonAnim.state.SetAnimation(0, animationName, false);
                skeletonAnim.state.AddAnimation(0, idle, true, 0);
            }
        }
    }

    public override void Close()
    {
        base.Close();
        // Refreshes the main hero only if modified, then puts the preview back to the saved
        // selections.
        ApplyCustomization();
        ResetPreviewCustomizationToSelected();
    }

    public virtual void ApplyCustomization()
    {
        if (isModifiedCustomization)
        {
            DataCenter.Instance.Vellafen.MainHeroAnimation.RefreshCustomization();
            isModifiedCustomization = false;
        }
    }

    public virtual void UpdateInfo()
    {
        lvText.text = DataCenter.Instance.Vellafen.Level.ToString();
        dpsText.text = DataCenter.Instance.Vellafen.Damage.ToDecimalDisplay();
    }

    public void ChangeEffect()
    {
        // Called on every SetCustomization, so each change spawns a new costume_up effect in
        // effectContainer.
        GameObject effect = ReuseableObjectManager.Instantiate("Prefab/Effect/costume_up", effectContainer);
        effect.SetActive(true);
    }
}
