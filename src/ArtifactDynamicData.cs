/*
 * Holds the bonus values that owned artifacts currently grant and recomputes them whenever an
 * artifact's level changes. UpdateArtifactEffect turns a level into a linear bonus and stores it
 * in the matching property or per-skill dictionary. It also records a side-effect entry whose
 * damage part is scaled by the overall-damage bonus. Those entries are summed into
 * AllDamageModifier, which is copied into GameSave. Selling runs the same path with level 0, and
 * Refresh reapplies the overall-damage scaling and the sum without changing any level.
 */
using System.Collections.Generic;
using UnityEngine;
using CalviNor;

public class ArtifactDynamicData
{
    public float MonsterGoldModifier { get; private set; }
    public float TreasureGoldModifier { get; private set; }
    public float TreasureChanceModifier { get; private set; }
    public float BonusGoldChanceModifier { get; private set; }
    public float BossGoldModifier { get; private set; }

    public float UpgradeCostModifier { get; private set; }
    public float GoldAfterPrestigeModifier { get; private set; }

    public float BossLifeModifier { get; private set; }
    public float BossTimeModifier { get; private set; }
    public float HeroDeathChanceModifier { get; private set; }
    public float ReviveTimeModifier { get; private set; }

    public float CriticalChanceModifier { get; private set; }
    public float CriticalDamageModifier { get; private set; }
    public float TapDamageModifier { get; private set; }
    public float HeroDamageModifier { get; private set; }
    public float DPSModifier { get; private set; }

    /// <summary>
    /// Backing field for AllDamageModifier. It is only assigned inside UpdateAllDamageModifier, so
    /// it always equals the sum of the stored side-effect damage values.
    /// </summary>
    private float allDamageModifier;
    public float AllDamageModifier
    {
        get { return allDamageModifier; }
        private set { allDamageModifier = value; }
    }

    public float StageMonsterModifier { get; private set; }
    public float PrestigeRelicBonusModifier { get; private set; }

    /// <summary>
    /// Keyed by the skill's AffectedId, not by artifact id. Several artifact cases write into the
    /// same dictionary, so a later update for the same affected id replaces the earlier value.
    /// </summary>
    private Dictionary<int, float> activeSkillCoolDownModifiers = new Dictionary<int, float>();
    private Dictionary<int, float> activeSkillDurationModifiers = new Dictionary<int, float>();

    /// <summary>
    /// Returns 0 for a skill id that no artifact has touched. A caller can therefore apply the
    /// value unconditionally.
    /// </summary>
    public float GetActiveSkillCoolDownModifiers(int id)
    {
        if (activeSkillCoolDownModifiers.ContainsKey(id))
            return activeSkillCoolDownModifiers[id];
        else
            return 0;
    }

    public float GetActiveSkillDurationModifiers(int id)
    {
        if (activeSkillDurationModifiers.ContainsKey(id))
            return activeSkillDurationModifiers[id];
        else
            return 0;
    }

    public float WeakPointSpeedModifier { get; private set; }
    public float WeakPointAreaModifier { get; private set; }
    public float WeakPointDamageModifier { get; private set; }

    public float WeakPointFrequencyModifier { get; private set; }

    public float FairyFrequencyModifier { get; private set; }

    /// <summary>
    /// One entry per artifact id whose level is above 0. UpdateArtifactEffect adds or replaces an
    /// entry on a non-zero level and removes it on level 0.
    /// </summary>
    private Dictionary<int, ArtifactEffect> artifactEffectDic = new Dictionary<int, ArtifactEffect>();
    /// <summary>
    /// A missing id yields a new all-zero ArtifactEffect. That object is not added to the
    /// dictionary, so it never affects the damage sum.
    /// </summary>
    public ArtifactEffect GetArtifactEffect(int id)
    {
        if (artifactEffectDic.ContainsKey(id))
            return artifactEffectDic[id];
        else
            return new ArtifactEffect(0f, 0f, 0f);
    }

    /// <summary>
    /// Selling is level 0: the artifact's bonus becomes 0 × InitValue = 0, and its side-effect
    /// entry is removed before the total is recomputed.
    /// </summary>
    public void SellArtifact(ArtifactData data)
    {
        UpdateArtifactEffect(data, 0);
    }

    /// <summary>
    /// The level fully replaces the previous value rather than adding to it, so calling this again
    /// with the same level is harmless. Ids without a case only get the side-effect entry below.
    /// </summary>
    public void UpdateArtifactEffect(ArtifactData data, int level)
    {
        // The bonus grows linearly, e.g. InitValue 0.05 at level 4 gives 0.2, and level 0 gives 0.
        float effectValue = data.InitValue * level;
        switch (data.Id)
        {
            case (int)ArtifactID.MonsterGold:
                MonsterGoldModifier = effectValue;
                break;
            case (int)ArtifactID.TreasureGold:
                TreasureGoldModifier = effectValue;
                break;
            case (int)ArtifactID.TreasureChance:
                TreasureChanceModifier = effectValue;
                break;
            case (int)ArtifactID.BonusGoldChance:
                BonusGoldChanceModifier = effectValue;
                break;
            case (int)ArtifactID.BossGoldAmount:
                BossGoldModifier = effectValue;
                break;
            case (int)ArtifactID.UpgradeCostReduction:
                UpgradeCostModifier = effectValue;
                break;
            case (int)ArtifactID.GoldAfterPrestige:
                GoldAfterPrestigeModifier = effectValue;
                break;
            case (int)ArtifactID.BossLifeReduction:
                BossLifeModifier = effectValue;
                break;
            case (int)ArtifactID.BossTime:
                BossTimeModifier = effectValue;
                break;
            case (int)ArtifactID.HeroDeathChance:
                HeroDeathChanceModifier = effectValue;
                break;
            case (int)ArtifactID.ReviveTime:
                ReviveTimeModifier = effectValue;
                break;
            case (int)ArtifactID.CriticalChance:
                CriticalChanceModifier = effectValue;
                break;
            case (int)ArtifactID.CriticalDamage:
                CriticalDamageModifier = effectValue;
                break;
            case (int)ArtifactID.TapDamage:
                TapDamageModifier = effectValue;
                break;
            case (int)ArtifactID.HeroDamage:
                HeroDamageModifier = effectValue;
                break;
            // DPSModifier is assigned before the existing entries are rescaled, so they pick up
            // the new multiplier. This artifact's own entry is built afterwards with the same
            // value.
            case (int)ArtifactID.OverallDamage:
                DPSModifier = effectValue;
                UpdateArtifactEffectDic(1f + DPSModifier);
                break;
            case (int)ArtifactID.RoundMonsterReduction:
                StageMonsterModifier = effectValue;
                break;
            case (int)ArtifactID.PrestigeRelic:
                PrestigeRelicBonusModifier = effectValue;
                break;
            // Every cooldown-reduction artifact shares this one branch; the target skill comes
            // from data.AffectedId.
            case (int)ArtifactID.TapReduction:
            case (int)ArtifactID.EnergyReduction:
            case (int)ArtifactID.BlackHoleReduction:
            case (int)ArtifactID.ShadowOrbReduction:
            case (int)ArtifactID.ShadowTankReduction:
            case (int)ArtifactID.PilotOrbReduction:
            case (int)ArtifactID.SpaceLongBowReduction:
            case (int)ArtifactID.SecondWindReduction:
            case (int)ArtifactID.EnergyBlastReduction:
            case (int)ArtifactID.WendyBoostReduction:
                activeSkillCoolDownModifiers[data.AffectedId] = effectValue;
                break;
            // Duration bonuses work like the cooldown group above but go into the duration
            // dictionary.
            case (int)ArtifactID.TapDurationBonus:
            case (int)ArtifactID.HawkFrenzyBonus:
            case (int)ArtifactID.LongBowBonus:
            case (int)ArtifactID.PilotOrbBonus:
                activeSkillDurationModifiers[data.AffectedId] = effectValue;
                break;
            case (int)ArtifactID.WeakPointSpeedReduction:
                WeakPointSpeedModifier = effectValue;
                break;
            case (int)ArtifactID.WeakPointSizeReduction:
                WeakPointAreaModifier = effectValue;
                break;
            case (int)ArtifactID.WeakPointDamage:
                WeakPointDamageModifier = effectValue;
                break;
            case (int)ArtifactID.WeakPointFrequency:
                WeakPointFrequencyModifier = effectValue;
                break;
            case (int)ArtifactID.FairyFrequency:
                FairyFrequencyModifier = effectValue;
                break;
        }

        // The side effect exists only while the artifact is owned; level 0 drops it so it leaves
        // the sum.
        if (level != 0)
        {
            // Starts at SideEffectValue and adds SideEffectModifier per level after the first,
            // e.g. 0.3 + 0.1 × (3 − 1) = 0.5 at level 3.
            float effect = data.SideEffectValue + data.SideEffectModifier * (level - 1);
            // The damage part is the side effect times (1 + DPSModifier), e.g. 0.5 × 1.2 = 0.6
            // when DPSModifier is 0.2.
            artifactEffectDic[data.Id] = new ArtifactEffect(effectValue, effect, effect * (1f + DPSModifier));
        }
        else if (artifactEffectDic.ContainsKey(data.Id))
            artifactEffectDic.Remove(data.Id);

        // Re-summed after every change, including removal, so GameSave never keeps a stale total.
        UpdateAllDamageModifier();
    }

    /// <summary>
    /// Rescales all stored entries with the current overall-damage bonus and recomputes the total,
    /// without changing any artifact level.
    /// </summary>
    public void Refresh()
    {
        UpdateArtifactEffectDic(1f + DPSModifier);
        UpdateAllDamageModifier();
    }

    private void UpdateAllDamageModifier()
    {
        // Starts from 0 on each call so repeated calls recompute the sum instead of accumulating.
        AllDamageModifier = 0f;
        foreach (ArtifactEffect effect in artifactEffectDic.Values)
        {
            AllDamageModifier += effect.DamageEffect;
        }

        // The total is mirrored into GameSave each time it is recomputed.
        GameSave.TotalArtifactDamageModifier = AllDamageModifier;
    }

    private void UpdateArtifactEffectDic(float newModifier)
    {
        // Only passes newModifier to each stored effect and neither adds nor removes keys, so
        // enumerating Keys while doing so stays valid.
        foreach (int key in artifactEffectDic.Keys)
        {
            artifactEffectDic[key].UpdateDamage(newModifier);
        }
    }
}
