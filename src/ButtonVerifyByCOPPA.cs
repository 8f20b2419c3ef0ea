/*
 * Locks a button when PluginWrapper reports the age as not valid. At Start the button is made
 * non-interactable. If includedImageSetter is on and this object has an ImageSetter, that setter
 * is switched to Deactive, and isDeactive hides the whole object. The check runs only at Start, so
 * later age changes have no effect here.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonVerifyByCOPPA : MonoBehaviour
{
    [SerializeField]
    protected Button targetButton;

    [SerializeField]
    protected bool isDeactive;

    [SerializeField]
    protected bool includedImageSetter = false;

    // Use this for initialization
    void Start()
    {
        if (!PluginWrapper.Instance.IsValidAge)
        {
            targetButton.interactable = false;

            if (includedImageSetter)
            {
                ImageSetter imageSetter = gameObject.GetComponent<ImageSetter>();
                if (imageSetter != null)
                {
                    imageSetter.SetStatus(ButtonStatus.Deactive);
                }
            }

            if (isDeactive)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
