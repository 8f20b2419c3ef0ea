using UnityEngine;
using UnityEngine.UI;

namespace CalviNor.UIAnimation
{
    /// <summary>
    /// Turns the target image from one colour to another over duration seconds in the frame loop.
    /// </summary>
    public class UITweenColor : UITweenFadeCrossAnimation
    {
        [SerializeField]
        protected Image target;

        [SerializeField]
        protected Color from = Color.white;

        [SerializeField]
        protected Color to = Color.white;

        public void PlayForward()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            progressInPercentage = 0f;
            Play(true);
        }

        public override void AnimationUpdate(float deltaTime)
        {
            base.AnimationUpdate(deltaTime);
            target.color = Color.Lerp(from, to, progressInPercentage);
        }
    }
}
