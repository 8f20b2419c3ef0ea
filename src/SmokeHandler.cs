/*
 * Plays a one-shot "die_smoke" Spine animation on demand. The animation object is hidden at Start
 * and hidden again when any animation on it completes, so it is only visible while the smoke
 * plays.
 */
using Spine.Unity;
using UnityEngine;

public class SmokeHandler : SceneInstance<SmokeHandler>
{
    [SerializeField]
    private SkeletonAnimation animationHandler;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        animationHandler.state.Complete += OnAnimationCompleted;
        animationHandler.gameObject.SetActive(false);
    }

    public void Play()
    {
        if (!animationHandler.gameObject.activeSelf)
        {
            animationHandler.gameObject.SetActive(true);
        }
        // The animation is set on track 0 without looping, so it ends and fires Complete. Calling
        // Play again restarts it.
        animationHandler.state.SetAnimation(0,"die_smoke", false);
    }

    private void OnAnimationCompleted(Spine.TrackEntry trackEntry)
    {
        animationHandler.gameObject.SetActive(false);
    }
}
