using UnityEngine;

/// <summary>
/// Base of the animators that move their object themselves: UpdateProgress runs every frame with
/// the frame's time.
/// </summary>
public abstract class AnimatingUpdater : MonoBehaviour
{
    protected abstract void UpdateProgress(float deltaTime);

    protected virtual void Update()
    {
        UpdateProgress(Time.deltaTime);
    }
}
