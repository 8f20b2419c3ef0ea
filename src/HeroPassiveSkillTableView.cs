/*
 * Supplies the row count for a skill table, chosen by a static selected-hero id, and loads its
 * sprite set from Resources the first time it is requested.
 */
using UnityEngine;

public class HeroPassiveSkillTableView : TableViewBase
{
    #region Sprites
    private static SpriteReference sprites;
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/PassiveSkillImages");
            }
            return sprites;
        }
    }
    #endregion

    public static int SelectedHeroId { get; set; }

    public override int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
    {
        // An id of 0 selects the active-skill count; any other id selects the passive-skill count.
        return SelectedHeroId == 0 ? GameSetting.ActiveSkillCount : GameSetting.PassiveSkillCount;
    }

    public void Reload()
    {
        tableViewScript.ReloadData();
    }
}
