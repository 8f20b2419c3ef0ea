/*
 * Accumulates the stat bonuses granted by customization items into one float per property. Bonuses
 * arrive either as content data or as a property/value pair and are added, not replaced. Because
 * of that, Reset must run before all bonuses are reapplied. Readers look a bonus up by
 * GameProperty or by item category name through a fixed category-to-property map.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomizationDynamicData {
    /// <summary>
    /// Maps each customization category to the one stat it boosts; GetEffectModifier(string) uses
    /// it to turn a category into a property.
    /// </summary>
    public static readonly Dictionary<string, GameProperty> CatergoryPropertyDic = new Dictionary<string, GameProperty> {
        { "weapon", GameProperty.AllDamage },
        { "headpiece", GameProperty.BossGoldAmount },
        { "hairstyle", GameProperty.CriticalDamage },
        { "shield", GameProperty.ChestGoldAmount },
        { "outfit", GameProperty.GoldAmount },
        { "effect", GameProperty.TapDamage }
    };

    public float AllDamageModifier { get; protected set; }
    public float CriticalDamageModifier { get; protected set; }
    public float TapDamageModifier { get; protected set; }
    public float BossGoldModifier { get; protected set; }
    public float GoldDropAmountModifier { get; protected set; }
    public float TreasureGoldModifier { get; protected set; }
    public float CriticalChanceModifier { get; protected set; }

    /// <summary>
    /// Adds data.EffectValue to the matching total, so applying the same item twice counts it
    /// twice.
    /// </summary>
    public void ExecuteEffect(CustomizationContentData data) {
        switch (data.Effect) {
            case GameProperty.BossGoldAmount:
                BossGoldModifier += data.EffectValue;
                break;
            case GameProperty.CriticalDamage:
                CriticalDamageModifier += data.EffectValue;
                break;
            case GameProperty.ChestGoldAmount:
                TreasureGoldModifier += data.EffectValue;
                break;
            case GameProperty.AllDamage:
                AllDamageModifier += data.EffectValue;
                break;
            case GameProperty.GoldAmount:
                GoldDropAmountModifier += data.EffectValue;
                break;
            case GameProperty.TapDamage:
                TapDamageModifier += data.EffectValue;
                break;
            case GameProperty.CriticalChance:
                CriticalChanceModifier += data.EffectValue;
                break;
            // Unlisted properties leave every total unchanged and only write a log line.
            default:
                Debug.Log("No such effect.");
                break;
        }
    }

    /// <summary>
    /// Same additive switch as the overload above, for callers that have a property and value
    /// without content data.
    /// </summary>
    public void ExecuteEffect(GameProperty effectType, float value) {
        switch (effectType) {
            case GameProperty.BossGoldAmount:
                BossGoldModifier += value;
                break;
            case GameProperty.CriticalDamage:
                CriticalDamageModifier += value;
                break;
            case GameProperty.ChestGoldAmount:
                TreasureGoldModifier += value;
                break;
            case GameProperty.AllDamage:
                AllDamageModifier += value;
                break;
            case GameProperty.GoldAmount:
                GoldDropAmountModifier += value;
                break;
            case GameProperty.TapDamage:
                TapDamageModifier += value;
                break;
            case GameProperty.CriticalChance:
                CriticalChanceModifier += value;
                break;
            default:
                Debug.Log("No such effect.");
                break;
        }
    }

    /// <summary>
    /// Clears every total, including CriticalChanceModifier, so the bonuses can be rebuilt from
    /// scratch.
    /// </summary>
    public void Reset() {
        AllDamageModifier = 0f;
        CriticalDamageModifier = 0f;
        TapDamageModifier = 0f;
        BossGoldModifier = 0f;
        GoldDropAmountModifier = 0f;
        TreasureGoldModifier = 0f;
        CriticalChanceModifier = 0f;
    }

    /// <summary>
    /// An unknown category returns 0f instead of throwing.
    /// </summary>
    public float GetEffectModifier(string catergory) {
        GameProperty type;

        if (CatergoryPropertyDic.TryGetValue(catergory, out type)) return GetEffectModifier(type);

        return 0f;
    }

    /// <summary>
    /// Properties without a case here, CriticalChance among them, return 0f.
    /// </summary>
    public float GetEffectModifier(GameProperty type) {
        switch (type) {
            case GameProperty.BossGoldAmount:
                return BossGoldModifier;
            case GameProperty.CriticalDamage:
                return CriticalDamageModifier;
            case GameProperty.ChestGoldAmount:
                return TreasureGoldModifier;
            case GameProperty.AllDamage:
                return AllDamageModifier;
            case GameProperty.GoldAmount:
                return GoldDropAmountModifier;
            case GameProperty.TapDamage:
                return TapDamageModifier;
            default:
                return 0f;
        }
    }
}
