/*
 * Table for the main hero menu. Row 0 is the main hero cell, row 1 is a title cell sized from its
 * prefab, and each row from 2 on uses the default cell for one active skill. It loads its sprite
 * set on first request. While enabled, it refreshes progress-dependent state whenever main
 * currency increases.
 */
using UnityEngine;
using Tacticsoft;

/// <summary> 英雄戰力 tableview </summary>
public class MainHeroTableView : TableViewBase
{
    [SerializeField]
    protected GameTableViewCell mainHeroCell;
    [SerializeField]
    protected GameTableViewCell customizationCell;
    [SerializeField]
    protected GameTableViewCell titleCell;
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/ActiveSkillMenuIcon");
            }
            return sprites;
        }
    }
    private static SpriteReference sprites;

    public const int CustomCellCount = 2;

    protected override void OnEnable()
    {
        base.OnEnable();
        ActionController.OnMainCurrencyIncreased += OnMainCurrencyIncreased;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ActionController.OnMainCurrencyIncreased -= OnMainCurrencyIncreased;
    }

    private void OnMainCurrencyIncreased(double amount)
    {
        UpdateProgressiveInformations();
    }

    public override float GetHeightForRowInTableView(Tacticsoft.TableView tableView, int row)
    {
        // Only the title row takes its height from the title prefab's RectTransform; the other
        // rows use the base height.
        if (row == 1) 
        {
            return ((RectTransform)titleCell.transform).rect.height;
        }

        return base.GetHeightForRowInTableView(tableView, row);
    }

    #region TableView
    public override int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
    {
        // Two fixed rows come before the skills; for example, 5 active skills give 7 rows.
        return DataCenter.Instance.ActiveSkillList.Count + CustomCellCount;
    }

    public override Tacticsoft.TableViewCell GetCellForRowInTableView(Tacticsoft.TableView tableView, int row)
    {
        GameTableViewCell cell;
        switch (row)
        {
            case 0:// 主角戰力
                cell = tableView.GetReusableCell(mainHeroCell.reuseIdentifier) as GameTableViewCell;
                if (cell == null)
                {
                    cell = Instantiate(mainHeroCell);
                }
                break;
            case 1:// 珍寶屋 & 別院 Title
                cell = tableView.GetReusableCell(titleCell.reuseIdentifier) as GameTableViewCell;
                if (cell == null)
                {
                    // Only a newly instantiated title cell is activated here; a reused one keeps
                    // its current active state.
                    cell = Instantiate(titleCell);
                    cell.gameObject.SetActive(true);
                }
                break;
            default:
                cell = tableView.GetReusableCell(tableViewCell.reuseIdentifier) as GameTableViewCell;
                if (cell == null)
                {
                    cell = Instantiate(tableViewCell);
                }
                break;
        }

        cell.SetRowNumber(row);
        return cell;
    }
    #endregion
}
