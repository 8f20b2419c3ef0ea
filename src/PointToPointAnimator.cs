/*
 * Moves its own transform from one point to another over a set duration, along a straight line, a
 * gravity arc or a sideways sine curve. A Play call picks a position formula through Reset and
 * starts playback. UpdateProgress then advances elapsed time and applies that formula. When time
 * reaches the duration, the object is snapped to the exact end position and End raises the
 * callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class PointToPointAnimator : AnimatingUpdater
{
    public enum PathType { StraightLine, Gravity, RandomCurve }
    /// <summary>
    /// Maps elapsed seconds to a world position for the chosen path.
    /// </summary>
    protected delegate Vector3 PathCalculator(float delta);

    [SerializeField]
    protected bool isInit;

    [SerializeField]
    protected Vector3 fromPosition;

    [SerializeField]
    protected Vector3 toPosition;

    [SerializeField]
    protected float duration;

    [SerializeField]
    protected PathType path;

    [SerializeField]
    protected UnityEvent callback;

    protected PathCalculator formular;

    protected bool isPlaying;

    /// <summary>
    /// Multiplies elapsed time, so 2 would finish a 1 s path in 0.5 s of real time.
    /// </summary>
    protected float speed = 1;

    protected float count;

    //Gravity Var
    private float acceleration;

    //Curve Var
    private float amp;

    // Properties
    public UnityEvent Callback { get { return callback; } }

    public void Play()
    {
        if (isInit)
        {
            // Reset must run before playback so that count restarts at zero and the formula
            // matches the current path.
            Reset();
            isPlaying = true;
        }
        else
        {
            Debug.Log("Required Init Animator");
        }
    }

    public void Play(Vector3 fromPosition, Vector3 toPosition, float duration, PathType path)
    {
        this.fromPosition = fromPosition;
        this.toPosition = toPosition;
        this.duration = duration;
        this.path = path;
        isInit = true;
        Play();
    }

    public void SetCallback(UnityAction callback)
    {
        if (this.callback == null)
        {
            this.callback = new UnityEvent();
        }
        // Only one listener is kept, and each call replaces the previous one.
        this.callback.RemoveAllListeners();
        this.callback.AddListener(callback);
    }

    protected void Reset()
    {
        count = 0;

        switch (path)
        {
            case PathType.Gravity:
                // Chosen so that 0.5 * acceleration * duration^2 equals the height change and the arc lands
                // exactly on toPosition.y. With a rise of 2 over a duration of 1, acceleration = 4.
                acceleration = 2.0f * (toPosition.y - fromPosition.y) / (Mathf.Pow(duration, 2.0f));
                formular = GravityFormular;
                break;
            case PathType.StraightLine:
                formular = StraightLineFormular;
                break;
            case PathType.RandomCurve:
                // The amplitude is chosen again on every play, so each curved flight bends by a
                // different amount and direction.
                amp = Random.Range(-1.0f, 1.0f);
                formular = CurveFormular;
                break;
        }
    }

    protected override void UpdateProgress(float deltaTime)
    {
        if (isPlaying)
        {
            count += deltaTime * speed;
            // count can overshoot the duration on the last frame. Lerp clamps this, but the
            // gravity term does not, so the next step overwrites it.
            transform.position = formular(count);

            if (count >= duration)
            {
                // The snap to the end point guarantees an exact landing regardless of frame
                // timing.
                transform.position = formular(duration);
                End();
            }
        }
    }

    public void End()
    {
        isPlaying = false;
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    protected Vector3 GravityFormular(float count)
    {
        // z is left at fromPosition.z.
        Vector3 returnVal = fromPosition;
        // x moves linearly while y follows the parabola.
        returnVal.x = Mathf.Lerp(fromPosition.x, toPosition.x, count / duration);
        returnVal.y += 0.5f * acceleration * Mathf.Pow(count, 2.0f);
        return returnVal;
    }

    protected Vector3 StraightLineFormular(float count)
    {
        return Vector3.Lerp(fromPosition, toPosition, count / duration);
    }

    protected Vector3 CurveFormular(float count)
    {
        // add sinus curve to X position
        return StraightLineFormular(count) + new Vector3(Mathf.Sin(count * Mathf.PI / duration) * amp, 0);
    }
}
