using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A screen-wide blocker raised while a hero's unique skill plays, so no other unique skill or
/// touch reaches the field under it. It lowers itself when its timeout runs out and then calls back; each hit of
/// the skill restarts the timeout.
/// </summary>
public class UniqueSkillBlocker : SceneInstance<UniqueSkillBlocker>
{
    [SerializeField]
    private GameObject blocker;

    private Action onEnd;
    private float timeout;
    private float remainTime;
    private Coroutine countdown;

    public bool IsShowing { get { return countdown != null; } }

    void Awake()
    {
        instance = this;
        if (blocker != null)
            blocker.SetActive(false);
    }

    public void Show(Action onEnd, int seconds)
    {
        // A blocker already up hands over to the new skill; the old one ends first.
        if (IsShowing)
            End();
        this.onEnd = onEnd;
        timeout = seconds;
        remainTime = seconds;
        if (blocker != null)
            blocker.SetActive(true);
        countdown = StartCoroutine(CountDown());
    }

    public void ResetTimeout()
    {
        remainTime = timeout;
    }

    private IEnumerator CountDown()
    {
        while (remainTime > 0f)
        {
            yield return null;
            remainTime -= Time.deltaTime;
        }
        countdown = null;
        End();
    }

    private void End()
    {
        if (countdown != null)
        {
            StopCoroutine(countdown);
            countdown = null;
        }
        if (blocker != null)
            blocker.SetActive(false);
        Action callback = onEnd;
        onEnd = null;
        callback?.Invoke();
    }
}
