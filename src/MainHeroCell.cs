/*
 * Shows the main hero's name, level, damage, upgrade price and skin art, and drives a three-tier
 * level-up button. The button reports how many tiers are affordable, and the click handlers turn
 * that count into an upgrade of 1, 10, 100 levels or the reachable level. After any upgrade
 * attempt, a coroutine counting down disableTime blocks the detail popup for about a second. A
 * detail tap during that time ends the block instead of opening the popup. While enabled, the cell
 * also refreshes when hero 0's skin changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CalviNor;
using Evmevan;

using DG.Tweening;

/// <summary> 英雄戰力cell </summary>
public class MainHeroCell : GameTableViewCell
{
    [SerializeField]
    private Image frame;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text name;
    [SerializeField]
    private Text level;
    [SerializeField]
    private Text description;
    [SerializeField]
    private TextMeshProUGUI price;

    [SerializeField]
    private MainHeroUpgradeButton levelupButton;
    [SerializeField]
    private TextMeshProUGUI buttonDescription;

    /// <summary>
    /// Affordable tier count, 0 to 3, from the last UpdateProgressiveInformations; the second and
    /// third click handlers read it.
    /// </summary>
    private int activeButton;
    private MainHero data;

    /// <summary>
    /// Seconds left before the detail popup can open again; every upgrade attempt resets it to 1.
    /// </summary>
    private float disableTime;
    private bool isShowDetail = true;

    private IEnumerator temporarilyDisableFunction;

    private void OnEnable()
    {
        DataCenter.OnHeroSkinChanged += OnSkinChanged;
    }

    private void OnDisable()
    {
        DataCenter.OnHeroSkinChanged -= OnSkinChanged;
    }

    public override void UpdateInformations()
    {
        data = DataCenter.Instance.Vellafen;

        name.text = Language.Get(data.Data.Name, "Game");
        price.text = GameSetting.CoinUnit + data.BaseUpgradePrice.ToDecimalDisplay();
        // Dividing by the permanent store multiplier shows the damage without the store bonus.
        var baseDamage = data.Damage / GameSave.StoreDPSPermanentMultiplier;
        description.text = baseDamage.ToDecimalDisplay();
        level.text = data.Level.ToString();
        buttonDescription.text = $"{Language.Get("txt_level_up", "Game")}\n+{data.DamageIncrease.ToDecimalDisplay()} {Language.Get("txt_damage")}";
        // The saved skin index picks the skin entry, whose icon and frame names are looked up in
        // the hero table sprite set.
        icon.sprite = HeroesTableView.Sprites.GetSpriteByName(DataCenter.SkinDic[GameSave.GetHeroSkinIndex(data.Id)].Icon);
        frame.sprite = HeroesTableView.Sprites.GetSpriteByName(DataCenter.SkinDic[GameSave.GetHeroSkinIndex(data.Id)].Frame);
    }

    public override void UpdateProgressiveInformations()
    {
        activeButton = levelupButton.UpdateActiveButton();
    }

    public void OnFirstClick()
    {
        UpgradeHero(1);
    }

    public void OnSecondClick()
    {
        // With no affordable tier, the second and third buttons do nothing.
        if (activeButton == 0)
        {
            return;
        }

        // If the +10 tier is affordable, it upgrades 10 levels. With only one tier affordable, it
        // upgrades by the count CheckMainHeroUpgradableLevel returns.
        if (activeButton >= 2)
        {
            UpgradeHero(10);
        }
        else
        {
            var level = DataCenter.Instance.CheckMainHeroUpgradableLevel();
            UpgradeHero(level);
        }
    }

    public void OnThirdClick()
    {
        if (activeButton == 0)
        {
            return;
        }

        // Same rule as the second button, with 100 levels requiring all three tiers.
        if (activeButton >= 3)
        {
            UpgradeHero(100);
        }
        else
        {
            var level = DataCenter.Instance.CheckMainHeroUpgradableLevel();
            UpgradeHero(level);
        }
    }

    private void UpgradeHero(int amount)
    {
        // An amount of 0 skips the upgrade call. The glow, effect and refresh run only when
        // ActionController reports success.
        if (amount > 0 && SceneInstance<ActionController>.Instance.UpgradeMainHero(amount))
        {
            icon.transform.SetGlowFrame();

            SceneInstance<MainUIController>.Instance.UpgradeEffect(0);
            UpdateInformations();
            UpdateProgressiveInformations();
        }

        // Every click, successful or not, resets the one-second block. Only the first click while
        // details are allowed starts the coroutine; later clicks just extend the timer.
        disableTime = 1f;
        if (isShowDetail)
        {
            isShowDetail = false;
            temporarilyDisableFunction = TemporarilyDisableDetail();
            StartCoroutine(temporarilyDisableFunction);
        }       
    }

    private IEnumerator TemporarilyDisableDetail()
    {
        // Counts down in 0.2 s steps. From 1 this takes about five waits after the last click.
        while (disableTime > 0)
        {
            yield return new WaitForSeconds(0.2f);
            disableTime -= 0.2f;
        }
        isShowDetail = true;
    }

    public void ShowHeroDetail()
    {
        if (isShowDetail)
        {
            // Id 0 makes the skill table list active skills.
            HeroPassiveSkillTableView.SelectedHeroId = 0;
            var baseDamage = data.Damage / GameSave.StoreDPSPermanentMultiplier;
            var bonus = string.Empty;

            System.Collections.Hashtable content = new System.Collections.Hashtable();
            content["title"] = Language.Get("txt_vellafen", "Game");
            content["name"] = Language.Get(data.Data.Name, "Game");
            content["lv"] = string.Format(Language.Get("txt_level", "Game") + " <color=#1A89FF>{0}</color>", data.Level);
            content["dps"] = string.Format(Language.Get("txt_dps_colon") + " <color=#E53127>{0}</color>", baseDamage.ToDecimalDisplay() + bonus);
            content["description"] = Language.Get(data.Data.Description, "Master");
            content["id"] = 0;
            content["prefab"] = data.Data.PrefabName;
            content["isUnlocked"] = true;
            content[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.MainHeroDetailPopup);
            SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(content);
        }
        else
        {
            // A tap while blocked stops the countdown and re-allows details, so the next tap opens
            // the popup.
            if (temporarilyDisableFunction != null)
            {
                StopCoroutine(temporarilyDisableFunction);
            }
            isShowDetail = true;
        }
    }

    private void OnSkinChanged(int id)
    {
        // Only id 0 matters, the same id this cell passes to its detail popup.
        if (id == 0)
        {
            UpdateInformations();
        }
    }
}
