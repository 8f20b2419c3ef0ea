using System;
using UnityEngine;

/// <summary>
/// Row of the shop table. IAPType and Criteria are plain public fields, not properties.
/// </summary>
public class ShopItemData
{
    public IAPType IAPType;
    public Criteria Criteria;

    #region Read from table

    public int Id { get; set; }
    public string Name { get; set; }
    public string IconName { get; set; }
    public string FrameName { get; set; }
    public string FloatingIconName { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Write-only, parsed case-insensitively into CurrencyType. An unknown or null name becomes
    /// ShopCurrency.Gem.
    /// </summary>
    public string Currency
    {
        set
        {
            try
            {
                CurrencyType = (ShopCurrency)Enum.Parse(typeof(ShopCurrency), value, true);
            }
            catch (ArgumentException)
            {
                CurrencyType = ShopCurrency.Gem;
            }
        }
    }
    public ShopCurrency CurrencyType
    {
        get; private set;
    }

    public int Price { get; set; }
    public string DisplayPrice { get; set; }
    public string OriginalPrice { get; set; }
    public bool IsConsumable { get; set; }

    public float Value { get; set; }
    public float ExtraValue { get; set; }
    public float ExtraValue2 { get; set; }
    public int FillVariable { get; set; }
    public string ProductId { get; set; }

    public string PromotionId { get; set; }

    public string PromotionTag { get; set; }

    /// <summary>
    /// Write-only, parsed case-insensitively into the IAPType field. Any exception, not just a bad
    /// name, falls back to PremiumItem.
    /// </summary>
    public string Type
    {
        set
        {
            try
            {
                this.IAPType = (IAPType)Enum.Parse(typeof(IAPType), value, true);
            }
            catch
            {
                this.IAPType = global::IAPType.PremiumItem;
            }
        }
    }

    public int HeroId { get; set; }
    public int SkinId { get; set; }
    public int SortingOrder { get; set; }

    #endregion
}

public class Criteria
{
    public float TimeSinceFirstPlay { get; set; }
    public float Duration { get; set; }
}
