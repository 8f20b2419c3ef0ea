/*
 * Sets the sprite on the sibling Image to match a button status. If no sprite is assigned for that
 * status, the current sprite stays. It can also resize the Image to the sprite's native size.
 * SetUIActive maps true to Normal and false to Deactive.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageSetter : MonoBehaviour
{
    [SerializeField]
    protected Sprite normalSprite;
    public Sprite NormalSprite
    {
        get { return normalSprite; }
        set { normalSprite = value; }
    }

    [SerializeField]
    protected Sprite activeSprite;
    public Sprite ActiveSprite
    {
        get { return activeSprite; }
        set { activeSprite = value; }
    }

    [SerializeField]
    protected Sprite deactiveSprite;
    public Sprite DeactiveSprite
    {
        get { return deactiveSprite; }
        set { deactiveSprite = value; }
    }

    [SerializeField]
    protected bool setNativeSize;

    protected Image target;
    /// <summary>
    /// Looked up with GetComponent once on first use and cached; RequireComponent ensures an Image
    /// is present.
    /// </summary>
    public Image Target
    {
        get
        {
            if (target == null)
            {
                target = GetComponent<Image>();
            }
            return target;
        }
    }

    public virtual void SetStatus(ButtonStatus status)
    {
        switch (status)
        {
            case ButtonStatus.Normal:
                // Unity's bool conversion treats an unassigned or destroyed sprite as false, so a
                // missing sprite leaves the current one in place.
                if (normalSprite)
                {
                    Target.sprite = normalSprite;
                }
                break;
            case ButtonStatus.Active:
                if (activeSprite)
                {
                    Target.sprite = activeSprite;
                }
                break;
            case ButtonStatus.Deactive:
                if (deactiveSprite)
                {
                    Target.sprite = deactiveSprite;
                }
                break;
        }

        // Runs for every status, including those with no sprite, so the size always matches the
        // sprite now shown.
        if (setNativeSize)
        {
            Target.SetNativeSize();
        }
    }

    public void SetUIActive(bool isActive)
    {
        // This path never selects Active; a caller that needs it calls SetStatus directly.
        if (isActive)
        {
            SetStatus(ButtonStatus.Normal);
        }
        else
        {
            SetStatus(ButtonStatus.Deactive);
        }
    }
}
