/*
 * Accumulates the bonuses from passive skills: one total per stat plus a per-hero damage bonus.
 * ExecutePassiveEffect adds each value to the total chosen by the skill type, so bonuses stack
 * across calls. Readers of hero damage get the hero's own bonus combined with the all-damage
 * bonus.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveSkillDynamicData
{
    public float AllDamageModifier { get; private set; }
    public float CriticalChanceModifier { get; private set; }
    public float CriticalDamageModifier { get; private set; }
    public float TapDamageOfDPSModifier { get; private set; }
    public float TapDamageModifier { get; private set; }
    public float AllDamageOnBossModifier { get; private set; }
    public float WeakPointDamageModifier { get; private set; }
    public float GoldDropAmountModifier { get; private set; }
    public float TreasureGoldModifier { get; private set; }
    private Dictionary<int, float> heroDamageModifiers = new Dictionary<int, float>();

    /// <summary>
    /// Adds the shared all-damage bonus on top of any hero-specific one, e.g. 0.5 + 0.2 = 0.7. A
    /// hero with no entry gets just 0.2.
    /// </summary>
    public float HeroDamageModifiers(int id)
    {
        return heroDamageModifiers.ContainsKey(id) ? heroDamageModifiers[id] + AllDamageModifier : AllDamageModifier;
    }

    /// <summary>
    /// heroId is used only by the HeroDamage type; types without a case are ignored silently.
    /// </summary>
    public void ExecutePassiveEffect(PassiveSkillTypeData data, int heroId, float value)
    {
        switch(data.TypeId)
        {
            case (int)PassiveType.HeroDamage:
                // Creates the entry at 0 first so the += that follows has a value to add to.
                if (!heroDamageModifiers.ContainsKey(heroId))
                    heroDamageModifiers[heroId] = 0f;
                heroDamageModifiers[heroId] += value;
                break;
            case (int)PassiveType.AllDamage:
                AllDamageModifier += value;
                break;
            case (int)PassiveType.CriticalDamage:
                CriticalDamageModifier += value;
                break;
            case (int)PassiveType.CriticalChance:
                CriticalChanceModifier += value;
                break;
            case (int)PassiveType.DpsIncreaseTapDamage:
                TapDamageOfDPSModifier += value;
                break;
            case (int)PassiveType.TapDamage:
                TapDamageModifier += value;
                break;
            case (int)PassiveType.GoldFromMonster:
                GoldDropAmountModifier += value;
                break;
            case (int)PassiveType.GoldFromTreasureMonster:
                TreasureGoldModifier += value;
                break;
            case (int)PassiveType.BossDamage:
                AllDamageOnBossModifier += value;
                break;
            case (int)PassiveType.WeakPointDamageModifier:
                WeakPointDamageModifier += value;
                break;
        }
    }
}
