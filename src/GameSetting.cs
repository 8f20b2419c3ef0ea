/*
 * Static game-balance constants and formulas: currency sprite tags, monster HP and gold curves,
 * artifact and prestige prices, and revive timing. It also has getters that return JSON
 * configuration text from Resources/GameSetting. The formulas depend only on their arguments,
 * while each configuration getter calls Resources.Load again on every read. A few fields are
 * mutable statics rather than constants.
 */
using System;
using System.Collections.Generic;
using CalviNor;
using UnityEngine;

public static class GameSetting
{
    public const string GAME_VERSION            = "3.4.4";

    /// <summary>
    /// Rich-text sprite tags with a trailing space, meant to go in front of an amount. GetUnit
    /// picks one per currency.
    /// </summary>
    public const string CoinUnit                = "<sprite=0> ";
    public const string GemUnit                 = "<sprite=1> ";
    public const string KeyUnit                 = "<sprite=2> ";
    public const string VideoIcon               = "<sprite=3> ";
    public const string CircleVideoIcon         = "<sprite=4> ";
    public const string TPUnit                  = "<sprite=5> ";
    public const string ArrowIcon               = "<sprite=6> ";
    public const string PotionIcon              = "<sprite=7> ";

    /// <summary>
    /// Parallel arrays of the same length (5); index i of one pairs with index i of the other.
    /// </summary>
    public static readonly int[] EvolveLevel = {0, 1, 3, 5, 7};
    public static readonly string[] EvolveLevelFrame = {"menu_data_frame", "menu_data_frame_bronze", "menu_data_frame_silver", "menu_data_frame_gold", "menu_data_frame_rainbow"};

    /*Artifact*/
    public const int ArtifactRandomSeedMax = 9653451;

    // AUTO TAP
    public const int AutoTapMax = 15;
    public const float SlashAttackMinInterval = 0.0667f;

    /// <summary>
    /// Cycled by round in both GetBossHpModifier and GetBossGoldModifier.
    /// </summary>
    public static readonly float[] BossMonsterHpModifier = {3f,6f,10f,15f,20f};

    //Skill
    public  static readonly int[] PassiveUnlockLevel = {10, 25,50,100,200,400,800};

    /// <summary>
    /// 1800 s, that is 30 minutes. GetReviveTime also uses it as the revive time per hero ID.
    /// </summary>
    public const int OfflineClaimTimeRequest = 1800;

    public const int RoundInStage = 5;
    public const int EnemyCountInWave = 10;

    public const float BaseCriticalDamageChance = 0.01f;
    public const float BaseCriticalDamageModifier = 10;

    //Chest
    public const float BaseChestMonsterChance = 0.02f;

    public const float BaseBossTime = 30f;

    public const float EvolveMultiplier = 2.5e7f;

    public const float BaseHeroDeathChance = 0.02f;

    /* HERO EVOLVE */
    public const int HeroEvolveRequiredLevel = 1000;

    public const int ActiveSkillCount = 11;

    public const int PassiveSkillCount = 8;

    /*DROP RELICS*/
    public const int DropRelicsAfterStage = 10;
    public const int DropRelicsEvery_X_Stage = 10;
    public const int DropRelicsCount = 3;

    /// GOLD MODIFIER /////////
    public const float GoldBonusModifier = 10f;
    public const float BaseBonusGoldChance = 0.01f;

    /*Monster ID*/
    public const int ChestMonsterId = 25;

    //Settings
    public const int MinimumMonster = 3;

    public const float ShadowCloneFrequency = 0.2f;

    public const float AutoTapPeriod = 180;

    //Hero Revive
    public const float ReviveDiscount = 0.7f;

    public const float FairyFrequency = 75;

    public const float FairyTimeout = 13.5f;

    /*PRESTIGE*/
    public const int PrestigeRequirementLevel = 400;
    public const int PrestigeRequirementMinHeroId = 10;

    /*WEAK*/
    public const float BaseWeakPointDamageModifier = 50;
    public const float BaseWeakPointProbability = 0.25f;
    public const float BaseWeakPointRadius = 1.5f;
    public const float BaseWeakPointSpeed = 1f;
    public const float BaseWeakPointDuration = 7.5f;
    public const float BaseWeakPointSize = 1f;
    public const float MaxWeakPointCount = 1f;
    
    /*ACHIEVEMENT*/
    public const int AchievementMaxLevel = 5;
    public static readonly int[] AchievementRewardList = {1, 5, 10, 25, 50};

    // STAGE
    public const int MaxStage = 3500;

    public static string GetUnit(Currency type)
    {
        // Coin and BlueCoin share one tag. Any other currency gets an empty string, so callers can
        // always concatenate the result.
        switch (type)
        {
            case Currency.Coin:
            case Currency.BlueCoin:
                return CoinUnit;
            case Currency.Gem:
                return GemUnit;
            case Currency.Key:
                return KeyUnit;
            case Currency.TournamentPoint:
                return TPUnit;
            default:
                return string.Empty;
        }
    }

    public static int GetSkillUnlockedCount(int level)
    {
        var count = 0;
        // Counts thresholds that are at or below level, stopping at the first higher one because
        // the list is ascending. Level 30 gives 2 (10 and 25), level 5 gives 0, and level 800 or
        // more gives 7.
        for (; count < PassiveUnlockLevel.Length; count++)
            if (PassiveUnlockLevel[count] > level)
                break;

        return count;
    }

    public static double GetMonsterHp(int round)
    {
        // Growth is 1.57 per round up to round 156 and 1.2 per round after it. Round 1 gives
        // ceil(5 × 1.57) = 8, and round 0 gives 5.
        return Math.Ceiling(5 * Math.Pow(1.57, Math.Min(round,156)) * Math.Pow(1.2, Math.Max(round - 156,0)));
    }
    
    public static float GetBossHpModifier(int round)
    {
        // round must be at least 1, because C#'s % keeps the sign and round 0 would give index -1.
        // Round 1 gives 3, round 6 cycles back to 3, and round 100 gives 20 × 2.5 = 50.
        return BossMonsterHpModifier[(round - 1)%BossMonsterHpModifier.Length] * (round % 100 == 0 ? 2.5f:1);
    }

    public static double GetMonsterGold(int round, double monsterHp)
    {
        // The base is 1.5% of HP, plus 0.5% for each round below 10, so round 1 uses 6%. Past
        // round 2600 the result also shrinks by the factor 0.8912509381 per round. Round 1 with HP
        // 8 gives ceil(0.48) = 1.
        return Math.Ceiling(monsterHp * (0.015 + 0.005 * Math.Max(10 - round, 0)) * Math.Pow(0.8912509381, Math.Max(0, round - 2600)));
    }
    
    public static float GetBossGoldModifier(int round)
    {
        // Half the HP modifier of the same cycle, without the round-100 doubling. Round 3 gives 10
        // × 0.5 = 5.
        return BossMonsterHpModifier[(round - 1)%BossMonsterHpModifier.Length] * 0.5f;
    }

    public static double GetChestGold(double monsterGold)
    {
        return monsterGold * 10;
    }

    public static double GetTotalStageMonsterGold(double monsterGold, double chestGold, double bossGold, float treasureChance, float totalArtifactBonusGoldChance)
    {
        // Chest gold and monster gold are each scaled by GoldBonusModifier (10) and weighted by
        // treasureChance and 1 − treasureChance, and boss gold is added once. The sum is then
        // multiplied by the expected bonus factor; a bonus chance of 0.1 gives 0.1 × 10 + 0.9 =
        // 1.9.
        return (GoldBonusModifier * treasureChance * chestGold + GoldBonusModifier * (1 - treasureChance) * monsterGold + bossGold)
               * (totalArtifactBonusGoldChance * GoldBonusModifier + (1 - totalArtifactBonusGoldChance));
    }

    public static long GetNextArtifactPrice(int count)
    {
        // ceil((count + 2) × 1.25^(count + 1)). Count 0 gives ceil(2.5) = 3, and count 1 gives
        // ceil(4.6875) = 5.
        return PGMath.CeilToLong((count + 1 + 1) * Math.Pow(1.25, count + 1));
    }

    public static long GetArtifactUpgradePrice(int level, float costCoX, float costCoY)
    {
        // ceil(costCoX × (level + 1)^costCoY). For example, costCoX 1, costCoY 2 and level 2 give
        // 9.
        return PGMath.CeilToLong(costCoX * Math.Pow(level + 1, costCoY));
    }

    public static long GetArtifactSellPrice(int count)
    {
        // 1.5^count rounded up and capped at 292. Count 0 gives 1, count 14 gives ceil(291.93) =
        // 292, and from count 15 on the cap applies.
        return PGMath.CeilToLong(Math.Min(292, Math.Pow(1.5, count)));
    }

    public static long GetArtifactReturnValue(int level, int count, float costX, float costY)
    {
        // Adds the purchase price at count − 1 to the upgrade prices for levels 1 to level − 1.
        // Level 3 therefore sums the purchase price, upgrade(1) and upgrade(2); level 0 or less
        // returns 0.
        if (level >= 1)
        {
            var returnVal = GetNextArtifactPrice(count - 1);
            for (var i = 1; i < level; i++)
            {
                returnVal += GetArtifactUpgradePrice(i, costX, costY);
            }

            return returnVal;
        }

        return 0;
    }

    public static long GetPrestigeHeroLevelBonus(int totalLevel)
    {
        // Rounds totalLevel / 100 up: 250 gives 3, and 0 gives 0.
        return PGMath.CeilToLong(totalLevel / 100f);
    }

    public static long GetPrestigeStageCompletionBonus(int round)
    {
        // Rounds round / 15 up, raises it to the power 1.7 and rounds up again. Round 30 gives
        // ceil(2^1.7 ≈ 3.25) = 4, and round 1 gives 1.
        return PGMath.CeilToLong(Math.Pow(Math.Ceiling((round/15f)), 1.7f));
    }

    //Hero Revive

    /// Start Revive Duration = Hero ID * 30 mins
    public static int GetReviveTime(int heroId)
    {
        // Hero 3 gives 5400 s.
        return heroId * OfflineClaimTimeRequest;
    }

    public static long GetReviveCost(float remainTime)
    {
        // One unit for each 180 s of remaining time, rounded up: 400 s costs 3.
        return PGMath.CeilToLong(remainTime / AutoTapPeriod);
    }

    public static string SpeechRecognizerConfiguration
    {
        get
        {
            // Each of these getters follows the same pattern. If the asset is missing or isn't
            // text, the as-cast yields null and reading .text throws, and every read loads the
            // asset again, so callers that read often should keep the string.
            var json = Resources.Load("GameSetting/SpeechRecognizerConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string IAPBundleConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/IAPBundleConfig") as TextAsset;
            return json.text;
        }
    }
    
    public static string BingoPrizeConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/BingoConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string CustomizationContentConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/CustomizationContentConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string CustomizationMenuConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/CustomizationMenuConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string CustomizationConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/CustomizationConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string SkinConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/SkinConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string StoreConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/StoreConfiguration") as TextAsset;
            return json.text;
        }
    }
    
    public static string StageConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/StageConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string AchievementsConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/AchievementsConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string HeroConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/HeroConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string EnemyConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/EnemyConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string OfflineBonusConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/OfflineBonusConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string ArtifactsConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/ArtifactsConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string ArtifactsRarityConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/ArtifactsRarityConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string PrestigeConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/PrestigeConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string ActiveSkillConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/ActiveSkillConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string PassiveSkillConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/PassiveSkillConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string PassiveSkillTypeConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/PassiveSkillTypeConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string FairyEffectConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/FairyEffectConfiguration") as TextAsset;
            return json.text;
        }
    }

    //Daily Task
    public static string TaskConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/TaskConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string TaskStepConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/TaskStepConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string DailyRewardConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/DailyRewardConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string DrawingPatternConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/DrawingPatternConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string PatternConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/PatternConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string PowerCoreConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/PowerCoreConfiguration") as TextAsset;
            return json.text;
        }
    }

    public static string WeaponConfiguration
    {
        get
        {
            var json = Resources.Load("GameSetting/WeaponConfiguration") as TextAsset;
            return json.text;
        }
    }


    public static string Cargo
    {
        get { 
            var json = Resources.Load("GameSetting/JsonFile") as TextAsset;
            return json.text;
        }
    }

    public static bool IsNetwork  
    {
        get {
            // Reports only whether a network route exists, not whether a server answers.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    public static int MaxHeroCount
    {
        get
        {
            // 20 + 1 = 21 with the current constants.
            return NormalHeroCount + PremiumHeroCount;
        }
    }

    /// <summary>
    /// These timing fields are in seconds (6 × 3600 = 21600 s). They are mutable statics, so code
    /// elsewhere can change them at run time.
    /// </summary>
    public static int FreeUpgradeResetInterval = 6 * 3600;

    public static int FreeUpgradeDuration = 30 * 60;
    public static float FreeUpgradeChance = 0.005f;
    public static int FreeUpgradeMinTime = 3 * 3600;
    public static int FreeUpgradeMaxTime = 6 * 3600;

    //COPPA
    public static Dictionary<string, bool> COPPACountryList;

    public static bool didReceiveGeoIp = false;

    public const int localNotificationTime1 = 6 * 3600;
    public const int localNotificationTime2 = 12 * 3600;

    public static readonly Color32 NormalDamageColor = new Color32(255, 255, 255, 0);
    public static readonly Color32 CriticalDamageColor = new Color32(224, 49, 49, 0);

    public const float GesturePremiumDPSModifier = 0.5f;
    public const float GestureAdvanceDPSModifier = 0.2f;

    //Power Core
    public const int PowerCoreGemReward = 5;
    public const float PowerCoreMasterDamageModifierReward = 1;
    public const float PowerCoreVellafenTapDamageModifierReward = 0.5f;

    //Weapons
    public const float WeaponCollectionModifier = 5;

    public const int WeaponDrawLimit = 120;


    /// Rate Counter
    public const int RateCounter = 400;

    //Unique Skill
    public const float baseUniqueSkillChance = 0.01f;
    public const float uniqueSkillDamageModifier = 1000f;

    //Bundle
    public static int BundleCount = 0;

    public const float SpecialCoinChance = 0.005f;
    public const float EventCurrencyChance = 0.066f;

    public const int NormalHeroCount = 20;
    public const int PremiumHeroCount = 1;
    public static int PremiumItemCount = 1;
}
