/// <summary>
/// The player's lifetime figures, read from the save: the statistics page and the hero popup show
/// them. The counters are kept by AchievementHandler and the battle.
/// </summary>
public class StatisticsHandler
{
    private static StatisticsHandler instance;

    public static StatisticsHandler Instance
    {
        get
        {
            if (instance == null)
                instance = new StatisticsHandler();
            return instance;
        }
    }

    /// <summary>The highest stage (round) ever reached: the one after the highest cleared.</summary>
    public int HighestStage { get { return GameSave.HighestRound + 1; } }

    /// <summary>The stage (round) being fought: the one after those cleared.</summary>
    public int CurrentStage { get { return GameSave.TotalRound + 1; } }

    public long TotalTaps { get { return GameSave.TapAllTimes; } }

    public int MonstersKilled { get { return GameSave.KilledMonster + GameSave.KilledChestMonster + GameSave.KilledBoss; } }

    public int BossesKilled { get { return GameSave.KilledBoss; } }

    public int CriticalHits { get { return GameSave.CriticalHit; } }

    public int WeakPointHits { get { return GameSave.WeakPointHit; } }

    public double CollectedGold { get { return GameSave.CollectedGold; } }

    public int Prestiges { get { return GameSave.PrestigeTimes; } }
}
