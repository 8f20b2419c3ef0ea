/*
 * Toggles the autosave setting and mirrors GameSave.AutoSaveEnabled into a checkmark and a
 * localized label. Turning it on requires ParseController to report a current user. Without one,
 * the toggle falls back to the disabled state and shows the third text key instead of the plain
 * disabled text.
 */
using UnityEngine;
using UnityEngine.UI;
using Evmevan;

public class AutoSaveButton : MonoBehaviour
{
    [SerializeField]
    private GameObject check;
    [SerializeField]
    private Text autosaveText;

    /// <summary>
    /// Refreshes the display from the saved flag each time the object is shown, so the checkmark
    /// matches the stored setting.
    /// </summary>
    private void OnEnable()
    {
        if(GameSave.AutoSaveEnabled)
        {
            AutoSaveEnabled(SceneInstance<ParseController>.Instance.IsCurrentUserAvailable);
        }
        else
        {
            AutoSaveDisabled(SceneInstance<ParseController>.Instance.IsCurrentUserAvailable);
        }
    }

    public void OnAutoSaveClicked()
    {
        if(GameSave.AutoSaveEnabled)
        {
            AutoSaveDisabled(SceneInstance<ParseController>.Instance.IsCurrentUserAvailable);
        }
        else
        {
            AutoSaveEnabled(SceneInstance<ParseController>.Instance.IsCurrentUserAvailable);
        }
    }

    protected virtual void AutoSaveEnabled(bool loggedInSocial)
    {
        if(loggedInSocial)
        {
            GameSave.AutoSaveEnabled = true;
            check.SetActive(true);
            autosaveText.text = Language.Get("txt_autosave_enabled", "Game");
        }
        else
        {
            // Without a user, autosave cannot be turned on, so the flag is forced false and the
            // not-logged-in label is shown.
            AutoSaveDisabled(false);
        }
    }

    protected virtual void AutoSaveDisabled(bool loggedInSocial)
    {
        GameSave.AutoSaveEnabled = false;
        check.SetActive(false);
        if (loggedInSocial)
        {
            autosaveText.text = Language.Get("txt_autosave_disabled", "Game");
        }
        else
        {
            autosaveText.text = Language.Get("txt_autosave_disabled_social_google", "Game");
        }
    }
}
