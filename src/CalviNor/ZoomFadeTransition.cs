using CalviNor.UIAnimation;
using UnityEngine;
using UnityEngine.UI;

namespace CalviNor
{
    /// <summary>
    /// Brings a new picture in: the image takes the sprite, then zooms down from zoom times its
    /// size while it fades in.
    /// </summary>
    public class ZoomFadeTransition : UITweenFadeCrossAnimation
    {
        [SerializeField]
        protected Image image;

        [SerializeField]
        protected float zoom = 2f;

        public void PlayTransition(Sprite sprite)
        {
            image.sprite = sprite;
            SetInitStatus(false, true);
            FadeIn();
        }

        public override void AnimationUpdate(float deltaTime)
        {
            base.AnimationUpdate(deltaTime);
            image.transform.localScale = Vector3.one * Mathf.Lerp(zoom, 1f, progressInPercentage);
            Color color = image.color;
            color.a = progressInPercentage;
            image.color = color;
        }
    }
}
