/*
 * Drives a rage gauge that the player fills by tapping and spends by drawing a gesture. Charge
 * runs on each tap. After a short warm-up, each tap adds a fixed step until the gauge is full,
 * while Update drains it when tapping stops and eases both gauge images and needles toward the
 * current value. A full gauge sets the charged flag. A Thunder gesture then starts rage mode: a 30
 * s hold-for-tap timer with auto-tap on, whose countdown moves the needles. When that timer ends,
 * Reset empties the gauge and raises OnRageEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalviNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RageController : MonoBehaviour
{
    private static RageController _instance;

    private float chargeValue;

    [SerializeField]
    private GameObject transition;

    private bool reset;

    private bool inRageMode;

    private bool charged;

    private float idleTime;

    private float lerpRate;

    private Transform leftContainer;

    private Transform rightContainer;

    private Vector3 timerBoxInitPosition;

    private Vector3 timerBoxShowPosition;

    public static event MethodVoid OnRageStart;

    public static event MethodVoid OnRageEnd;

    private float tapTime;

    private bool charging;

    private float period = 30f;

    private int warmUpTapCount;

    private float increment = 0.0017f;

    private float noOfTaps = 300;

    private float lastTapTime;

    private float deltaTapTime;

    private float needleAngle;

    const GestureShape shape = GestureShape.Thunder;

    Timer alertTimer;

    const float ALERT_TIMER_PERIOD = 15;

    [SerializeField]
    private Image leftGauge;

    [SerializeField]
    private Image rightGauge;

    [SerializeField]
    private Image leftNeedle;

    [SerializeField]
    private Image rightNeedle;

    [SerializeField]
    private Image leftFlash;

    [SerializeField]
    private Image rightFlash;

    [SerializeField]
    private ParticleSystem particle;

    [SerializeField]
    private GameObject timerBox;

    [SerializeField]
    private TextMeshProUGUI timerText;

    public static RageController Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool InRageMode
    {
        get { return inRageMode; }
    }

    void Awake()
    {
        _instance = this;
        // The alert timer is created here rather than in OnEnable, because OnEnable already
        // subscribes to it.
        alertTimer = new Timer(ALERT_TIMER_PERIOD);
    }

    void OnEnable()
    {
        if (ActiveEffectController.Instance != null)
        {
            ActiveEffectController.Instance.HoldForTapTimer.OnCounting += OnTimerCounting;
            ActiveEffectController.Instance.HoldForTapTimer.OnTimeIsUp += OnTimerEnd;
        }
        GestureDetector.OnGestureRecognizeEnd += OnGestureRecognizeEnd;
        alertTimer.OnTimeIsUp += OnAlertTimerEnd;
        // A duration of 0 hides both flash images at once, so they only appear after FullCharge.
        leftFlash.CrossFadeAlpha(0, 0, false);
        rightFlash.CrossFadeAlpha(0, 0, false);
    }

    private void AlertTimer_OnCounting(float remainTime, float totalTime)
    {

    }

    void OnDisable()
    {
        if (ActiveEffectController.Instance != null)
        {
            ActiveEffectController.Instance.HoldForTapTimer.OnCounting -= OnTimerCounting;
            ActiveEffectController.Instance.HoldForTapTimer.OnTimeIsUp -= OnTimerEnd;
        }
        GestureDetector.OnGestureRecognizeEnd -= OnGestureRecognizeEnd;
        alertTimer.OnTimeIsUp -= OnAlertTimerEnd;
    }

    void Start()
    {
        // Removed first, so handlers that OnEnable already added are not added twice.
        ActiveEffectController.Instance.HoldForTapTimer.OnCounting -= OnTimerCounting;
        ActiveEffectController.Instance.HoldForTapTimer.OnTimeIsUp -= OnTimerEnd;
        ActiveEffectController.Instance.HoldForTapTimer.OnCounting += OnTimerCounting;
        ActiveEffectController.Instance.HoldForTapTimer.OnTimeIsUp += OnTimerEnd;

        leftGauge.fillAmount = chargeValue;
        rightGauge.fillAmount = chargeValue;
        leftNeedle.transform.rotation = Quaternion.Euler(0, 0, 90);
        rightNeedle.transform.rotation = Quaternion.Euler(0, 180, 90);
        timerBoxInitPosition = timerBox.GetComponent<RectTransform>().anchoredPosition;
        // The show position is 112 units above the timer box's starting anchored position.
        timerBoxShowPosition = timerBoxInitPosition + new Vector3(0, 112, 0);
        // The same tutorial rule guards Charge: the gauge only exists once GeneralTutorial is past
        // 14, or is -1.
        var activate =  GameSave.GeneralTutorial > 14 || GameSave.GeneralTutorial == -1;
        gameObject.SetActive(activate);
    }

    void Update()
    {
        // Draining only happens during the charging phase, outside rage mode, and while no popup
        // is open. A tap clears reset, while Reset sets it.
        if (!reset && charging)
        {
            lerpRate = 5f;
            if (!inRageMode && SceneInstance<PopupManager>.Instance.ActivePopup == null)
                Exhaust();
        }
        else if (reset && !charging)
        {
            lerpRate = 8f;
        }
        // The needle angle follows the charge: 0 gives 90 degrees, 0.5 gives 45 and full gives 0.
        if (charging)
            needleAngle = 90f - chargeValue * 90f;

        // The right needle is turned 180 degrees around Y, so it mirrors the left one with the
        // same Z angle.
        Quaternion targetRotation = Quaternion.Euler(0, 0, needleAngle),
        targetRotationRight = Quaternion.Euler(0, 180, needleAngle);

        if (!Mathf.Approximately(leftGauge.fillAmount, chargeValue))
        {
            // Each frame closes a share of the gap set by deltaTime times lerpRate: at 60 fps with
            // rate 5, about 8% of what remains.
            leftGauge.fillAmount = Mathf.Lerp(leftGauge.fillAmount, chargeValue, Time.deltaTime * lerpRate);
            rightGauge.fillAmount = Mathf.Lerp(rightGauge.fillAmount, chargeValue, Time.deltaTime * lerpRate);
        }

        if (leftNeedle.transform.rotation != targetRotation)
        {
            leftNeedle.transform.rotation = Quaternion.Lerp(leftNeedle.transform.rotation, targetRotation, Time.deltaTime * lerpRate);
            rightNeedle.transform.rotation = Quaternion.Lerp(rightNeedle.transform.rotation, targetRotationRight, Time.deltaTime * lerpRate);
        }
    }

    void FullCharge()
    {
        if (charging)
        {
            // Charging becomes false, so Update stops draining the full gauge, and charged makes
            // Charge ignore further taps until the gesture is used.
            charged = true;
            charging = false;
            SoundManager.Instance.Play("LightningSkill", false);
            particle.Play();
            leftFlash.CrossFadeAlpha(1, 0, false);
            rightFlash.CrossFadeAlpha(1, 0, false);
            leftGauge.CrossFadeAlpha(0, 0, false);
            rightGauge.CrossFadeAlpha(0, 0, false);
            needleAngle = 0f;
            leftNeedle.transform.rotation = Quaternion.Euler(0, 0, 0);
            rightNeedle.transform.rotation = Quaternion.Euler(0, 180, 0);
            alertTimer.Reset(ALERT_TIMER_PERIOD);
            alertTimer.StartTimer();
        }
    }

    void Rage()
    {
        inRageMode = true;
        Action showTransition = () =>
        {
            transition.SetActive(true);
        };
        // The transition object is shown one second after rage starts.
        StartCoroutine(DelayExecute(1, showTransition));
        ActiveEffectController.Instance.HoldForTapTimer.Reset(period);
        ActiveEffectController.Instance.HoldForTapTimer.StartTimer();
        InputHandler.IsAutoTap = true;
        OnRageStart.SafeInvoke();
        // The hold-for-tap routine runs as a coroutine on this component, using the same 30 s
        // period as the timer reset above.
        var task = ActiveEffectController.Instance.HoldForTap(period, 1f / 15f);
        StartCoroutine(task);
    }

    public void Charge()
    {
        // Taps are ignored during rage, during auto-tap, before the tutorial step and while a full
        // charge is waiting for its gesture.
        if (inRageMode || InputHandler.IsAutoTap || (GameSave.GeneralTutorial <= 14 && GameSave.GeneralTutorial != -1) || charged)
            return;
        reset = false;
        idleTime = 0f;
        if (lastTapTime <= 0)
            lastTapTime = Time.time;
        deltaTapTime = Time.time - lastTapTime;
        lastTapTime = Time.time;

        if (!charging)
        {
            // Warm-up adds the frame's deltaTime once per tap, not elapsed time: at 60 fps about
            // 60 taps are needed to reach 1.
            tapTime += Time.deltaTime;
            warmUpTapCount += 1;
            if (tapTime >= 1)
            {
                charging = true;
                tapTime = 0;
                // With 300 taps, each charging tap adds 1/300, so an empty gauge fills after 300
                // taps if no drain happens between them.
                increment = 1 / noOfTaps;
                warmUpTapCount = 0;
            }
        }
        if (charging)
            chargeValue += increment;

        // Overshoot is clamped to exactly 1 before FullCharge runs.
        if (chargeValue >= 1)
        {
            chargeValue = 1;
            FullCharge();
        }
    }

    void Exhaust()
    {
        idleTime += Time.deltaTime;
        // After 0.5 s without a tap, each frame removes idleTime/300, and the amount grows as
        // idleTime rises: at 0.6 s that is 0.002, at 3 s it is 0.01. The value never drops below
        // 0.
        if (!inRageMode && idleTime >= 0.5f)
        {
            chargeValue -= idleTime / 100f / 3f;
            deltaTapTime = 0f;
            leftGauge.CrossFadeAlpha(1, 0, false);
            rightGauge.CrossFadeAlpha(1, 0, false);

            if (chargeValue < 0)
                chargeValue = 0;
        }
    }

    void Reset()
    {
        reset = true;
        inRageMode = false;
        // A zero charge with reset set makes Update ease the gauges back to empty at rate 8.
        chargeValue = 0;
        particle.Stop();
        leftFlash.CrossFadeAlpha(0, 0, false);
        rightFlash.CrossFadeAlpha(0, 0, false);
        leftGauge.CrossFadeAlpha(1, 0, false);
        rightGauge.CrossFadeAlpha(1, 0, false);
        OnRageEnd.SafeInvoke();
    }

    void OnTimerCounting(float remain, float total)
    {
        // During rage, the needle goes from 0 degrees with the full 30 s remaining, to 45 at 15 s,
        // and back toward 90 as time runs out.
        needleAngle = 90f - remain / total * 90f;
    }

    void OnTimerEnd(int timerId)
    {
        Reset();
        // Set after Reset, so the needles end at their empty position.
        needleAngle = 90;
    }

    void OnAlertTimerEnd(int timerId)
    {
    }

    IEnumerator Wait(float second, IEnumerator coroutine = null)
    {
        yield return new WaitForSeconds(second);
        StartCoroutine(coroutine);
    }

    void OnGestureRecognizeEnd(GestureShape result)
    {
        // Only the Thunder shape counts, and charged is cleared before Rage, so one full charge
        // starts rage only once.
        if (result == shape && charged)
        {
            charged = false;
            Rage();
        }
    }

    /// <summary>
    /// Runs the action on this component after the given number of seconds; it is used for the
    /// delayed transition.
    /// </summary>
    IEnumerator DelayExecute(float time, Action task)
    {
        yield return new WaitForSeconds(time);
        task();
    }
}
