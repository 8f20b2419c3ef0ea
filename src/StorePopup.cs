/*
 * Lists gem packs by filling cells from DataCenter.IAPDic in order and skipping non-consumables.
 * If PluginWrapper.InsufficientGemCount holds a shortfall, set for example by the revive popup,
 * only packs covering it are listed, plus any of the last three entries. The shortfall is reset to
 * 0 after filling. While enabled, the popup refreshes the gem balance when gems increase and
 * closes on any store purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using Evmevan;
using TMPro;

public class StorePopup : SimplePopup
{
    [SerializeField]
    private StorePopupCell[] cells;
    [SerializeField]
    protected TextMeshProUGUI premiumCurrency;

    private void OnEnable()
    {
        ActionController.OnPremiumCurrencyIncreased += UpdateGemCount;
        ActionController.OnStorePurchased += OnStorePurchased;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ActionController.OnPremiumCurrencyIncreased -= UpdateGemCount;
        ActionController.OnStorePurchased -= OnStorePurchased;
    }

    protected override void InitPopup()
    {
        base.InitPopup();

        premiumCurrency.text = DataCenter.Instance.PremiumCurrency.ToDecimalDisplay();

        // j counts filled cells, and the loop stops once every cell is filled. Cells beyond j keep
        // whatever they showed before.
        for (int i = 0, j = 0; i < DataCenter.IAPDic.Count && j < cells.Length; i++)
        {
            ShopItemData iapItem = DataCenter.IAPDic[i];
            if (iapItem.IsConsumable)
            {
                // For example, with a shortfall of 500, a 300-gem pack is skipped unless it is
                // among the last three entries, while a 1000-gem pack is listed. With a shortfall
                // of 0, every consumable passes.
                if (DataCenter.IAPDic.Count - i <= 3 || iapItem.Value >= PluginWrapper.Instance.InsufficientGemCount)
                {
                    string price;
                    // The store's local price is used when known, and the table's DisplayPrice
                    // otherwise.
                    if (DataCenter.ProductLocalPriceList.ContainsKey(iapItem.ProductId))
                    {
                        price = DataCenter.ProductLocalPriceList[iapItem.ProductId];
                    }
                    else
                    {
                        price = iapItem.DisplayPrice;
                    }

                    cells[j].Set(iapItem.Id,
                            ShopTableView.Sprites.GetSpriteByName(iapItem.IconName),
                            string.Format(Language.Get(iapItem.Description, "Shop"), iapItem.Value),
                            price,
                            iapItem.ProductId
                        );

                    j++;
                }
            }
        }

        PluginWrapper.Instance.InsufficientGemCount = 0f;
    }

    private void UpdateGemCount(long amount)
    {
        premiumCurrency.text = DataCenter.Instance.PremiumCurrency.ToDecimalDisplay();
    }

    private void OnStorePurchased(int id)
    {
        Close();
    }
}
