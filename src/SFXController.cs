/*
 * Maps game events to sound effects. OnEnable subscribes handlers to static events on
 * ActionController and HeroAnimationHandler, and OnDisable removes the same set, so the handlers
 * only fire while the component is enabled. Each handler filters or maps its event data and passes
 * a clip name to SoundManager.Instance.Play. CustomizationSFX and UniqueSkillSFX are public, so
 * other code can also call them directly.
 */
using UnityEngine;
using CalviNor;

public class SFXController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; any later instance overwrites it.
    /// </summary>
    public static SFXController Instance;

    #region Initialization
    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        ActionController.OnStorePurchased += PlayPowerupSound;
        ActionController.OnPremiumCurrencyIncreased += PlayPremiumCurrencySound;
        ActionController.OnRelicsIncreased += PlayPremiumCurrencySound;

        ActionController.OnHeroPurchased += PlayUnlockSound;
        ActionController.OnHeroUpgraded += PlayLevelUpSound;

        ActionController.OnActiveSkillUpgraded += PlayLevelUpSound;

        ActionController.OnArtifactSold += PlaySalvageArtifactSound;
        ActionController.OnArtifactUpgraded += PlayLevelUpSound;

        ActionController.OnStageCompleted += PlayLevelChangeSound;

        ActionController.OnCustomizationUnlocked += PlayUnlockSound;

        HeroAnimationHandler.OnUniqueSkillUsed += UniqueSkillSFX;
    }

    /// <summary>
    /// Unsubscribing mirrors OnEnable exactly. The events are static, so skipping this would keep
    /// invoking a disabled or destroyed controller.
    /// </summary>
    void OnDisable()
    {
        ActionController.OnStorePurchased -= PlayPowerupSound;
        ActionController.OnPremiumCurrencyIncreased -= PlayPremiumCurrencySound;
        ActionController.OnRelicsIncreased -= PlayPremiumCurrencySound;

        ActionController.OnHeroPurchased -= PlayUnlockSound;
        ActionController.OnHeroUpgraded -= PlayLevelUpSound;

        ActionController.OnActiveSkillUpgraded -= PlayLevelUpSound;

        ActionController.OnArtifactSold -= PlaySalvageArtifactSound;
        ActionController.OnArtifactUpgraded -= PlayLevelUpSound;

        ActionController.OnStageCompleted -= PlayLevelChangeSound;

        ActionController.OnCustomizationUnlocked -= PlayUnlockSound;

        HeroAnimationHandler.OnUniqueSkillUsed -= UniqueSkillSFX;
    }
    #endregion

    #region Event Function
    /// <summary>
    /// Only id 1 plays a sound; every other purchase stays silent.
    /// </summary>
    private void PlayPowerupSound(int id)
    {
        if (id == 1)
        {
            SoundManager.Instance.Play("Lightning");
        }
    }

    /// <summary>
    /// Shared by the premium-currency and relic events. Zero or negative changes play nothing.
    /// </summary>
    private void PlayPremiumCurrencySound(long amount)
    {
        if (amount > 0)
        {
            SoundManager.Instance.Play("PremiumCollect");
        }
    }

    private void PlayUnlockSound(int id)
    {
        SoundManager.Instance.Play("Unlock");
    }

    /// <summary>
    /// Overload that matches the customization-unlock event, which passes content data instead of
    /// an id.
    /// </summary>
    private void PlayUnlockSound(CustomizationContentData data)
    {
        SoundManager.Instance.Play("Unlock");
    }

    private void PlayLevelUpSound(int id)
    {
        SoundManager.Instance.Play("LevelUpSound");
    }

    /// <summary>
    /// Adapter for events that pass a second int. The amount is ignored and the single-id version
    /// plays the sound.
    /// </summary>
    private void PlayLevelUpSound(int id, int amount)
    {
        PlayLevelUpSound(id);
    }

    private void PlaySalvageArtifactSound(int id)
    {
        SoundManager.Instance.Play("ArtifactSalvage");
    }

    private void PlayLevelChangeSound(int id)
    {
        SoundManager.Instance.Play("LevelChange");
    }

    private void TimeTravelSound()
    {
        SoundManager.Instance.Play("TimeTravel");
    }

    /// <summary>
    /// String switches compare exactly, so "Weapon" or any unknown category falls back to the
    /// button click sound.
    /// </summary>
    public void CustomizationSFX(string category)
    {
        switch (category)
        {
            case "headpiece":
                SoundManager.Instance.Play("Customization_Headpiece_01");
                break;
            case "shield":
                SoundManager.Instance.Play("Customization_Shield_01");
                break;
            case "weapon":
                SoundManager.Instance.Play("Customization_Weapon_02");
                break;
            case "outfit":
                SoundManager.Instance.Play("Customization_Outfit_02");
                break;
            default:
                SoundManager.Instance.Play("UIButtonClick");
                break;
        }
    }

    /// <summary>
    /// Several heroes share a clip; for example 4, 6, 7, 11, 14, 16 and 20 all play ChargeBlast.
    /// Ids without a case, such as 0 or 21, play nothing.
    /// </summary>
    public void UniqueSkillSFX(int heroId)
    {
        switch (heroId)
        {
            case 1:
            case 12:
                SoundManager.Instance.Play("WindSlash");
                break;
            case 2:
            case 19:
                SoundManager.Instance.Play("HighExplosion");
                break;
            case 3:
                SoundManager.Instance.Play("LowExplosion");
                break;
            case 4:
            case 6:
            case 7:
            case 11:
            case 14:
            case 16:
            case 20:
                SoundManager.Instance.Play("ChargeBlast");
                break;
            case 5:
                SoundManager.Instance.Play("FeatherAttack");
                break;
            case 8:
                SoundManager.Instance.Play("Tornado");
                break;
            case 9:
            case 15:
                SoundManager.Instance.Play("LightningSkill");
                break;
            case 10:
                SoundManager.Instance.Play("Laser");
                break;
            case 13:
            case 17:
            case 18:
                SoundManager.Instance.Play("MeteorFall");
                break;
            default:
                break;
        }
    }
    
    #endregion
}
