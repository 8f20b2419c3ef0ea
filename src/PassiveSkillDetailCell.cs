/*
 * Fills one table row with a skill's icon, name, description and lock state. A selected hero id of
 * 0 lists active skills by row order, with text built from their level and power; any other id
 * lists that hero's passive skills, where row 7 is tied to evolving. Because cells are reused
 * between rows and heroes, each filled path sets the lock image and the visibility of every child.
 */
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PassiveSkillDetailCell : GameTableViewCell
{
    [SerializeField]
    private Image skillIcon;

    [SerializeField]
    private Image skillBg;

    [SerializeField]
    private Image lockImage;

    [SerializeField]
    private TextMeshProUGUI skillName;

    [SerializeField]
    private Text skillDescription;

    [SerializeField]
    private TextMeshProUGUI unlockLevel;

    public override void UpdateInformations()
    {
        int id = HeroPassiveSkillTableView.SelectedHeroId;

        if (id == 0)
        {
            ActiveSkillData data = DataCenter.Instance.GetActiveSkillDataByOrder(RowNumber);
            id = data.Id;
            skillName.text = Language.Get(data.Name, "Skills");
            ActiveSkill dynamicData = DataCenter.Instance.ActiveSkillDynamicData[id];
            string desText = Language.Get(data.Description, "Skills");
            // Skill 10 counts as unlocked once the Vellafen level reaches its unlock level, even at
            // skill level 0.
            if (dynamicData.Level > 0 || (dynamicData.Id == 10 && DataCenter.Instance.Vellafen.Level >= data.UnLockLevel))
            {
                lockImage.gameObject.SetActive(false);
                skillIcon.sprite = MainHeroTableView.Sprites.GetSpriteByName(data.MenuIcon);
            }
            else
            {
                lockImage.gameObject.SetActive(true);
                skillIcon.sprite = HeroPassiveSkillTableView.Sprites.GetSpriteByName("hero_skill_lock");
                // unlockLevel is only written on this locked path.
                unlockLevel.text = string.Format("{0}", data.UnLockLevel);
            }
            string des;
            // DescriptionVariable gives how many format slots the text fills: with Power 0.25 and
            // VariableDisplayMultiplier 100, case 1 fills {0} with 25, and case 2 also fills {1}
            // with Peroid.
            switch (data.DescriptionVariable)
            {
                case 2:
                    des = string.Format(desText, dynamicData.Power * data.VariableDisplayMultiplier, dynamicData.Peroid);
                    break;
                case 1:
                    des = string.Format(desText, dynamicData.Power * data.VariableDisplayMultiplier);
                    break;
                default:
                    des = desText;
                    break;
            }

            skillDescription.text = des;

            // A cell last used for row 7 of a hero with an id above 20 had its children hidden.
            foreach (Transform item in transform)
            {
                item.gameObject.SetActive(true);
            }
        }
        else
        {
            // With no matching hero, the cell keeps what it showed for its previous row.
            if (DataCenter.Instance.HeroDic.TryGetValue(id, out var hero))
            {
                // RowNumber indexes the hero's Skills, SkillName and SkillValues arrays directly,
                // so the row count must not exceed their lengths.
                int skillId = hero.Data.Skills[RowNumber];
                var data = DataCenter.PassiveSkillTypeDataDic[skillId];
                skillName.text = Language.Get(hero.Data.SkillName[RowNumber], "Master");
                if (RowNumber == 7)
                {
                    // Row 7 shows the level needed for the next evolve: EvolveCount 1 and
                    // HeroEvolveRequiredLevel 50 give 100.
                    skillDescription.text = string.Format(Language.Get(data.Description, "Master"), (hero.EvolveCount + 1) * GameSetting.HeroEvolveRequiredLevel);
                }
                else
                {
                    // Other rows show the skill value as a percentage, so 0.15 becomes 15.
                    skillDescription.text = string.Format(Language.Get(data.Description, "Master"), hero.Data.SkillValues[RowNumber] * 100f);
                }

                // A row is unlocked when OwnedSkill has more entries than its index, so a count of
                // 3 unlocks rows 0 to 2; row 7 also unlocks once EvolveCount is above 0.
                if (hero.OwnedSkill.Count > RowNumber || (RowNumber == 7 && hero.EvolveCount > 0))
                {
                    skillIcon.sprite = HeroPassiveSkillTableView.Sprites.GetSpriteByName(data.PopupIcon);
                    skillBg.color = hero.Data.SkillColor;
                    lockImage.gameObject.SetActive(false);
                }
                else
                {
                    skillIcon.sprite = HeroPassiveSkillTableView.Sprites.GetSpriteByName("hero_skill_lock");
                    lockImage.gameObject.SetActive(true);
                    skillBg.color = Color.white;
                    if (RowNumber == 7)
                    {
                        unlockLevel.text = Language.Get("txt_level", "Game") + GameSetting.HeroEvolveRequiredLevel;
                    }
                    else
                    {
                        unlockLevel.text = Language.Get("txt_level", "Game") + GameSetting.PassiveUnlockLevel[RowNumber];
                    }
                }

                // Row 7 is blanked for heroes beyond the normal count; the else branch restores
                // the children so a reused cell is not left empty.
                if (id > GameSetting.NormalHeroCount && RowNumber == 7)
                {
                    foreach (Transform item in transform)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
                else
                {
                    foreach (Transform item in transform)
                    {
                        item.gameObject.SetActive(true);
                    }
                }

            }
        }

    }

    /// <summary>
    /// Left empty; all content is set in UpdateInformations.
    /// </summary>
    public override void UpdateProgressiveInformations() { }
}
