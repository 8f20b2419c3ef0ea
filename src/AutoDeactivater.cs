/*
 * Deactivates its GameObject after a delay and runs a callback just before. Set stores the
 * callback and the delay, which is 1 second unless set. Play starts one waiting coroutine and
 * ignores calls while a wait is already counting.
 */
using System.Collections;

using UnityEngine;
using CalviNor;

public class AutoDeactivater : MonoBehaviour
{
    public delegate void DeactivateCallback(); 

    protected AutoDeactivater.DeactivateCallback callback;

    protected bool isCounting = false;

    protected float waitTime = 1f;

    public void Set(AutoDeactivater.DeactivateCallback callback, float time)
    {
        this.callback = callback;
        waitTime = time;
    }

    public void Play()
    {
        if (!isCounting)
        {
            isCounting = true; 
            StartCoroutine(Count());
        }
    }

    IEnumerator Count()
    {
        yield return new WaitForSeconds(waitTime);

        if (callback != null)
        {
            callback();
            // Clearing makes the callback one-shot, so a later Play without a new Set only
            // deactivates the object.
            callback = null;
        }

        isCounting = false;

        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Deactivation stops the wait, so the next Play starts it again.
        isCounting = false;
    }

}
