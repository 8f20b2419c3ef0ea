/*
 * The player's main hero, whose damage and upgrade price follow their own formulas instead of the
 * regular hero's geometric ones. SetAnimationHandler attaches the scene object, applies the saved
 * skin and adds the power core effect. After that, Position and Body are usable. Bulk upgrade cost
 * comes from a closed-form expression, and the affordable amount is found by binary search over
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainHero : BaseHero
{
    public MainHeroAnimationHandler MainHeroAnimation { get; private set; }
    public Transform HeroTransform { get; private set; }
    public List<int> SkinData { get; private set; }
    public override Vector3 Position {get {return MainHeroAnimation.AnimationController.transform.position;}}
    public override Transform Body {get {return HeroTransform;}}
    public double WeakPointDamage { get; set; }

    public MainHero(int id, int level, HeroData data) : base(id, level, data)
    {
        UpdateInfo();
    }

    /// <summary>
    /// HeroTransform is cached before the power core effect is added, because Body returns it. The
    /// skin name is looked up by the hero's saved skin index.
    /// </summary>
    public void SetAnimationHandler(MainHeroAnimationHandler handler)
    {
        MainHeroAnimation = handler;
        HeroTransform = handler.AnimationController.transform;
        MainHeroAnimation.AnimationController.skeleton.SetSkin(DataCenter.SkinDic[GameSave.GetHeroSkinIndex(Id)].SkinName);
        if (GameSave.GetPowerCoreDamageModifier(Id) > 0f)
            AddPowerCoreEffect();
    }

    public void SetDamage(double damage, double bossDamage, double weakPointDamage, double increase)
    {
        Damage = damage;
        BossDamage = bossDamage;
        WeakPointDamage = weakPointDamage;
        DamageIncrease = increase;
    }

    public override void UpdateInfo()
    {
        BaseUpgradePrice = GetPriceAtLevel(Level + 1);
        BaseDamage = GetBaseDamage(Level);
        NextBaseDamage = GetBaseDamage(Level + 1);
    }

    protected override double GetBaseDamage(int level)
    {
        // level / 50 is integer division, so the damage doubles every 50 levels, e.g. level 100
        // gives 100 × 1.05^100 × 4. Level 0 gives 0.
        return (level) * Math.Pow(1.05, level) * Math.Pow(2,Mathf.Round(level / 50));
    }

    public override double GetPrice(int amount)
    {
        // A single level costs exactly the cached BaseUpgradePrice.
        if (amount == 1)
            return BaseUpgradePrice;

        // Other amounts use a closed form evaluated between fromLevel = Level + 1 and toLevel =
        // fromLevel + amount.
        int fromLevel = Level + 1;
        int toLevel = fromLevel + amount;
        return 13.5135 * (Math.Exp(0.07139 * toLevel) * (toLevel - 12.5135) - Math.Exp(0.07139 * fromLevel) * (fromLevel - 12.5135));
    }

    public override double GetPriceAtLevel(int targetLevel)
    {
        // The linear factor uses the current Level rather than targetLevel, e.g. Level 9 with
        // target 10 gives 11 × 1.074^10.
        return (Level + 2) * Math.Pow(1.074, targetLevel);
    }

    public override int GetUpgradableLevel(double currency)
    {
        if (currency < BaseUpgradePrice)
            return 0;

        // Since each level costs at least BaseUpgradePrice, this ratio rounded up serves as the
        // search's upper bound. Lower starts at 1, which is affordable because currency ≥
        // BaseUpgradePrice.
        int upperLevel = (int)Math.Ceiling(currency / BaseUpgradePrice);
        int lowerLevel = 1;

        // Halves the range each pass, keeping an affordable count in lowerLevel and moving
        // upperLevel down when GetPrice exceeds currency. The loop stops when the two are
        // adjacent.
        while (upperLevel - lowerLevel > 1)
        {
            int current = (upperLevel + lowerLevel) / 2;
            if (GetPrice(current) > currency)
                upperLevel = current;
            else
                lowerLevel = current;
        }

        Debug.Log("Upgradable: " + lowerLevel);

        return lowerLevel;
    }

    public void SetSkinData(List<int> skin)
    {
        SkinData = skin;
    }
}
