using UnityEngine;

namespace CalviNor.UIAnimation
{
    /// <summary>
    /// Slides the target between two anchored positions over duration seconds in the frame loop:
    /// forward to "to", reverse back to "from".
    /// </summary>
    public class UITweenPosition : UITweenFadeCrossAnimation
    {
        [SerializeField]
        protected Vector2 from;

        [SerializeField]
        protected Vector2 to;

        public void PlayForward()
        {
            Play(true);
        }

        public void PlayReverse()
        {
            Play(false);
        }

        public override void AnimationUpdate(float deltaTime)
        {
            base.AnimationUpdate(deltaTime);
            TargetRecTransform.anchoredPosition = Vector2.Lerp(from, to, progressInPercentage);
        }

        /// <summary>
        /// Unlike a page, the target stays on screen at either end.
        /// </summary>
        public override void Stop()
        {
            isPlaying = false;
        }
    }
}
