/*
 * Moves a Spine character in from off screen, repeats attacks on a timer and walks it out again.
 * FadeCrossStep holds a phase's total length and the window within it in which movement happens.
 * SetAlive plays forward and slides from fadeInPosition to position. After comeStep.Duration, the
 * Attack step repeats every attackFrequency seconds, and each repeat calls ShadowCloneAttack with
 * multiplier. SetDie unsubscribes, plays backward and slides back out.
 */
using UnityEngine;
using Spine.Unity;

/// <summary>
/// DelayTime and EndTime are seconds from the start of a Timer of length Duration, and Moving
/// interpolates only between them.
/// </summary>
[System.Serializable]
public struct FadeCrossStep
{
    public float Duration { get; private set; }
    public float DelayTime { get; private set; }
    public float EndTime { get; private set; }
    public FadeCrossStep(float duration,float delayTime, float endTime)
    {
        this.Duration = duration;
        this.DelayTime = delayTime;
        this.EndTime = endTime;
    }
}

public class BattleCatAnimationHandler : AutoAnimationHandler
{
    protected FadeCrossStep comeStep;
    protected FadeCrossStep leaveStep;

    protected readonly Vector3 position = new Vector3(1.3f, -0.16f, 0);
    protected float multiplier = 1f;

    protected enum AnimationsName
    {
        backward, forward, attack, attack2
    }
    protected float attackDuration;
    protected float attack2Duration;
    protected float skillDuration;
    protected float animationTimeScale = 1f;

    protected Transform animationTransform;
    protected SkeletonAnimation animationController;

    /// <summary>
    /// attackCount wraps to zero every childAttackInAnimation calls, so the looping attack clip is
    /// restarted once per six attacks.
    /// </summary>
    protected int childAttackInAnimation = 6;
    protected const float outDistance = 3.7f;

    protected Vector3 fadeInPosition;

    int attackCount = 0;
    private Vector3 moveFrom;
    private Vector3 moveTo;
    private float movingFromTime;
    private float stopAtTime;
    private float progress;
    /// <summary>
    /// The base attackFrequency starts equal to attackDuration until SetAlive(float) changes it.
    /// </summary>
    public BattleCatAnimationHandler(int id, float attackDuration, float attack2Duration, FadeCrossStep comeStep, FadeCrossStep leaveStep ,SkeletonAnimation controller) : base(id, attackDuration)
    {
        this.attackDuration = attackDuration;
        this.attack2Duration = attack2Duration;
        this.comeStep = comeStep;
        this.leaveStep = leaveStep;
        this.animationController = controller;
        this.animationTransform = controller.transform;
        var rightCenter = SceneInstance<InGameCoordinate>.Instance.GetCoordinate(Horizontal.Right, Vertical.Center);
        // Starts outDistance units right of the right-center coordinate, at the same height as the
        // target position.
        fadeInPosition = new Vector3(rightCenter.x + outDistance, position.y);
        animationTransform.localPosition = fadeInPosition;
    }

    public void StartEffect(float skillDuration)
    {
        this.skillDuration = skillDuration;
        attackCount = 0;
        SetAlive();
    }

    public void SetAlive(float frequency)
    {
        // Frequencies below 0.1 are clamped, and multiplier keeps the ratio: a frequency of 0.05
        // becomes 0.1 with multiplier 2, which is passed to each ShadowCloneAttack call.
        attackFrequency = Mathf.Max(0.1f, frequency);
        multiplier = attackFrequency / frequency;
        SetAlive();
    }

    public override void SetAlive()
    {
        base.SetAlive();
        ExecuteAnimation(HeroAnimation.Idle);
        FadeIn();
    }

    public override void SetDie()
    {
        base.SetDie();
        ExecuteAnimation(HeroAnimation.Dead);
        FadeOut();
    }

    protected override void Attack()
    {
        SceneInstance<ActionController>.Instance.ShadowCloneAttack(multiplier);
    }

    protected override void ExecuteAnimation(HeroAnimation animation)
    {
        switch (animation)
        {
            case HeroAnimation.Idle:
                animationController.timeScale = 1f;
                SetAnimation(AnimationsName.forward);
                // The first attack waits until the walk-in has finished.
                countDown = comeStep.Duration;
                nextStep = HeroAnimation.Attack;
                break;

            case HeroAnimation.Attack:
                // Speeds up the clip so one attack animation fits each interval; attackDuration 1
                // with frequency 0.5 gives timeScale 2.
                animationController.timeScale = attackDuration / attackFrequency;
                if(attackCount == 0)
                {
                    SetAnimation(AnimationsName.attack, true);
                }

                // Adding instead of assigning carries any overshoot below zero into the next
                // interval. A countdown of -0.02 with frequency 0.5 becomes 0.48, which keeps the
                // average rate.
                countDown += attackFrequency;
                nextStep = HeroAnimation.Attack;
                Attack();
                attackCount = ++attackCount % childAttackInAnimation;
                break;

            case HeroAnimation.Dead:
                animationController.timeScale = 1f;
                SetAnimation(AnimationsName.backward);
                break;
        }
    }


    protected virtual void SetAnimation(AnimationsName animationName, bool isLoop = false)
    {
        animationController.state.SetAnimation(0, animationName.ToString(), isLoop);
    }

    protected virtual void FadeIn()
    {
        moveFrom = fadeInPosition;
        moveTo = position;
        movingFromTime = comeStep.DelayTime;
        stopAtTime = comeStep.EndTime;
        Timer timer = new Timer(comeStep.Duration);
        timer.OnCounting += Moving;
        timer.StartTimer();
    }

    protected virtual void FadeOut()
    {
        // Leaving starts from the current position, so an interrupted walk-in retreats from
        // wherever it stopped.
        moveFrom = animationTransform.localPosition;
        moveTo = fadeInPosition;
        movingFromTime = leaveStep.DelayTime;
        stopAtTime = leaveStep.EndTime;
        Timer timer = new Timer(leaveStep.Duration);
        timer.OnCounting += Moving;
        timer.StartTimer();
    }

    protected virtual void Moving(float remainTime, float totalTime)
    {
        // With DelayTime 0.5 and EndTime 1.5, progress at 1.0 s elapsed is 0.5, or halfway.
        // Outside the window the position is left as is, so it can stop up to one tick short of
        // moveTo.
        float timeFromStart = totalTime - remainTime;
        if (timeFromStart > movingFromTime && timeFromStart < stopAtTime)
        {
            progress = (timeFromStart - movingFromTime) / (stopAtTime - movingFromTime);
            animationTransform.localPosition = Vector3.Lerp(moveFrom, moveTo, progress);
        }
    }
}
