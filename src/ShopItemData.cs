/*
 * Holds one store item's row from the data table. Two write-only setters turn table strings into
 * enums without regard to case: Currency becomes CurrencyType, falling back to Gem, and Type
 * becomes the public IAPType field, falling back to PremiumItem. Criteria is a separate public
 * field that holds two float settings, outside the table region.
 */
using System;
using UnityEngine;

public class ShopItemData
{
    /// <summary>
    /// Item ids, the keys of StoreConfiguration. 1/4/5/6/8 are priced by DataCenter.GetStorePrice; 34 is
    /// ShopItem.NetherSkinUnlock; 23-26 and 33 are bundles, gating 19/10/9/11 (DataCenter.BundleVsShopItemDic).
    /// </summary>
    public const int Id_KillAllMonster = 1, Id_CoinRain = 2, Id_AutoTap = 3, Id_ReduceActiveSkillCD = 4,
        Id_UpActiveSkillEffect = 5, Id_RuneSpot = 6, Id_GuardianShield = 7, Id_DPS_Leaderboard = 8,
        Id_GoldPermanentUpgrade = 9, Id_DPSPermanentUpgrade = 10, Id_RelicsPermanentUpgrade = 11, Id_Tablet = 12,
        Id_InstantlyCollectGold = 13, Id_VideoId = 14, Id_WeaponBoxWood = 15, Id_WeaponBoxIron = 16,
        Id_WeaponBoxGold = 17, Id_Nakoruru = 19, Id_NakoruruB = 23, Id_DPSPermanentUpgradePart3 = 24,
        Id_GoldPermanentUpgradePart3 = 25, Id_RelicsPermanentUpgradePart3 = 26, Id_DPSPermanentUpgradePart3B = 27,
        Id_GoldPermanentUpgradePart3B = 28, Id_RelicsPermanentUpgradePart3B = 29, Id_GoldPermanentUpgrade_Part1 = 30,
        Id_GoldPermanentUpgrade_Part2 = 31, Id_DPSPermanentUpgrade_Part1 = 32, Id_WeaponBoxSpecialOffer = 33,
        Id_SkinSpecialOffer = 34, Id_RelicsPermanentUpgrade_Part1 = 35, Id_RelicsPermanentUpgrade_Part2 = 36,
        Id_DPSPermanentUpgrade_Part2 = 37, Id_GemPack1 = 40, Id_GemPack2 = 41, Id_GemPack3 = 42, Id_GemPack4 = 43,
        Id_GemPack5 = 44, Id_GemPack6 = 45, Id_GemPack7 = 46;

    /// <summary>
    /// Holds the enum's zero value until Type is assigned.
    /// </summary>
    public IAPType IAPType;
    public Criteria Criteria;

    #region Read from table

    public int Id { get; set; }
    public string Name { get; set; }
    public string IconName { get; set; }
    public string FrameName { get; set; }
    public string FloatingIconName { get; set; }
    public string Description { get; set; }
    public string Currency
    {
        set
        {
            try
            {
                // Enum.Parse also accepts numeric strings, so "3" parses even if no member has
                // that value.
                CurrencyType = (ShopCurrency)Enum.Parse(typeof(ShopCurrency), value, true);
            }
            catch (ArgumentException)
            {
                // A null string also lands here, because ArgumentNullException is an
                // ArgumentException.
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

    public string Type
    {
        set
        {
            try
            {
                // The global:: prefix in the fallback below refers to the IAPType enum rather than
                // the field of the same name.
                this.IAPType = (IAPType)Enum.Parse(typeof(IAPType), value, true);
            }
            catch
            {
                // Every parse failure ends up here, because this catch takes any exception.
                this.IAPType = global::IAPType.PremiumItem;
            }
        }
    }

    public int HeroId { get; set; }
    public int SkinId { get; set; }
    public int SortingOrder { get; set; }

    #endregion
}

/// <summary>
/// A plain holder for two float settings, with no logic of its own.
/// </summary>
public class Criteria
{
    public float TimeSinceFirstPlay { get; set; }
    public float Duration { get; set; }
}
