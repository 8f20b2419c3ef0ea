/*
 * Turns each game value into a PlayerPrefs string and back. The typed getters and setters all go
 * through Get and Set, so an absent or unreadable entry reads as that property's default. Set
 * appends each new key to a comma-separated list stored under KeyListKey. DeleteKeys, ToDictionary
 * and FromDictionary walk that list: this is how Prestige and ResetAll clear chosen keys, and how
 * the whole save is exported or replaced as one dictionary. A setter changes PlayerPrefs at once,
 * and PlayerPrefs.Save is called at the end of Save, Prestige, ResetAll and FromDictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The saved game. Every value is kept in PlayerPrefs as an invariant-culture string under its own
/// upper-case key (per-id values under a prefix followed by the id), so doubles and longs keep their
/// precision and the whole save can be turned into a key/value dictionary and back for the cloud
/// save. PlayerPrefs cannot list its keys, so the keys written here are listed under KeyListKey.
/// </summary>
public static class GameSave
{
    /// <summary>
    /// Holds every key that Set has written, joined by commas; a key containing a comma would read
    /// back as two entries.
    /// </summary>
    private const string KeyListKey = "GAME_SAVE_KEYS";
    /// <summary>
    /// Used for every parse and format, so 1.5 is written as "1.5" and reads back the same on a
    /// device whose culture uses a decimal comma.
    /// </summary>
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Objects that write themselves into the save when Save runs (GameSaveObject adds itself).
    /// </summary>
    public static List<GameSaveInterface> SaveObjectList = new List<GameSaveInterface>();

    #region Storage

    /// <summary>
    /// Rebuilds the list from the stored string on each call; RemoveEmptyEntries makes an absent or
    /// empty list give zero keys instead of one empty key.
    /// </summary>
    private static List<string> KeyList()
    {
        return new List<string>(PlayerPrefs.GetString(KeyListKey, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
    }

    private static string Get(string key, string defaultValue)
    {
        // Returns defaultValue for an absent key; the typed getters pass null, so their TryParse
        // fails and the property's own default comes back.
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, defaultValue) : defaultValue;
    }

    private static void Set(string key, string value)
    {
        // Lists the key only on its first write, so rewriting a value does not add a duplicate
        // entry.
        if (!PlayerPrefs.HasKey(key))
        {
            string list = PlayerPrefs.GetString(KeyListKey, string.Empty);
            // Example: the list "MUSIC_ON" plus the new key "RELICS" becomes "MUSIC_ON,RELICS";
            // the first key is stored without a leading comma.
            PlayerPrefs.SetString(KeyListKey, list.Length == 0 ? key : list + "," + key);
        }
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Deletes the listed keys that match, so their values read as defaults again.
    /// </summary>
    private static void DeleteKeys(Predicate<string> match)
    {
        List<string> keys = KeyList();
        // The predicate runs on every listed key before anything is deleted, so a predicate that
        // reads a value (as Prestige's does for hero levels) still sees it; the set also drops
        // duplicates.
        var deleted = new HashSet<string>(keys.FindAll(match));
        foreach (string key in deleted)
        {
            PlayerPrefs.DeleteKey(key);
        }
        // Takes every occurrence of each deleted key off the list, then writes the shorter list
        // back; when all keys are deleted the stored list becomes the empty string.
        keys.RemoveAll(deleted.Contains);
        PlayerPrefs.SetString(KeyListKey, string.Join(",", keys));
    }

    /// <summary>
    /// True for a per-id key under the prefix (the id follows it), so "HERO_LEVEL_3" matches
    /// "HERO_LEVEL_" but "HERO_LEVEL_UP_TIMES" does not.
    /// </summary>
    private static bool IsIdKey(string key, string prefix)
    {
        // Needs at least one character after the prefix, and that character must be a digit.
        // Example: "PASSIVE_SKILL_3_1" matches "PASSIVE_SKILL_", while the bare "HERO_LEVEL_"
        // fails the length test.
        return key.Length > prefix.Length && key.StartsWith(prefix, StringComparison.Ordinal) && char.IsDigit(key[prefix.Length]);
    }

    private static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        // Null from an absent key, or text that is not a whole number in invariant form, gives
        // defaultValue; GetInt("ARTIFACT_PURCHASED_COUNT", -1) with nothing saved returns -1.
        return int.TryParse(Get(key, null), NumberStyles.Integer, Inv, out value) ? value : defaultValue;
    }

    private static long GetLong(string key, long defaultValue = 0)
    {
        long value;
        // Same rules as GetInt but with a 64-bit range, so counts past 2147483647 still parse.
        return long.TryParse(Get(key, null), NumberStyles.Integer, Inv, out value) ? value : defaultValue;
    }

    private static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        // NumberStyles.Float accepts a sign, a decimal point and an exponent, so text such as
        // "1E+20" reads back.
        return float.TryParse(Get(key, null), NumberStyles.Float, Inv, out value) ? value : defaultValue;
    }

    private static double GetDouble(string key, double defaultValue = 0)
    {
        double value;
        // An exponent form such as "1.5E+300" parses; anything unparsable gives defaultValue.
        return double.TryParse(Get(key, null), NumberStyles.Float, Inv, out value) ? value : defaultValue;
    }

    private static bool GetBool(string key, bool defaultValue = false)
    {
        string value = Get(key, null);
        // Only the exact text "1" is true. Any other stored text, including "true", reads as
        // false; the default applies only when the key is absent.
        return value == null ? defaultValue : value == "1";
    }

    /// <summary>
    /// Each setter formats with the invariant culture and goes through Set, so a new key also joins
    /// the key list.
    /// </summary>
    private static void SetInt(string key, int value) { Set(key, value.ToString(Inv)); }
    private static void SetLong(string key, long value) { Set(key, value.ToString(Inv)); }
    private static void SetFloat(string key, float value) { Set(key, value.ToString(Inv)); }
    private static void SetDouble(string key, double value) { Set(key, value.ToString(Inv)); }
    /// <summary>
    /// Stored as "1" or "0" to match GetBool.
    /// </summary>
    private static void SetBool(string key, bool value) { Set(key, value ? "1" : "0"); }

    #endregion

    #region Whole save

    /// <summary>
    /// Every save object writes itself in, then PlayerPrefs is written out.
    /// </summary>
    public static void Save()
    {
        // Iterates a copy, so a save object that adds itself to SaveObjectList or removes itself
        // during its own Save does not break the loop; changing a List while enumerating it
        // throws.
        foreach (GameSaveInterface saveObject in new List<GameSaveInterface>(SaveObjectList))
        {
            saveObject.Save();
        }
        // Runs after every object has written its values, so one write-out covers them all.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Starts the next run. Kept: currencies other than gold, artifacts, weapons, purchases and
    /// store upgrades, skins, customizations, achievements, settings, tutorials, HighestRound and
    /// premium heroes (negative levels). Reset: gold, hero levels, evolves and dead times, active
    /// and passive skills, the round and wave, and the run's fairy and store boosts.
    /// </summary>
    public static void Prestige()
    {
        // The exact keys cleared on prestige; a key neither named here nor matched below keeps its
        // value.
        var runKeys = new HashSet<string>
        {
            "MAIN_CURRENCY", "TOTAL_ROUND", "ENEMY_INDEX", "IS_ON_PROGRESS", "BOSS_PAUSED", "HIGHEST_HERO",
            "OFFLINE_BONUS", "FAIRY_DPS_MULTIPLIER", "STORE_DPS_MULTIPLIER", "STORE_BATTLECRY_PURCHASED_COUNT",
            "STORE_MONSTER_COUNT_MODIFIER", "LAST_ACTIVE_EFFECT"
        };
        // Matched through IsIdKey, so only keys where the id digits follow the prefix directly,
        // such as "HERO_EVOLVE_7" or "PASSIVE_SKILL_2_0", are cleared.
        string[] runPrefixes = { "HERO_EVOLVE_", "HERO_DEAD_TIME_", "ACTIVE_SKILL_LEVEL_", "ACTIVE_SKILL_COOLDOWN_", "PASSIVE_SKILL_" };
        // A hero level is cleared only when it is zero or more. Level 25 of hero 4 is deleted and
        // reads 0 again, and the main hero reads 1. A premium hero at -1 or -2 keeps its level.
        DeleteKeys(key => runKeys.Contains(key) || Array.Exists(runPrefixes, prefix => IsIdKey(key, prefix))
            || (IsIdKey(key, "HERO_LEVEL_") && GetInt(key) >= 0));
        // Writes the cleared state out at once.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A new game: every save object starts over and leaves the list, and every value goes back to
    /// its default.
    /// </summary>
    public static void ResetAll()
    {
        // Copied for the same reason as in Save. Every object resets before any key is deleted, so
        // any value an object writes through Set while resetting is deleted as well.
        foreach (GameSaveInterface saveObject in new List<GameSaveInterface>(SaveObjectList))
        {
            saveObject.Reset();
        }
        // Emptied, so later Save calls run no object until objects add themselves again.
        SaveObjectList.Clear();
        DeleteKeys(key => true);
        // DeleteKeys leaves the list key holding an empty string; this removes the list entry
        // itself too.
        PlayerPrefs.DeleteKey(KeyListKey);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clears every saved hero level (the main hero back to 1, the others to 0), so a save applied
    /// afterwards brings only its own heroes.
    /// </summary>
    public static void ResetHeroLevelDict()
    {
        // Unlike Prestige, this also clears negative premium levels, so every hero reads its
        // default afterwards.
        DeleteKeys(key => IsIdKey(key, "HERO_LEVEL_"));
    }

    /// <summary>
    /// Every saved value by its key, for the cloud save.
    /// </summary>
    public static Dictionary<string, string> ToDictionary()
    {
        var save = new Dictionary<string, string>();
        foreach (string key in KeyList())
        {
            // A key on the list that is no longer in PlayerPrefs is skipped instead of being
            // exported as empty.
            if (PlayerPrefs.HasKey(key))
            {
                // Every value is already stored as text, so the dictionary holds exactly the
                // stored strings, and FromDictionary can write them back unchanged.
                save[key] = PlayerPrefs.GetString(key, string.Empty);
            }
        }
        return save;
    }

    /// <summary>
    /// Replaces the whole save with one made by ToDictionary, and writes it out.
    /// </summary>
    public static void FromDictionary(Dictionary<string, string> save)
    {
        // Clears every listed key first, so a key missing from the incoming dictionary reads as
        // its default instead of keeping its old value.
        DeleteKeys(key => true);
        foreach (KeyValuePair<string, string> pair in save)
        {
            // The deletion took the listed keys out of PlayerPrefs, so Set lists each key again.
            // Values are copied as text, so one that does not parse later reads as its property's
            // default.
            Set(pair.Key, pair.Value);
        }
        PlayerPrefs.Save();
    }

    #endregion

    #region Currencies and rewards

    /// <summary>
    /// Gold is a double and, unlike the other currencies here, Prestige clears it.
    /// </summary>
    public static double MainCurrency { get { return GetDouble("MAIN_CURRENCY"); } set { SetDouble("MAIN_CURRENCY", value); } }
    public static long PremiumCurrency { get { return GetLong("PREMIUM_CURRENCY"); } set { SetLong("PREMIUM_CURRENCY", value); } }
    public static long Relics { get { return GetLong("RELICS"); } set { SetLong("RELICS", value); } }
    public static long TournamentPoint { get { return GetLong("TOURNAMENT_POINT"); } set { SetLong("TOURNAMENT_POINT", value); } }
    public static int WeaponPoints { get { return GetInt("WEAPON_POINTS"); } set { SetInt("WEAPON_POINTS", value); } }
    public static int TimeTravelPotion { get { return GetInt("TIME_TRAVEL_POTION"); } set { SetInt("TIME_TRAVEL_POTION", value); } }
    public static int BingoPoint { get { return GetInt("BINGO_POINT"); } set { SetInt("BINGO_POINT", value); } }
    /// <summary>
    /// Cleared by Prestige, so it reads 0 at the start of each run.
    /// </summary>
    public static double OfflineBonus { get { return GetDouble("OFFLINE_BONUS"); } set { SetDouble("OFFLINE_BONUS", value); } }
    /// <summary>Prestige relics, rained down when the next battle starts.</summary>
    public static long CachedRelics { get { return GetLong("CACHED_RELICS"); } set { SetLong("CACHED_RELICS", value); } }
    /// <summary>
    /// Held rewards read 0 when none are saved, and Prestige keeps them.
    /// </summary>
    public static long CachedGemReward { get { return GetLong("CACHED_GEM_REWARD"); } set { SetLong("CACHED_GEM_REWARD", value); } }
    public static long CachedKeyReward { get { return GetLong("CACHED_KEY_REWARD"); } set { SetLong("CACHED_KEY_REWARD", value); } }
    public static long CachedTournamentPointReward { get { return GetLong("CACHED_TOURNAMENT_POINT_REWARD"); } set { SetLong("CACHED_TOURNAMENT_POINT_REWARD", value); } }
    public static int CachedWeaponPointReward { get { return GetInt("CACHED_WEAPON_POINT_REWARD"); } set { SetInt("CACHED_WEAPON_POINT_REWARD", value); } }
    public static int CachedTimeTravelPotionReward { get { return GetInt("CACHED_TIME_TRAVEL_POTION_REWARD"); } set { SetInt("CACHED_TIME_TRAVEL_POTION_REWARD", value); } }
    /// <summary>Rain rewards not yet added to the wallet.</summary>
    public static long RainCachedRelics { get { return GetLong("RAIN_CACHED_RELICS"); } set { SetLong("RAIN_CACHED_RELICS", value); } }
    public static long RainCachedPremiumCurrency { get { return GetLong("RAIN_CACHED_PREMIUM_CURRENCY"); } set { SetLong("RAIN_CACHED_PREMIUM_CURRENCY", value); } }
    /// <summary>
    /// Raw text, read and written without parsing.
    /// </summary>
    public static string CachedRemoteCredits { get { return Get("CACHED_REMOTE_CREDITS", string.Empty); } set { Set("CACHED_REMOTE_CREDITS", value); } }

    #endregion

    #region Progress

    /// <summary>Setting it also raises HighestRound.</summary>
    public static int TotalRound
    {
        // Example: with HighestRound at 100, setting 120 also stores HIGHEST_ROUND as 120, and
        // setting 80 later leaves it at 120.
        get { return GetInt("TOTAL_ROUND"); }
        set
        {
            SetInt("TOTAL_ROUND", value);
            if (value > HighestRound)
            {
                // Prestige deletes TOTAL_ROUND but not HIGHEST_ROUND, so the record outlives each
                // run.
                HighestRound = value;
            }
        }
    }
    /// <summary>
    /// The private setter means the record rises only through TotalRound within this class.
    /// </summary>
    public static int HighestRound { get { return GetInt("HIGHEST_ROUND"); } private set { SetInt("HIGHEST_ROUND", value); } }
    /// <summary>
    /// Cleared by Prestige, so a new run starts at enemy 0.
    /// </summary>
    public static int EnemyIndex { get { return GetInt("ENEMY_INDEX"); } set { SetInt("ENEMY_INDEX", value); } }
    /// <summary>False while the player stays off progress (in limbo before the boss).</summary>
    public static bool IsOnProgress { get { return GetBool("IS_ON_PROGRESS", true); } set { SetBool("IS_ON_PROGRESS", value); } }
    /// <summary>
    /// Cleared by Prestige back to false.
    /// </summary>
    public static bool BossPaused { get { return GetBool("BOSS_PAUSED"); } set { SetBool("BOSS_PAUSED", value); } }
    /// <summary>
    /// Cleared by Prestige back to 0.
    /// </summary>
    public static int HighestHero { get { return GetInt("HIGHEST_HERO"); } set { SetInt("HIGHEST_HERO", value); } }
    /// <summary>
    /// Kept through Prestige; only ResetAll or FromDictionary clears it.
    /// </summary>
    public static int PrestigeTimes { get { return GetInt("PRESTIGE_TIMES"); } set { SetInt("PRESTIGE_TIMES", value); } }
    public static bool IsTimeTravelling { get { return GetBool("IS_TIME_TRAVELLING"); } set { SetBool("IS_TIME_TRAVELLING", value); } }
    /// <summary>
    /// Reads true until something stores false, so a fresh install and the state after ResetAll
    /// both read as a new game.
    /// </summary>
    public static bool IsNewGame { get { return GetBool("IS_NEW_GAME", true); } set { SetBool("IS_NEW_GAME", value); } }
    public static bool IsFirstSession { get { return GetBool("IS_FIRST_SESSION", true); } set { SetBool("IS_FIRST_SESSION", value); } }
    /// <summary>
    /// Random seeds read 0 when unsaved and are kept through Prestige.
    /// </summary>
    public static int ArtifactRandomSeed { get { return GetInt("ARTIFACT_RANDOM_SEED"); } set { SetInt("ARTIFACT_RANDOM_SEED", value); } }
    public static int WeaponRandomSeed { get { return GetInt("WEAPON_RANDOM_SEED"); } set { SetInt("WEAPON_RANDOM_SEED", value); } }
    /// <summary>-1 until DataCenter seeds it from the artifacts owned.</summary>
    public static int ArtifactPurchasedCount { get { return GetInt("ARTIFACT_PURCHASED_COUNT", -1); } set { SetInt("ARTIFACT_PURCHASED_COUNT", value); } }
    public static int RainbowArtifactPurchasedCount { get { return GetInt("RAINBOW_ARTIFACT_PURCHASED_COUNT"); } set { SetInt("RAINBOW_ARTIFACT_PURCHASED_COUNT", value); } }
    public static float TotalArtifactDamageModifier { get { return GetFloat("TOTAL_ARTIFACT_DAMAGE_MODIFIER"); } set { SetFloat("TOTAL_ARTIFACT_DAMAGE_MODIFIER", value); } }
    public static int WeaponCollectionLevel { get { return GetInt("WEAPON_COLLECTION_LEVEL"); } set { SetInt("WEAPON_COLLECTION_LEVEL", value); } }
    /// <summary>
    /// -1 when nothing is saved; Prestige deletes the key, so it reads -1 again.
    /// </summary>
    public static int LastActiveEffect { get { return GetInt("LAST_ACTIVE_EFFECT", -1); } set { SetInt("LAST_ACTIVE_EFFECT", value); } }
    public static int SkeletorAppearCount { get { return GetInt("SKELETOR_APPEAR_COUNT"); } set { SetInt("SKELETOR_APPEAR_COUNT", value); } }
    public static int SkeletorDefeatCount { get { return GetInt("SKELETOR_DEFEAT_COUNT"); } set { SetInt("SKELETOR_DEFEAT_COUNT", value); } }
    public static long MainHeroCustomization { get { return GetLong("MAIN_HERO_CUSTOMIZATION"); } set { SetLong("MAIN_HERO_CUSTOMIZATION", value); } }
    public static long MainHeroCustomizationExtend { get { return GetLong("MAIN_HERO_CUSTOMIZATION_EXTEND"); } set { SetLong("MAIN_HERO_CUSTOMIZATION_EXTEND", value); } }
    /// <summary>
    /// Raw text with an empty default; no date parsing is done here.
    /// </summary>
    public static string EasterEggCollected { get { return Get("EASTER_EGG_COLLECTED", string.Empty); } set { Set("EASTER_EGG_COLLECTED", value); } }
    public static string EasterEventEndDate { get { return Get("EASTER_EVENT_END_DATE", string.Empty); } set { Set("EASTER_EVENT_END_DATE", value); } }

    #endregion

    #region Multipliers and store effects

    /// <summary>
    /// These multipliers read 1 when absent, so a cleared or fresh save multiplies by 1 rather than
    /// 0. Prestige clears FAIRY_DPS_MULTIPLIER and STORE_DPS_MULTIPLIER back to 1 and keeps the
    /// permanent ones.
    /// </summary>
    public static float FairyDPSMultiplier { get { return GetFloat("FAIRY_DPS_MULTIPLIER", 1f); } set { SetFloat("FAIRY_DPS_MULTIPLIER", value); } }
    public static float StoreDPSMultiplier { get { return GetFloat("STORE_DPS_MULTIPLIER", 1f); } set { SetFloat("STORE_DPS_MULTIPLIER", value); } }
    public static float StoreDPSPermanentMultiplier { get { return GetFloat("STORE_DPS_PERMANENT_MULTIPLIER", 1f); } set { SetFloat("STORE_DPS_PERMANENT_MULTIPLIER", value); } }
    public static float StoreGoldPermanentMultiplier { get { return GetFloat("STORE_GOLD_PERMANENT_MULTIPLIER", 1f); } set { SetFloat("STORE_GOLD_PERMANENT_MULTIPLIER", value); } }
    public static float StoreRelicsPermanentMultiplier { get { return GetFloat("STORE_RELICS_PERMANENT_MULTIPLIER", 1f); } set { SetFloat("STORE_RELICS_PERMANENT_MULTIPLIER", value); } }
    /// <summary>
    /// This count and the monster count modifier are cleared by Prestige back to 0.
    /// </summary>
    public static int StoreBattlecryPurchasedCount { get { return GetInt("STORE_BATTLECRY_PURCHASED_COUNT"); } set { SetInt("STORE_BATTLECRY_PURCHASED_COUNT", value); } }
    public static int StoreMonsterCountModifier { get { return GetInt("STORE_MONSTER_COUNT_MODIFIER"); } set { SetInt("STORE_MONSTER_COUNT_MODIFIER", value); } }
    /// <summary>
    /// Kept through Prestige together with its remaining time.
    /// </summary>
    public static bool IsGuardianShield { get { return GetBool("IS_GUARDIAN_SHIELD"); } set { SetBool("IS_GUARDIAN_SHIELD", value); } }
    /// <summary>Seconds of guardian shield left.</summary>
    public static int GuardianShieldTime { get { return GetInt("GUARDIAN_SHIELD_TIME"); } set { SetInt("GUARDIAN_SHIELD_TIME", value); } }
    public static bool ResetPowerCoreReward { get { return GetBool("RESET_POWER_CORE_REWARD"); } set { SetBool("RESET_POWER_CORE_REWARD", value); } }
    /// <summary>The daily reward's day to claim next, from 0.</summary>
    public static int DailyRewardIndex { get { return GetInt("DAILY_REWARD_INDEX"); } set { SetInt("DAILY_REWARD_INDEX", value); } }

    #endregion

    #region Times (unix seconds)

    /// <summary>
    /// Stored as an int and reads 0 when never saved.
    /// </summary>
    public static int LastSystemGameTime { get { return GetInt("LAST_SYSTEM_GAME_TIME"); } set { SetInt("LAST_SYSTEM_GAME_TIME", value); } }
    /// <summary>-1 while no server time has been received.</summary>
    public static int LastEffectiveServerGameTime { get { return GetInt("LAST_EFFECTIVE_SERVER_GAME_TIME", -1); } set { SetInt("LAST_EFFECTIVE_SERVER_GAME_TIME", value); } }
    /// <summary>
    /// Reads 0 when never saved.
    /// </summary>
    public static int OfflineTime { get { return GetInt("OFFLINE_TIME"); } set { SetInt("OFFLINE_TIME", value); } }
    /// <summary>-1 when no free artifact upgrade is pending.</summary>
    public static int FreeUpgradeTime { get { return GetInt("FREE_UPGRADE_TIME", -1); } set { SetInt("FREE_UPGRADE_TIME", value); } }
    /// <summary>
    /// Both read 0 when never saved.
    /// </summary>
    public static int LastFreeUpgradeResetTime { get { return GetInt("LAST_FREE_UPGRADE_RESET_TIME"); } set { SetInt("LAST_FREE_UPGRADE_RESET_TIME", value); } }
    public static int LastDailyRewardCollectTime { get { return GetInt("LAST_DAILY_REWARD_COLLECT_TIME"); } set { SetInt("LAST_DAILY_REWARD_COLLECT_TIME", value); } }

    #endregion

    #region Achievement counters

    /// <summary>
    /// Achievement counters are kept through Prestige; only ResetAll or FromDictionary clears them.
    /// </summary>
    public static long TapAllTimes { get { return GetLong("TAP_ALL_TIMES"); } set { SetLong("TAP_ALL_TIMES", value); } }
    public static int KilledMonster { get { return GetInt("KILLED_MONSTER"); } set { SetInt("KILLED_MONSTER", value); } }
    public static int KilledBoss { get { return GetInt("KILLED_BOSS"); } set { SetInt("KILLED_BOSS", value); } }
    public static int KilledChestMonster { get { return GetInt("KILLED_CHEST_MONSTER"); } set { SetInt("KILLED_CHEST_MONSTER", value); } }
    public static int TotalMonstersDefeated { get { return GetInt("TOTAL_MONSTERS_DEFEATED"); } set { SetInt("TOTAL_MONSTERS_DEFEATED", value); } }
    /// <summary>
    /// A double, like MainCurrency, so it takes the same large values.
    /// </summary>
    public static double CollectedGold { get { return GetDouble("COLLECTED_GOLD"); } set { SetDouble("COLLECTED_GOLD", value); } }
    public static int HeroLevelUpTimes { get { return GetInt("HERO_LEVEL_UP_TIMES"); } set { SetInt("HERO_LEVEL_UP_TIMES", value); } }
    public static int CriticalHit { get { return GetInt("CRITICAL_HIT"); } set { SetInt("CRITICAL_HIT", value); } }
    public static int WeakPointHit { get { return GetInt("WEAK_POINT_HIT"); } set { SetInt("WEAK_POINT_HIT", value); } }
    public static long CollectedRelics { get { return GetLong("COLLECTED_RELICS"); } set { SetLong("COLLECTED_RELICS", value); } }
    public static int CastSkills { get { return GetInt("CAST_SKILLS"); } set { SetInt("CAST_SKILLS", value); } }
    public static int RevivedHeroes { get { return GetInt("REVIVED_HEROES"); } set { SetInt("REVIVED_HEROES", value); } }
    public static int SalvagedArtifacts { get { return GetInt("SALVAGED_ARTIFACTS"); } set { SetInt("SALVAGED_ARTIFACTS", value); } }
    public static int GetFairy { get { return GetInt("GET_FAIRY"); } set { SetInt("GET_FAIRY", value); } }

    #endregion

    #region Settings, tutorials and player

    /// <summary>
    /// Settings read as on until the player turns them off, and Prestige keeps them.
    /// </summary>
    public static bool MusicOn { get { return GetBool("MUSIC_ON", true); } set { SetBool("MUSIC_ON", value); } }
    public static bool SfxOn { get { return GetBool("SFX_ON", true); } set { SetBool("SFX_ON", value); } }
    public static bool NotificationOn { get { return GetBool("NOTIFICATION_ON", true); } set { SetBool("NOTIFICATION_ON", value); } }
    public static bool VibrationOn { get { return GetBool("VIBRATION_ON", true); } set { SetBool("VIBRATION_ON", value); } }
    public static bool AutoSaveEnabled { get { return GetBool("AUTO_SAVE_ENABLED", true); } set { SetBool("AUTO_SAVE_ENABLED", value); } }
    /// <summary>
    /// Unlike the settings above, this reads false until it is set.
    /// </summary>
    public static bool GameServiceActive { get { return GetBool("GAME_SERVICE_ACTIVE"); } set { SetBool("GAME_SERVICE_ACTIVE", value); } }
    /// <summary>
    /// Stored as plain text with "English" as the default; nothing here checks it against
    /// LanguageCode.
    /// </summary>
    public static string GameLanguage { get { return Get("GAME_LANGUAGE", "English"); } set { Set("GAME_LANGUAGE", value); } }
    /// <summary>0 not asked, 1 asked later, 2 rated or declined.</summary>
    public static int RatingStatus { get { return GetInt("RATING_STATUS"); } set { SetInt("RATING_STATUS", value); } }
    /// <summary>One '1'/'0' claimed flag each for facebook, instagram, twitter and youtube.</summary>
    public static string SocialReward { get { return Get("SOCIAL_REWARD", "0000"); } set { Set("SOCIAL_REWARD", value); } }
    /// <summary>The last step reached, -1 once finished.</summary>
    public static int GeneralTutorial { get { return GetInt("GENERAL_TUTORIAL"); } set { SetInt("GENERAL_TUTORIAL", value); } }
    /// <summary>
    /// Reads 0 until a step is stored.
    /// </summary>
    public static int TaskTutorial { get { return GetInt("TASK_TUTORIAL"); } set { SetInt("TASK_TUTORIAL", value); } }
    public static bool IsShownHintsFail { get { return GetBool("IS_SHOWN_HINTS_FAIL"); } set { SetBool("IS_SHOWN_HINTS_FAIL", value); } }
    public static bool IsShownHintsOffline { get { return GetBool("IS_SHOWN_HINTS_OFFLINE"); } set { SetBool("IS_SHOWN_HINTS_OFFLINE", value); } }
    public static bool IsValidBirthday { get { return GetBool("IS_VALID_BIRTHDAY"); } set { SetBool("IS_VALID_BIRTHDAY", value); } }
    public static string PlayerBirthday { get { return Get("PLAYER_BIRTHDAY", string.Empty); } set { Set("PLAYER_BIRTHDAY", value); } }
    public static string GeoIpLocationCountryCode { get { return Get("GEO_IP_LOCATION_COUNTRY_CODE", string.Empty); } set { Set("GEO_IP_LOCATION_COUNTRY_CODE", value); } }
    /// <summary>
    /// Empty until a version string is written.
    /// </summary>
    public static string SaveFileVersion { get { return Get("SAVE_FILE_VERSION", string.Empty); } set { Set("SAVE_FILE_VERSION", value); } }
    /// <summary>
    /// These counters read 0 when unsaved and are kept through Prestige.
    /// </summary>
    public static int CheatCount { get { return GetInt("CHEAT_COUNT"); } set { SetInt("CHEAT_COUNT", value); } }
    public static int ObscuredCheatCount { get { return GetInt("OBSCURED_CHEAT_COUNT"); } set { SetInt("OBSCURED_CHEAT_COUNT", value); } }
    public static int InjectionCount { get { return GetInt("INJECTION_COUNT"); } set { SetInt("INJECTION_COUNT", value); } }
    public static int SpeedHackCount { get { return GetInt("SPEED_HACK_COUNT"); } set { SetInt("SPEED_HACK_COUNT", value); } }

    #endregion

    #region Heroes

    /// <summary>
    /// The main hero (0) starts at level 1, the others at 0 (locked). A premium hero bought but not
    /// yet on the field is -1, on the field -2.
    /// </summary>
    public static int GetHeroLevel(int id) { return GetInt("HERO_LEVEL_" + id, id == 0 ? 1 : 0); }
    /// <summary>
    /// Writing any level, including -1 or -2 for a premium hero, lists the key. Prestige deletes it
    /// again only when the value is zero or more.
    /// </summary>
    public static void SetHeroLevel(int id, int level) { SetInt("HERO_LEVEL_" + id, level); }

    /// <summary>
    /// Evolve counts are cleared by Prestige, because "HERO_EVOLVE_" is followed directly by the
    /// id.
    /// </summary>
    public static int GetHeroEvolveCount(int id) { return GetInt("HERO_EVOLVE_" + id); }
    public static void SetHeroEvolveCount(int id, int count) { SetInt("HERO_EVOLVE_" + id, count); }
    /// <summary>Seconds left before a dead hero revives, 0 when alive.</summary>
    public static float GetHeroDeadTime(int id) { return GetFloat("HERO_DEAD_TIME_" + id); }
    /// <summary>
    /// Cleared by Prestige, so every hero starts a run alive.
    /// </summary>
    public static void SetHeroDeadTime(int id, float time) { SetFloat("HERO_DEAD_TIME_" + id, time); }
    /// <summary>
    /// Skin choices are kept through Prestige; 0 when none was chosen.
    /// </summary>
    public static int GetHeroSkinIndex(int id) { return GetInt("HERO_SKIN_INDEX_" + id); }
    public static void SetHeroSkinIndex(int id, int index) { SetInt("HERO_SKIN_INDEX_" + id, index); }
    /// <summary>
    /// The key carries both ids, for example "HERO_SKIN_UNLOCK_2_3" for hero 2 and skin 3.
    /// </summary>
    public static bool GetHeroSkinUnlock(int id, int index) { return GetBool("HERO_SKIN_UNLOCK_" + id + "_" + index); }
    /// <summary>
    /// Writes only true; an unlock is undone only by deleting keys.
    /// </summary>
    public static void SetHeroSkinUnlock(int id, int index) { SetBool("HERO_SKIN_UNLOCK_" + id + "_" + index, true); }
    /// <summary>
    /// No setter in this class writes POWER_CORE_ keys; an absent key reads 0.
    /// </summary>
    public static float GetPowerCoreDamageModifier(int id) { return GetFloat("POWER_CORE_" + id); }
    /// <summary>
    /// Keyed by hero and slot, for example "PASSIVE_SKILL_5_2"; Prestige clears these because a
    /// digit follows the prefix.
    /// </summary>
    public static bool VerifyPassiveSkill(int heroId, int index) { return GetBool("PASSIVE_SKILL_" + heroId + "_" + index); }
    /// <summary>
    /// Writes only true; Prestige clears the flag for the next run.
    /// </summary>
    public static void UnlockPassiveSkill(int heroId, int index) { SetBool("PASSIVE_SKILL_" + heroId + "_" + index, true); }

    #endregion

    #region Artifacts, skills and weapons

    /// <summary>
    /// Artifact levels and orders are kept through Prestige.
    /// </summary>
    public static int GetArtifactLevel(int id) { return GetInt("ARTIFACT_LEVEL_" + id); }
    public static void SetArtifactLevel(int id, int level) { SetInt("ARTIFACT_LEVEL_" + id, level); }
    /// <summary>1-based order of purchase, 0 when not owned.</summary>
    public static int GetArtifactOrder(int id) { return GetInt("ARTIFACT_ORDER_" + id); }
    public static void SetArtifactOrder(int id, int order) { SetInt("ARTIFACT_ORDER_" + id, order); }
    /// <summary>
    /// Active skill levels and cooldowns are both cleared by Prestige.
    /// </summary>
    public static int GetActiveSkillLevel(int id) { return GetInt("ACTIVE_SKILL_LEVEL_" + id); }
    public static void SetActiveSkillLevel(int id, int level) { SetInt("ACTIVE_SKILL_LEVEL_" + id, level); }
    public static int GetActiveSkillCoolDownTime(int id) { return GetInt("ACTIVE_SKILL_COOLDOWN_" + id); }
    public static void SetActiveSkillCoolDownTime(int id, int time) { SetInt("ACTIVE_SKILL_COOLDOWN_" + id, time); }
    /// <summary>
    /// Weapon levels, modifiers and viewed levels are kept through Prestige.
    /// </summary>
    public static int GetWeaponLevel(int id) { return GetInt("WEAPON_LEVEL_" + id); }
    public static void SetWeaponLevel(int id, int level) { SetInt("WEAPON_LEVEL_" + id, level); }
    public static float GetWeaponModifier(int id) { return GetFloat("WEAPON_MODIFIER_" + id); }
    public static void SetWeaponModifier(int id, float modifier) { SetFloat("WEAPON_MODIFIER_" + id, modifier); }
    /// <summary>The weapon level the player has last seen in the list.</summary>
    public static int GetViewWeaponLevel(int id) { return GetInt("VIEW_WEAPON_LEVEL_" + id); }
    public static void SetViewWeaponLevel(int id, int level) { SetInt("VIEW_WEAPON_LEVEL_" + id, level); }

    #endregion

    #region Achievements

    /// <summary>
    /// Achievement keys are kept through Prestige.
    /// </summary>
    public static int GetAchievementLevel(int id) { return GetInt("ACHIEVEMENT_LEVEL_" + id); }
    public static void SetAchievementLevel(int id, int level) { SetInt("ACHIEVEMENT_LEVEL_" + id, level); }
    public static double GetAchievementProgress(int id) { return GetDouble("ACHIEVEMENT_PROGRESS_" + id); }
    public static void SetAchievementProgress(int id, double progress) { SetDouble("ACHIEVEMENT_PROGRESS_" + id, progress); }
    public static bool GetAchievementAcquired(int id) { return GetBool("ACHIEVEMENT_ACQUIRED_" + id); }
    public static void SetAchievementAcquired(int id, bool acquired) { SetBool("ACHIEVEMENT_ACQUIRED_" + id, acquired); }
    /// <summary>True while a report to the game service is still owed.</summary>
    public static bool GetTryPostAchievement(int id) { return GetBool("ACHIEVEMENT_TRY_POST_" + id); }
    public static void SetTryPostAchievement(int id, bool tryPost) { SetBool("ACHIEVEMENT_TRY_POST_" + id, tryPost); }
    public static int GetAchievementRewardLevel(int id) { return GetInt("ACHIEVEMENT_REWARD_LEVEL_" + id); }
    public static void SetAchievementRewardLevel(int id, int level) { SetInt("ACHIEVEMENT_REWARD_LEVEL_" + id, level); }

    #endregion

    #region Store

    /// <summary>How many times a store item was bought, 0 when never.</summary>
    public static int GetPurchaseRecord(int id) { return GetInt("PURCHASE_RECORD_" + id); }
    /// <summary>
    /// Kept through Prestige.
    /// </summary>
    public static void SetPurchaseRecord(int id, int count) { SetInt("PURCHASE_RECORD_" + id, count); }
    /// <summary>The bundle's saved date (DateTime.ToString of the current culture), empty when none.</summary>
    public static string GetBundleTime(int id) { return Get("BUNDLE_TIME_" + id, string.Empty); }
    /// <summary>
    /// Stored exactly as given; nothing here parses it.
    /// </summary>
    public static void SetBundleTime(int id, string time) { Set("BUNDLE_TIME_" + id, time); }
    /// <summary>A bundle has started once it has a saved date.</summary>
    public static bool GetBundleStart(int id) { return !string.IsNullOrEmpty(GetBundleTime(id)); }
    /// <summary>
    /// Stored as an invariant-culture float; this class has no getter for it.
    /// </summary>
    public static void SetBundleCountdown(int id, float seconds) { SetFloat("BUNDLE_COUNTDOWN_" + id, seconds); }
    /// <summary>The part chosen for a customization category, empty when none.</summary>
    public static string GetSelectedCustomization(string category) { return Get("SELECTED_CUSTOMIZATION_" + category, string.Empty); }
    /// <summary>
    /// The category text becomes part of the key, so each category keeps its own entry.
    /// </summary>
    public static void SetSelectedCustomization(string category, string mark) { Set("SELECTED_CUSTOMIZATION_" + category, mark); }

    #endregion
}
