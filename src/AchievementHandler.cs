/*
 * Tracks gameplay counters for achievements and unlocks them level by level, mirroring each unlock
 * to the platform achievement service. Gameplay events subscribed in OnEnable update a counter and
 * pass its total to VerifyProgress, which compares it with the threshold for the achievement's
 * current level in checkList. AchievementCompleted then reports the unlock, stores the next level,
 * swaps in the next threshold and rechecks. Load must run before events arrive, since it fills
 * checkList, progressList and the service id map from saved levels; Save writes counters and
 * pending progress back. Reports that cannot be sent are flagged in the save and retried by
 * TryPostAchievementsAgain.
 */
using System;
using System.Collections.Generic;
using CalviNor;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementHandler : GameSaveObject {
    /// <summary>
    /// Set in Awake and cleared in Reset; other code reaches the handler through it.
    /// </summary>
    public static AchievementHandler Instance;
    private const string LeaderboardId = "LEADERBOARD_ID_PLACEHOLDER";

    private long tapAllTimes;
    private int  criticalHitTimes;
    private int  weakPointTimes;
    private int  killedMonster;
    private int  killedBoss;
    private int  killedChestMonster;
    private int  killedTotalMonster;
    private double  collectedGold;
    private int  heroLevelUpTimes;
    private long collectedRelics;
    private int  castSkillTimes;
    private int  reviveHeroTimes;
    private int  salvagedArtifact;
    private int  fairyCollectedTimes;
    /// <summary>
    /// Maps achievement id to the service id of its current pending level; filled in Load and
    /// advanced in AchievementCompleted.
    /// </summary>
    private Dictionary<int, string> GPGSAchievements = new Dictionary<int, string>();

    /// <summary>
    /// Raised with the achievement id after a new level is stored; subscriber exceptions are caught
    /// and logged.
    /// </summary>
    public static event MethodInt OnAchievementCompleted;

    /// <summary>
    /// Achievement id to the threshold of its current pending level; an id leaves this map once its
    /// last level is done, after which VerifyProgress ignores it.
    /// </summary>
    private Dictionary<int, double> checkList    = new Dictionary<int, double>();
    /// <summary>
    /// Last progress value recorded per id; Save writes it only for ids still in checkList.
    /// </summary>
    private Dictionary<int, double> progressList = new Dictionary<int, double>();

    protected override void Awake () {
        base.Awake ();
        Instance = this;
    }

    public override void Reset () {
        // Destroys only this component, not its GameObject, and clears the static reference.
        Destroy (this);
        Instance = null;
    }

    /// <summary>
    /// Every subscription here is undone in OnDisable so a disabled or destroyed handler stops
    /// receiving events; both the artifact upgrade and purchase events go to OnArtifactPurchased.
    /// </summary>
    void OnEnable () {
        ActionController.OnTap += OnTap;
        ActionController.OnAttacked += OnAttacked;
        ActionController.OnMonsterBeKilled += OnMonsterBeKilled;
        ActionController.OnActiveSkillUsed += OnActiveSkillUsed;
        ActionController.OnPremiumCurrencyIncreased += OnPremiumCurrencyIncreased;
        ActionController.OnMainCurrencyIncreased += OnMainCurrencyIncreased;
        ActionController.OnRelicsIncreased += OnRelicsIncreased;
        ActionController.OnHeroUpgraded += OnHeroUpgraded;
        ActionController.OnHeroPurchased += OnHeroPurchased;
        ActionController.OnHeroRevived += OnHeroRevived;
        ActionController.OnActiveSkillUpgraded += OnActiveSkillUpgraded;
        ActionController.OnPassiveSkillUpgraded += OnPassiveSkillUpgraded;
        ActionController.OnArtifactUpgraded += OnArtifactPurchased;
        ActionController.OnArtifactPurchased += OnArtifactPurchased;
        ActionController.OnArtifactSold += OnArtifactSold;
        ActionController.OnStorePurchased += OnStorePurchased;
        ActionController.OnStageCompleted += OnStageCompleted;
        ActionController.OnGamePrestiged += OnGamePrestiged;
        ActionController.OnFairyPresentCollected += OnFairyPresentCollected;

        DataCenter.OnHeroDPSUpdated += OnDPSUpdated;
    }

    void OnDisable () {
        ActionController.OnTap -= OnTap;
        ActionController.OnAttacked -= OnAttacked;
        ActionController.OnMonsterBeKilled -= OnMonsterBeKilled;
        ActionController.OnActiveSkillUsed -= OnActiveSkillUsed;
        ActionController.OnPremiumCurrencyIncreased -= OnPremiumCurrencyIncreased;
        ActionController.OnMainCurrencyIncreased -= OnMainCurrencyIncreased;
        ActionController.OnRelicsIncreased -= OnRelicsIncreased;
        ActionController.OnHeroUpgraded -= OnHeroUpgraded;
        ActionController.OnHeroPurchased -= OnHeroPurchased;
        ActionController.OnHeroRevived -= OnHeroRevived;
        ActionController.OnActiveSkillUpgraded -= OnActiveSkillUpgraded;
        ActionController.OnPassiveSkillUpgraded -= OnPassiveSkillUpgraded;
        ActionController.OnArtifactUpgraded -= OnArtifactPurchased;
        ActionController.OnArtifactPurchased -= OnArtifactPurchased;
        ActionController.OnArtifactSold -= OnArtifactSold;
        ActionController.OnStorePurchased -= OnStorePurchased;
        ActionController.OnStageCompleted -= OnStageCompleted;
        ActionController.OnGamePrestiged -= OnGamePrestiged;
        ActionController.OnFairyPresentCollected -= OnFairyPresentCollected;

        DataCenter.OnHeroDPSUpdated -= OnDPSUpdated;
    }

    private void Start()
    {
        SetGPGSList();
        TryPostAchievementsAgain();
        // Posts the defeated count every 60 seconds, first after 60 seconds; the method is found
        // by name, so renaming ReportGPGSLeaderboard breaks this call.
        InvokeRepeating("ReportGPGSLeaderboard", 60.0f, 60.0f);
    }

    private void OnTap () {
        tapAllTimes++;
        // Passes the running total, not an increment: with a threshold of 500, the 500th tap
        // completes the level.
        VerifyProgress (8, tapAllTimes);
    }

    private void OnAttacked (AttackType type) {
        switch (type) {
            // An Advance hit counts as both a weak point hit and a critical hit.
            case AttackType.Advance:
                weakPointTimes++;
                VerifyProgress (15, weakPointTimes);

                criticalHitTimes++;
                VerifyProgress (13, criticalHitTimes);
                break;
            case AttackType.Critical:
                criticalHitTimes++;
                VerifyProgress (13, criticalHitTimes);
                break;
            case AttackType.WeakPoint:
                weakPointTimes++;
                VerifyProgress (15, weakPointTimes);
                break;
        }
    }

    private void OnMonsterBeKilled (EnemyType type) {
        // Counts every kill whatever its type; this total is only saved, not checked here.
        killedTotalMonster++;
        switch (type) {
            case EnemyType.Boss:
                killedBoss++;
                VerifyProgress (7, killedBoss);
                break;
            case EnemyType.ChestMonster:
                killedChestMonster++;
                VerifyProgress (11, killedChestMonster);
                break;
            case EnemyType.NormalMonster:
                killedMonster++;
                VerifyProgress (0, killedMonster);
                //backup when finished every 10 monsters
                if (killedMonster % 10 == 0)
                {
                    // Counted from the loaded total, so a player resuming at 7 normal kills backs
                    // up after three more.
                    Debug.Log("Backup data to cloud every 10 monsters killed.");
                    SceneInstance<ParseController>.Instance.BackupData();
                }
                break;
        }
    }

    private void OnActiveSkillUsed (int id) {
        castSkillTimes++;
        VerifyProgress (14, castSkillTimes);
    }

    private void OnPremiumCurrencyIncreased (long amount) {
    }

    private void OnMainCurrencyIncreased (double amount) {
        // Only gains count, so spending gold never lowers the collected total.
        if (amount > 0) {
            collectedGold += amount;
            VerifyProgress (1, collectedGold);
        }
    }

    private void OnRelicsIncreased (long amount) {
        if (amount > 0) {
            collectedRelics += amount;
            VerifyProgress (3, collectedRelics);
        }
    }

    private void OnHeroPurchased (int id) {
        // A purchase counts as one hero level.
        OnHeroUpgraded(id, 1);
    }

    private void OnHeroUpgraded (int id, int amount) {
        // Hero id 0 is left out of the count; amount adds every level of a multi-level upgrade.
        if (id != 0) {
            heroLevelUpTimes += amount;
            VerifyProgress (10, heroLevelUpTimes);
        }
    }

    private void OnHeroRevived (int id) {
        reviveHeroTimes++;
        VerifyProgress (16, reviveHeroTimes);
    }

    private void OnActiveSkillUpgraded (int id) {
    }

    private void OnPassiveSkillUpgraded (int id) {
    }

    private void OnArtifactUpgraded (int id) {
    }

    private void OnArtifactPurchased (int id) {
        // Uses the number of owned artifacts rather than a counter, so the check follows the
        // current collection size.
        int artifactCount = DataCenter.Instance.ArtifactsList.Count;
        VerifyProgress (4, artifactCount);
    }

    private void OnArtifactSold(int id) {
        salvagedArtifact++;
        VerifyProgress(5, salvagedArtifact);
    }

    private void OnStorePurchased (int id) {
    }

    private void OnStageCompleted (int level) {
        // Checks against level + 1: a completed level value of 9 counts as 10 stages.
        VerifyProgress (2, level + 1);
    }
    
    private void OnGamePrestiged (long amount) {
        // Reads the saved prestige count; the event's amount is not used.
        VerifyProgress (9, GameSave.PrestigeTimes);
    }

    private void OnFairyPresentCollected() {
        fairyCollectedTimes++;
        VerifyProgress (12, fairyCollectedTimes);
    }

    private void OnDPSUpdated (double dps) {
        // Passes the current DPS, so the level completes once DPS reaches the threshold at any
        // moment.
        VerifyProgress (6, dps);
    }

    #region GameSave

    public override void Save () {
        // Progress is written only for ids still pending; ids with every level done are skipped.
        foreach (var pair in checkList) {
            GameSave.SetAchievementProgress (pair.Key, progressList[pair.Key]);
        }

        GameSave.TapAllTimes = tapAllTimes;
        GameSave.KilledMonster = killedMonster;
        GameSave.KilledBoss = killedBoss;
        GameSave.KilledChestMonster = killedChestMonster;
        GameSave.TotalMonstersDefeated = killedTotalMonster;
        GameSave.CollectedGold = collectedGold;
        GameSave.HeroLevelUpTimes = heroLevelUpTimes;
        GameSave.CriticalHit = criticalHitTimes;
        GameSave.WeakPointHit = weakPointTimes;
        GameSave.CollectedRelics = collectedRelics;
        GameSave.CastSkills = castSkillTimes;
        GameSave.RevivedHeroes = reviveHeroTimes;
        GameSave.SalvagedArtifacts = salvagedArtifact;
        GameSave.GetFairy = fairyCollectedTimes;
    }

    public override void Load () {
        // For each achievement not yet past its last level, loads the threshold and service id of
        // the saved level plus saved progress; Add means Load must run once per instance, as a
        // repeated key throws.
        foreach (var pair in DataCenter.AchievementsList) {
            int level = GameSave.GetAchievementLevel (pair.Key);
            if (level < pair.Value.Condition.Count) {
                checkList.Add (pair.Key, pair.Value.Condition[level]);
                GPGSAchievements.Add (pair.Key, pair.Value.AndroidID[level]);
                progressList.Add (pair.Key, GameSave.GetAchievementProgress (pair.Value.Id));
            }
        }

        tapAllTimes = GameSave.TapAllTimes;
        killedMonster = GameSave.KilledMonster;
        killedBoss = GameSave.KilledBoss;
        killedChestMonster = GameSave.KilledChestMonster;
        // The total is rebuilt from the three per-type counts rather than read back from
        // TotalMonstersDefeated.
        killedTotalMonster = GameSave.KilledBoss + GameSave.KilledChestMonster + GameSave.KilledMonster;
        collectedGold = GameSave.CollectedGold;
        salvagedArtifact = GameSave.SalvagedArtifacts;
        heroLevelUpTimes = GameSave.HeroLevelUpTimes;
        criticalHitTimes = GameSave.CriticalHit;
        weakPointTimes = GameSave.WeakPointHit;
        collectedRelics = GameSave.CollectedRelics;
        castSkillTimes = GameSave.CastSkills;
        reviveHeroTimes = GameSave.RevivedHeroes;
        fairyCollectedTimes = GameSave.GetFairy;
    }

    #endregion

    public void AchievementCompleted (int id) {
        AchievementData data = DataCenter.AchievementsList[id];
        // The stored level is the one just reached, so it picks the service id to report before
        // advancing.
        int levelAfter = GameSave.GetAchievementLevel (id);
        
        Debug.Log ("AchievementCompleted: " + id + " ; Level: " + levelAfter);
        //Report to GPGS if active
        ReportGPGSAchievement(id, levelAfter);
        TryPostAchievementsAgain();

        levelAfter += 1;
        // Levels are stored only up to 5.
        if (levelAfter <= 5) {
            GameSave.SetAchievementLevel (id, levelAfter);

            // With three conditions, completing level 2 stores 3, which equals the count, so the
            // id leaves checkList.
            if (levelAfter >= data.Condition.Count) {
                checkList.Remove (id);
            } else {
                // Moves to the next threshold and service id so later checks and reports use that
                // level.
                checkList[id] = data.Condition[levelAfter];
                GPGSAchievements[id] = data.AndroidID[levelAfter];
                Debug.Log("<color=green>" + GPGSAchievements[id] + "</color>");
                // So palyer will complete the achievement directly if 
                // they're already finised the condition on higher level
                VerifyProgress (id, progressList[id]);
            }

            // Catching here keeps a failing subscriber from aborting the gameplay event handler
            // that led to this call.
            try {
                OnAchievementCompleted?.Invoke(id);
            } catch (Exception ex) {
                Debug.Log(ex.Message);
            }
        }
    }

    /// <summary>
    /// Completion is checked against the threshold before the new value is stored; ids missing from
    /// checkList are ignored entirely, including their progress.
    /// </summary>
    void VerifyProgress (int id, double progress) {
        if (checkList.ContainsKey (id)) {
            if (progress >= checkList[id]) {
                AchievementCompleted (id);
            }

            progressList[id] = progress;
        }
    }

    /// <summary>
    /// Joins progress and threshold with a slash, each through ToDecimalDisplay(2); empty for ids
    /// not in checkList.
    /// </summary>
    public string ReportProgress (int id) {
        if (checkList.ContainsKey (id)) {
            return progressList[id].ToDecimalDisplay(2) + "/" + checkList[id].ToDecimalDisplay(2);
        } else {
            return string.Empty;
        }
    }

    #region Google Play Game Services
    void SetGPGSList()
    {
    }

    void ReportGPGSAchievement(int id, int level)
    {
        try {
            bool isUnlocked = GameSave.GetAchievementAcquired(id);
            // Nothing is sent once the service has confirmed this id's last level.
            if (!isUnlocked)
            {
                AchievementData data = DataCenter.AchievementsList[id];
                Debug.Log("GPGS ACHIEVEMENTS: " + id + "[ " + data.AndroidID[level] + " ]");
                // Reports full completion of that level's service id and lets the callback record
                // the outcome; without network or an active service the id is flagged for retry
                // instead.
                if (AppDataManager.IsNetworkReachable && GameSave.GameServiceActive)
                {
                    GameAgent.Instance.reportAchievement(data.AndroidID[level], 1.0, (code, message) => OnReportGPGSAchievement(id, level, code, message));
                } else {
                    Debug.Log("No Internet. Setting TryPostAchievement: " + id);
                    GameSave.SetTryPostAchievement(id, true);
                }
            }
        } catch (Exception ex) {
            // Errors such as an out-of-range level index are logged, not thrown, so the caller
            // continues.
            Debug.Log("System exception: " + ex.Message);
        }
    }

    void OnReportGPGSAchievement(int id, int level, GSCode _success, string message)
    {
        if (_success == GSCode.Success)
        {
            Debug.Log("GPGS Achievement Success");
            // Only the final level marks the id as acquired: with three service ids, success for
            // level 2 gives 3 >= 3.
            if (level + 1 >= DataCenter.AchievementsList[id].AndroidID.Count) {
                GameSave.SetAchievementAcquired(id, true);
            }
            if (GameSave.GetTryPostAchievement(id)) {
                GameSave.SetTryPostAchievement(id, false);
            }
        } else {
            Debug.Log("Post Failed. Add Achievement Later: " + id);
            // The flag makes TryPostAchievementsAgain resend this id later.
            GameSave.SetTryPostAchievement(id, true);
        }
    }

    void ReportGPGSLeaderboard()
    {
        // Posts the saved total rather than the live counter.
        LeaderboardHandler.Instance.PostLeaderBoard(LeaderboardId, GameSave.TotalMonstersDefeated);
    }

    void TryPostAchievementsAgain() {
        try
        {
            //Only do posting if game service is still active
            if (AppDataManager.IsNetworkReachable && SceneInstance<GSController>.Instance.Authenticated) {
                // Clears the retry flag for any id whose currently mapped service id the service
                // already lists as completed.
                GameAgent.Instance.getAchievements((achievements) => {
                    if (achievements.Length > 0) {
                        List<string> completedAchievements = new List<string>();
                        foreach (IAchievement item in achievements) {
                            if (item.completed) {
                                completedAchievements.Add(item.id);
                            }
                        }
                        for (int achievementCount = 0;
                            achievementCount < completedAchievements.Count; achievementCount++) {
                            Debug.Log("Completed Achievements: " + completedAchievements[achievementCount]);
                            foreach (var data in GPGSAchievements) {
                                if (completedAchievements[achievementCount].Equals(data.Value) &&
                                    GameSave.GetTryPostAchievement(data.Key)) {
                                    Debug.Log("Achievement "+ data.Key +" is already completed, removing trypost");
                                    GameSave.SetTryPostAchievement(data.Key, false);
                                }
                            }
                        }
                    } else {
                        Debug.Log("No achievements returned");
                    }
                });
                Debug.Log("Try post achievement again");
                // Covers ids 0 through 16, the same ids the event handlers pass to VerifyProgress.
                for (int achievementNumber = 0; achievementNumber < 17; achievementNumber++) {
                    if (GameSave.GetTryPostAchievement(achievementNumber)) {
                        Debug.Log("Trying Achievement: " + achievementNumber);
                        // The stored level is the next one; the level owed is the one before it.
                        ReportGPGSAchievement(achievementNumber, GameSave.GetAchievementLevel(achievementNumber) - 1);
                    }
                }
            }
        }catch(Exception ex)
        {
            // Failures are logged so Start and AchievementCompleted continue past this call.
            Debug.Log("TryPostAchievements System exception: " + ex.Message);
        }
    }
    #endregion
}
