/*
 * Health bar with a trailing delay fill: the main bar jumps to each new value, while delayHpBar
 * drains toward it every frame at speed fill units per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatingBarHandler : BarHandler
{
    [SerializeField]
    protected Image delayHpBar;
    protected float targetProgress;
    protected float currentProgress;
    [SerializeField]
    protected float speed = 1f;

    public override void UpdateContent(string nameKey, string hp, float progress)
    {
        // A rise or a reset to zero snaps both bars. A drop from 0.8 to 0.5 leaves currentProgress
        // at 0.8, and Update then lowers it to 0.5.
        if(progress > targetProgress || progress == 0)
        {
            currentProgress = progress;
            delayHpBar.fillAmount = progress;
        }
        else
        {
            currentProgress = targetProgress;
        }
        base.UpdateContent(nameKey, hp, progress);
        targetProgress = progress;
    }

    private void Update()
    {
        if(currentProgress > targetProgress)
        {
            currentProgress = Mathf.Max(targetProgress, currentProgress - Time.deltaTime * speed);
            delayHpBar.fillAmount = currentProgress;
        }
    }
}
