/*
 * Runs a timer-driven action loop. SetAlive subscribes Update to InGameTimer.OnCounterUpdate,
 * Update counts down by each tick's delta, and at zero ExecuteAnimation runs nextStep; SetDie
 * unsubscribes. Subclasses override ExecuteAnimation and Attack to choose the steps and reset the
 * countdown.
 */
using UnityEngine;
using Spine.Unity;
using CalviNor;

public class AutoAnimationHandler
{
    protected bool isActivated;
    protected int id;

    protected float attackFrequency;
    protected float countDown;
    protected HeroAnimation nextStep;



    public AutoAnimationHandler(int id, float attackFrequency)
    {
        this.id = id;

        this.attackFrequency = attackFrequency;

        // The delegate is stored once so the same instance is added and removed, and the
        // isActivated flag keeps it from being subscribed twice.
        InGameTimerUpdate = Update;
    }

    private event TimeUpdate InGameTimerUpdate;

    public virtual void SetAlive()
    {
        if (!isActivated)
        {
            isActivated = true;
            InGameTimer.OnCounterUpdate += InGameTimerUpdate;
        }
    }

    public virtual void SetDie()
    {
        if (isActivated)
        {
            InGameTimer.OnCounterUpdate -= InGameTimerUpdate;
            isActivated = false;
        }
    }

    protected virtual void Attack()
    {

    }

    protected virtual void ExecuteAnimation(HeroAnimation animation)
    {
        countDown = attackFrequency;
        Attack();
    }

    protected virtual void Update(float deltaTime)
    {
        if (!isActivated) return;
        countDown -= deltaTime;

        if (countDown <= 0)
        {
            ExecuteAnimation(nextStep);
        }
    }
}
