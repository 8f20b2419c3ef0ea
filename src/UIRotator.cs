/*
 * Rotates a RectTransform's euler angles by a set amount over time in a coroutine, shaped by an
 * animation curve. The state for one rotation lives in fields, so only one can run at a time. A
 * new call is ignored while rotating unless allowed; if allowed, the running rotation snaps to its
 * end and its callback fires first. The parameterless Rotate uses the serialized axis, degrees and
 * duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRotator : MonoBehaviour
{
    [SerializeField] private Vector3 axis;
    [SerializeField] private float degrees;
    [SerializeField] private float duration;
    [SerializeField] AnimationCurve curve;

    public bool IsRotating => isRotating;

    RectTransform rectTransform;
    bool isRotating = false;

    float secondsToRotate = 0;
    float rotationDegrees = 0;
    float timeElapsed = 0f;

    Vector3 startingEulerAngles;
    Vector3 finalEulerAngles;

    Action OnComplete;

    IEnumerator rotateCoroutine;

    private void Awake()
    {
        rectTransform = GetComponent <RectTransform>();
    }

    /// <summary>
    /// Must run before Rotate overwrites finalEulerAngles and OnComplete, because it uses the
    /// previous values.
    /// </summary>
    void CompletePreviousRotation()
    {
        StopCoroutine(rotateCoroutine);
        rectTransform.eulerAngles = finalEulerAngles;
        timeElapsed = 0f;
        if (OnComplete != null) OnComplete();
    }

    public void Rotate(Vector3 axis, float rotationDegress, float seconds, Action OnRotationComplete = null, bool allowRotationIfRotating = false)
    {
        if(isRotating && !allowRotationIfRotating)
        {
            return;
        }

        if(isRotating && allowRotationIfRotating)
        {
            CompletePreviousRotation();
        }

        isRotating = true;
        secondsToRotate = seconds;
        rotationDegrees = rotationDegress;
        this.axis = axis;
        // Example: from (0,0,0) with axis (0,0,1) and 90 degrees, the target is (0,0,90).
        finalEulerAngles = rectTransform.eulerAngles + axis * rotationDegress;
        startingEulerAngles = rectTransform.eulerAngles;
        OnComplete = OnRotationComplete;
        rotateCoroutine = StartRotate();
        StartCoroutine(rotateCoroutine);
    }

    public void Rotate(Action OnRotationComplete = null, bool allowRotationIfRotating = false)
    {
        Rotate(axis, degrees, duration, OnRotationComplete, allowRotationIfRotating);
    }

    IEnumerator StartRotate()
    {
        // With 0 seconds the loop is skipped and the angles snap to the end. Time is added before
        // the curve is evaluated, so the first frame already moves.
        while (timeElapsed < secondsToRotate)
        {
            timeElapsed += Time.deltaTime;

            float degreesPerFrame = rotationDegrees / secondsToRotate * Time.deltaTime;
            // With a linear curve, halfway through the 90 degree example gives (0,0,45). Curve
            // values outside 0..1 go past the endpoints.
            Vector3 newEuler = Vector3.Lerp(startingEulerAngles, finalEulerAngles, curve.Evaluate(timeElapsed / secondsToRotate));

            rectTransform.eulerAngles = newEuler;
            yield return null;
        }

        rectTransform.eulerAngles = finalEulerAngles;
        timeElapsed = 0f;
        isRotating = false;
        if (OnComplete != null) OnComplete();
    }
}
