/*
 * A regular hero whose base damage and upgrade price grow geometrically with level and are
 * multiplied up by each evolution. A hero exists as data first and becomes usable once Activate
 * supplies its animation handler. Before that, IsAlive and Position report a dead hero at the
 * origin. UpdateInfo caches the next-level price and damage, and is rerun after any level or
 * evolve change. The geometric price formula is summed in GetPrice and inverted in
 * GetUpgradableLevel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using CalviNor;
using UnityEngine;

public class Hero : BaseHero
{
    public HeroAnimationHandler HeroAnimation { get; private set; }
    public int EvolveCount { get; protected set; }
    
    /// <summary>
    /// Reports false until Activate has run, so callers never touch a missing animation handler.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            if (IsAvaliable)
                return HeroAnimation.IsAlive;
            return false;
        }
    }

    /// <summary>
    /// Remaining death time, or 0 when there is no handler or the hero is not dead.
    /// </summary>
    public float DeadTime
    {
        get
        {
            if (HeroAnimation != null && HeroAnimation.DeadTimer.IsCounting)
            {
                return HeroAnimation.DeadTimer.RemainTime;
            }
            
            return 0f;
        }
    }
    
    public bool IsAvaliable;
    
    /// <summary>
    /// Vector3.zero when the hero has not been activated.
    /// </summary>
    public override Vector3 Position 
    {
        get 
        { 
            if(IsAvaliable) 
                return HeroAnimation.AnimationController.transform.position; 
            else 
                return Vector3.zero;
        }
    }

    public override Transform Body
    {
        get { return HeroAnimation.AnimationController.transform; }
    }

    public List<int> OwnedSkill = new List<int>();

    public Hero(int id, int level, HeroData data) : base(id, level, data)
    {
        // EvolveCount is loaded before UpdateInfo because GetBaseDamage depends on it.
        EvolveCount = GameSave.GetHeroEvolveCount(id);
        UpdateInfo();
    }

    public void Activate(HeroAnimationHandler handler)
    {
        HeroAnimation = handler;

        IsAvaliable = true;

        // The handler is assigned first because AddPowerCoreEffect needs Body, which reads from
        // it.
        if (GameSave.GetPowerCoreDamageModifier(Id) > 0f)
            AddPowerCoreEffect();
    }
    
    public void UniqueSkillAttack()
    {
        if (IsAlive)
        {
            HeroAnimation.UniqueSkill(this.Id);
        }
    }

    public void SetDamage(double damage, double bossDamage, double increase)
    {
        Damage = damage;
        BossDamage = bossDamage;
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
        // Level 0 gives 0 because of the (1.075^level − 1) factor. The evolve terms multiply by
        // EvolveMultiplier per evolution and by 2500 for each evolution after the first. Ids above
        // 9 are scaled by 0.2 per step, e.g. Id 11 gets 0.04.
        return Data.InitCost * Math.Pow(0.9718, level) * (Math.Pow(1.075, level) - 1) * Math.Pow(GameSetting.EvolveMultiplier, EvolveCount) * Math.Pow(2500,Math.Max(0,EvolveCount - 1)) * Math.Pow(0.2,Math.Max(0,Id - 9)) * 4;
    }

    public virtual void Evolve()
    {
        EvolveCount += 1;
        GameSave.SetHeroEvolveCount(Id, EvolveCount);
        UpdateInfo();
    }

    /// <summary>
    /// Ten times the price of the last level allowed before this evolution.
    /// </summary>
    public double EvolveCost
    {
        get { return GetPriceAtLevel(MaxLevel) * 10; }
    }

    /// <summary>
    /// Each evolution raises the cap by HeroEvolveRequiredLevel; with no evolutions the cap is
    /// HeroEvolveRequiredLevel itself.
    /// </summary>
    public int MaxLevel
    {
        get { return (EvolveCount + 1) * GameSetting.HeroEvolveRequiredLevel; }
    }

    /// <summary>
    /// Shortens the death countdown by the offline duration; living or unactivated heroes are left
    /// as they are.
    /// </summary>
    public void OfflineRevive(int duration)
    {
        if (IsAvaliable && !IsAlive)
        {
            HeroAnimation.DeadTimer.ReduceCountTime(duration);
        }
    }

    public void Die(float deadTime)
    {
        HeroAnimation.Die(deadTime);
    }

    public override double GetPrice(int amount)
    {
        double price;

        // Geometric series of `amount` levels starting at BaseUpgradePrice with ratio 1.075, since
        // 1 − 1.075 = −0.075. For example, amount 2 costs BaseUpgradePrice × 2.075.
        price = BaseUpgradePrice * (1 - Math.Pow(1.075, amount)) / -0.07499999999999996;
        return price;
    }

    public override double GetPriceAtLevel(int targetLevel)
    {
        // The artifact bonus scales every price, e.g. an UpgradeCostModifier of −0.1 makes levels
        // cost 90%.
        return Data.InitCost * Math.Pow(1.075, targetLevel - 1) * (1f + DataCenter.Instance.ArtifactEffect.UpgradeCostModifier);
    }

    /// <summary>
    /// For example, currency of 3.1 × BaseUpgradePrice gives log base 1.075 of 1.2325 ≈ 2.89, so 2
    /// levels. That matches the sums: 2.075 × BaseUpgradePrice fits, while 3 levels at ≈ 3.23 ×
    /// BaseUpgradePrice do not.
    /// </summary>
    public override int GetUpgradableLevel(double currency)
    {
        if (currency < BaseUpgradePrice)
            return 0;

        // Inverts GetPrice to find the largest amount whose total fits, truncated toward zero and
        // limited by MaxLevel − Level. Returns 0 when not even one level is affordable.
        return Mathf.Min(MaxLevel - Level, (int)Math.Log(1 - currency * -0.07499999999999996 / BaseUpgradePrice, 1.075));
    }
}
