using UnityEngine;

/// <summary>
/// A store table: the effect items (bought with gems, video or once with money) when its type is
/// Effect, else the real-money packs.
/// </summary>
public class ShopTableView : TableViewBase
{
    [SerializeField]
    protected ShopType type;

    private static SpriteReference sprites;
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/ShopTableView");
            }
            return sprites;
        }
    }

    public ShopType Type
    {
        get { return type; }
    }

    public override int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
    {
        return type == ShopType.Effect ? DataCenter.EffectItemDic.Count : DataCenter.IAPDic.Count;
    }

    /// <summary>
    /// A bundle's state gates its items, so the list is rebuilt by its rules and the table reloaded.
    /// </summary>
    public void ShowShopBundleCell(int bundleId)
    {
        RefreshItems();
    }

    public void HideShopBundleCell(int bundleId)
    {
        RefreshItems();
    }

    protected void RefreshItems()
    {
        DataCenter.ResetEffectItemDic();
        tableViewScript.ReloadData();
    }
}
