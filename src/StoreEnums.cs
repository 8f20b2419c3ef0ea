/// <summary>In-game currencies; CustomizationContent and store bonuses name them.</summary>
public enum Currency
{
    Coin,
    BlueCoin,
    Gem,
    Key,
    TournamentPoint,
    NA,
}

/// <summary>
/// How a store item is paid. The Store table names gem prices VirtualCurrency, which is the same
/// as Gem.
/// </summary>
public enum ShopCurrency
{
    Gem,
    Real,
    Video,
    VirtualCurrency = Gem,
}

/// <summary>Kind of store item (the Store table's Type).</summary>
public enum IAPType
{
    Normal,
    PremiumItem,
    Skin,
    SpecialOffer,
}

/// <summary>The shop menu's pages: the items bought in the game (EffectItemDic), the real-money packs (IAPDic).</summary>
public enum ShopType
{
    Effect,
    IAP,
}

/// <summary>Store item ids the code names.</summary>
public enum ShopItem
{
    NetherSkinUnlock = 34,
}

/// <summary>Bundle (store item) ids the code names.</summary>
public enum BundleName
{
    Odin = 26,
}

/// <summary>Weapon chests; the name is the chest's sprite and text key.</summary>
public enum ChestType
{
    wood,
    iron,
    gold,
}

/// <summary>What a watched video pays for; the name is also the ad placement.</summary>
public enum VideoRewardType
{
    OfflineGold,
    Fairy,
    ActiveSkill,
    Shop,
}

/// <summary>The DailyReward table's effect.</summary>
public enum DailyRewardEffectType
{
    None,
    Gold,
    Bundle,
}
