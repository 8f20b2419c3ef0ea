using CalviNor;
using UnityEngine;

/// <summary>
/// Swirls its object out of a centre point: it turns loop times around it while moving out to
/// distance, and ends at angle (degrees). OnSwirlComplete is heard for every swirl that ends.
/// </summary>
public class SwirlEffect : MonoBehaviour
{
    public static event MethodVoid OnSwirlComplete;

    protected float angle;
    protected float distance;
    protected float duration;
    protected int loop;
    protected Vector3 centre;
    protected float count;
    protected bool isPlaying;

    public void Play(float angle, float distance, float duration, int loop, Vector3 centre)
    {
        this.angle = angle;
        this.distance = distance;
        this.duration = duration;
        this.loop = loop;
        this.centre = centre;
        count = 0f;
        isPlaying = true;
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        count += Time.deltaTime;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(count / duration);
        float degree = angle - 360f * loop * (1f - t);
        Vector3 direction = new Vector3(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
        transform.position = centre + direction * distance * t;
        if (t >= 1f)
        {
            isPlaying = false;
            if (OnSwirlComplete != null)
            {
                OnSwirlComplete();
            }
        }
    }
}
