using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A store row: the item of its row (or of the id it was given), its icon, name, description and
/// price; the button buys it through ActionController.PurchasePackage.
/// </summary>
public class ShopCell : GameTableViewCell
{
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected TextMeshProUGUI title;
    [SerializeField]
    protected Text description;
    [SerializeField]
    protected TextMeshProUGUI price;
    [SerializeField]
    protected Button purchaseButton;
    [SerializeField]
    protected Sprite specialFrameSprite;

    protected ShopItemData data;
    protected int id = -1;

    /// <summary>
    /// Shows this shop item whatever the row.
    /// </summary>
    public void SetId(int id)
    {
        this.id = id;
    }

    public override void UpdateInformations()
    {
        data = id >= 0 ? DataCenter.ShopItemDic[id] : GetData(RowNumber);
        icon.sprite = ShopTableView.Sprites.GetSpriteByName(data.IconName);
        title.text = Language.Get(data.Name, "Shop");
        SetDefaultDescription();
        switch (data.CurrencyType)
        {
            case ShopCurrency.Real:
                string localPrice;
                price.text = DataCenter.ProductLocalPriceList.TryGetValue(data.ProductId ?? string.Empty, out localPrice) ? localPrice : data.DisplayPrice;
                break;
            case ShopCurrency.Video:
                price.text = Language.Get("txt_watch", "Game");
                break;
            default:
                price.text = "<sprite=1> " + DataCenter.Instance.GetStorePrice(data.Id);
                break;
        }
    }

    /// <summary>
    /// Only a gem price can be out of reach.
    /// </summary>
    public override void UpdateProgressiveInformations()
    {
        if (data != null)
        {
            purchaseButton.interactable = data.CurrencyType != ShopCurrency.Gem || DataCenter.Instance.PremiumCurrency >= DataCenter.Instance.GetStorePrice(data.Id);
        }
    }

    protected virtual void SetDefaultDescription()
    {
        description.text = string.Format(Language.Get(data.Description, "Shop"), data.Value);
    }

    protected virtual ShopItemData GetData(int index)
    {
        return DataCenter.EffectItemDic[index];
    }

    public void OnClick()
    {
        if (data != null && SceneInstance<ActionController>.Instance.PurchasePackage(data.Id))
        {
            UpdateInformations();
            UpdateProgressiveInformations();
        }
    }
}
