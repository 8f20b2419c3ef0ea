/*
 * Shows one hero row in the hero table and turns taps on it into purchases. UpdateInformations
 * loads the hero for the row and fills in static data: icon, evolve frame, level, DPS and skills.
 * It also subscribes to the hero's death timer while the hero is dead.
 * UpdateProgressiveInformations, which relies on the fields UpdateInformations sets, picks the
 * main button's action: skill unlock, evolve, level up, revive or unlock. It also sets the price
 * and the button state, and premium heroes are forced to a disabled state. Click handlers run the
 * chosen action, refresh the cell, and briefly block the detail popup after an upgrade so a fast
 * tap does not open it.
 */
using System;
using System.Collections;
using CalviNor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HeroCell : GameTableViewCell
{
    /// <summary>
    /// Action the main button performs on first click, chosen in UpdateProgressiveInformations.
    /// </summary>
    public enum ButtonAction
    {
        Upgrade = 0,
        Skill,
        Evolve,
        Recover,
    }

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text name;

    [SerializeField]
    private Text level;

    [SerializeField]
    private GameObject levelSet;

    [SerializeField]
    private Text description;

    [SerializeField]
    private GameObject dpsSet;

    [SerializeField]
    private TextMeshProUGUI price;

    [SerializeField]
    private HeroUpgradeButton levelupButton;

    [SerializeField]
    private ImageSetter levelupButtonImage;

    [SerializeField]
    private TextMeshProUGUI buttonDescription;

    [SerializeField]
    private SkillSetter skillSetter;

    [SerializeField]
    private GameObject[] dieBlock;

    [SerializeField]
    private GameObject[] lockObjects;

    [SerializeField]
    private NoticeIcon notice;

    [SerializeField]
    private TextMeshProUGUI countDownText;

    [SerializeField]
    private Image frame;

    /// <summary>
    /// Hero shown by this cell, loaded in UpdateInformations; the other methods need it to be set.
    /// </summary>
    private Hero data;
    /// <summary>
    /// -1 until UpdateInformations runs; UpgradeHero does nothing while it is -1.
    /// </summary>
    private int heroId = -1;
    /// <summary>
    /// Skill to unlock when the action is Skill; reset to -1 on each progressive refresh.
    /// </summary>
    private int unlockSkillId = -1;
    /// <summary>
    /// Value from levelupButton.UpdateActiveButton; the second and third click handlers compare it
    /// with 2 and 3.
    /// </summary>
    private int activeButton;
    /// <summary>
    /// Levels left before the hero's max level; 0 or less selects evolve, and it caps every upgrade
    /// amount.
    /// </summary>
    private int upgradableLevel;
    private int availableSkillForUnlock;
    /// <summary>
    /// Guards against subscribing twice to the same death timer.
    /// </summary>
    private bool isAddedListener;
    private ButtonAction executeActionType;
    /// <summary>
    /// False for about a second after an upgrade, during which a tap on the hero cancels the block
    /// instead of opening the detail popup.
    /// </summary>
    private bool isShowDetail = true;

    private float disableTime;
    private IEnumerator temporarilyDisableFunction;

    public override void UpdateInformations()
    {
        // Rows before the heroes hold IAP cells plus one more row, e.g. with IAPCellCount 2, row 3
        // maps to hero order 0.
        data = DataCenter.Instance.GetHeroByOrder(RowNumber - HeroesTableView.IAPCellCount - 1);
        int currentLevel = data.Level;

        levelupButton.id = data.Id;
        heroId = data.Id;

        name.text = Evmevan.Language.Get(data.Data.Name, "Master");
        // Level above 0 or exactly -2 counts as unlocked and gets the normal icon; any other level
        // gets the locked icon.
        this.icon.sprite = (currentLevel > 0 || currentLevel == -2) ? HeroesTableView.Sprites.GetSpriteByName(data.Data.Icon) : HeroesTableView.Sprites.GetSpriteByName(data.Data.LockedIcon);

        int evolveCount = GameSave.GetHeroEvolveCount(data.Id);
        // Scans the evolve thresholds from highest to lowest and uses the frame of the first one
        // reached; if none is reached, the frame is left unchanged.
        for(int i = GameSetting.EvolveLevel.Length - 1; i >= 0; i--)
        {
            if(evolveCount >= GameSetting.EvolveLevel[i])
            {
                frame.sprite = HeroesTableView.Sprites.GetSpriteByName(GameSetting.EvolveLevelFrame[i]);
                break;
            }
        }

        if (data.IsAvaliable)
        {
            levelSet.SetActive(true);
            dpsSet.SetActive(true);

            // A negative level is shown as the max text and gets the frame at index 4.
            level.text = currentLevel >= 0 ? currentLevel.ToString() : Evmevan.Language.Get("txt_max", "Game");
            if(currentLevel < 0)
            {
                frame.sprite = HeroesTableView.Sprites.GetSpriteByName(GameSetting.EvolveLevelFrame[4]);
            }
            // DPS excludes the store's permanent multiplier, e.g. damage 300 with multiplier 1.5
            // shows 200.
            double originalDamage = data.Damage / GameSave.StoreDPSPermanentMultiplier;
            double bonusDamage = data.Damage - originalDamage;
            description.text = $"{SystemExtensions.ToDecimalDisplay(originalDamage)}";
        }
        else
        {
            levelSet.SetActive(false);
            dpsSet.SetActive(false);
        }

        // skill updating
        for(int i = 0; i < data.OwnedSkill.Count; i++)
        {
            string skillSpriteName = DataCenter.PassiveSkillTypeDataDic[data.OwnedSkill[i]].Icon;
            skillSetter.SetSkill(i, HeroesTableView.Sprites.GetSpriteByName(skillSpriteName), data.Data.SkillColor);
        }
        skillSetter.SetRemain(data.OwnedSkill.Count, HeroesTableView.LockSkillSprite, Color.white);
        // The skill row is visible only for heroes with Id up to NormalHeroCount.
        skillSetter.gameObject.SetActive(data.Id <= GameSetting.NormalHeroCount);

        availableSkillForUnlock = GameSetting.GetSkillUnlockedCount(currentLevel);
        upgradableLevel = data.MaxLevel - data.Level;

        levelupButton.MaxUpgradeLevel = upgradableLevel;

        // dead information
        if (data.IsAvaliable && !data.IsAlive && !isAddedListener)
        {
            // add listener
            AddDeadListener();
        }
        else if(data.IsAlive && isAddedListener)
        {
            // remove listener
            RemoveDeadListener();
        }
    }

    /// <summary>
    /// For a hero with an id from 21 up to below MaxHeroCount that is available, replaces the DPS
    /// text with the full damage, multiplier included.
    /// </summary>
    public void UpdatePremiumInformations()
    {
        for(int i = 21; i < GameSetting.MaxHeroCount; i++)
        {
            if (heroId == i && data.IsAvaliable)
            {
                description.text = $"{SystemExtensions.ToDecimalDisplay(data.Damage)}";
            }
        }
    }

    private void OnDisable()
    {
        // A disabled cell drops its timer subscription and its detail block.
        RemoveDeadListener();
        isShowDetail = true;
    }

    private void AddDeadListener()
    {
        if (!isAddedListener)
        {
            Debug.Log("add");
            data.HeroAnimation.DeadTimer.OnCounting += CountDown;
            data.HeroAnimation.DeadTimer.OnTimeIsUp += Completed;
            isAddedListener = true;
        }
    }

    private void RemoveDeadListener()
    {
        if (isAddedListener)
        {
            Debug.Log("remove");
            // Unsubscribes only if the animation still exists, but clears the flag in every case.
            if(data.HeroAnimation != null)
            {
                data.HeroAnimation.DeadTimer.OnCounting -= CountDown;
                data.HeroAnimation.DeadTimer.OnTimeIsUp -= Completed;
            }
            isAddedListener = false;
        }
    }

    // Additional update handling
    public override void UpdateProgressiveInformations()
    {
        // Only the Skill branch sets this, so OnFirstClick never sees a stale skill id.
        unlockSkillId = -1;

        if (data.IsAvaliable)
        {
            if (data.IsAlive)
            {
                levelupButtonImage.NormalSprite = HeroesTableView.Sprites.GetSpriteByName("btn_hero");

                double cost;
                // Skill unlock
                if (data.OwnedSkill.Count < availableSkillForUnlock)
                {
                    unlockSkillId = data.Data.Skills[data.OwnedSkill.Count];

                    DataCenter.Instance.CheckPassiveSkillPrice(heroId, unlockSkillId, out cost);

                    levelupButtonImage.NormalSprite = HeroesTableView.Sprites.GetSpriteByName("btn_hero_unlock_skill");
                    buttonDescription.text = Evmevan.Language.Get("txt_unlock_skill", "Game");
                    executeActionType = ButtonAction.Skill;
                    levelupButton.AllowMultipleButton = false;

                }
                // evolve
                else if(upgradableLevel <= 0)
                {
                    buttonDescription.text = Evmevan.Language.Get("txt_master_evolve", "Master");
                    cost = data.EvolveCost;
                    executeActionType = ButtonAction.Evolve;
                    levelupButtonImage.NormalSprite = HeroesTableView.Sprites.GetSpriteByName("btn_hero_unlock_skill");
                    levelupButton.AllowMultipleButton = false;
                }
                // Hero upgrading
                else
                {
                    buttonDescription.text = string.Format(Evmevan.Language.Get("txt_level_up_dps", "Game"), SystemExtensions.ToDecimalDisplay(data.DamageIncrease));
                    cost = data.BaseUpgradePrice;
                    executeActionType = ButtonAction.Upgrade;
                    levelupButton.AllowMultipleButton = true;
                }

                price.text = $"<sprite=0> {SystemExtensions.ToDecimalDisplay(cost)}";
                bool isEnough = DataCenter.Instance.MainCurrency >= cost;
                levelupButtonImage.SetStatus(isEnough ? ButtonStatus.Normal : ButtonStatus.Deactive);
                // At max level, or when the player cannot pay, the button is refreshed.
                if(upgradableLevel <= 0 || !isEnough)
                {
                    levelupButton.Refresh();
                }
            }
            else
            {
                // A dead hero's button revives it; the price uses sprite 1 and the revive cost.
                levelupButtonImage.NormalSprite = HeroesTableView.Sprites.GetSpriteByName("btn_die");

                long cost;
                levelupButtonImage.SetStatus(DataCenter.Instance.CheckReviveCost(data.Id, out cost, 0f) ? ButtonStatus.Normal : ButtonStatus.Deactive);
                levelupButton.AllowMultipleButton = false;

                price.text = $"<sprite=1> {cost}";
                executeActionType = ButtonAction.Recover;
                buttonDescription.text = Evmevan.Language.Get("txt_recover", "Game");
            }

            dieBlock.SetActive(!data.IsAlive);
            lockObjects.SetActive(false);
            notice.SetStatus(false);
        }
        else
        {
            levelupButtonImage.NormalSprite = HeroesTableView.Sprites.GetSpriteByName("btn_hero");
            // Not yet available: the button buys the unlock, and only normal heroes can count as
            // affordable.
            bool isEnough = DataCenter.Instance.MainCurrency >= data.BaseUpgradePrice && data.Id <= GameSetting.NormalHeroCount;
            levelupButtonImage.SetStatus(isEnough ? ButtonStatus.Normal : ButtonStatus.Deactive);
            levelupButton.AllowMultipleButton = false;

            // The price is shown for heroes up to one past the highest hero or when affordable,
            // e.g. with HighestHero 5, hero 6 shows its price and hero 8 shows ??? unless
            // affordable.
            if (data.Id <= GameSave.HighestHero + 1 || isEnough)
            {
                price.text = $"<sprite=0> {SystemExtensions.ToDecimalDisplay(data.BaseUpgradePrice)}";
                buttonDescription.text = string.Format(Evmevan.Language.Get("txt_unlock_dps", "Game"), SystemExtensions.ToDecimalDisplay(data.DamageIncrease));
            }
            else
            {
                price.text = "???";
                buttonDescription.text = string.Format(Evmevan.Language.Get("txt_unlock_dps", "Game"), "???");
            }
            executeActionType = ButtonAction.Upgrade;

            dieBlock.SetActive(false);
            lockObjects.SetActive(true);
            notice.SetStatus(isEnough);
        }

        activeButton = levelupButton.UpdateActiveButton();

        // check premium
        if(data.Id > GameSetting.NormalHeroCount)
        {
            levelupButtonImage.NormalSprite = HeroesTableView.Sprites.GetSpriteByName("btn_hero");
            levelupButtonImage.SetStatus(ButtonStatus.Deactive);
            levelupButton.AllowMultipleButton = false;
            levelupButton.MainButton.interactable = false;
            levelupButton.MainButton.onClick.RemoveAllListeners();
            buttonDescription.text = Evmevan.Language.Get("txt_max", "Game");
            price.text = string.Empty;

            dieBlock.SetActive(false);
            lockObjects.SetActive(!data.IsAvaliable);
            notice.SetStatus(false);
        }
    }

    private void CountDown(float remain, float total)
    {
        // Remaining time is rounded to whole seconds before formatting.
        countDownText.text = string.Format(Evmevan.Language.Get("txt_time_return"), $"<color=#1A89FFFF>{SystemExtensions.ToTimeFormat(Mathf.RoundToInt(remain))}</color>");
    }

    private void Completed(int timerId)
    {
        // Drops the timer subscription when the countdown ends.
        RemoveDeadListener();
    }

    /// <summary>
    /// Ignored for premium heroes. Upgrade returns early because UpgradeHero refreshes the cell
    /// itself on success; the other actions refresh afterwards whether or not they succeed.
    /// </summary>
    public void OnFirstClick()
    {
        if (data.Id <= GameSetting.NormalHeroCount)
        {
            switch (executeActionType)
            {
                case ButtonAction.Upgrade:
                    UpgradeHero(1, 1);
                    return;
                case ButtonAction.Skill:
                    if (SceneInstance<ActionController>.Instance.PurchasePassiveSkill(heroId, unlockSkillId, data.OwnedSkill.Count))
                    {
                        icon.transform.SetGlowFrame();
                    }
                    break;
                case ButtonAction.Evolve:
                    if (SceneInstance<ActionController>.Instance.EvolveHero(heroId))
                    {
                        icon.transform.SetGlowFrame();
                    }
                    break;
                case ButtonAction.Recover:
                    if (SceneInstance<ActionController>.Instance.ReviveHero(heroId, 0f))
                    {
                        icon.transform.SetGlowFrame();
                    }
                    break;
            }

            UpdateInformations();
            UpdateProgressiveInformations();
        }
    }

    public void OnSecondClick()
    {

        // 0 ignores the click; 2 or more buys 10 levels; 1 buys however many levels
        // CheckHeroUpgradableLevel reports.
        if (activeButton != 0)
        {
            if (activeButton >= 2)
            {
                UpgradeHero(10, 2);
            }
            else
            {
                int upgrableLevel = DataCenter.Instance.CheckHeroUpgradableLevel(heroId);
                UpgradeHero(upgrableLevel, 2);
            }
        }
    }

    public void OnThirdClick()
    {
        if (activeButton != 0)
        {
            // Same rule as the second button with threshold 3 and 100 levels.
            if (activeButton >= 3)
            {
                UpgradeHero(100, 3);
            }
            else
            {
                int upgrableLevel = DataCenter.Instance.CheckHeroUpgradableLevel(heroId);
                UpgradeHero(upgrableLevel, 3);
            }
        }
    }

    private void UpgradeHero(int amount, int buttonId)
    {
        if (heroId != -1)
        {
            // Captured before the purchase, since a successful purchase makes the hero available.
            bool firstTimeActive = !data.IsAvaliable;
            // The amount is capped by the levels left, e.g. 100 requested with 37 left buys 37.
            if (SceneInstance<ActionController>.Instance.UpgradeHero(heroId, Mathf.Min(upgradableLevel, amount)))
            {
                if (firstTimeActive)
                    SceneInstance<MainUIController>.Instance.HeroPurchasedEffect(data.Id, icon.transform.position);
                else if (data.Id <= GameSetting.NormalHeroCount)
                    SceneInstance<MainUIController>.Instance.UpgradeEffect(data.Id);
                icon.transform.SetGlowFrame();
                UpdateInformations();
                UpdateProgressiveInformations();
            }
        }

        // Every upgrade attempt resets the block to 1 s, but only one blocking coroutine is
        // started at a time.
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
        // Counts down in 0.2 s steps, so 1 s takes about five steps; an upgrade meanwhile resets
        // it and lengthens the block.
        while (disableTime > 0f)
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
            // The static id is set before the popup is queued.
            HeroPassiveSkillTableView.SelectedHeroId = heroId;

            double originalDamage = data.Damage / GameSave.StoreDPSPermanentMultiplier;
            double bonusDamage = data.Damage - originalDamage;
            string extraDesc = bonusDamage > 0 ? $" (+ {SystemExtensions.ToDecimalDisplay(bonusDamage)} )" : string.Empty;
            extraDesc = string.Empty; // force no (+) because lazy to write for loc strings
            Hashtable htMessage = new Hashtable();
            htMessage["title"] = Evmevan.Language.Get("txt_master");
            htMessage["name"] = Evmevan.Language.Get(data.Data.Name);
            htMessage["lv"] = string.Format(Evmevan.Language.Get("txt_level") + ". <#1A89FF>{0}</color>", (data.Level >= 0) ? data.Level.ToString() : Evmevan.Language.Get("txt_max", "Game"));
            htMessage["dps"] = string.Format(Evmevan.Language.Get("txt_dps_colon") + ". <color=#E17B28>{0}</color>", $"{SystemExtensions.ToDecimalDisplay(originalDamage)}{extraDesc}");
            htMessage["description"] = Evmevan.Language.Get(data.Data.Description);

            htMessage["id"] = heroId;
            htMessage["prefab"] = data.Data.PrefabName;
            // Same unlocked rule as the icon: level above 0 or exactly -2.
            htMessage["isUnlocked"] = data.Level > 0 || data.Level == -2;
            htMessage["icon"] = data.Data.DetailIcon;
            htMessage["WeaponPage"] = false;
            htMessage["weaponDesc"] = string.Format(Evmevan.Language.Get("txt_weapon_level"), GameSave.GetWeaponLevel(heroId), SystemExtensions.ToPercentage(GameSave.GetWeaponModifier(heroId)));


            htMessage[PopupProperty.Prefab] = SceneInstance<CalviNor.PopupManager>.Instance.GetPopupPrefab(PopupPrefab.HeroDetailPopup);
            SceneInstance<CalviNor.PopupManager>.Instance.AddPopupToQueueAndShow(htMessage);
        }
        else
        {
            // A tap while blocked stops the block and clears it, so the next tap opens the popup.
            if (temporarilyDisableFunction != null)
            {
                StopCoroutine(temporarilyDisableFunction);
            }
            isShowDetail = true;
        }
    }
}
