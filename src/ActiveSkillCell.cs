/*
 * Fills one active-skill row of the main hero's menu. UpdateInformations picks the skill for the
 * row and shows its static text. It must run before UpdateProgressiveInformations or
 * OnLevelupClicked, which use the data it stores. UpdateProgressiveInformations sets the price and
 * whether the button is usable; OnLevelupClicked upgrades through ActionController and, on
 * success, redraws both parts.
 */
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An active skill row of the main hero's menu (rows after MainHeroTableView.CustomCellCount):
/// its icon, level and effect, and the button that unlocks or upgrades it for gold once the main
/// hero has reached the skill's unlock level.
/// </summary>
public class ActiveSkillCell : GameTableViewCell
{
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected TextMeshProUGUI skillName;
    [SerializeField]
    protected TextMeshProUGUI level;
    [SerializeField]
    protected Text description;
    [SerializeField]
    protected TextMeshProUGUI price;
    [SerializeField]
    protected Button levelupButton;

    protected ActiveSkillData data;

    public Button LevelupButton { get { return levelupButton; } }

    protected bool IsUnlockable
    {
        get { return DataCenter.Instance.Vellafen.Level >= data.UnLockLevel; }
    }

    public override void UpdateInformations()
    {
        // Rows below MainHeroTableView.CustomCellCount hold other cells, so subtracting it gives
        // the skill's place in the skill order.
        data = DataCenter.Instance.GetActiveSkillDataByOrder(RowNumber - MainHeroTableView.CustomCellCount);
        ActiveSkill skill = DataCenter.Instance.ActiveSkillDynamicData[data.Id];
        icon.sprite = MainHeroTableView.Sprites.GetSpriteByName(data.MenuIcon);
        skillName.text = Language.Get(data.Name, "Skills");
        // An unlearned skill (level 0) shows the main hero level that unlocks it instead of its
        // own level.
        level.text = skill.Level > 0
            ? string.Format(Language.Get("txt_level", "Game") + ". {0}", skill.Level)
            : string.Format(Language.Get("txt_level", "Game") + ". {0}", data.UnLockLevel);
        description.text = string.Format(Language.Get(data.Description, "Skills"), skill.Power * data.VariableDisplayMultiplier, skill.Peroid);
    }

    public override void UpdateProgressiveInformations()
    {
        double cost;
        bool affordable = DataCenter.Instance.CheckActiveSkillPrice(data.Id, out cost);
        price.text = cost.ToDecimalDisplay();
        // The button needs both enough gold and the main hero's level; if either is missing, the
        // button is disabled.
        levelupButton.interactable = affordable && IsUnlockable;
    }

    public void OnLevelupClicked()
    {
        if (IsUnlockable && SceneInstance<ActionController>.Instance.UpgradeActiveSkill(data.Id))
        {
            UpdateInformations();
            UpdateProgressiveInformations();
        }
    }
}
