/*
 * Defines daily boosts as ScriptableObject assets that hold a per-level multiplier table, a price,
 * a duration and display data, with a DPS kind and a gold kind created from the asset menu. Boost
 * adds to a shared DataCenter modifier only the change between the newly chosen multiplier and the
 * one this boost already holds. ResetBoost takes a level's multiplier back out and returns the
 * boost to its unboosted state, where the level is -1.
 */
using System;
using UnityEngine;
using CalviNor;

public abstract class DailyBoost : ScriptableObject
{
    public string NameKey
    {
        get { return nameKey; }
    }
    [SerializeField] protected string nameKey;

    public Sprite Icon
    {
        get { return icon; }
    }
    [SerializeField] protected Sprite icon;

    public float Time
    {
        get { return time; }
    }
    [SerializeField] protected float time;

    /// <summary>
    /// Runtime state is not serialized, so it never lands in the asset; -1 means no level is
    /// active, and Boost itself leaves this field unchanged.
    /// </summary>
    [NonSerialized] public int currentLevel = -1;
    [NonSerialized] protected float currentMultiplier;

    public int Price
    {
        get { return price; }
    }
    [SerializeField] private int price;

    [SerializeField] protected float[] boostMultiplier;

    [NonSerialized] public bool startTimer;
    [NonSerialized] public DateTime expiredTime;

    public bool HasLevelMultiplier(int level)
    {
        if (boostMultiplier.Length > level)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A level past the end of the table yields -1 as a marker instead of a multiplier.
    /// </summary>
    public float GetLevelMultiplier(int level)
    {
        if (boostMultiplier.Length > level)
        {
            return boostMultiplier[level];
        }
        return -1f;
    }

    public int GetMaxLevel()
    {
        return boostMultiplier.Length - 1;
    }

    public bool IsMaxLevel()
    {
        // With an empty table the max level is -1, so an unboosted boost also counts as max.
        return currentLevel == GetMaxLevel();
    }

    public abstract void Boost(int level);

    public abstract void ResetBoost(int level);
}

[CreateAssetMenu(menuName = "Daily Boost/DPS")]
public class DPSBoost : DailyBoost
{
    public override void Boost(int level)
    {
        float oldMultiplier = currentMultiplier;
        currentMultiplier = GetLevelMultiplier(level);

        // Only the delta is added, so upgrading keeps the total right: with multipliers {0.5,
        // 1.0}, Boost(0) adds 0.5 and Boost(1) adds 0.5 more, for 1.0.
        float diffMultiplier = currentMultiplier - oldMultiplier;
        DataCenter.Instance.dailyBoostDPSModifier += diffMultiplier;

        // Total DPS is recomputed so the new modifier shows at once; the gold boost changes its
        // modifier without such a call.
        DataCenter.Instance.UpdateData(GameProperty.TotalDPS);
    }

    public override void ResetBoost(int level)
    {
        float oldMultiplier = GetLevelMultiplier(level);

        // The given level's multiplier is subtracted, not currentMultiplier, so the total returns
        // to its earlier value only when level is the one last boosted.
        DataCenter.Instance.dailyBoostDPSModifier -= oldMultiplier;
        DataCenter.Instance.UpdateData(GameProperty.TotalDPS);

        currentMultiplier = 0;
        currentLevel = -1;
    }
}

[CreateAssetMenu(menuName = "Daily Boost/Gold")]
public class GoldBoost : DailyBoost
{
    public override void Boost(int level)
    {
        float oldMultiplier = currentMultiplier;
        currentMultiplier = GetLevelMultiplier(level);

        DataCenter.Instance.DailyBoostGoldDropModifier += (currentMultiplier - oldMultiplier);
    }

    public override void ResetBoost(int level)
    {
        DataCenter.Instance.DailyBoostGoldDropModifier -= GetLevelMultiplier(level);

        currentMultiplier = 0;
        currentLevel = -1;
    }
}
