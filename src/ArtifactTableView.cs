using CalviNor;
using UnityEngine;

/// <summary>
/// The artifacts menu: the purchase row first, then the owned artifacts in purchase order.
/// </summary>
public class ArtifactTableView : TableViewBase
{
    /// <summary>
    /// The purchase row before the artifact rows.
    /// </summary>
    public const int CustomCellCount = 1;

    [SerializeField]
    protected GameTableViewCell handlerCell;

    /// <summary>
    /// Whether the next artifact upgrade is free: from the free upgrade time the server time has
    /// reached, for FreeUpgradeDuration seconds, until one is used.
    /// </summary>
    public static bool IsFreeUpgrade;

    private static SpriteReference sprites;
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/ArtifactTableView");
            }
            return sprites;
        }
    }

    protected override void OnEnable()
    {
        int now = InGameTimer.ServerTime;
        IsFreeUpgrade = GameSave.FreeUpgradeTime != -1 && now != -1 && now >= GameSave.FreeUpgradeTime && now < GameSave.FreeUpgradeTime + GameSetting.FreeUpgradeDuration;
        base.OnEnable();
        ActionController.OnArtifactPurchased += OnArtifactsChanged;
        ActionController.OnArtifactSold += OnArtifactsChanged;
        ActionController.OnArtifactUpgraded += OnArtifactUpgraded;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ActionController.OnArtifactPurchased -= OnArtifactsChanged;
        ActionController.OnArtifactSold -= OnArtifactsChanged;
        ActionController.OnArtifactUpgraded -= OnArtifactUpgraded;
    }

    private void OnArtifactsChanged(int id)
    {
        tableViewScript.ReloadData();
    }

    private void OnArtifactUpgraded(int id)
    {
        UpdateInformations();
        UpdateProgressiveInformations();
    }

    public override int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
    {
        return DataCenter.Instance.ArtifactsList.Count + CustomCellCount;
    }

    public override Tacticsoft.TableViewCell GetCellForRowInTableView(Tacticsoft.TableView tableView, int row)
    {
        if (row >= CustomCellCount)
        {
            return base.GetCellForRowInTableView(tableView, row);
        }
        GameTableViewCell cell = tableView.GetReusableCell(handlerCell.reuseIdentifier) as GameTableViewCell;
        if (cell == null)
        {
            cell = Instantiate(handlerCell);
        }
        cell.SetRowNumber(row);
        return cell;
    }
}
