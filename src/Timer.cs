/*
 * Countdown timer ticked by InGameTimer.OnCounterUpdate. The IsCounting setter adds or removes one
 * cached delegate only when the state changes, so repeated StartTimer calls never subscribe twice.
 * On each tick, Update subtracts the elapsed time and reports the remaining and total time. At
 * zero it stops the timer and raises OnTimeIsUp with the timer's Id.
 */
using UnityEngine;
using CalviNor;

public class Timer
{
    protected float remainTime;
    protected float totalTime;
    protected bool isCounting;

    public Timer(int id, float duration)
    {
        Id = id;
        remainTime = duration;
        totalTime = duration;
        // A single delegate instance is kept so the same object can later be removed from
        // InGameTimer.
        InGameTimerUpdate = new CalviNor.TimeUpdate(Update);
    }

    public Timer(float duration)
    {
        // Timers made without an id report -1 in OnTimeIsUp.
        Id = -1;
        remainTime = duration;
        totalTime = duration;
        InGameTimerUpdate = new CalviNor.TimeUpdate(Update);
    }

    public int Id { get; private set; }
    public event MethodInt OnTimeIsUp;
    public event MethodFloatFloat OnCounting;
    private event TimeUpdate InGameTimerUpdate;

    public bool IsCounting
    {
        get { return isCounting; }
        private set
        {
            if (isCounting != value)
            {
                if (value) InGameTimer.OnCounterUpdate += InGameTimerUpdate;
                else InGameTimer.OnCounterUpdate -= InGameTimerUpdate;
                isCounting = value;
            }
        }
    }

    public float RemainTime { get { return Mathf.Max(0f, remainTime); } }

    /// <summary>
    /// Falls from 1 at the start to 0 when time runs out.
    /// </summary>
    public float Progress { get { return RemainTime / totalTime; } }

    public void ReduceCountTime(float time)
    {
        remainTime = Mathf.Max(0f, remainTime - time);
    }

    public void Reset()
    {
        // Restores time without changing the counting state; a stopped timer stays stopped.
        remainTime = totalTime;
    }

    public void Reset(float newDuration) {
        remainTime = newDuration;
        totalTime = newDuration;
    }

    protected virtual void Update(float deltaTime)
    {
        if (IsCounting)
        {
            remainTime -= deltaTime;
            if (OnCounting != null) OnCounting(Mathf.Max(0f, remainTime), totalTime);
            // remainTime is clamped before the callback, so a handler that resets and restarts the
            // timer keeps its new time.
            if (remainTime <= 0f)
            {
                remainTime = 0;
                StopTimerAndExecuteCallback();
            }
        }
    }

    public void StartTimer() { IsCounting = true; }

    public void StopTimer() { IsCounting = false; }

    public void StopTimerAndExecuteCallback()
    {
        // Stops first, so an OnTimeIsUp handler can restart the timer.
        StopTimer();
        if (OnTimeIsUp != null) OnTimeIsUp(Id);
    }

    public void ClearEvent()
    {
        // Removes subscribers only; a running timer keeps counting.
        OnTimeIsUp = null;
        OnCounting = null;
    }
}
