/*
 * Picks the button sprite from a separate set of three serialized sprites when running on Android,
 * and defers to ImageSetter's own handling on every other platform.
 */
using UnityEngine;

public class MultiImageSetter : ImageSetter
{
    [SerializeField]
    protected Sprite googleNormalSprite = null;

    [SerializeField]
    protected Sprite googleActiveSprite = null;

    [SerializeField]
    protected Sprite googleDeactiveSprite = null;

    public override void SetStatus(ButtonStatus status)
    {
        // Application.platform is read on every call, so in the editor the base sprites are used
        // even when building for Android.
        if (Application.platform == RuntimePlatform.Android)
        {
            SetAndroidStatus(status);
        }
        else
        {
            base.SetStatus(status);
        }
    }

    public virtual void SetAndroidStatus(ButtonStatus status)
    {
        // A status whose Android sprite is unassigned, or that has no case here, leaves Target's
        // current sprite as it is.
        switch (status)
        {
            case ButtonStatus.Normal:
                if (googleNormalSprite)
                {
                    Target.sprite = googleNormalSprite;
                }
                break;
            case ButtonStatus.Active:
                if (googleActiveSprite)
                {
                    Target.sprite = googleActiveSprite;
                }
                break;
            case ButtonStatus.Deactive:
                if (googleDeactiveSprite)
                {
                    Target.sprite = googleDeactiveSprite;
                }
                break;
        }
    }
}
