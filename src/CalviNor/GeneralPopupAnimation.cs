using CalviNor.UIAnimation;
using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// Opens and closes a popup by its scale; Close runs its callback once the popup is gone.
    /// </summary>
    public class GeneralPopupAnimation : UITweenPopupAnimation
    {
        protected System.Action closeCallback;

        public void Show()
        {
            SetInitStatus(false, true);
            FadeIn();
        }

        public void Close(System.Action callback)
        {
            closeCallback = callback;
            FadeOut();
            if (!isPlaying)
            {
                Stop();
            }
        }

        public override void Stop()
        {
            base.Stop();
            if (!isShowing && closeCallback != null)
            {
                System.Action callback = closeCallback;
                closeCallback = null;
                callback();
            }
        }
    }
}
