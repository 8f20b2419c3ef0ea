using UnityEngine;

namespace CalviNor.UIAnimation
{
    /// <summary>
    /// A box that pops: it grows from startScale to full size as it fades in, and shrinks back as
    /// it fades out.
    /// </summary>
    public class UITweenPopupAnimation : UITweenFadeCrossAnimation
    {
        [SerializeField]
        protected float startScale = 0.5f;

        public override void AnimationUpdate(float deltaTime)
        {
            base.AnimationUpdate(deltaTime);
            TargetRecTransform.localScale = Vector3.one * Mathf.Lerp(startScale, 1f, progressInPercentage);
        }
    }
}
