using UnityEngine;

/// <summary>
/// Floats its object from one point to another over duration seconds, slowing as it lands, then
/// sends landMessage to itself and its parents (the gift's Explosion).
/// </summary>
public class FloatingAnimator : AnimatingUpdater
{
    [SerializeField]
    protected float duration = 1f;

    [SerializeField]
    protected string landMessage = "Explosion";

    protected Vector3 fromPosition;
    protected Vector3 toPosition;
    protected float count;
    protected bool isPlaying;

    public void Set(Vector3 from, Vector3 to)
    {
        fromPosition = from;
        toPosition = to;
    }

    public void Play()
    {
        count = 0f;
        isPlaying = true;
        transform.position = fromPosition;
    }

    protected override void UpdateProgress(float deltaTime)
    {
        if (!isPlaying)
        {
            return;
        }
        count += deltaTime;
        float t = Mathf.Clamp01(count / duration);
        transform.position = Vector3.Lerp(fromPosition, toPosition, 1f - (1f - t) * (1f - t));
        if (t >= 1f)
        {
            isPlaying = false;
            if (!string.IsNullOrEmpty(landMessage))
            {
                for (Transform node = transform; node != null; node = node.parent)
                {
                    node.gameObject.SendMessage(landMessage);
                }
            }
        }
    }
}
