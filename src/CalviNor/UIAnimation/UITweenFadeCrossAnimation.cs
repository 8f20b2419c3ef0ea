using UnityEngine;

namespace CalviNor.UIAnimation
{
    /// <summary>
    /// Shows or hides a page over duration seconds in the frame loop. progressInPercentage runs
    /// from 0 (hidden) to 1 (shown); subclasses draw it in AnimationUpdate. A page faded out is
    /// deactivated when the fade ends.
    /// </summary>
    public class UITweenFadeCrossAnimation : MonoBehaviour
    {
        [SerializeField]
        protected float duration = 0.25f;

        [SerializeField]
        protected RectTransform targetRecTransform;

        protected float progressInPercentage = 1f;
        protected bool isShowing = true;
        protected bool isPlaying;

        public RectTransform TargetRecTransform
        {
            get
            {
                if (targetRecTransform == null)
                {
                    targetRecTransform = transform as RectTransform;
                }
                return targetRecTransform;
            }
        }

        public bool IsPlaying { get { return isPlaying; } }

        public virtual void FadeIn()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            Play(true);
        }

        public virtual void FadeOut()
        {
            if (!gameObject.activeInHierarchy)
            {
                // Nothing on screen to fade: it is hidden at once.
                SetInitStatus(false, true);
                return;
            }
            Play(false);
        }

        /// <summary>
        /// Puts the page at its shown or hidden end; immediate draws it there at once.
        /// </summary>
        public void SetInitStatus(bool isShow, bool immediate)
        {
            isPlaying = false;
            isShowing = isShow;
            progressInPercentage = isShow ? 1f : 0f;
            if (immediate)
            {
                AnimationUpdate(0f);
            }
        }

        protected void Play(bool show)
        {
            isShowing = show;
            isPlaying = true;
            if (duration <= 0f)
            {
                progressInPercentage = show ? 1f : 0f;
            }
        }

        protected virtual void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            AnimationUpdate(Time.deltaTime);
            if (progressInPercentage == (isShowing ? 1f : 0f))
            {
                Stop();
            }
        }

        public virtual void AnimationUpdate(float deltaTime)
        {
            float step = duration <= 0f ? 1f : deltaTime / duration;
            progressInPercentage = Mathf.Clamp01(progressInPercentage + (isShowing ? step : -step));
        }

        /// <summary>
        /// Ends the fade where it is; a page faded out is deactivated.
        /// </summary>
        public virtual void Stop()
        {
            isPlaying = false;
            if (!isShowing)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
