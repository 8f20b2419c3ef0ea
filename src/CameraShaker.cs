using UnityEngine;

/// <summary>
/// Shakes the battle camera around its rest position. A stronger shake replaces a weaker one that
/// is still running; a weaker one never cuts a stronger one short.
/// </summary>
public class CameraShaker : SceneInstance<CameraShaker>
{
    public enum IntensityLevel
    {
        Low,
        Middle,
        High,
    }

    /// <summary>How far the camera may move, per level.</summary>
    [SerializeField]
    private float[] amplitudes = { 0.05f, 0.1f, 0.2f };

    /// <summary>How long the shake lasts, per level.</summary>
    [SerializeField]
    private float[] durations = { 0.1f, 0.2f, 0.35f };

    private Vector3 restPosition;
    private float remainTime;
    private float amplitude;
    private IntensityLevel currentLevel;

    public bool IsShaking { get { return remainTime > 0f; } }

    void Awake()
    {
        instance = this;
        restPosition = transform.localPosition;
    }

    public void Shake(IntensityLevel level)
    {
        if (IsShaking && level < currentLevel)
            return;
        if (!IsShaking)
            restPosition = transform.localPosition;
        currentLevel = level;
        amplitude = amplitudes[(int)level];
        remainTime = durations[(int)level];
    }

    void LateUpdate()
    {
        if (!IsShaking)
            return;
        remainTime -= Time.deltaTime;
        if (remainTime > 0f)
        {
            // The offset fades out with the time left, so the shake settles instead of stopping dead.
            float strength = amplitude * remainTime / durations[(int)currentLevel];
            transform.localPosition = restPosition + (Vector3)(Random.insideUnitCircle * strength);
        }
        else
        {
            remainTime = 0f;
            transform.localPosition = restPosition;
        }
    }
}
