/*
 * Cross-fades among panels by index. When isSetButton is set, it marks the matching image setter
 * Normal for the shown panel and Deactive for the others. If fadeInOnStart is set, Start shows
 * only defaultIndex and hides the rest. Switch fades the current panel out and the new one in,
 * then invokes the callback with the new index. currentIndex stays 0 unless Start applies the
 * default.
 */
using UnityEngine;
using UnityEngine.Events;
using CalviNor.UIAnimation;

[System.Serializable]
public class MenuCallback : UnityEvent<int> { }

public class MenuSwitcher : MonoBehaviour
{
    [SerializeField]
    protected UITweenFadeCrossAnimation[] transitions;
    [SerializeField]
    protected bool fadeInOnStart;
    [SerializeField]
    protected bool resetTransitionInitStatus;
    [SerializeField]
    protected int defaultIndex;
    [SerializeField]
    protected MenuCallback callback;
    [SerializeField]
    protected ImageSetter[] imageSetters;
    [SerializeField]
    protected bool isSetButton;

    protected int currentIndex;

    /// <summary>
    /// Start is the only reader, so this takes effect only before Start runs.
    /// </summary>
    public void SetDefaultIndex(int index)
    {
        defaultIndex = index;
    }

    protected virtual void Start()
    {
        if (fadeInOnStart)
        {
            for (int i = 0; i < transitions.Length; ++i)
            {
                if (i == defaultIndex)
                {
                    if (resetTransitionInitStatus)
                    {
                        // With the reset, the default panel starts hidden before FadeIn, and each
                        // other panel is put in its shown state at once before being deactivated.
                        transitions[i].SetInitStatus(isShow: false, immediate: false);
                    }
                    if (!transitions[i].gameObject.activeSelf)
                    {
                        transitions[i].gameObject.SetActive(true);
                    }
                    transitions[i].FadeIn();
                    if (isSetButton)
                    {
                        imageSetters[i].SetStatus(ButtonStatus.Normal);
                    }
                }
                else
                {
                    if (resetTransitionInitStatus)
                    {
                        transitions[i].SetInitStatus(isShow: true, immediate: true);
                    }
                    if (transitions[i].gameObject.activeSelf)
                    {
                        transitions[i].gameObject.SetActive(false);
                    }
                    if (isSetButton)
                    {
                        imageSetters[i].SetStatus(ButtonStatus.Deactive);
                    }
                }
            }
            currentIndex = defaultIndex;
        }
    }

    public virtual void Switch(int index)
    {
        // Switching to the current index does nothing, not even the callback.
        if (currentIndex != index)
        {
            // transitions and imageSetters share indexes; imageSetters is read only when
            // isSetButton is set.
            transitions[currentIndex].FadeOut();
            if (!transitions[index].gameObject.activeSelf)
            {
                transitions[index].gameObject.SetActive(true);
            }
            transitions[index].FadeIn();
            if (isSetButton)
            {
                imageSetters[currentIndex].SetStatus(ButtonStatus.Deactive);
                imageSetters[index].SetStatus(ButtonStatus.Normal);
            }
            currentIndex = index;

            if (callback != null)
            {
                callback.Invoke(index);
            }
        }
    }
}
