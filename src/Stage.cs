/*
 * Tracks the player's round and stage and derives monster and boss stats from GameSetting. Rounds
 * are grouped five to a stage, and stage data cycles through DataCenter.StageList. The constructor
 * resumes from GameSave, loads per-round values, picks the stage data and preloads enemy prefabs.
 * NextRound saves the finished round, advances, recomputes values and reports whether a new stage
 * began. Gold and HP getters combine the cached per-round base values with live multipliers from
 * DataCenter.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Stage
{
    private ObscuredInt currentRound;
    private StageData data;
    private float bossHpModifier;
    private float bossGoldModifier;

    public Stage()
    {
        // Resumes at the round after the saved total, capped at MaxStage.
        currentRound = Mathf.Min(GameSave.TotalRound + 1, GameSetting.MaxStage);
        CurrentIndexOfEnemy = GameSave.EnemyIndex;
        UpdateInfo();
        RefreshStage();
        Preload();
    }

    public int EnemyCount { get; set; }

    public StageData Data { get { return data; } }

    public GestureShape EffectSymbol { get { return data.ShapePattern; } }

    public Dictionary<string, GameObject> EnemyPool { get; private set; }

    private void RefreshStage() {
        // Stage data wraps around; with 4 entries, stage 6 uses index (6 - 1) % 4 = 1.
        data = DataCenter.StageList[(CurrentStage - 1) % DataCenter.StageList.Count];
    }

    public bool NextRound()
    {
        // The round being left is saved as completed before currentRound advances.
        GameSave.TotalRound = currentRound;
        int currentStageRound = GameSave.TotalRound;
        // Analytics fire on every tenth round, and first-session progression is logged for rounds
        // up to 100.
        if (currentStageRound % 10 == 0) {
            GameAnalyticsManager.Instance.LogProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Stage", currentStageRound.ToString(), string.Empty, -1);
        }
        if (currentStageRound <= 100) {
            GameAnalyticsManager.Instance.LogFirstSessionProgression("First Session Stage", currentStageRound.ToString());
        }
        currentRound = Mathf.Min(currentRound + 1, GameSetting.MaxStage);
        // The enemy index restarts at 0 for each new round.
        CurrentIndexOfEnemy = 0;
        UpdateInfo();
        // Round numbers 1, 6, 11 and so on open a stage; advancing from round 5 to 6 refreshes
        // data and returns true.
        if ((CurrentRound - 1) % 5 == 0)
        {
            RefreshStage();
            return true;
        }
        return false;
    }

    public int BackgroundIndex { get { return data.BackgroundIndex; } }

    public int CurrentRound { get { return currentRound; } }

    /// <summary>
    /// Rounds 1 to 5 are stage 1 and rounds 6 to 10 are stage 2.
    /// </summary>
    public int CurrentStage { get { return (currentRound - 1) / 5 + 1; } }

    /// <summary>
    /// The position within the stage picks the boss; round 7 uses BossIds[1], so BossIds needs at
    /// least five entries.
    /// </summary>
    public int BossId { get { return data.BossIds[(CurrentRound - 1) % 5]; } }

    public int CurrentIndexOfEnemy { get; set; }

    /// <summary>
    /// The boss comes after EnemyCount regular enemies, and only while GameSave.IsOnProgress is
    /// set; BossReady ignores that flag.
    /// </summary>
    public bool IsBoss { get { return CurrentIndexOfEnemy > EnemyCount && GameSave.IsOnProgress; } }

    public bool BossReady { get { return CurrentIndexOfEnemy > EnemyCount; } }

    public double MonsterHp { private set; get; }

    /// <summary>
    /// Boss HP is monster HP times the round's boss modifier times (1 + the artifact boss life
    /// modifier).
    /// </summary>
    public double BossHp { get { return MonsterHp * bossHpModifier * (1 + DataCenter.Instance.ArtifactEffect.BossLifeModifier); } }

    public double BaseMonsterGold { private set; get; }

    public double MonsterGold { get { return BaseMonsterGold * DataCenter.Instance.MonsterGoldMultiplier; } }

    public double BaseChestGold { private set; get; }

    public double ChestGold { get { return BaseChestGold * DataCenter.Instance.TreasureGoldMultiplier; } }

    public double BaseBossGold { get { return BaseMonsterGold * bossGoldModifier; } }

    public double BossGold { get { return BaseBossGold * DataCenter.Instance.BossGoldMultiplier; } }

    public double TotalStageMonsterGold { get { return GameSetting.GetTotalStageMonsterGold(MonsterGold, ChestGold, BossGold, DataCenter.Instance.TreasureChance, DataCenter.Instance.ArtifactEffect.BonusGoldChanceModifier); } }

    /// <summary>
    /// Computes the same total as TotalStageMonsterGold for any round, from fresh GameSetting
    /// values, without changing this stage's cached fields.
    /// </summary>
    public double TotalStageMonsterGoldAtRound(int round)
    {
      float treasureChanceModifier = DataCenter.Instance.TreasureChance;
      float bonusGoldChanceModifier = DataCenter.Instance.ArtifactEffect.BonusGoldChanceModifier;

      double monsterHp = GameSetting.GetMonsterHp(round);
      double monsterGold = GameSetting.GetMonsterGold(round, monsterHp) * DataCenter.Instance.MonsterGoldMultiplier;
      double chestGold = GameSetting.GetChestGold(monsterGold) * DataCenter.Instance.TreasureGoldMultiplier;
      double bossGold = monsterGold * GameSetting.GetBossGoldModifier(round) * DataCenter.Instance.BossGoldMultiplier;

      return GameSetting.GetTotalStageMonsterGold(monsterGold, chestGold, bossGold, treasureChanceModifier, bonusGoldChanceModifier);
    }

    /// <summary>
    /// Picks a new random monster on every read.
    /// </summary>
    public int EnemyId { get { return data.MonsterPool[Random.Range(0, data.MonsterPool.Count)]; } }

    /// <summary>
    /// Capped at 1 because the enemy index runs past EnemyCount once the boss is reached.
    /// </summary>
    public float StageProgress { get { return Mathf.Min(1f, (float)CurrentIndexOfEnemy / EnemyCount); } }

    /// <summary>
    /// For example, index 12 with count 10 shows "10 / 10".
    /// </summary>
    public string Description { get { return Mathf.Min(CurrentIndexOfEnemy, EnemyCount) + " / " + EnemyCount; } }

    public void UpdateInfo()
    {
        MonsterHp = GameSetting.GetMonsterHp(currentRound);
        BaseMonsterGold = GameSetting.GetMonsterGold(currentRound, MonsterHp);
        BaseChestGold = GameSetting.GetChestGold(BaseMonsterGold);
        bossHpModifier = GameSetting.GetBossHpModifier(currentRound);
        bossGoldModifier = GameSetting.GetBossGoldModifier(currentRound);
        // Enemy count is read again from DataCenter each round, so changes to it apply from the
        // next round.
        EnemyCount = DataCenter.Instance.EnemyCountInWave;
    }

    public void Preload()
    {
        EnemyPool = new Dictionary<string, GameObject>();
        for (int i = 0; i < data.MonsterPool.Count; i++)
        {
            string name = DataCenter.EnemyDataDic[data.MonsterPool[i]].PrefabName;
            // Keyed by prefab name, so a prefab shared by several monster or boss ids loads only
            // once.
            if (!EnemyPool.ContainsKey(name)) EnemyPool.Add(name, Resources.Load("Prefab/Enemies/" + name) as GameObject);
        }
        for (int i = 0; i < data.BossIds.Count; i++)
        {
            string name = DataCenter.EnemyDataDic[data.BossIds[i]].PrefabName;
            if (!EnemyPool.ContainsKey(name)) EnemyPool.Add(name, Resources.Load("Prefab/Enemies/" + name) as GameObject);
        }
    }
}
