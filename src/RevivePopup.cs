/*
 * Shows what a downed hero costs the player and offers an instant revive paid in gems. InitPopup
 * reads the hero id and copies it to PluginWrapper, then fills the losses and price from
 * DataCenter. It also hooks the hero's dead timer, so the remaining time ticks on screen and the
 * popup closes when the timer ends. OnDisable removes those hooks. OnClick either revives at the
 * shared discount or records the price as a gem shortfall and opens the gem shop, and it closes
 * the popup in both cases.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using Evmevan;
using TMPro;

public class RevivePopup : SimplePopup
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private TextMeshProUGUI description;
    [SerializeField]
    private Text dps;
    [SerializeField]
    private Text tapDamage;
    [SerializeField]
    private Text gold;
    [SerializeField]
    private Text critical;
    [SerializeField]
    private Text remainTime;
    [SerializeField]
    private TextMeshProUGUI buttonDescription;
    [SerializeField]
    private Button comfirmButton;
    [SerializeField]
    private Sprite buttonLock;
    [SerializeField]
    private Sprite buttonBlue;

    private int heroId = -1;
    private Hero data;
    private bool enoughGem;
    private float itemPrice;

    protected override void InitPopup()
    {
        base.InitPopup();

        // "id" must hold a boxed int, because the cast unboxes it.
        heroId = (int)parameters["id"];
        PluginWrapper.Instance.HeroId = heroId;

        // On a miss, TryGetValue leaves data at its default, so nothing is filled or hooked and
        // OnDisable skips the unhooking.
        if (DataCenter.Instance.HeroDic.TryGetValue(heroId, out data))
        {
            description.text = string.Format(Language.Get("txt_master_wounded", "Master"), Language.Get(data.Data.Name), "Master");
            icon.sprite = HeroesTableView.Sprites.GetSpriteByName(data.Data.Icon);

            dps.text = "-" + data.Damage.ToDecimalDisplay();

            DeadDataSet set = DataCenter.Instance.GetDeadDataDiffence(heroId);
            tapDamage.text = "-" + set.TapDamage.ToDecimalDisplay();
            gold.text = "-" + set.GoldModifier.ToPercentage();
            critical.text = "-" + set.CriticalDamageModifier.ToPercentage();

            // Returns whether the player has enough gems and yields the discounted price. The
            // price is kept so a shortfall can be reported to the gem shop.
            enoughGem = DataCenter.Instance.CheckReviveCost(heroId, out long price, GameSetting.ReviveDiscount);
            itemPrice = price;
            
            buttonDescription.text = "<sprite=1>  " + price.ToString() + " " + Language.Get("txt_master_recover_now", "Master");

            // These handlers are removed again in OnDisable.
            data.HeroAnimation.DeadTimer.OnCounting += CountDown;
            data.HeroAnimation.DeadTimer.OnTimeIsUp += End;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (data != null)
        {
            data.HeroAnimation.DeadTimer.OnCounting -= CountDown;
            data.HeroAnimation.DeadTimer.OnTimeIsUp -= End;
        }
    }

    protected void CountDown(float remain, float total)
    {
        // Remaining time is rounded to whole seconds before formatting. For example, 59.6 shows as
        // 60 seconds.
        remainTime.text = Mathf.RoundToInt(remain).ToTimeFormat();
    }

    protected void End(int timerId)
    {
        Close();
    }

    public void OnClick()
    {
        // An id of -1 means no hero was set up, so the click only closes the popup.
        if (heroId != -1)
        {
            if (enoughGem)
            {
                SceneInstance<ActionController>.Instance.InstantRevive = true;
                SceneInstance<ActionController>.Instance.ReviveHero(heroId, GameSetting.ReviveDiscount);
            }
            else
            {
                PluginWrapper.Instance.InsufficientGemCount = itemPrice;
                SceneInstance<PopupManager>.Instance.ShowGemShopPopup();
            }
        }

        Close();
    }
}
