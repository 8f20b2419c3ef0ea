using UnityEngine;
using CalviNor;
using System;

/// <summary>
/// Base for labels that count down to a target time on InGameTimer ticks, then show an idle message
/// and run a callback.
/// </summary>
public abstract class CountDownText : MonoBehaviour
{
    /// <summary>
    /// to check if it is updating by real time
    /// </summary>
    protected bool isCountingDown = false;
    public bool IsCountingDown { get { return isCountingDown; } }

    /// <summary>
    /// target date time to count down
    /// </summary>
    protected DateTime target;
    /// <summary>
    /// call back method when end of countdown
    /// </summary>
    protected MethodVoid callback;
    protected MethodDouble onUpdateCallback;
    /// <summary>
    /// text to display when there is no countdown
    /// </summary>
    protected string idleMessage;
    protected string noInternetMessage;

    /// <summary>
    /// Re-subscribes on enable only if a countdown was running. This pairs with OnDisable, so a
    /// hidden label neither updates nor leaks a handler.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (isCountingDown)
        {
            InGameTimer.TimeUpdateEvent += TimeUpdate;
        }
    }

    protected virtual void OnDisable()
    {
        if (isCountingDown)
        {
            InGameTimer.TimeUpdateEvent -= TimeUpdate;
        }
    }

    /// <summary>
    /// Play must follow SetCountDown; calling it twice subscribes TimeUpdate twice.
    /// </summary>
    public virtual void Play()
    {
        isCountingDown = true;
        InGameTimer.TimeUpdateEvent += TimeUpdate;
    }

    /// <summary>
    /// set target date time to countdown with default states
    /// </summary>
    /// <param name="target"></param>
    /// <param name="callback"></param>
    public virtual void SetCountDown(DateTime target, MethodVoid callback, string idleMessage, string noInternetMessage)
    {
        this.noInternetMessage = noInternetMessage;
        SetCountDown(target, callback, idleMessage);
    }

    /// <summary>
    /// Only stores the values. Nothing updates until Play is called.
    /// </summary>
    public virtual void SetCountDown(DateTime target, MethodVoid callback, string idleMessage)
    {
        this.target = target;
        this.callback = callback;
        this.idleMessage = idleMessage;
    }

    public virtual void SetCountDown(DateTime target, MethodDouble updateCallback, MethodVoid callback, string idleMessage)
    {
        onUpdateCallback = updateCallback;
        SetCountDown(target, callback, idleMessage);
    }

    public virtual void TimeUpdate()
    {
        // Ends on the first tick strictly after the target. At exactly the target, 0 is still
        // shown.
        if (InGameTimer.RealTime > target)
        {
            // call back to end
            End();
        }
        else
        {
            var remaining = target - InGameTimer.RealTime;
            // Whole seconds are truncated. Example: 90.9 s left shows as 90 seconds.
            SetText(((int)remaining.TotalSeconds).ToTimeFormat());
            OnUpdate(remaining.TotalSeconds);
        }
    }

    /// <summary>
    /// set to ingame states
    /// </summary> 
    public virtual void End()
    {
        isCountingDown = false;

        InGameTimer.TimeUpdateEvent -= TimeUpdate;

        SetText(idleMessage);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// it is called on every frame while updating the count down
    /// </summary>
    /// <param name="totalSeconds">time remaining</param>
    public virtual void OnUpdate(double totalSeconds)
    {
        if (onUpdateCallback != null)
        {
            onUpdateCallback(totalSeconds);
        }
    }

    protected abstract void SetText(string message);
}
