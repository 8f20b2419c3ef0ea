/*
 * Shows the player's lifetime statistics as text in nine labels, each read from the
 * StatisticsHandler singleton whenever setStatistics is called. The static Instance refers to the
 * live component between its Awake and OnDestroy, so other code can ask it to refresh without a
 * scene reference.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// The settings popup's statistics page: fills its rows from StatisticsHandler each time the page
/// or the popup opens.
/// </summary>
public class StatisticsUpdate : MonoBehaviour
{
    public static StatisticsUpdate Instance { get; private set; }

    [SerializeField]
    private TextMeshProUGUI highestStage;
    [SerializeField]
    private TextMeshProUGUI currentStage;
    [SerializeField]
    private TextMeshProUGUI totalTaps;
    [SerializeField]
    private TextMeshProUGUI monstersKilled;
    [SerializeField]
    private TextMeshProUGUI bossesKilled;
    [SerializeField]
    private TextMeshProUGUI criticalHits;
    [SerializeField]
    private TextMeshProUGUI weakPointHits;
    [SerializeField]
    private TextMeshProUGUI collectedGold;
    [SerializeField]
    private TextMeshProUGUI prestiges;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // The reference is cleared only if it still points here, so a newer page that already
        // replaced Instance keeps it.
        if (Instance == this)
            Instance = null;
    }

    public void setStatistics()
    {
        StatisticsHandler stats = StatisticsHandler.Instance;
        highestStage.text = stats.HighestStage.ToString();
        currentStage.text = stats.CurrentStage.ToString();
        // The tap count (long) and the gold (double) go through ToDecimalDisplay; every other
        // figure uses plain ToString.
        totalTaps.text = stats.TotalTaps.ToDecimalDisplay();
        monstersKilled.text = stats.MonstersKilled.ToString();
        bossesKilled.text = stats.BossesKilled.ToString();
        criticalHits.text = stats.CriticalHits.ToString();
        weakPointHits.text = stats.WeakPointHits.ToString();
        collectedGold.text = stats.CollectedGold.ToDecimalDisplay();
        prestiges.text = stats.Prestiges.ToString();
    }
}
