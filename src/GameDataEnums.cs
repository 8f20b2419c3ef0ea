/// <summary>
/// The values a bonus can change. The data tables name them (parsed by name, ignoring case).
/// </summary>
public enum GameProperty
{
    RealTime,
    AllDamage,
    TapDamage,
    HeroDamage,
    HeroesDamage,
    TotalDPS,
    CriticalDamage,
    CriticalChance,
    GoldAmount,
    ChestGoldAmount,
    ChestChance,
    BossGoldAmount,
    BossLife,
    DamageOnBoss,
    StageMonster,
    UpgradeCost,
    ActiveSkill,
    WeakPoint,
    WeakPointDamage,
}

/// <summary>Artifact ids of the Artifacts table.</summary>
public enum ArtifactID
{
    MonsterGold = 1,
    TreasureGold,
    TreasureChance,
    BonusGoldChance,
    BossGoldAmount,
    UpgradeCostReduction,
    GoldAfterPrestige,
    BossLifeReduction,
    BossTime,
    HeroDeathChance,
    ReviveTime,
    CriticalChance,
    CriticalDamage,
    TapDamage,
    HeroDamage,
    OverallDamage,
    RoundMonsterReduction,
    PrestigeRelic,
    TapReduction,
    EnergyReduction,
    BlackHoleReduction,
    ShadowOrbReduction,
    ShadowTankReduction,
    PilotOrbReduction,
    SpaceLongBowReduction,
    SecondWindReduction,
    EnergyBlastReduction,
    WendyBoostReduction,
    TapDurationBonus,
    HawkFrenzyBonus,
    LongBowBonus,
    PilotOrbBonus,
    WeakPointSpeedReduction,
    WeakPointSizeReduction,
    WeakPointDamage,
    WeakPointFrequency,
    FairyFrequency,
}

/// <summary>Rarity keys of the ArtifactsRarity table; the highest is Rainbow.</summary>
public enum ArtifactRarity
{
    Rainbow = 4,
}

/// <summary>Type ids of the PassiveSkillType table.</summary>
public enum PassiveType
{
    HeroDamage = 1,
    AllDamage,
    CriticalDamage,
    CriticalChance,
    DpsIncreaseTapDamage,
    TapDamage,
    GoldFromMonster,
    GoldFromTreasureMonster,
    BossDamage,
    WeakPointDamageModifier,
}

/// <summary>
/// Hero ids the code names. Lisa is the hero whose level unlocks prestige
/// (GameSetting.PrestigeRequirementMinHeroId).
/// </summary>
public enum HeroName
{
    Lisa = 10,
}

/// <summary>Skill codes of the skill info popup; Midas Touch is the main hero's own skill.</summary>
public enum SkillCode
{
    MidasTouch = 0,
}
