/*
 * Keeps the running game state and the static game tables in one scene component. Each table is
 * parsed lazily from a GameSetting JSON string into a static cache. The instance owns the
 * currencies, the hero objects, and the artifact, passive-skill and customization effect totals.
 * It also caches the multipliers derived from those totals. On Awake, InitDataCenter rebuilds all
 * of this from GameSave, computes every derived number and creates the stage. After that,
 * purchases and upgrades write GameSave and then call UpdateData with a GameProperty, so only the
 * dependent numbers are recomputed. Attack, gold and price methods read those precomputed values
 * and apply them to CurrentEnemy or compare them with the balances.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;
using CalviNor;

/// <summary>
/// One live instance is reached through Instance. The static table caches outlive that instance,
/// while heroes, effect totals, currencies and multipliers belong to it and are rebuilt by
/// InitDataCenter.
/// </summary>
public class DataCenter : GameSaveObject
{
    protected static DataCenter instance;

    /// <summary>
    /// Returns the cached field and falls back to a scene search when the field is null, for
    /// example after Reset cleared it. The search itself returns null if no DataCenter is in the
    /// scene.
    /// </summary>
    public static DataCenter Instance
    {
        get 
        {
            if (instance == null)
                instance = (DataCenter)FindObjectOfType(typeof(DataCenter));
            return instance;
        }
    }

    /// <summary>
    /// Set true only at the end of InitDataCenter. It is static so other code can test it without
    /// going through Instance.
    /// </summary>
    public static bool AllDataReady = false;

    /// <summary>
    /// The static field is set before InitDataCenter so that anything reached during initialisation
    /// through Instance resolves to this object instead of triggering a scene search.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        InitDataCenter();
    }

    /// <summary>
    /// Destroys only this component and clears the static reference. The static table caches are
    /// left in place, so a later instance reuses the parsed tables rather than parsing the JSON
    /// again.
    /// </summary>
    public override void Reset()
    {
        Destroy(this);
        instance = null;
    }

    /// <summary>
    /// The handler is attached only while the component is enabled. On each timer tick it moves the
    /// tap damage gathered since the last tick into UserDPSCounter.
    /// </summary>
    private void OnEnable()
    {
        InGameTimer.ReactionTimeUpdate += UpdateUserDPS;
    }

    private void OnDisable()
    {
        InGameTimer.ReactionTimeUpdate -= UpdateUserDPS;
    }

    /// <summary>
    /// The order matters. Artifacts are restored first because their effects feed every damage and
    /// gold formula. Heroes, including the main hero, must exist before passive skills are replayed
    /// over HeroDic and before the skin restore, since that calls UpdateAllData, which reads vellafen.
    /// The stage is created before ResetArtifactMaxLevel because an artifact update can route to
    /// StageMonster, which calls CurrentStage.UpdateInfo.
    /// </summary>
    public void InitDataCenter()
    {
        RestorePurchasedArtifactData();
        GenerateAllHeroes();
        RestorePurchasedPassiveSkillData();
        RestoreCustomizationEffect();
        UpdateAllData();

        // The wave size depends on StageMonsterModifier and therefore on the artifacts restored
        // above. A saved index at or past it is clamped and the wave is marked as not in progress.
        // Example: saved index 12 with a wave size of 10 becomes 10.
        if (GameSave.EnemyIndex >= EnemyCountInWave)
        {
            GameSave.EnemyIndex = EnemyCountInWave;
            GameSave.IsOnProgress = false;
        }

        InitStage();
        ResetArtifactMaxLevel();
        AllDataReady = true;
        Debug.Log("DataCenter Initialized");
    }

    private void Start()
    {
        // The flag is cleared first, so this branch runs once per time travel.
        if (GameSave.IsTimeTravelling)
        {
            GameSave.IsTimeTravelling = false;
            // The artifact modifier is rounded up to a round number: 2.3 gives round 3. A modifier
            // at or below zero gives a round below 1 and leaves the currency unchanged.
            int round = Mathf.CeilToInt(ArtifactEffect.GoldAfterPrestigeModifier);
            if (round >= 1)
            {
                // The balance is replaced, not added to, with the stage's total monster gold up to
                // that round.
                mainCurrency = CurrentStage.TotalStageMonsterGoldAtRound(round);
            }
        }
    }

    #region Hero

    /// <summary>
    /// Static table, keyed by hero id. Key 0 is the main hero.
    /// </summary>
    private static Dictionary<int, HeroData> heroDataDic;
    /// <summary>
    /// Holds every hero except id 0, which is built separately into vellafen. Ids above
    /// GameSetting.NormalHeroCount mirror the main hero's damage.
    /// </summary>
    private Dictionary<int, Hero> heroDic = new Dictionary<int, Hero>();
    protected int lastHeroId;
    private List<int> heroList;
    private List<int> activeSkillList;
    private MainHero vellafen;

    /// <summary>
    /// OnHeroDPSUpdated carries TotalHeroDPS and OnMainHeroDPSUpdated carries vellafen.Damage.
    /// OnTotalDPSUpdated carries the rolling user tap DPS, and OnHeroSkinChanged carries the hero
    /// id passed to ChangeSkin.
    /// </summary>
    public static event MethodDouble OnHeroDPSUpdated;
    public static event MethodDouble OnMainHeroDPSUpdated;
    public static event MethodDouble OnTotalDPSUpdated;
    public static event MethodInt OnHeroSkinChanged;

    public int LastHeroId { get { return lastHeroId; } }

    /// <summary>
    /// The order is a position in the ascending id list with 0 removed. For table ids {0,1,2,5},
    /// order 2 gives hero 5. An order outside the list throws.
    /// </summary>
    public Hero GetHeroByOrder(int order)
    {
        return HeroDic[HeroList[order]];
    }

    public List<int> HeroList
    {
        get
        {
            if (heroList == null)
            {
                // The list is built once from the table keys. Key 0 is removed because heroDic has
                // no entry for the main hero, so GetHeroByOrder would otherwise throw at order 0.
                heroList = new List<int>(HeroDataDic.Keys);
                heroList.Remove(0);
                heroList.Sort();
            }
            return heroList;
        }
    }

    /// <summary>
    /// Indexes the sorted id list from ActiveSkillList, so order 0 is the skill with the smallest
    /// id.
    /// </summary>
    public ActiveSkillData GetActiveSkillDataByOrder(int order)
    {
        return ActiveSkillDataDic[ActiveSkillList[order]];
    }

    public List<int> ActiveSkillList
    {
        get
        {
            if (activeSkillList == null)
            {
                activeSkillList = new List<int>(ActiveSkillDataDic.Keys);
                activeSkillList.Sort();
            }
            return activeSkillList;
        }
    }

    /// <summary>
    /// Like the other static tables below, this is parsed from its GameSetting JSON string on first
    /// read and then kept for the rest of the process. Here the int keys come straight from the
    /// JSON.
    /// </summary>
    public static Dictionary<int, BingoPrizeData> BingoPrizesDataDic
    {
        get
        {
            if (bingoPrizesDataDic == null)
                bingoPrizesDataDic = JsonConvert.DeserializeObject<Dictionary<int, BingoPrizeData>>(GameSetting.BingoPrizeConfiguration);
            return bingoPrizesDataDic;
        }
    }

    public static Dictionary<int, SkinData> SkinDic
    {
        get
        {
            if (skinDic == null)
                skinDic = JsonConvert.DeserializeObject<Dictionary<int, SkinData>>(GameSetting.SkinConfiguration);
            return skinDic;
        }
    }

    public static Dictionary<string, CustomizationContentData> CustomizationContentDic
    {
        get
        {
            if (customizationContentDic == null)
                customizationContentDic = JsonConvert.DeserializeObject<Dictionary<string, CustomizationContentData>>(GameSetting.CustomizationContentConfiguration);
            return customizationContentDic;
        }
    }

    /// <summary>
    /// Scans every content entry in iteration order and returns the first whose SaveCode matches.
    /// It returns null when none match.
    /// </summary>
    public static CustomizationContentData GetCustomizationBySaveCode(int saveCode)
    {
        foreach (var item in CustomizationContentDic.Values)
        {
            if (item.SaveCode == saveCode)
                return item;
        }
        return null;
    }

    /// <summary>
    /// Groups every content entry as hero id, then Catergory, then a list of Mark values. Duplicate
    /// marks are kept, and list order follows the dictionary's iteration order.
    /// </summary>
    public static Dictionary<int, Dictionary<string, List<string>>> CustomizationContentHelperDic
    {
        get
        {
            if (customizationContentHelperDic == null)
            {
                customizationContentHelperDic = new Dictionary<int, Dictionary<string, List<string>>>();
                foreach (var item in CustomizationContentDic.Values)
                {
                    if (!customizationContentHelperDic.ContainsKey(item.HeroId))
                        customizationContentHelperDic.Add(item.HeroId, new Dictionary<string, List<string>>());
                    if (!customizationContentHelperDic[item.HeroId].ContainsKey(item.Catergory))
                        customizationContentHelperDic[item.HeroId].Add(item.Catergory, new List<string>());
                    customizationContentHelperDic[item.HeroId][item.Catergory].Add(item.Mark);
                }
            }
            return customizationContentHelperDic;
        }
    }

    public static Dictionary<GestureShape, PatternData> PatternDataMapDic
    {
        get
        {
            if (patternDataMapDic == null)
            {
                // The config is keyed by string, but entries are re-keyed by their ShapePattern.
                // When two entries share a shape, the later one in iteration replaces the earlier.
                Dictionary<string, PatternData> patternDataDic = JsonConvert.DeserializeObject<Dictionary<string, PatternData>>(GameSetting.PatternConfiguration);
                patternDataMapDic = new Dictionary<GestureShape, PatternData>();
                foreach (var pattern in patternDataDic.Values)
                {
                    patternDataMapDic[pattern.ShapePattern] = pattern;
                }
            }
            return patternDataMapDic;
        }
    }

    public static Dictionary<int, List<Shape>> PatternMapDic
    {
        get
        {
            // The cache is built on first read; after that GeneratePatternMap replaces it whenever
            // called directly.
            if (patternMapDic == null)
                patternMapDic = GeneratePatternMap();
            return patternMapDic;
        }
    }

    /// <summary>
    /// Assigns the static field as well as returning it, so a direct call rebuilds the cache that
    /// PatternMapDic hands out. Shapes are grouped by PointCount, so every 3-point shape lands in
    /// the list under key 3.
    /// </summary>
    public static Dictionary<int, List<Shape>> GeneratePatternMap()
    {
        Dictionary<string, Shape> patternDic = JsonConvert.DeserializeObject<Dictionary<string, Shape>>(GameSetting.DrawingPatternConfiguration);
        patternMapDic = new Dictionary<int, List<Shape>>();
        foreach (var pattern in patternDic.Values)
        {
            if (!patternMapDic.ContainsKey(pattern.PointCount))
                patternMapDic[pattern.PointCount] = new List<Shape>();

            patternMapDic[pattern.PointCount].Add(pattern);
        }
        return patternMapDic;
    }

    public static Dictionary<int, DailyRewardData> DailyRewardDataDic
    {
        get
        {
            // The JSON keys are strings. ConvertKey yields the int-keyed dictionary that is stored
            // here, and the same pattern is used by the tables that follow.
            if (dailyRewardDataDic == null)
                dailyRewardDataDic = JsonConvert.DeserializeObject<Dictionary<string, DailyRewardData>>(GameSetting.DailyRewardConfiguration).ConvertKey();
            return dailyRewardDataDic;
        }
    }

    public static Dictionary<int, FairyEffectData> FairyDataDic
    {
        get
        {
            if (fairyDataDic == null)
                fairyDataDic = JsonConvert.DeserializeObject<Dictionary<string, FairyEffectData>>(GameSetting.FairyEffectConfiguration).ConvertKey();
            return fairyDataDic;
        }
    }

    public static Dictionary<int, PassiveSkillTypeData> PassiveSkillTypeDataDic
    {
        get
        {
            if (passiveSkillTypeDataDic == null)
                passiveSkillTypeDataDic = JsonConvert.DeserializeObject<Dictionary<string, PassiveSkillTypeData>>(GameSetting.PassiveSkillTypeConfiguration).ConvertKey();
            return passiveSkillTypeDataDic;
        }
    }

    public static Dictionary<int, EnemyData> EnemyDataDic
    {
        get
        {
            if (enemyDataDic == null)
                enemyDataDic = JsonConvert.DeserializeObject<Dictionary<string, EnemyData>>(GameSetting.EnemyConfiguration).ConvertKey();
            return enemyDataDic;
        }
    }

    public static Dictionary<int, ActiveSkillData> ActiveSkillDataDic
    {
        get
        {
            if (activeSkillDataDic == null)
                activeSkillDataDic = JsonConvert.DeserializeObject<Dictionary<string, ActiveSkillData>>(GameSetting.ActiveSkillConfiguration).ConvertKey();
            return activeSkillDataDic;
        }
    }

    public static Dictionary<int, ArtifactData> ArtifactDataDic
    {
        get
        {
            if (artifactDataDic == null)
            {
                artifactDataDic = JsonConvert.DeserializeObject<Dictionary<string, ArtifactData>>(GameSetting.ArtifactsConfiguration).ConvertKey();
                foreach (var item in artifactDataDic.Values)
                {
                    // Each artifact's purchase order is copied from the save on first load.
                    // RestorePurchasedArtifactData sorts by it to replay effects, and
                    // PurchaseArtifact later updates both the save and this cached object.
                    item.PurchaseOrder = GameSave.GetArtifactOrder(item.Id);
                }
            }

            return artifactDataDic;
        }
    }

    public static Dictionary<int, ArtifactRarityData> ArtifactRarityDic
    {
        get
        {
            if (artifactRarityDic == null)
                artifactRarityDic = JsonConvert.DeserializeObject<Dictionary<string, ArtifactRarityData>>(GameSetting.ArtifactsRarityConfiguration).ConvertKey();
            return artifactRarityDic;
        }
    }

    public static Dictionary<int, HeroData> HeroDataDic
    {
        get
        {
            if (heroDataDic == null)
                heroDataDic = JsonConvert.DeserializeObject<Dictionary<string, HeroData>>(GameSetting.HeroConfiguration).ConvertKey();
            return heroDataDic;
        }
    }

    public static Dictionary<int, ShopItemData> ShopItemDic
    {
        get
        {
            if (storeItemDic == null)
                storeItemDic = JsonConvert.DeserializeObject<Dictionary<string, ShopItemData>>(GameSetting.StoreConfiguration).ConvertKey();
            return storeItemDic;
        }
    }

    public static Dictionary<int, CustomizationData> CustomizationDic
    {
        get
        {
            if (customizationDic == null)
                customizationDic = JsonConvert.DeserializeObject<Dictionary<string, CustomizationData>>(GameSetting.CustomizationConfiguration).ConvertKey();
            return customizationDic;
        }
    }

    public static Dictionary<int, CustomizationMenuData> CustomizationMenuDic
    {
        get
        {
            if (customizationMenuDic == null)
                customizationMenuDic = JsonConvert.DeserializeObject<Dictionary<string, CustomizationMenuData>>(GameSetting.CustomizationMenuConfiguration).ConvertKey();
            return customizationMenuDic;
        }
    }

    public static Dictionary<int, Dictionary<string, List<CustomizationData>>> HeroCustomizationListDic
    {
        get
        {
            // Built from CustomizationDic as hero id, then Mark, then a list of CustomizationData.
            // RefreshCustomizationJson clears this cache together with its source.
            if (heroCustomizationListDic == null)
            {
                heroCustomizationListDic = new Dictionary<int, Dictionary<string, List<CustomizationData>>>();
                foreach (var item in CustomizationDic.Values)
                {
                    if (!heroCustomizationListDic.ContainsKey(item.HeroId))
                        heroCustomizationListDic[item.HeroId] = new Dictionary<string, List<CustomizationData>>();

                    if (!heroCustomizationListDic[item.HeroId].ContainsKey(item.Mark))
                        heroCustomizationListDic[item.HeroId][item.Mark] = new List<CustomizationData>();

                    heroCustomizationListDic[item.HeroId][item.Mark].Add(item);

                }
            }

            return heroCustomizationListDic;
        }
    }

    public static List<ShopItemData> IAPDic
    {
        get
        {
            if (iapDic == null)
            {
                iapDic = new List<ShopItemData>();
                foreach (var data in ShopItemDic.Values)
                {
                    // Only real-money items are considered. Because && binds before ||, the next
                    // test passes consumable Normal items, and Skin items whether consumable or
                    // not.
                    if (data.CurrencyType == ShopCurrency.Real)
                    {
                        if (data.IsConsumable && data.IAPType == IAPType.Normal || data.IAPType == IAPType.Skin)
                        {
                            if (data.IAPType != IAPType.Normal)
                            {
                                // A Skin item is listed only if it has never been bought and the
                                // real time is before the promotion end. The check runs once, when
                                // the cache is first built.
                                if (GameSave.GetPurchaseRecord(data.Id) <= 0 && InGameTimer.RealTime < PluginWrapper.Instance.skinPromotionEndDate)
                                {
                                    iapDic.Add(data);
                                }
                            }
                            else
                            {
                                iapDic.Add(data);
                            }
                        }
                    }
                }
            }
            // The sort runs on every read, including reads that return the cached list.
            iapDic.Sort((a, b) => { return a.SortingOrder.CompareTo(b.SortingOrder); });
            return iapDic;
        }
    }

    public static List<ShopItemData> EffectItemDic
    {
        get
        {
            if (effectItemDic == null)
            {
                effectItemDic = new List<ShopItemData>();
                foreach (var data in ShopItemDic.Values)
                {
                    // Items bought with non-real currency pass, as do real-money items that are
                    // non-consumable and of Normal type.
                    if (data.CurrencyType != ShopCurrency.Real ||                        
                        (!data.IsConsumable && data.IAPType == IAPType.Normal))
                    {
                        // Items mapped to a bundle in BundleVsShopItemDic depend on that bundle's
                        // state. Unmapped items are added unconditionally in the else branch.
                        if (BundleVsShopItemDic.ContainsKey(data.Id))
                        {
                            int key = BundleVsShopItemDic[data.Id];
                            // The test is true when the bundle has both started and ended, or when
                            // it has been bought at least once (&& binds before ||).
                            if (GameSave.GetBundleStart(key) &&
                                BundleController.Instance.CheckBundleEnd(key) ||
                                GameSave.GetPurchaseRecord(key) > 0)
                            {
                                // If the linked entry is a SpecialOffer, the item needs a recorded
                                // purchase. Otherwise the item is listed unless its id is
                                // ShopItemData.Id_Nakoruru.
                                if (ShopItemDic.TryGetValue(key, out ShopItemData shopData) &&
                                    shopData.IAPType == IAPType.SpecialOffer)
                                {
                                    if (GameSave.GetPurchaseRecord(key) > 0)
                                    {
                                        effectItemDic.Add(data);
                                    }
                                }
                                else if (data.Id != ShopItemData.Id_Nakoruru)
                                {
                                    effectItemDic.Add(data);
                                }
                            }
                            else if (!GameSave.GetBundleStart(key))
                            {
                                // Before the bundle starts, items mapped to keys 23 or 24 appear
                                // once TotalRound exceeds 10. Key 25 needs TotalRound above 6 and
                                // at least one prestige. A started, unfinished and unbought bundle
                                // hides its item.
                                if ((GameSave.TotalRound > 10 && GameSave.PrestigeTimes >= 0 )&&
                                    (key == 23 || key == 24))
                                {
                                    effectItemDic.Add(data);
                                }
                                else if (GameSave.TotalRound > 6 && GameSave.PrestigeTimes > 0 && key == 25)
                                {
                                    effectItemDic.Add(data);
                                }
                            }

                        }
                        else
                        {
                            effectItemDic.Add(data);
                        }
                    }
                    
                }
                // Unlike IAPDic, this list is sorted once, when the cache is built.
                effectItemDic.Sort((a, b) => { return a.SortingOrder.CompareTo(b.SortingOrder); });
            }
            return effectItemDic;
        }
    }

    /// <summary>
    /// Appends the shop item with this id unless it is already listed, placing it at the end
    /// without re-sorting. Reading EffectItemDic in the inner loop makes sure the list exists. An
    /// id missing from ShopItemDic adds nothing.
    /// </summary>
    public void AddEffectItemDic(int id)
    {
        foreach (var data in ShopItemDic.Values)
        {
            bool exist = false;
            foreach (var itemData in EffectItemDic)
            {
                if (itemData.Id == id)
                {
                    exist = true;
                }
            }
            if (data.Id == id && !exist)
            {
                effectItemDic.Add(data);
            }
        }
    }

    /// <summary>
    /// Clearing the cache makes the next read rebuild the list from the current save and bundle
    /// state.
    /// </summary>
    public static void ResetEffectItemDic()
    {
        effectItemDic = null;
    }

    public static List<ShopItemData> BundleDic
    {
        get
        {
            if (bundleDic == null)
            {
                bundleDic = new List<ShopItemData>();
                foreach (var data in ShopItemDic.Values)
                {
                    // Real-money items whose IAPType is anything other than Normal, sorted by
                    // SortingOrder once at build time.
                    if (data.CurrencyType == ShopCurrency.Real &&
                        data.IAPType != IAPType.Normal)
                    {
                        bundleDic.Add(data);
                    }
                }
                bundleDic.Sort((a, b) => { return a.SortingOrder.CompareTo(b.SortingOrder); });
            }
            return bundleDic;
        }
    }

    public static List<StageData> StageList
    {
        get
        {
            if (stageList == null)
            {
                // The string keys are dropped and the stages are sorted by Id, so list position
                // follows ascending stage id.
                stageList = new List<StageData>(JsonConvert.DeserializeObject<Dictionary<string, StageData>>(GameSetting.StageConfiguration).Values);
                stageList.Sort((x, y) => { return x.Id.CompareTo(y.Id); });
            }
            return stageList;
        }
    }

    public static Dictionary<int, AchievementData> AchievementsList
    {
        get
        {
            if (achievementDataDic == null)
            {
                achievementDataDic = JsonConvert.DeserializeObject<Dictionary<string, AchievementData>>(GameSetting.AchievementsConfiguration).ConvertKey();
            }
            return achievementDataDic;
        }
    }

    public static Dictionary<int, TaskData> TaskDic
    {
        get
        {
            if (taskDic == null)
            {
                taskDic = JsonConvert.DeserializeObject<Dictionary<string, TaskData>>(GameSetting.TaskConfiguration).ConvertKey();
            }
            return taskDic;
        }
    }

    public static Dictionary<int, TaskStep> TaskStepDic
    {
        get
        {
            if (taskStepDic == null)
            {
                taskStepDic = JsonConvert.DeserializeObject<Dictionary<string, TaskStep>>(GameSetting.TaskStepConfiguration).ConvertKey();
            }
            return taskStepDic;
        }
    }

    public static Dictionary<int, WeaponData> WeaponDataDic
    {
        get
        {
            if (weaponDataDic == null)
            {
                weaponDataDic = JsonConvert.DeserializeObject<Dictionary<string, WeaponData>>(GameSetting.WeaponConfiguration).ConvertKey();
            }
            return weaponDataDic;
        }
    }

    private static Dictionary<int, BingoPrizeData> bingoPrizesDataDic;
    private static Dictionary<int, AchievementData> achievementDataDic;
    private static Dictionary<int, ArtifactData> artifactDataDic;
    private static Dictionary<int, ArtifactRarityData> artifactRarityDic;
    private static Dictionary<int, ActiveSkillData> activeSkillDataDic;
    private static Dictionary<int, PassiveSkillTypeData> passiveSkillTypeDataDic;
    private static Dictionary<int, EnemyData> enemyDataDic;
    private static Dictionary<int, FairyEffectData> fairyDataDic;
    private static Dictionary<int, ShopItemData> storeItemDic;
    private List<int> artifactsList = new List<int>();
    private static List<ShopItemData> iapDic;
    private static List<ShopItemData> effectItemDic;
    private static List<ShopItemData> bundleDic;
    private static Dictionary<int, TaskData> taskDic;
    private static Dictionary<int, TaskStep> taskStepDic;
    private static Dictionary<int, WeaponData> weaponDataDic;
    private static List<StageData> stageList;
    private static Dictionary<int, DailyRewardData> dailyRewardDataDic;
    private static Dictionary<int, List<Shape>> patternMapDic;
    private static Dictionary<GestureShape, PatternData> patternDataMapDic;
    private static Dictionary<int, CustomizationData> customizationDic;
    private static Dictionary<int, CustomizationMenuData> customizationMenuDic;
    private static Dictionary<string, CustomizationContentData> customizationContentDic;
    private static Dictionary<int, SkinData> skinDic;
    private static Dictionary<int, Dictionary<string, List<string>>> customizationContentHelperDic;
    private static Dictionary<int, Dictionary<string, List<CustomizationData>>> heroCustomizationListDic;

    /// <summary>
    /// Clears only the customization table and the per-hero grouping built from it, so both are
    /// parsed again on next read. The content, menu and skin tables stay cached.
    /// </summary>
    public static void RefreshCustomizationJson()
    {
        customizationDic = null;
        heroCustomizationListDic = null;
    }

    #endregion Hero

    #region Currency
    /// <summary>
    /// Maps a shop item id (key) to a bundle shop id (value) for EffectItemDic. For example, item 9
    /// is gated by bundle 25's start, end and purchase record.
    /// </summary>
    public static Dictionary<int, int> BundleVsShopItemDic = new Dictionary<int, int>()
    {
        {9 , 25},
        {10, 24},
        {11, 26},
        {19, 23}
    };

    public static List<int> PremiumCharacterShopIdList = new List<int>()
    {
        ShopItemData.Id_Nakoruru,
    };


    public static Dictionary<string, string> ProductLocalPriceList = new Dictionary<string, string>();
    public static Dictionary<string, double> ProductLocalPriceValueList = new Dictionary<string, double>();
    public static Dictionary<string, string> ProductLocalPriceCurrencyList = new Dictionary<string, string>();

    /// <summary>
    /// The balances are held in ObscuredTypes wrappers from the anti-cheat library. They convert
    /// implicitly to and from the plain types the properties expose, and Load and Save copy them to
    /// and from GameSave.
    /// </summary>
    private ObscuredDouble mainCurrency = 0;
    private ObscuredLong premiumCurrency = 0;
    private ObscuredLong relics = 0;
    private ObscuredLong tournamentPoint = 0;
    private ObscuredInt weaponPoint = 0;
    private ObscuredInt timeTravelPotion = 0;

    public double MainCurrency { get { return mainCurrency; } }
    public long PremiumCurrency { get { return premiumCurrency; } }
    public long Relics { get { return relics; } }
    public long TournamentPoint { get { return tournamentPoint; } }
    public int WeaponPoint { get { return weaponPoint; } }
    public int TimeTravelPotion { get { return timeTravelPotion; } }

    public void GainMainCurrency(double amount)
    {
        // The amount is rounded up before it is added: 2.1 adds 3, and -2.5 adds -2.
        mainCurrency = mainCurrency + System.Math.Ceiling(amount);
    }

    public void GainPremiumCurrency(long amount)
    {
        // The amount is added unchanged, so a negative value spends. The same holds for the other
        // Gain methods below.
        premiumCurrency = premiumCurrency + amount;
    }

    public void GainRelics(long amount)
    {
        relics = relics + amount;
    }

    public void GainTournamentPoint(long amount)
    {
        tournamentPoint = tournamentPoint + amount;
    }

    public void GainWeaponPoint(int amount)
    {
        weaponPoint = weaponPoint + amount;
    }

    public void GainTimeTravelPotion(int amount)
    {
        timeTravelPotion = timeTravelPotion + amount;
    }

    #endregion Currency

    public double TotalHeroDPS { get; private set; }   // Precalculate the DPS from all valid Heroes
    public double TotalHeroBossDPS { get; private set; }  // Predalculate the DPS for Boss

    #region Monster

    public int EnemyCountInWave
    {
        get
        {
            // StageMonsterModifier is an integer, so the rounding changes nothing. Example: a base
            // of 10 with a modifier of -3 gives 7, unless GameSetting.MinimumMonster is higher.
            return Mathf.Max(GameSetting.MinimumMonster, GameSetting.EnemyCountInWave + Mathf.CeilToInt(StageMonsterModifier));
        }
    }

    #endregion Monster

    public MainHero Vellafen { get { return vellafen; } }

    public Dictionary<int, Hero> HeroDic { get { return heroDic; } }

    // Main Hero Attack Method
    public double GetTapDamage()
    {
        // Boss fights use the main hero's boss damage. Any other enemy, or a null enemy, uses the
        // normal damage.
        if (CurrentEnemy != null && CurrentEnemy.Type == EnemyType.Boss)
        {
            return vellafen.BossDamage;
        }
        else
        {
            return vellafen.Damage;
        }
    }

    public double GetWeakPointDamage()
    {
        return Vellafen.WeakPointDamage;
    }

    // Get Critical Attack Modifier
    public float GetCriticalModifier()
    {
        // The roll is uniform on 0 to 1. With criticalChance 0.1, about one call in ten returns
        // criticalDamageModifier and the rest return 1.
        if (UnityEngine.Random.Range(0f, 1f) <= criticalChance)
            return criticalDamageModifier;
        else
            return 1f;
    }

    // Randomly Let a hero die
    // Return the died heroId or -1 if no hero can die
    public int RandomHeroDie(float modifier = 0f)
    {
        Hero hero = GetRandomAliveHero();
        if (hero != null)
        {
            // The revive time is the hero's base time scaled down by modifier and by the artifact
            // modifier. Example: base 60, modifier 0.25 and ReviveTimeModifier -0.2 give 60 × 0.75
            // × 0.8 = 36.
            hero.Die(GameSetting.GetReviveTime(hero.Id) * (1f - modifier) * (1f + ArtifactEffect.ReviveTimeModifier));
            return hero.Id;
        }

        return -1;
    }

    // Gets the reference of a random hero
    // Return the reference or null if there is no hero
    public Hero GetRandomAliveHero()
    {
        List<int> idPool = new List<int>();
        foreach (var item in HeroDic)
        {
            // Only living heroes with ids up to NormalHeroCount can be picked, so the heroes that
            // mirror the main hero never die here.
            if (item.Value.IsAlive && item.Value.Id <= GameSetting.NormalHeroCount)
            {
                idPool.Add(item.Key);
            }
        }

        if (idPool.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so the index always falls inside
            // the pool.
            return HeroDic[idPool[UnityEngine.Random.Range(0, idPool.Count)]];
        }

        return null;
    }

    // Returns the hero which is activate unique skill
    public Hero GetUniqueSkillHero()
    {
        // The activation chance is rolled first, so most calls end here. Example: chance 0.15 with
        // a roll of 0.4 returns null.
        if (UnityEngine.Random.Range(0f, 1f) > GetUniqueSkillActivateChance())
        {
            return null;
        }

        List<Hero> aliveHeroPool = new List<Hero>();
        foreach (var item in HeroDic)
        {
            if (item.Value.IsAlive)
            {
                aliveHeroPool.Add(item.Value);
            }
        }

        // Unlike GetRandomAliveHero, every living hero is a candidate, including mirror heroes.
        // Each candidate is weighted by its saved weapon level.
        var weightPool = aliveHeroPool.ConvertAll((hero) => { return (float)GameSave.GetWeaponLevel(hero.Id); });
        var result = Calculation.GetRandomObjectInSet(aliveHeroPool, weightPool);
        return result;
    }

    public void ExecuteUniqueSkill()
    {
        Hero hero = IsUniqueSkill();
        if (hero != null)
        {
            hero.UniqueSkillAttack();
        }
    }

    public double GetUniqueSkillDamage(int heroId)
    {
        Hero hero;
        if (HeroDic.TryGetValue(heroId, out hero) && hero.IsAlive)
        {
            // The damage comes from TotalHeroDPS, not from the chosen hero, so every living hero
            // yields the same value. A dead hero or an unknown id gives 0.
            return TotalHeroDPS * (1f + AllDamageMultiplier) * (1f + artifactEffect.TapDamageModifier) * (1f + CriticalDamageModifier) * GameSetting.uniqueSkillDamageModifier;
        }
        return 0d;
    }

    public Hero IsUniqueSkill()
    {
        // While a unique-skill animation is running no new hero is chosen, so a second unique
        // attack cannot start on top of it.
        if (!HeroAnimationHandler.UniqueSkillExecuting)
        {
            return GetUniqueSkillHero();
        }
        return null;
    }

    /// <summary>
    /// Holds per-hero snapshots written by SetDeadData. GetDeadDataDiffence compares them against
    /// the current values.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, DeadDataSet> DeadDataDic = new System.Collections.Generic.Dictionary<int, DeadDataSet>();

    // Revive a hero
    public void ReviveHero(int heroId)
    {
        // The hero must exist in HeroDic. Only the animation side is told to revive here.
        HeroDic[heroId].HeroAnimation.Revive();
    }

    #region Artifact

    public List<int> ArtifactsList { get { return artifactsList; } }
    /// <summary>
    /// The total artifact count minus the owned ones. At 0, PurchaseArtifact finds an empty pool
    /// and returns null.
    /// </summary>
    public int AvailableArtifactCount { get { return ArtifactDataDic.Count - artifactsList.Count; } }

    #endregion Artifact

    #region Hero

    public double GetHeroDamage(int id)
    {
        // Reads heroDic directly, so an unknown id throws. CurrentEnemy starts as a new Enemy, so
        // it is non-null here.
        if (CurrentEnemy.Type == EnemyType.Boss)
            return heroDic[id].BossDamage;
        else
            return heroDic[id].Damage;
    }

    #endregion Hero

    public float GetActiveSkillCoolDownModifier(int id)
    {
        // The artifact effects give per-skill modifiers. UpdateActiveSkillData multiplies the base
        // duration and cooldown by one plus these.
        return artifactEffect.GetActiveSkillCoolDownModifiers(id);
    }

    public float GetActiveSkillDurationModifier(int id)
    {
        return artifactEffect.GetActiveSkillDurationModifiers(id);
    }

    public FairyEffectData GetRandomFairyData()
    {
        List<ProbabilitySet> pool = new List<ProbabilitySet>();
        foreach (var item in FairyDataDic)
        {
            //additional rules here
            if (item.Key == 6)//rain
            {
                // This fairy is dropped while the current round is more than 250 below the highest
                // round reached. Example: highest 1000 and current 700 skips it.
                int currentStageRound = Instance.CurrentStage.CurrentRound;
                int highestRound = GameSave.HighestRound;
                {
                    if (currentStageRound < highestRound - 250)
                        continue;
                }
            }
            else if (item.Key == 5) //x5 dps
            {
                // This fairy is left out of the pool while the saved fairy DPS multiplier exceeds
                // 5.
                float fairyDPSMultiplier = GameSave.FairyDPSMultiplier;
                if (fairyDPSMultiplier > 5)
                    continue;
            }


            // Video-priced fairies are hidden before round 20 on a first run, that is with no
            // prestige yet.
            if (item.Value.Price.Equals("Video") && Instance.CurrentStage.CurrentRound < 20 && GameSave.PrestigeTimes == 0)
            {
                continue;
            }
            // A fairy joins the pool if it is free or a video is available, and only if its effect
            // is not already running in ActiveEffectController.
            if ((item.Value.Price.Equals("Free")) || (PluginWrapper.Instance.CheckVideoAvailability()))
            {
                if (!ActiveEffectController.Instance.ActiveEffectTimer.ContainsKey(item.Value.ExecuteEffectId))
                    pool.Add(item.Value);
            }
        }

        // The pool is weighted through ProbabilitySet and the chosen id is looked up again in
        // FairyDataDic.
        return FairyDataDic[Calculation.GetRandomIdInSet(pool)];
    }

    public int GetStorePrice(int id)
    {
        // An unknown id throws here. CheckShopItemPrice checks the id before calling this.
        ShopItemData iapItem = ShopItemDic[id];

        int price = 0;
        switch (id)
        {
            case ShopItemData.Id_KillAllMonster:
                price = Instance.GetInstantlyDefeatEnemyPrice(iapItem.Price);
                break;
            case ShopItemData.Id_ReduceActiveSkillCD:
                price = Instance.GetSkillCoolDownPrice();
                break;
            case ShopItemData.Id_UpActiveSkillEffect:
                price = Instance.GetSkillDoubleTimePrice();
                break;
            case ShopItemData.Id_RuneSpot:
                price = Instance.GetFakeTimeTravelPrice();
                break;
            case ShopItemData.Id_DPS_Leaderboard:
                // The price grows geometrically with each purchase. Example: Price 10, ExtraValue
                // 1.5 and two earlier purchases give ceil(22.5) = 23.
                price = Mathf.CeilToInt(iapItem.Price * Mathf.Pow(iapItem.ExtraValue, GameSave.StoreBattlecryPurchasedCount));
                break;
            default:
                price = iapItem.Price;
                break;
        }

        return price;
    }

    public int GetInstantlyDefeatEnemyPrice(int initValue)
    {
        var round = CurrentStage.CurrentRound;
        // The surcharge starts after round 2000 and adds 1 per 10 rounds. Round 2500 adds 50;
        // round 1500 gives a negative term that is clamped to 0, leaving initValue.
        return Math.Max(0, (round - 2000) / 10) + initValue;
    }

    public int GetSkillCoolDownPrice()
    {
        float remaindingDuration = 0f;
        foreach (var item in ActiveEffectController.Instance.CoolDownTimer.Values)
            remaindingDuration += item.RemainTime;
        if (remaindingDuration <= 0)
            return 0;
        else
            return Mathf.Max(1, Mathf.CeilToInt(50 * Mathf.Log10(remaindingDuration / 60f)));
    }

    public int GetSkillDoubleTimePrice()
    {
        float activateTime = 0f;
        foreach (var item in ActiveEffectController.Instance.ActiveEffectTimer.Values)
            activateTime += item.RemainTime;
        if (activateTime <= 0)
            return 0;
        else
            return Mathf.Max(1, Mathf.CeilToInt(2 * Mathf.Pow(4, Mathf.Log10(activateTime))));
    }

    public int GetFakeTimeTravelPrice()
    {
        // The price is linear in the current round. Round 100 gives ceil(75 + 100) = 175.
        return Mathf.CeilToInt(CurrentStage.CurrentRound * 0.75f + 100);
    }

    public float GetUniqueSkillActivateChance()
    {
        // The chance is 10% plus one percentage point per weapon collection level. Level 5 gives
        // 0.15.
        return 0.01f * (10 + GameSave.WeaponCollectionLevel);
    }

    #region DynamicData

    /// <summary>
    /// These values are set by timed effects. Their property setters below trigger the matching
    /// UpdateData, so the cached damage and gold numbers follow.
    /// </summary>
    private float activeTapDamageModifier;
    private float activeWeakPointDamageModifier;
    private float activeGoldDropModifier;
    private float dailyBoostGoldDropModifier;
    private float activeForceMonsterGoldPrecentage;
    private float gestureDPSModifier;

    /// <summary>
    /// These aggregate effect totals are rebuilt from scratch by RestorePurchasedArtifactData,
    /// RestorePurchasedPassiveSkillData and RestoreCustomizationEffect.
    /// </summary>
    private ArtifactDynamicData artifactEffect;
    private PassiveSkillDynamicData passiveSkillEffect;
    private CustomizationDynamicData customizationEffect;
    private Dictionary<int, ActiveSkill> activeSkillDynamicData = new Dictionary<int, ActiveSkill>();

    /// <summary>
    /// Cached results of the Update* methods at the end of the class. Attack, chest and gold code
    /// reads these instead of recomputing.
    /// </summary>
    private float criticalDamageModifier;
    private float criticalChance;
    private float monsterGoldMultiplier;
    private float bossGoldMultiplier;
    private float treasureGoldMultiplier;
    private float treasureChance;

    /// <summary>
    /// A single Enemy object is reused. GenerateEnemy calls SetEnemy on it rather than creating a
    /// new one.
    /// </summary>
    public Enemy currentEnemy = new Enemy();
    private Stage currentStage;
    private double totalUserDPS;
    /// <summary>
    /// Each timer tick adds one entry to this counter, which is constructed with 5. CurrentTotalDPS
    /// and OnTotalDPSUpdated read its Sum.
    /// </summary>
    public DPSCounter UserDPSCounter = new DPSCounter(5);

    /// <summary>
    /// Assigning any of these setters recomputes the dependent property.
    /// ActiveForceMonsterGoldPrecentage is an exception: it is only read directly in
    /// TapAttackEnemy, so its setter recomputes nothing.
    /// </summary>
    public float ActiveTapDamageModifier { set { activeTapDamageModifier = value; UpdateData(GameProperty.TapDamage); } get { return activeTapDamageModifier; } }
    public float ActiveWeakPointDamageModifier { set { activeWeakPointDamageModifier = value; UpdateData(GameProperty.WeakPointDamage); } get { return activeWeakPointDamageModifier; } }
    public float ActiveGoldDropModifier { set { activeGoldDropModifier = value; UpdateData(GameProperty.GoldAmount); } get { return activeGoldDropModifier; } }
    public float DailyBoostGoldDropModifier { set { dailyBoostGoldDropModifier = value; UpdateData(GameProperty.GoldAmount); } get { return dailyBoostGoldDropModifier; } }
    public float ActiveForceMonsterGoldPrecentage { set { activeForceMonsterGoldPrecentage = value; } get { return activeForceMonsterGoldPrecentage; } }
    public bool ActiveForceWeakPoint { set; get; }
    public bool ActiveForceMonsterGoldPerTap { set; get; }
    public float GestureDPSModifier { set { gestureDPSModifier = value; UpdateData(GameProperty.AllDamage); } get { return gestureDPSModifier; } }
    public ArtifactDynamicData ArtifactEffect { get { return artifactEffect; } }
    public PassiveSkillDynamicData PassiveSkillEffect { get { return passiveSkillEffect; } }
    public CustomizationDynamicData CustomizationEffect { get { return customizationEffect; } }
    public Dictionary<int, ActiveSkill> ActiveSkillDynamicData { get { return activeSkillDynamicData; } }
    public float TreasureGoldMultiplier { get { return treasureGoldMultiplier; } }
    public float BossGoldMultiplier { get { return bossGoldMultiplier; } }
    public float MonsterGoldMultiplier { get { return monsterGoldMultiplier; } }
    public float CriticalDamageModifier { get { return criticalDamageModifier; } }
    public float CriticalChance { get { return criticalChance; } }
    public float TreasureChance { get { return treasureChance; } }

    // Customization Effect

    [HideInInspector]
    public int HighestHeroId;

    /// <summary>
    /// This must run after GenerateAllHeroes, because ChangeSkin ends in UpdateAllData, which needs
    /// vellafen.
    /// </summary>
    private void RestoreCustomizationEffect()
    {
        customizationEffect = new CustomizationDynamicData();        
        // The skin restore is done for hero 0 with its saved skin index. ChangeSkin also replays
        // the owned costume parts into the new totals.
        ChangeSkin(0, GameSave.GetHeroSkinIndex(0));
    }

    public void PurchaseCustomizationPart(CustomizationContentData data)
    {
        // The part's effect is stacked on the running totals and the affected property is
        // recomputed. VellafenCustomization, which ChangeSkin and Save use, is not changed here.
        CustomizationEffect.ExecuteEffect(data);
        UpdateData(data.Effect);
    }

    public void UpdateHeroRelatedData(int heroId)
    {
        // All passive effects are rebuilt from the save first. After that, TotalDPS and each
        // distinct property touched by this hero's owned skills is recomputed once.
        RestorePurchasedPassiveSkillData();
        var heroData = HeroDic[heroId];
        var effectList = new List<GameProperty>();
        UpdateData(GameProperty.TotalDPS);
        effectList.Add(GameProperty.TotalDPS);
        for (int i = 0; i < heroData.OwnedSkill.Count; i++)
        {
            GameProperty effect = PassiveSkillTypeDataDic[heroData.OwnedSkill[i]].AffectedProperty;
            // The list starts with TotalDPS, so a skill affecting TotalDPS does not trigger a
            // second pass, and repeated properties are skipped.
            if (!effectList.Contains(effect))
            {
                effectList.Add(effect);
                UpdateData(effect, heroId);
            }
        }
    }

    private void UpdateAllActiveSkillData()
    {
        for (int i = 0; i < ActiveSkillList.Count; i++)
            UpdateActiveSkillData(ActiveSkillList[i]);
    }

    private void UpdateActiveSkillData(int id)
    {
        ActiveSkillData data = ActiveSkillDataDic[id];
        int level = GameSave.GetActiveSkillLevel(data.Id);
        // Cost is ceil(InitCost × CostModifier^level) and value is InitValue + (level - 1) ×
        // Power. Example: InitCost 100, CostModifier 1.1 and level 2 cost 121. InitValue 5, Power
        // 2 and level 3 give 9.
        activeSkillDynamicData[id] = new ActiveSkill(data.Id, level, Math.Ceiling(data.InitCost * Math.Pow(data.CostModifier, level)), data.InitValue + (level - 1) * data.Power, data.EffectPeroid * (1f + GetActiveSkillDurationModifier(id)), data.CoolDownDuration * (1f + GetActiveSkillCoolDownModifier(id)), data.UnLockLevel);
    }

    public ActiveSkill GetActiveSkillAtLevel(int id, int level)
    {
        ActiveSkillData data = ActiveSkillDataDic[id];
        // Uses the same formulas as UpdateActiveSkillData for any level, without storing the
        // result in activeSkillDynamicData.
        return new ActiveSkill(data.Id, level, Math.Ceiling(data.InitCost * Math.Pow(data.CostModifier, level)), data.InitValue + (level - 1) * data.Power, data.EffectPeroid * (1f + GetActiveSkillDurationModifier(id)), data.CoolDownDuration * (1f + GetActiveSkillCoolDownModifier(id)), data.UnLockLevel);
    }

    private void RestorePurchasedArtifactData()
    {
        artifactEffect = new ArtifactDynamicData();
        List<ArtifactData> artifactArray = new List<ArtifactData>(ArtifactDataDic.Values);
        // Effects are replayed in the order the artifacts were bought, as saved in PurchaseOrder.
        // This order also fills artifactsList in purchase order.
        artifactArray.Sort((x, y) => { return x.PurchaseOrder.CompareTo(y.PurchaseOrder); });
        foreach (var item in artifactArray)
        {
            UpdateArtifact(item);
        }
        ArtifactEffect.Refresh();

        // A count of -1 marks a save that has never recorded one. It is seeded from the number of
        // artifacts actually owned.
        if (GameSave.ArtifactPurchasedCount == -1)
        {
            GameSave.ArtifactPurchasedCount = artifactsList.Count;
        }
    }

    private void ResetArtifactMaxLevel()
    {
        // Only the ReviveTime artifact is checked. When its saved level exceeds MaxLv, the surplus
        // relics are returned and the level is capped.
        var artifactData = ArtifactDataDic[(int)ArtifactID.ReviveTime];
        if (GameSave.GetArtifactLevel(artifactData.Id) > artifactData.MaxLv)
        {
            // get back
            long getBack = GetRelicsBackFromArtifact(artifactData.Id);
            long costToMaxLevel = 0;
            // This sums the prices of levels 1 to MaxLv - 1. With MaxLv 3, that is the prices at
            // levels 1 and 2. The refund is the full return value minus the cost of reaching the
            // cap.
            for (int i = 1; i < artifactData.MaxLv; i++)
            {
                costToMaxLevel += GameSetting.GetArtifactUpgradePrice(i, artifactData.CostCoX, artifactData.CostCoY);
            }
            SceneInstance<ActionController>.Instance.GainRelics(getBack - costToMaxLevel);
            UpgradeArtifact(artifactData.Id, artifactData.MaxLv);
        }
    }

    /// <summary>
    /// Looks up the table entry by id, so an unknown id throws.
    /// </summary>
    private void UpdateArtifact(int id)
    {
        UpdateArtifact(ArtifactDataDic[id]);
    }

    private void UpdateArtifact(ArtifactData data)
    {
        var id = data.Id;
        int level = GameSave.GetArtifactLevel(id);
        // Level 0 means not owned, so nothing is added. A repeated call for an owned artifact does
        // not add a duplicate id to artifactsList.
        if (level > 0)
        {
            if (!artifactsList.Contains(id))
            {
                artifactsList.Add(id);
            }

            artifactEffect.UpdateArtifactEffect(data, level);
        }
    }

    private void RestorePurchasedPassiveSkillData()
    {
        // A fresh effect object is created so that replaying the skills does not stack on old
        // values.
        passiveSkillEffect = new PassiveSkillDynamicData();
        foreach (var item in HeroDic)
        {
            if (item.Value.IsAvaliable)
            {
                // Each available hero's OwnedSkill list is rebuilt from the save flags.
                // Unavailable heroes keep whatever list they already had.
                HeroDic[item.Key].OwnedSkill = new List<int>();
                for (int i = 0; i < item.Value.Data.Skills.Count; i++)
                {
                    if (GameSave.VerifyPassiveSkill(item.Key, i))
                    {
                        HeroDic[item.Key].OwnedSkill.Add(item.Value.Data.Skills[i]);
                        // Dead heroes still own their skills, but their effects are not added
                        // until a later rebuild while they are alive.
                        ExecutePassiveSkill(item.Key, item.Value.Data.Skills[i], i, item.Value.IsAlive);
                    }
                }
            }
        }
    }

    private void ExecutePassiveSkill(int heroId, int skillId, int skillIndex, bool isAlive)
    {
        // The effect applies only for a known skill type and a living hero. Its strength comes
        // from the hero table's SkillValues at the same index as the skill.
        if (PassiveSkillTypeDataDic.TryGetValue(skillId, out PassiveSkillTypeData data) && isAlive)
        {
            float baseValue = HeroDataDic[heroId].SkillValues[skillIndex];
            passiveSkillEffect.ExecutePassiveEffect(data, heroId, baseValue);
        }
    }

    private void UpdateDataByArtifact(GameProperty type, int affectedId)
    {
        // AllDamage is recomputed after every artifact change, because AllDamageMultiplier and the
        // hero and tap damage depend on the artifact totals.
        UpdateData(type, affectedId);
        UpdateData(GameProperty.AllDamage);
    }

    /// <summary>
    /// vellafen is updated before UpdatePurchasedHeroInfo because heroes with ids above 20 copy the
    /// main hero's damage values. The main hero also adds a share of TotalHeroDPS, so the total is
    /// refreshed before it.
    /// </summary>
    public void UpdateAllData()
    {
        UpdateCriticalDamageModifier();
        UpdateCriticalChance();
        UpdateMonsterGoldModifier();
        UpdateBossGoldModifier();
        UpdateChestChance();
        UpdateChestGoldModifier();
        UpdateAllActiveSkillData();
        UpdateTotalHeroDPS();
        UpdateMainHeroInfo();
        UpdatePurchasedHeroInfo();
    }

    public void UpdateData(GameProperty type)
    {
        // The id -1 is passed, so property types whose case indexes HeroDic or the active skills
        // by id need the two-argument form.
        UpdateData(type, -1);
    }

    private void UpdateData(GameProperty type, int id)
    {
        switch (type)
        {
            case GameProperty.TapDamage:
                UpdateMainHeroInfo();
                break;
            case GameProperty.HeroDamage:
                // The hero's own numbers come first, then the total, then the main hero, whose tap
                // damage includes a share of TotalHeroDPS.
                UpdateHeroInfo(HeroDic[id]);
                UpdateTotalHeroDPS();
                UpdateMainHeroInfo();                
                break;
            case GameProperty.HeroesDamage:
            case GameProperty.AllDamage:
            case GameProperty.TotalDPS:
                UpdateMainHeroInfo();
                UpdatePurchasedHeroInfo();
                UpdateTotalHeroDPS();
                break;
            case GameProperty.DamageOnBoss:
                UpdateMainHeroInfo();
                UpdatePurchasedHeroInfo();
                break;
            case GameProperty.WeakPoint:
            case GameProperty.WeakPointDamage:
                UpdateMainHeroInfo();
                break;
            case GameProperty.CriticalDamage:
                UpdateCriticalDamageModifier();
                break;
            case GameProperty.CriticalChance:
                UpdateCriticalChance();
                break;
            case GameProperty.GoldAmount:
                UpdateMonsterGoldModifier();
                break;
            case GameProperty.BossGoldAmount:
                UpdateBossGoldModifier();
                break;
            case GameProperty.ChestGoldAmount:
                UpdateChestGoldModifier();
                break;
            case GameProperty.ChestChance:
                UpdateChestChance();
                break;
            case GameProperty.ActiveSkill:
                UpdateActiveSkillData(id);
                break;
            case GameProperty.StageMonster:
            case GameProperty.BossLife:
                // The stage recomputes its enemy numbers and the stage bar is redrawn to match.
                CurrentStage.UpdateInfo();
                SceneInstance<MainUIController>.Instance.UpdateStageBar();
                break;
            case GameProperty.UpgradeCost:
                // Upgrade prices live on the hero objects, so refreshing every hero's info covers
                // them.
                UpdatePurchasedHeroInfo();
                break;
            default:
                break;
        }
    }

    #endregion DynamicData


    #region Stage

    public Enemy CurrentEnemy { get { return currentEnemy; } }

    public Stage CurrentStage { get { return currentStage; } }

    public double CurrentHeroDamage
    {
        get
        {
            // Boss stages use the boss DPS. A null stage falls back to the normal DPS.
            return currentStage != null && currentStage.IsBoss ? TotalHeroBossDPS : TotalHeroDPS;
        }
    }

    /// <summary>
    /// Adds the current hero DPS to the rolling user tap DPS.
    /// </summary>
    public double CurrentTotalDPS { get { return CurrentHeroDamage + UserDPSCounter.Sum; } }

    /// <summary>
    /// The base boss time is scaled by the artifact modifier. A base of 30 with a modifier of 0.5
    /// gives 45.
    /// </summary>
    public float BossTime { get { return GameSetting.BaseBossTime * (1f + artifactEffect.BossTimeModifier); } }

    private void UpdateUserDPS()
    {
        // The accumulator is reset after each push, so every counter entry holds only the damage
        // since the previous tick.
        UserDPSCounter.Add(totalUserDPS);
        totalUserDPS = 0;

        if (OnTotalDPSUpdated != null)
            OnTotalDPSUpdated(UserDPSCounter.Sum);
    }

    public void QuitBoss()
    {
        // Only a boss that is not yet dead counts. The enemy index jumps to the end of the wave
        // and progress is cleared.
        if ((CurrentEnemy.Type == EnemyType.Boss) && CurrentEnemy.Status != EnemyStatus.Dead)
        {
            currentStage.CurrentIndexOfEnemy = EnemyCountInWave;
            GameSave.IsOnProgress = false;
        }           
    }

    #endregion Stage

    #region Command

    private void UpdateTotalHeroDPS()
    {
        this.TotalHeroDPS = 0;
        this.TotalHeroBossDPS = 0;
        foreach (var item in HeroDic)
        {
            // Only living heroes with ids up to NormalHeroCount add to the totals. Mirror heroes
            // and dead heroes contribute nothing.
            if (item.Value.IsAlive && item.Value.Id <= GameSetting.NormalHeroCount)
            {
                this.TotalHeroDPS += item.Value.Damage;
                this.TotalHeroBossDPS += item.Value.BossDamage;
            }           
        }

        if (OnHeroDPSUpdated != null)
            OnHeroDPSUpdated(this.TotalHeroDPS);
    }

    public void UpdatePurchasedHeroInfo()
    {
        double baseDamage, damage;
        // This part of the multiplier is shared by every hero. The per-hero passive, power core
        // and weapon factors are applied inside the loop.
        double allDamageMultiplier = AllDamageMultiplier * (1f + artifactEffect.HeroDamageModifier) * DPSMultipler;
        double modifierOnBoss = 1f + passiveSkillEffect.AllDamageOnBossModifier;
        double nextBaseDamage;
        foreach (var item in HeroDic)
        {
            item.Value.UpdateInfo();
            if (item.Value.Id <= GameSetting.NormalHeroCount)
            {
                // The weapon collection factor is at least 1. Level 0 or 1 gives ×1 or ×5, and
                // level 2 gives ×10.
                baseDamage = item.Value.BaseDamage * (1f + passiveSkillEffect.HeroDamageModifiers(item.Key)) * allDamageMultiplier* (1 + GameSave.GetPowerCoreDamageModifier(item.Key)) * (1f + GameSave.GetWeaponModifier(item.Key)) * Math.Max(1, GameSave.WeaponCollectionLevel * 5);
                nextBaseDamage = item.Value.NextBaseDamage * (1f + passiveSkillEffect.HeroDamageModifiers(item.Key)) * allDamageMultiplier * (1 + GameSave.GetPowerCoreDamageModifier(item.Key)) * (1f + GameSave.GetWeaponModifier(item.Key)) * Math.Max(1, GameSave.WeaponCollectionLevel * 5);
                damage = baseDamage * modifierOnBoss;
                // All three values are rounded. The third is the damage gain from the next level,
                // computed with the same multiplier.
                item.Value.SetDamage(Math.Round(baseDamage), Math.Round(damage), Math.Round(nextBaseDamage - baseDamage));
            }
            else
            {
                // Heroes above id 20 add nothing of their own. They mirror the main hero's current
                // damage, so vellafen has to be up to date first.
                item.Value.SetDamage(vellafen.Damage, vellafen.BossDamage, vellafen.DamageIncrease);
            }
        }   
    }

    private void UpdateHeroInfo(Hero hero)
    {
        // Only one hero is updated, after its level is refreshed. The factors match
        // UpdatePurchasedHeroInfo, but here they are multiplied as a float before the doubles.
        hero.UpdateLevel();
        if (hero.Id <= GameSetting.NormalHeroCount)
        {
            float allDamageModifier = (1f + passiveSkillEffect.HeroDamageModifiers(hero.Id)) * AllDamageMultiplier * (1f + artifactEffect.HeroDamageModifier) * DPSMultipler
                * (1 + GameSave.GetPowerCoreDamageModifier(hero.Id)) * (1f + GameSave.GetWeaponModifier(hero.Id)) * Math.Max(1, GameSave.WeaponCollectionLevel * 5);
            double baseDamage = hero.BaseDamage * allDamageModifier;
            double damageIncrease = (hero.NextBaseDamage - hero.BaseDamage) * allDamageModifier;
            double damage = baseDamage * (1f + passiveSkillEffect.AllDamageOnBossModifier);
            hero.SetDamage(Math.Round(baseDamage), Math.Round(damage), Math.Round(damageIncrease));
        }
        else
        {
            hero.SetDamage(vellafen.Damage, vellafen.BossDamage, vellafen.DamageIncrease);
        }
    }

    private void UpdateMainHeroInfo()
    {
        vellafen.UpdateLevel();
        // The tap multiplier combines passive, artifact, active, power core, customization, daily
        // boost and store factors with AllDamageMultiplier.
        double allDamageModifier = (1f + passiveSkillEffect.TapDamageModifier) * AllDamageMultiplier * GameSave.StoreDPSPermanentMultiplier * (1f + artifactEffect.TapDamageModifier) * (1f + ActiveTapDamageModifier) * (1+GameSave.GetPowerCoreDamageModifier(0)) * (1f + CustomizationEffect.TapDamageModifier) * (1f + dailyBoostDPSModifier);
        // The base tap damage includes a share of TotalHeroDPS. Example: BaseDamage 100,
        // AllDamageModifier 0.5, TotalHeroDPS 1000, a share of 0.01 and a multiplier of 2 give
        // (150 + 10) × 2 = 320.
        double baseDamage = (vellafen.BaseDamage * (1f + passiveSkillEffect.AllDamageModifier) 
            + TotalHeroDPS * passiveSkillEffect.TapDamageOfDPSModifier) * allDamageModifier;
        double nextBaseDamage = (vellafen.NextBaseDamage * (1f + passiveSkillEffect.AllDamageModifier)
            + TotalHeroDPS * passiveSkillEffect.TapDamageOfDPSModifier) * allDamageModifier;
        // The per-level increase leaves out the hero-DPS share, so it reflects only the main
        // hero's own level.
        double damageIncrease = (vellafen.NextBaseDamage - vellafen.BaseDamage) * (1f + passiveSkillEffect.AllDamageModifier) * allDamageModifier;
        double damage = baseDamage * (1f + passiveSkillEffect.AllDamageOnBossModifier);
        // Weak-point damage builds on the boss-adjusted damage, not on the base damage, and then
        // applies the weak-point factors.
        double weakPointDamage = damage * GameSetting.BaseWeakPointDamageModifier * (1f + passiveSkillEffect.WeakPointDamageModifier) * (1f + artifactEffect.WeakPointDamageModifier) * (1f + ActiveWeakPointDamageModifier);
        vellafen.SetDamage(Math.Round(baseDamage), Math.Round(damage), Math.Round(weakPointDamage), Math.Round(damageIncrease));

        if (OnMainHeroDPSUpdated != null)
            OnMainHeroDPSUpdated(vellafen.Damage);
    }

    #endregion

    // Try to generate a chest monster
    private bool IsChestMonster
    {
        get
        {
            // The roll is compared with the treasureChance cached by UpdateChestChance.
            return UnityEngine.Random.Range(0f, 1f) <= treasureChance;
        }
    }

    // try to generate a monster with x10 Gold
    private bool IsGoldBonus
    {
        get
        {
            // The chance adds the artifact bonus to the base chance. Example: 0.02 + 0.03 gives a
            // 5% chance of the bonus gold multiplier.
            return UnityEngine.Random.Range(0f, 1f) < artifactEffect.BonusGoldChanceModifier + GameSetting.BaseBonusGoldChance;
        }
    }

    public float GetFairyFrequency()
    {
        // The frequency is divided by one plus the artifact modifier. Example: 60 / 1.5 = 40.
        return (GameSetting.FairyFrequency / (1f + ArtifactEffect.FairyFrequencyModifier));
    }

    public double CalculateOfflineBonus(int offlineDuration)
    {
        // The expected DPS blends critical and normal taps by criticalChance. The critical term
        // comes from a fresh GetCriticalModifier roll, so repeated calls can give different
        // results.
        double dps = TotalHeroDPS + GetTapDamage() * GetCriticalModifier() * criticalChance + GetTapDamage() * (1f - criticalChance);
        // The duration is capped at 259200. Each kill takes MonsterHp / dps plus 0.5. Example: hp
        // 1000 and dps 500 take 2.5 per kill, so 100 units of time give 40 kills of base gold.
        return CurrentStage.BaseMonsterGold * Math.Min(offlineDuration, 259200) / (CurrentStage.MonsterHp / dps + 0.5);
    }

    #region Gold Drop Modifier

    public int CheckMainHeroUpgradableLevel()
    {
        return Vellafen.GetUpgradableLevel(MainCurrency);
    }

    public bool CheckMainHeroPrice(int amount, out double price)
    {
        // The price is rounded down before it is compared with the coin balance.
        price = Math.Floor(Vellafen.GetPrice(amount));
        return MainCurrency >= price;
    }

    public void UpgradeMainHero(int amount)
    {
        GameSave.SetHeroLevel(0, GameSave.GetHeroLevel(0) + amount);
        // The save is written first. The recomputation then reads the new level through
        // UpdateLevel.
        UpdateData(GameProperty.TapDamage);
    }

    public bool CheckIsTimeTravelUnlocked()
    {
        // Time travel unlocks on either condition. HighestHeroId is raised in ActivateHero.
        return Vellafen.Level >= GameSetting.PrestigeRequirementLevel || HighestHeroId >= GameSetting.PrestigeRequirementMinHeroId;
    }

    public bool CheckHeroPrice(int id, int amount, out double price)
    {
        // Any exception, such as an unknown id, is logged and reported as unaffordable with price
        // 0.
        try
        {
            price = Math.Floor(HeroDic[id].GetPrice(amount));
            return MainCurrency >= price;
        }
        catch (Exception ex)
        {
            price = 0;
            Debug.Log(ex.Message);
            return false;
        }
    }

    public bool CheckHeroEvolvePrice(int id, out double price)
    {
        price = Math.Floor(HeroDic[id].EvolveCost);
        return MainCurrency >= price;
    }

    public int CheckHeroUpgradableLevel(int id)
    {
        return HeroDic[id].GetUpgradableLevel(MainCurrency);
    }

    public void UpgradeHero(int id, int amount)
    {
        int originLevel = GameSave.GetHeroLevel(id);
        // Only ids up to NormalHeroCount get a saved level and can raise HighestHero. Mirror
        // heroes only reach the activation below.
        if (id <= GameSetting.NormalHeroCount)
        {
            if (id > GameSave.HighestHero)
                GameSave.HighestHero = id;
            GameSave.SetHeroLevel(id, originLevel + amount);
        }
        
        if (HeroDataDic.TryGetValue(id, out HeroData data))
        {
            // Levels 0 and -1 both activate the hero's scene object. Level -1 is then overwritten
            // to -2, whatever amount was added above.
            if (originLevel == 0 || originLevel == -1)
            {
                ActivateHero(data);
                
                // GenerateAllHeroes activates heroes saved at level -2, so this mark makes the
                // activation persist across loads.
                if (originLevel == -1)
                {
                    GameSave.SetHeroLevel(id, originLevel - 1);
                }
            }
        }
        UpdateData(GameProperty.HeroDamage, id);
    }

    public void EvolveHero(int heroId)
    {
        // Evolve changes the hero object, then the same recomputation as an upgrade runs.
        HeroDic[heroId].Evolve();
        UpdateData(GameProperty.HeroDamage, heroId);
    }

    public void HeroWeaponLevelUp(int id)
    {
        UpdateData(GameProperty.HeroDamage, id);
    }

    public void UpdateAllHeroDamage()
    {
        // The loop runs from id 1 to count - 1, so with consecutive ids it covers every hero but
        // the main one. It reads the static field that HeroDataDic filled during initialisation.
        for (int i = 1; i < heroDataDic.Count; i++)
        {
            UpdateData(GameProperty.HeroDamage, i);
        }
    }

    public bool CheckArtifactPrice(out long price)
    {
        var artifactOwned = artifactsList.Count;
        // The price of a new artifact depends only on how many are already owned.
        price = GameSetting.GetNextArtifactPrice(artifactOwned);
        return Relics >= price;
    }

    public bool CheckArtifactUpgradePrice(int id, out long price)
    {
        if (ArtifactDataDic.TryGetValue(id, out ArtifactData data))
        {
            var artifactLevel = GameSave.GetArtifactLevel(id);
            // The upgrade price comes from the current level and the artifact's two cost
            // coefficients. An unknown id gives price 0 and false.
            price = GameSetting.GetArtifactUpgradePrice(artifactLevel, data.CostCoX, data.CostCoY);
            return Relics >= price;
        }
        else
        {
            price = 0;
            return false;
        }
    }

    public bool CheckSellArtifactPrice(int id, out long price, out long back)
    {
        // Selling is paid in premium currency, priced by the lifetime purchase count. The relic
        // refund is returned separately in back.
        price = GameSetting.GetArtifactSellPrice(GameSave.ArtifactPurchasedCount);
        back = GetRelicsBackFromArtifact(id);
        return PremiumCurrency >= price;
    }

    public long GetRelicsBackFromArtifact(int id)
    {
        if (ArtifactDataDic.TryGetValue(id, out ArtifactData data))
        {
            var artifactLevel = GameSave.GetArtifactLevel(id);
            // The refund depends on the artifact's level, the number owned and its cost
            // coefficients. An unknown id returns 0.
            return GameSetting.GetArtifactReturnValue(artifactLevel, artifactsList.Count, data.CostCoX, data.CostCoY);
        }
        else
        {
            return 0;
        }
    }

    public void SellArtifact(int id)
    {
        // The list entry and saved level are cleared before the effect is removed, so the
        // recomputation that follows sees the artifact as gone.
        artifactsList.Remove(id);
        GameSave.SetArtifactLevel(id, 0);

        var data = ArtifactDataDic[id];
        artifactEffect.SellArtifact(data);
        UpdateDataByArtifact(data.AffectedProperty, data.AffectedId);
    }

    public ArtifactData PurchaseArtifact()
    {
        List<ProbabilitySet> artifactPool = new List<ProbabilitySet>();
        foreach (var item in ArtifactDataDic)
        {
            // Only unowned artifacts can be drawn. When every artifact is owned the pool is empty
            // and null is returned.
            if (!artifactsList.Contains(item.Key))
            {
                artifactPool.Add(item.Value);
            }
        }

        if (artifactPool.Count > 0)
        {
            // The draw is seeded from the save and the seed is raised after each purchase, so a
            // reload repeats the same draw until a purchase is made.
            var artifactId = Calculation.GetRandomIdInSet(artifactPool, GameSave.ArtifactRandomSeed);
            artifactsList.Add(artifactId);
            GameSave.SetArtifactLevel(artifactId, 1);
            // The order is the owned count after adding, so the first artifact gets 1. It is
            // written to both the save and the cached table entry.
            var order = artifactsList.Count;
            GameSave.SetArtifactOrder(artifactId, order);
            ArtifactDataDic[artifactId].PurchaseOrder = order;
            ArtifactData data = ArtifactDataDic[artifactId];
            UpdateArtifact(data);
            UpdateDataByArtifact(data.AffectedProperty, data.AffectedId);
            GameSave.ArtifactRandomSeed++;
            GameSave.ArtifactPurchasedCount++;

            return data;
        }
        else
        {
            Debug.Log("No Available Artifacts");
            return null;
        }
    }

    public void UpgradeArtifact(int id)
    {
        // The level goes up by one and the artifact effect is applied again. The overload below
        // sets an exact level instead, which ResetArtifactMaxLevel uses to cap.
        GameSave.SetArtifactLevel(id, GameSave.GetArtifactLevel(id) + 1);
        ArtifactData data = ArtifactDataDic[id];
        UpdateArtifact(data);
        UpdateDataByArtifact(data.AffectedProperty, data.AffectedId);
    }

    public void UpgradeArtifact(int id, int level)
    {
        GameSave.SetArtifactLevel(id, level);
        ArtifactData data = ArtifactDataDic[id];
        UpdateArtifact(data);
        UpdateDataByArtifact(data.AffectedProperty, data.AffectedId);
    }

    public bool CheckActiveSkillPrice(int id, out double price)
    {
        // Reads the cost stored by UpdateActiveSkillData for the skill's current level. An id with
        // no entry throws.
        price = ActiveSkillDynamicData[id].Price;
        return MainCurrency >= price;
    }

    public void UpgradeActiveSkill(int id)
    {
        // The level goes up by one, then only this skill's entry is rebuilt.
        GameSave.SetActiveSkillLevel(id, GameSave.GetActiveSkillLevel(id) + 1);
        UpdateData(GameProperty.ActiveSkill, id);
    }

    public bool CheckPassiveSkillPrice(int heroId, int id, out double price)
    {
        // The unlock level is chosen by how many skills the hero already owns. The price is five
        // times the hero's price at that level.
        var level = GameSetting.PassiveUnlockLevel[HeroDic[heroId].OwnedSkill.Count];
        price = HeroDic[heroId].GetPriceAtLevel(level) * 5;
        return MainCurrency >= price;
    }

    public void PurchasePassiveSkill(int heroID, int skillTypeId, int index)
    {
        // The save flag, OwnedSkill list and effect totals are updated together, so a later
        // RestorePurchasedPassiveSkillData gives the same result.
        GameSave.UnlockPassiveSkill(heroID, index);
        HeroDic[heroID].OwnedSkill.Add(skillTypeId);
        ExecutePassiveSkill(heroID, skillTypeId, index, HeroDic[heroID].IsAlive);
        UpdateData(PassiveSkillTypeDataDic[skillTypeId].AffectedProperty, heroID);
    }

    public bool CheckReviveCost(int heroId, out long cost, float discount)
    {
        // The revive cost from the hero's dead time is discounted and rounded up. Example: 9 × 0.5
        // = 4.5 gives 5.
        cost = (GameSetting.GetReviveCost(HeroDic[heroId].DeadTime) * (1f - discount)).CeilToLong();
        return PremiumCurrency >= cost;
    }
    
    public bool CheckShopItemPrice(int id, out int price)
    {
        price = 0;
        if (ShopItemDic.TryGetValue(id, out ShopItemData itemData))
        {
            // Only virtual-currency items are checked against the premium balance, with the
            // dynamic store price. Other currency types return true, and an unknown id returns
            // false.
            if (itemData.CurrencyType == ShopCurrency.VirtualCurrency)
            {
                price = GetStorePrice(id);
                return PremiumCurrency >= price;
            }
            else
                return true;
        }
        else
            return false;
    }

    public int TryGetFreeUpgradeTime()
    {
        // Nothing happens while ServerTime is -1. Otherwise the roll is made against
        // FreeUpgradeChance.
        if (InGameTimer.ServerTime != -1 && UnityEngine.Random.Range(0f, 1f) <= GameSetting.FreeUpgradeChance)
        {
            // The integer Random.Range excludes its upper bound, so time runs from
            // FreeUpgradeMinTime to FreeUpgradeMaxTime - 1. The end time is stored in the save.
            int time = UnityEngine.Random.Range(GameSetting.FreeUpgradeMinTime, GameSetting.FreeUpgradeMaxTime);
            GameSave.FreeUpgradeTime = InGameTimer.ServerTime + time;
            return time;
        }
        return -1;
    }

    public long GetPrestigeBonus(bool realTravel)
    {
        long heroLevelBonus, stageCompletionBonus, fullTeamBonus, potionBonus;
        return GetPrestigeBonus(out heroLevelBonus, out stageCompletionBonus, out fullTeamBonus, out potionBonus, realTravel);
    }

    public long GetPrestigeBonus(out long heroLevelBonus, out long stageCompletionBonus, out long fullTeamBonus, out long potionBonus, bool realTravel)
    {
        // Only available heroes count. fullTeam stays true only when every one of them is alive.
        bool fullTeam = true;
        int heroLevel = 0;
        foreach (var item in HeroDic)
        {
            if (item.Value.IsAvaliable)
            {
                heroLevel += item.Value.Level;
                fullTeam = fullTeam && item.Value.IsAlive;
            }
        }
        // Both base bonuses are scaled by the store multiplier and the artifact prestige modifier,
        // then rounded up.
        float prestigeBonusModifire = GameSave.StoreRelicsPermanentMultiplier * (1 + artifactEffect.PrestigeRelicBonusModifier);
        heroLevelBonus = (GameSetting.GetPrestigeHeroLevelBonus(heroLevel) * prestigeBonusModifire).CeilToLong();
        stageCompletionBonus = (GameSetting.GetPrestigeStageCompletionBonus(CurrentStage.CurrentRound) * prestigeBonusModifire).CeilToLong();
        // On a real travel with at least one potion, the stage bonus is counted once more.
        if (realTravel && timeTravelPotion > 0)
        {
            potionBonus = stageCompletionBonus;
        }
        else
        {
            potionBonus = 0;
        }
        // A full team doubles the hero and stage bonuses. Example: 100 and 50 with a full team and
        // a potion give 100 + 50 + 150 + 50 = 350.
        if (fullTeam)
        {
            fullTeamBonus = heroLevelBonus + stageCompletionBonus;
        }
        else
        {
            fullTeamBonus = 0;
        }

        return heroLevelBonus + stageCompletionBonus + fullTeamBonus + potionBonus;
    }

    public void OfflineRevive(int duration)
    {
        foreach (var item in HeroDic)
        {
            // Each hero receives the offline duration and handles its own revive.
            item.Value.OfflineRevive(duration);
        }
    }

    public DeadDataSet GetDeadDataDiffence(int heroId)
    {
        // Each field is the snapshot minus the current value. A snapshot tap damage of 1000
        // against 800 now gives 200. Without a snapshot every field is 0.
        if (DeadDataDic.ContainsKey(heroId))
        {
            DeadDataSet dataSet = DeadDataDic[heroId];
            return new DeadDataSet(
                dataSet.TapDamage - GetTapDamage(),
                dataSet.GoldModifier - GoldDropMultiplier,
                dataSet.CriticalDamageModifier - criticalDamageModifier);
        }
        else
        {
            return new DeadDataSet(0, 0f, 0f);
        }
    }

    public void SetDeadData(int heroId)
    {
        // Records the tap damage, gold multiplier and critical damage at this moment, replacing
        // any earlier snapshot for the hero.
        DeadDataDic[heroId] = new DeadDataSet(GetTapDamage(), GoldDropMultiplier, criticalDamageModifier);
    }

    #endregion

    private void GenerateAllHeroes()
    {
        foreach (var item in HeroDataDic)
        {
            //skip the main hero since we build the main hero specifically
            if (item.Key == 0)
                continue;
            
            // Every hero object is created. Only heroes saved above level 0, or at -2, get a scene
            // object and animation.
            int level = GameSave.GetHeroLevel(item.Key);
            heroDic[item.Key] = new Hero(item.Key, level, item.Value);
            if (level > 0 || level == -2)
            {
                ActivateHero(item.Value);
            }
        }

        // The main hero is built after the others from table key 0 and stored in vellafen rather
        // than heroDic.
        BuildMainHero(HeroDataDic[0]);
    }

    private void BuildMainHero(HeroData data)
    {
        int heroId = data.Id;
        int level = GameSave.GetHeroLevel(heroId);
        vellafen = new MainHero(heroId, level, data);
        // The prefab is loaded by the table's PrefabName and placed under the GameController's
        // transform. The animation handler is then added as a component.
        GameObject go = (Resources.Load("Prefab/Heroes/" + data.PrefabName) as GameObject).ToInstantiate(SceneInstance<GameController>.Instance.transform);
        var animationController = go.AddComponent<MainHeroAnimationHandler>();
        animationController.Activate(go.GetComponent<Spine.Unity.SkeletonAnimation>());
        vellafen.SetSkinData(data.SkinData);
        vellafen.SetAnimationHandler(animationController);
    }

    private void ActivateHero(HeroData data)
    {
        // The hero is placed in its own container at the position GameController gives for its id.
        GameObject go = (Resources.Load("Prefab/Heroes/" + data.PrefabName) as GameObject).ToInstantiate(SceneInstance<GameController>.Instance.GetHeroContainer(data.Id));
        go.transform.localPosition = GameController.GetHeroPosition(data.Id);

        if (data.Id == 21)
        {
            // Only the hero with id 21 is scaled, to 1.4.
            go.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        }

        var animationController = new HeroAnimationHandler(data, go.GetComponent<Spine.Unity.SkeletonAnimation>());
        try
        {
            // Each long-distance attack index gets its own effect prefabs and emit point. The
            // string "na" in the effect, explosion and bone arrays means none.
            for (int i = 0; i < data.IsLongDistanceAttack.Length; i++)
            {
                if (data.IsLongDistanceAttack[i])
                {
                    GameObject emitEffectPrefab = null;
                    GameObject explosionEffectPrefab = null;

                    if (!data.EffectName[i].Equals("na"))
                    {
                        emitEffectPrefab = (Resources.Load("Prefab/Effect/PassiveSkills/" + data.EffectName[i]) as GameObject).ToInstantiate(go.transform);
                    }

                    if (!data.ExplosionName[i].Equals("na"))
                    {
                        explosionEffectPrefab = (Resources.Load("Prefab/Effect/PassiveSkills/" + data.ExplosionName[i]) as GameObject).ToInstantiate(go.transform);
                    }

                    // Emit Point
                    GameObject emitPoint = new GameObject();
                    emitPoint.name = "EmitPoint" + i;
                    emitPoint.transform.SetParent(go.transform);
                    emitPoint.transform.localScale = Vector3.one;
                    var followBone = emitPoint.AddComponent<Spine.Unity.BoneFollower>();
                    followBone.SkeletonRenderer = animationController.AnimationController;
                    // With "na", the bone follower keeps its default bone name.
                    if (!data.EmitPoint[i].Equals("na"))
                    {
                        followBone.boneName = data.EmitPoint[i];
                    }                    
                    followBone.followZPosition = true;
                    // The attack is registered only when both the emit and explosion prefabs
                    // exist.
                    if (emitEffectPrefab != null && explosionEffectPrefab != null)
                        animationController.AddLongDistanceAttack(i, emitPoint.transform, emitEffectPrefab, explosionEffectPrefab, data.LongDistanceEffectDuration[i]);
                }
            }
        }
        catch
        {
            // Any failure while setting up the attacks is logged with the hero id. Activation
            // still continues, so the hero appears without the failed attacks.
            Debug.Log("Hero: " + data.Id);
        }
        
        animationController.Activate();
        HeroDic[data.Id].Activate(animationController);
        // HighestHeroId keeps the largest activated normal hero id, for CheckIsTimeTravelUnlocked.
        if (data.Id <= GameSetting.NormalHeroCount)
            HighestHeroId = Mathf.Max(HighestHeroId, data.Id);
    }

    #region IAP

    public bool CheckEnoughCurrency(Currency currency, long price)
    {
        // Coin, Gem, Key and TournamentPoint map to the four balances. Any other currency reports
        // false.
        switch (currency)
        {
            case Currency.Coin:
                return mainCurrency >= price;
            case Currency.Gem:
                return premiumCurrency >= price;
            case Currency.Key:
                return relics >= price;
            case Currency.TournamentPoint:
                return tournamentPoint >= price;
        }

        return false;
    }

    public string GetCurrency(Currency currency, bool unitIcon)
    {
        switch (currency)
        {
            case Currency.Coin:
                // The unit prefix is added only when unitIcon is true. Currencies outside the four
                // give an empty string.
                return (unitIcon ? GameSetting.CoinUnit : string.Empty) + mainCurrency.ToDecimalDisplay();
            case Currency.Gem:
                return (unitIcon ? GameSetting.GemUnit : string.Empty) + premiumCurrency.ToDecimalDisplay();
            case Currency.Key:
                return (unitIcon ? GameSetting.KeyUnit : string.Empty) + relics.ToDecimalDisplay();
            case Currency.TournamentPoint:
                return (unitIcon ? GameSetting.TPUnit : string.Empty) + tournamentPoint.ToDecimalDisplay();
        }

        return string.Empty;
    }

    #endregion

    #region Game Control

    public bool TapAttackEnemy(ref AttackType type, int id = -1)
    {
        // Forced gold drops on every tap, even when the enemy is already dead. The integer
        // Random.Range(2, 4) gives 2 or 3 pieces.
        if (ActiveForceMonsterGoldPerTap)
            SceneInstance<ActionController>.Instance.DropGold(CurrentEnemy.GoldDropAmount * ActiveForceMonsterGoldPrecentage, UnityEngine.Random.Range(2, 4), false);

        if (CurrentEnemy.Status != EnemyStatus.Dead)
        {
            float modifier = GetCriticalModifier();
            
            bool weakpoint = type == AttackType.WeakPoint;
            // A critical roll changes the ref type the caller gets back: a weak-point hit becomes
            // PerfectHit, and anything else becomes Critical.
            if (modifier > 1f) //critical attack
            {
                type = weakpoint ? AttackType.PerfectHit : AttackType.Critical;
            }
            double attackDamage = (weakpoint ? GetWeakPointDamage() : GetTapDamage()) * modifier;
            // A critical roll replaces Special with Critical before this check, so the ×5 applies
            // only to non-critical Special taps.
            attackDamage = type == AttackType.Special ? attackDamage * 5: attackDamage;
            if (weakpoint)
            {
                SceneInstance<CameraShaker>.Instance.Shake(CameraShaker.IntensityLevel.Middle);
                Vector3 pos = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pos.z = 0;
                SceneInstance<BattleEffect>.Instance.GenerateDamageEffect(attackDamage, pos, pos + new Vector3(0, 1), 50, 1);
            }
            else
            {
                if (modifier > 1)
                {
                    SceneInstance<CameraShaker>.Instance.Shake(CameraShaker.IntensityLevel.Low);
                    SceneInstance<BattleEffect>.Instance.GenerateDamageEffect(attackDamage, true, 1);
                }
                else
                {
                    SceneInstance<BattleEffect>.Instance.GenerateDamageEffect(attackDamage, false, 1);
                }
            }

            // Tap damage is gathered here and moved into UserDPSCounter on the next timer tick.
            totalUserDPS += attackDamage;
            return CurrentEnemy.GotAttacked(attackDamage, type);
        }

        return false;
    }

    public bool ShadowCloneAttack(float multiplier)
    {
        if (CurrentEnemy.Status != EnemyStatus.Dead)
        {
            double attackDamage = GetTapDamage() * multiplier;
            // Visual hits equal the multiplier rounded, capped at 5. Each displays single tap
            // damage while the full multiplied damage is dealt.
            int effectCount = Mathf.Min(5, Mathf.RoundToInt(multiplier));
            SceneInstance<BattleEffect>.Instance.GenerateDamageEffect(GetTapDamage(), false, effectCount);
            totalUserDPS += attackDamage;
            return CurrentEnemy.GotAttacked(attackDamage, AttackType.ActiveSkill);
        }

        return false;
    }

    public bool HeavenlyStrike(float multipier)
    {
        if (CurrentEnemy.Status != EnemyStatus.Dead)
        {
            // One hit of tap damage times the multiplier, shown as a single critical-style number.
            double attackDamage = GetTapDamage() * multipier;
            SceneInstance<CameraShaker>.Instance.Shake(CameraShaker.IntensityLevel.High);
            SceneInstance<BattleEffect>.Instance.GenerateDamageEffect(attackDamage, true, 1);
            totalUserDPS += attackDamage;
            return CurrentEnemy.GotAttacked(attackDamage, AttackType.ActiveSkill);
        }

        return false;
    }

    public bool InstantlyKillMonster()
    {
        if (CurrentEnemy.Status != EnemyStatus.Dead)
        {
            SceneInstance<CameraShaker>.Instance.Shake(CameraShaker.IntensityLevel.High);
            // InstantlyKill prepares the enemy first. Then one point of damage goes through the
            // normal hit path.
            CurrentEnemy.InstantlyKill();
            return CurrentEnemy.GotAttacked(1, AttackType.ActiveSkill);
        }

        return false;
    }

    public bool HeroAttackEnemy(int id, float frequency)
    {
        if (CurrentEnemy.Status != EnemyStatus.Dead)
        {
            // Hero damage is scaled by frequency. GetHeroDamage picks boss or normal damage.
            double attackDamage = GetHeroDamage(id) * frequency;
            return CurrentEnemy.GotAttacked(attackDamage, AttackType.Heroes);
        }

        return false;
    }

    public bool HeroUniqueAttackEnemy(int id)
    {
        double attackDamage = GetUniqueSkillDamage(id);
        // The damage number is shown before the dead check, so it also appears when the enemy is
        // already dead.
        SceneInstance<BattleEffect>.Instance.GenerateDamageEffect(attackDamage, true, 1);
        if (CurrentEnemy.Status != EnemyStatus.Dead)
        {
            return CurrentEnemy.GotAttacked(attackDamage, AttackType.Heroes);
        }  
        return false;
    }

    public void InitStage()
    {
        // A new stage is built from current state, and the scene background follows its
        // BackgroundIndex.
        currentStage = new Stage();
        SceneInstance<GameController>.Instance.SetStage(currentStage.BackgroundIndex);
    }

    List<int> GenerateEnemyPool(int stage)
    {
        List<int> resultList = new List<int>(EnemyDataDic.Keys);
        // Every enemy id except the chest monster, regardless of the stage argument.
        resultList.Remove(GameSetting.ChestMonsterId);  //remove the chest monster from the list
        return resultList;
    }

    public void DestroyCurrentEnemy()
    {
        Debug.Log("Destroy Monster");
        // The current enemy's scene object is destroyed. The reused Enemy data object stays.
        CurrentEnemy.EnemyAnimation.DestroyObject();

    }

    public Enemy GenerateEnemy(bool isReplace)
    {
        if (isReplace)
        {
            if (CurrentEnemy.EnemyAnimation != null)
            {
                CurrentEnemy.EnemyAnimation.DestroyObject();
            }
        }

        // The index goes up before the boss test, so IsBoss sees the new position in the wave.
        currentStage.CurrentIndexOfEnemy++;

        // One gold-bonus roll per enemy. A hit multiplies that enemy's gold by
        // GameSetting.GoldBonusModifier.
        float goldBonusModifier = IsGoldBonus ? GameSetting.GoldBonusModifier : 1f;
        EnemyData data;
        Vector3 scale = Vector3.one;
        if (currentStage.IsBoss)    //Generate boss
        {
            data = EnemyDataDic[currentStage.BossId];
            CurrentEnemy.SetEnemy(data.Id, data.Name, currentStage.BossHp, EnemyType.Boss, currentStage.BossGold * goldBonusModifier);
        }
        else
        {
            if (IsChestMonster)
            {
                data = EnemyDataDic[GameSetting.ChestMonsterId];
                CurrentEnemy.SetEnemy(data.Id, data.Name, currentStage.MonsterHp, EnemyType.ChestMonster, currentStage.ChestGold * goldBonusModifier);
            }                
            else 
            {
                // Only normal monsters are scaled down to 0.7. Bosses and chest monsters keep full
                // size.
                scale *= 0.7f;
                data = EnemyDataDic[currentStage.EnemyId];
                CurrentEnemy.SetEnemy(data.Id, data.Name, currentStage.MonsterHp, EnemyType.NormalMonster, currentStage.MonsterGold * goldBonusModifier);
            }                
        }

        //Instantiate the enemy
        if(!CurrentStage.EnemyPool.ContainsKey(data.PrefabName))
        {
            Debug.Log("Out of Monster pool");
            // A missing prefab is loaded from Resources and added to the stage pool, so later
            // spawns of it reuse the loaded prefab.
            CurrentStage.EnemyPool.Add(data.PrefabName, Resources.Load("Prefab/Enemies/" + data.PrefabName) as GameObject);
        }
        GameObject go = CurrentStage.EnemyPool[data.PrefabName].ToInstantiate(SceneInstance<GameController>.Instance.transform);
        var animationController = go.AddComponent<EnemyAnimationHandler>();
        var anim = go.GetComponent<Spine.Unity.SkeletonAnimation>();

        animationController.SetHandler(anim);
        
        
        // A skin name of "na" keeps the default skin. A failure to set a skin is only logged.
        if (!data.SkinName.Equals("na"))
        {
            try
            {
                anim.skeleton.SetSkin(data.SkinName);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        if (currentStage.IsBoss)
        {
            go.transform.position = GameController.GetBossPosition();
        }
        else
        {
            go.transform.position = GameController.GetEnemyPosition();
        }

        go.transform.localScale = scale;
        CurrentEnemy.EnemyAnimation = animationController;
        return CurrentEnemy;
    }

    public void FailToKillBoss()
    {
        Debug.Log("Fail To Kill Boss");
    }

    public int StageMonsterModifier
    {
        // The artifact modifier is truncated toward zero before the store modifier is added. For
        // example, 2.7 counts as 2.
        get { return (int)artifactEffect.StageMonsterModifier + GameSave.StoreMonsterCountModifier; }
    }

    /// <summary>
    /// The two factors multiply. Artifact 0.5 and customization 0.2 give 1.5 × 1.2 = 1.8.
    /// </summary>
    public float AllDamageMultiplier { get { return (1f + artifactEffect.AllDamageModifier) * (1f + CustomizationEffect.AllDamageModifier); } }

    /// <summary>
    /// This shared multiplier is applied to hero damage in UpdatePurchasedHeroInfo and
    /// UpdateHeroInfo.
    /// </summary>
    public float DPSMultipler { get { return GameSave.FairyDPSMultiplier * GameSave.StoreDPSMultiplier * GameSave.StoreDPSPermanentMultiplier * (1 + GestureDPSModifier) * (1 + dailyBoostDPSModifier); } }

    /// <summary>
    /// Passive, artifact, customization and store gold factors multiply. It is used directly for
    /// normal monsters and as the base for the boss and chest multipliers.
    /// </summary>
    public float GoldDropMultiplier { get { return (1 + passiveSkillEffect.GoldDropAmountModifier) * (1 + artifactEffect.MonsterGoldModifier) * (1 + CustomizationEffect.GoldDropAmountModifier) * GameSave.StoreGoldPermanentMultiplier; } }

    private void UpdateMonsterGoldModifier()
    {
        monsterGoldMultiplier = GoldDropMultiplier;
    }

    private void UpdateBossGoldModifier()
    {
        // Boss gold multiplies further factors on top of GoldDropMultiplier. A base of 2 with
        // artifact 0.5 and customization 0 gives 3.
        bossGoldMultiplier = GoldDropMultiplier * (1 + artifactEffect.BossGoldModifier) * (1 + CustomizationEffect.BossGoldModifier);
    }

    private void UpdateChestGoldModifier()
    {
        treasureGoldMultiplier = GoldDropMultiplier * (1 + passiveSkillEffect.TreasureGoldModifier) * (1 + artifactEffect.TreasureGoldModifier) * (1 + CustomizationEffect.TreasureGoldModifier);
    }

    private void UpdateChestChance()
    {
        // The base chest chance is scaled by the artifact modifier. 0.05 × 1.2 gives 0.06.
        treasureChance = GameSetting.BaseChestMonsterChance * (1 + artifactEffect.TreasureChanceModifier);
    }

    private void UpdateCriticalDamageModifier()
    {
        // The passive bonus is added to the base, then the artifact and customization factors
        // multiply. Example: (2 + 0.5) × 1.2 × 1.0 = 3.
        criticalDamageModifier = (GameSetting.BaseCriticalDamageModifier + passiveSkillEffect.CriticalDamageModifier) * (1 + artifactEffect.CriticalDamageModifier) * (1 + CustomizationEffect.CriticalDamageModifier);
    }

    private void UpdateCriticalChance()
    {
        // The critical chance sums its four sources linearly, unlike the multiplicative critical
        // damage.
        criticalChance = GameSetting.BaseCriticalDamageChance + passiveSkillEffect.CriticalChanceModifier + artifactEffect.CriticalChanceModifier + customizationEffect.CriticalChanceModifier;
    }

    #endregion

    #region Cheat Code
    protected int skillHero = 0;
    public void TestUniqueSkill()
    {
        // A counter cycles ids 1 to HeroDic.Count. With three heroes, calls go 1, 2, 3, 1 and so
        // on, which assumes consecutive ids starting at 1.
        int id = (skillHero % Instance.HeroDic.Count) + 1;
        Instance.HeroDic[id].UniqueSkillAttack();
        skillHero++;
    }
    #endregion

    public void ChangeSkin(int id, int index)
    {
        // The totals are cleared first, so the owned parts and skin effects below are counted once
        // each time the skin changes.
        customizationEffect.Reset();
        // Owned costume parts keep their bonus whatever the skin, and again after a restart.
        foreach (var part in CustomizationContentDic.Values) if (VellafenCustomization[part.SaveCode]) customizationEffect.ExecuteEffect(part);
        // The skin index is saved before any effects apply. An index with no entry in SkinDic adds
        // no skin effect.
        GameSave.SetHeroSkinIndex(id, index);
        if (SkinDic.TryGetValue(index, out SkinData skinData))
        {
            if (skinData.EffectType != null)
            {
                foreach (var skinEffect in skinData.EffectType)
                {
                    customizationEffect.ExecuteEffect(skinEffect.EffectType, skinEffect.Value);
                }
            }
        }
        // Every derived number is recomputed, since customization factors feed damage, gold and
        // critical values.
        UpdateAllData();        
        SystemExtensions.SafeInvoke(OnHeroSkinChanged, id);
        Debug.Log("Skin Changed for Hero " + id + " to index " + index);
    }

    public override void Save()
    {
        // Each balance is copied to the save along with every hero's dead time.
        GameSave.MainCurrency = MainCurrency;
        GameSave.PremiumCurrency = PremiumCurrency;
        GameSave.Relics = Relics;
        GameSave.TournamentPoint = tournamentPoint;
        GameSave.WeaponPoints = weaponPoint;
        GameSave.TimeTravelPotion = timeTravelPotion;
        foreach (var item in HeroDic)
        {
            GameSave.SetHeroDeadTime(item.Value.Id, item.Value.DeadTime);
        }

        // The customization bits are saved only when the bit array holds at least two longs,
        // matching the two it is built from in Load.
        if (VellafenCustomization.LongValues.Length >= 2)
        {
            GameSave.MainHeroCustomization = VellafenCustomization.LongValues[0];
            GameSave.MainHeroCustomizationExtend = VellafenCustomization.LongValues[1];
        }
    }

    public override void Load()
    {
        mainCurrency = GameSave.MainCurrency;
        premiumCurrency = GameSave.PremiumCurrency;
        relics = GameSave.Relics;
        tournamentPoint = GameSave.TournamentPoint;
        weaponPoint = GameSave.WeaponPoints;
        timeTravelPotion = GameSave.TimeTravelPotion;

        // The bit array is rebuilt from the two saved longs. The indexer in ChangeSkin tests
        // ownership by each part's SaveCode.
        VellafenCustomization = new PGBitArray(new long[] { GameSave.MainHeroCustomization, GameSave.MainHeroCustomizationExtend });

        // Currency cached in the save by the rain effect is merged into the balance once, then
        // cleared so the next Load does not add it again.
        if (GameSave.RainCachedPremiumCurrency > 0)
        {
            premiumCurrency = premiumCurrency + GameSave.RainCachedPremiumCurrency;
            GameSave.RainCachedPremiumCurrency = 0;
        }
        if (GameSave.RainCachedRelics > 0)
        {
            relics = relics + GameSave.RainCachedRelics;
            GameSave.RainCachedRelics = 0;
        }
    }

    /// <summary>
    /// Read by ChangeSkin to replay owned parts and written out by Save.
    /// </summary>
    public PGBitArray VellafenCustomization;
    /// <summary>
    /// An extra factor in both DPSMultipler and the main hero's tap multiplier. At 0 it has no
    /// effect.
    /// </summary>
    [HideInInspector]
    public float dailyBoostDPSModifier = 0f;
}
