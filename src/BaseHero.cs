/*
 * Shared base for heroes that holds identity, level, static data and computed damage and price
 * values, and leaves the level-dependent formulas to derived classes. UpdateLevel reloads the
 * saved level and then calls UpdateInfo, so cached prices and damage follow it. AddPowerCoreEffect
 * attaches one reusable effect object to the hero's body.
 */
using UnityEngine;

public abstract class BaseHero
{
    protected GameObject powerCoreEffect;
    public int Id { get; protected set; }
    public int Level { get; protected set; }
    public HeroData Data { get; protected set; }
    public double DamageIncrease { get; protected set; }
    public double BaseUpgradePrice { get; protected set; }
    public double BaseDamage { get; protected set; }
    public double NextBaseDamage { get; protected set; }
    public double Damage { get; set; }
    public double BossDamage { get; set; }
    public abstract Transform Body { get; }
    public abstract Vector3 Position { get; }

    public BaseHero(int id, int level, HeroData data)
    {
        Id = id;
        Level = level;
        Data = data;
    }

    public void UpdateLevel()
    {
        Level = GameSave.GetHeroLevel(Id);
        UpdateInfo();
    }

    protected abstract double GetBaseDamage(int level);

    public abstract void UpdateInfo();
    public abstract double GetPrice(int amount);
    public abstract double GetPriceAtLevel(int targetLevel);
    public abstract int GetUpgradableLevel(double currency);

    public void AddPowerCoreEffect()
    {
        // The null check lets this run at most once per hero. Body and Position must already be
        // usable, so a derived class calls it only after its animation handler is set.
        if (powerCoreEffect == null)
        {
            powerCoreEffect = CalviNor.ReuseableObjectManager.Instantiate("Prefab/Effect/DPSup_Effect", Vector3.zero, Quaternion.identity);
            powerCoreEffect.transform.SetParent(Body);
            powerCoreEffect.transform.localScale = Vector3.one;
            powerCoreEffect.transform.position = Position;
        }
    }
}
