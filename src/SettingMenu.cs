/*
 * Backs the settings screen: its public methods are UI callbacks that change sound, voice-over,
 * notification, vibration and language settings or open pages through PluginWrapper. Each on/off
 * button has two ImageSetters, one on the button and one on its first child; setButtonsOnStart
 * caches them and sets them from GameSave in Start, and the toggle callbacks then keep both in
 * step with the new state. Notification and vibration turn off at once but only turn on after
 * PopupManager's HandleShowMathGatePopup invokes its callback. ShowStory reuses an existing
 * ComicController or creates one from a Resources prefab.
 */
using CalviNor;
using UnityEngine;
using UnityEngine.UI;

public class SettingMenu : MonoBehaviour
{
    [SerializeField]
    private SettingPopup settingPopup = null;

    [SerializeField]
    private GameObject musicButton = null;

    [SerializeField]
    private GameObject sfxButton = null;

    [SerializeField]
    private GameObject voButton = null;

    [SerializeField]
    private GameObject notificationButton = null;

    [SerializeField]
    private GameObject vibrationButton = null;

    [SerializeField]
    private Toggle musicToggle = null;

    [SerializeField]
    private Toggle sfxToggle = null;

    [SerializeField]
    private Toggle vibrationToggle = null;

    [SerializeField]
    private Sprite blueButton = null;

    [SerializeField]
    private Sprite grayButton = null;

    /// <summary>
    /// Cached in setButtonsOnStart; the toggle callbacks dereference them, so they fail if called
    /// before Start.
    /// </summary>
    private ImageSetter musicButtonImage = null;
    private ImageSetter musicButtonStop = null;
    private ImageSetter sfxButtonImage = null;
    private ImageSetter sfxButtonStop = null;
    private ImageSetter voButtonImage = null;
    private ImageSetter voButtonStop = null;
    private ImageSetter notificationButtonImage = null;
    private ImageSetter notificationButtonStop = null;
    private ImageSetter vibrationButtonImage = null;
    private ImageSetter vibrationButtonStop = null;

    private void Start()
    {
        // Must run first: it caches the ImageSetters that every toggle callback uses.
        setButtonsOnStart();

        // Set toggles
        musicToggle.isOn = GameSave.MusicOn;
        sfxToggle.isOn = GameSave.SfxOn;
    }

    // Restore Purchase
    public void RestorePurchase()
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        // Restoring is handed entirely to PluginWrapper; nothing here records the result.
        PluginWrapper.Instance.PurchaseRestore();
    }

    public void ChangeLanguages(string language)
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        // Sets the live language, stores it in GameSave, then updates the news links for that
        // language.
        Localization.language = language;
        GameSave.GameLanguage = language;
        PluginWrapper.Instance.SetNewsLinks(language);
    }

    public void ToggleMusic(bool isOn)
    {
        SoundManager.Instance.ToggleMusic(isOn);

        // The click plays only on the turning-on path; both images show Normal when on and
        // Deactive when off.
        if (isOn)
        {
            SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
            musicButtonImage.SetStatus(ButtonStatus.Normal);
            musicButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            musicButtonImage.SetStatus(ButtonStatus.Deactive);
            musicButtonStop.SetStatus(ButtonStatus.Deactive);
        }
    }

    public void ToggleSfx(bool isOn)
    {
        // SFX is enabled before the click is played, so the click can sound; the off path plays no
        // click.
        SoundManager.Instance.ToggleSFX(isOn);

        if (isOn)
        {
            SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
            sfxButtonImage.SetStatus(ButtonStatus.Normal);
            sfxButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            sfxButtonImage.SetStatus(ButtonStatus.Deactive);
            sfxButtonStop.SetStatus(ButtonStatus.Deactive);
        }
    }

    public void ToggleVO(bool isOn)
    {
        // Unlike music and sfx, no click sound is played for voice-over.
        VoiceOverController.Instance.ToggleVO(isOn);

        if (isOn)
        {
            voButtonImage.SetStatus(ButtonStatus.Normal);
            voButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            voButtonImage.SetStatus(ButtonStatus.Deactive);
            voButtonStop.SetStatus(ButtonStatus.Deactive);
        }
    }

    public void ToggleNotification()
    {
        // Turning off takes effect immediately; turning on waits for the callback below.
        if (GameSave.NotificationOn)
        {
            notificationButtonImage.SetStatus(ButtonStatus.Deactive);
            notificationButtonStop.SetStatus(ButtonStatus.Deactive);
            GameSave.NotificationOn = false;
        }
        else
        {

            SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
            // GameSave.NotificationOn and the images change only if PopupManager invokes this
            // callback; if it never runs, the setting stays off.
            SceneInstance<PopupManager>.Instance.HandleShowMathGatePopup(() =>
            {
                notificationButtonImage.SetStatus(ButtonStatus.Normal);
                notificationButtonStop.SetStatus(ButtonStatus.Normal);
                GameSave.NotificationOn = true;
            });
        }
    }

    public void ToggleVibration()
    {

        if (GameSave.VibrationOn)
        {
            vibrationButtonImage.SetStatus(ButtonStatus.Deactive);
            vibrationButtonStop.SetStatus(ButtonStatus.Deactive);
            GameSave.VibrationOn = false;
        }
        else
        {
            SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
            // Same gate as notifications: vibration stays off until this callback runs.
            SceneInstance<PopupManager>.Instance.HandleShowMathGatePopup(() =>
            {
                vibrationButtonImage.SetStatus(ButtonStatus.Normal);
                vibrationButtonStop.SetStatus(ButtonStatus.Normal);
                GameSave.VibrationOn = true;
            });
        }
    }

    private void setButtonsOnStart()
    {
        musicButtonImage = musicButton.GetComponent<ImageSetter>();
        // The second ImageSetter sits on child 0 of each button; GetChild throws if the button has
        // no children.
        musicButtonStop = musicButton.transform.GetChild(0).GetComponent<ImageSetter>();

        sfxButtonImage = sfxButton.GetComponent<ImageSetter>();
        sfxButtonStop = sfxButton.transform.GetChild(0).GetComponent<ImageSetter>();

        voButtonImage = voButton.GetComponent<ImageSetter>();
        voButtonStop = voButton.transform.GetChild(0).GetComponent<ImageSetter>();

        notificationButtonImage = notificationButton.GetComponent<ImageSetter>();
        notificationButtonStop = notificationButton.transform.GetChild(0).GetComponent<ImageSetter>();

        vibrationButtonImage = vibrationButton.GetComponent<ImageSetter>();
        vibrationButtonStop = vibrationButton.transform.GetChild(0).GetComponent<ImageSetter>();

        // Each button shows Normal when its saved flag is on and Deactive when off, the same
        // mapping the toggle callbacks use.
        if (GameSave.MusicOn)
        {
            musicButtonImage.SetStatus(ButtonStatus.Normal);
            musicButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            musicButtonImage.SetStatus(ButtonStatus.Deactive);
            musicButtonStop.SetStatus(ButtonStatus.Deactive);
        }

        if (GameSave.SfxOn)
        {
            sfxButtonImage.SetStatus(ButtonStatus.Normal);
            sfxButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            sfxButtonImage.SetStatus(ButtonStatus.Deactive);
            sfxButtonStop.SetStatus(ButtonStatus.Deactive);
        }

        if (GameSave.NotificationOn)
        {
            notificationButtonImage.SetStatus(ButtonStatus.Normal);
            notificationButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            notificationButtonImage.SetStatus(ButtonStatus.Deactive);
            notificationButtonStop.SetStatus(ButtonStatus.Deactive);
        }

        if (GameSave.VibrationOn)
        {
            vibrationButtonImage.SetStatus(ButtonStatus.Normal);
            vibrationButtonStop.SetStatus(ButtonStatus.Normal);
        }
        else
        {
            vibrationButtonImage.SetStatus(ButtonStatus.Deactive);
            vibrationButtonStop.SetStatus(ButtonStatus.Deactive);
        }
    }

    public void ShowNews()
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        PluginWrapper.Instance.ShowNews();
    }

    /// <summary>
    /// Unlike most page openers here, the Facebook, Twitter, Instagram, YouTube and rate pages play
    /// no click sound.
    /// </summary>
    public void ShowFBPage()
    {
        PluginWrapper.Instance.ShowFaceBookPage();
    }

    public void ShowPrivacyPolicy()
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        PluginWrapper.Instance.ShowPrivacyPolicy();
    }

    public void ShowCustomerSupport()
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        PluginWrapper.Instance.ShowCustomerSupport();
    }

    public void ShowMoreApps()
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        PluginWrapper.Instance.ShowMoreApps();
    }

    public void ShowTwitterPage()
    {
        PluginWrapper.Instance.ShowTwitterPage();
    }

    public void ShowInstagramPage()
    {
        PluginWrapper.Instance.ShowInstagramPage();
    }

    public void ShowYoutubePage()
    {
        PluginWrapper.Instance.ShowYoutubePage();
    }

    public void ShowRateUs()
    {
        PluginWrapper.Instance.ShowRateApp();
    }

    public void ShowStory()
    {
        SoundManager.Instance.Play(SoundKey.UIButtonClick.ToString(), false);
        // Also finds inactive controllers, so a comic already made but hidden is reused and
        // reactivated; the loaded prefab asset, which is in no scene, is left out.
        ComicController[] controllers = System.Array.FindAll(Resources.FindObjectsOfTypeAll<ComicController>(), c => c.gameObject.scene.name != null);
        if (controllers.Length == 0)
        {
            GameObject controllerPrefab = Resources.Load<GameObject>("Prefab/ComicController");
            if (controllerPrefab != null)
            {
                // GameObject.Find only returns active objects, so an active object named TopCanvas
                // must exist or the next line throws.
                GameObject topCanvas = GameObject.Find("TopCanvas");
                GameObject comic = Instantiate(controllerPrefab, topCanvas.transform);
                // The last sibling draws on top of the canvas's other children.
                comic.transform.SetAsLastSibling();
                ComicController controller = comic.GetComponent<ComicController>();
                // A newly made controller is started right away with the same argument as a reused
                // one.
                controller.StartComic(false);

            }
            else
            {
                // A missing prefab is only logged; no comic is shown.
                Debug.Log("Unable to find prefab ComicController");
            }
        }
        else if (controllers.Length > 0)
        {
            // Only the first match is reactivated and restarted.
            var controller = controllers[0];
            controller.gameObject.SetActive(true);
            controller.StartComic(false);
        }
    }
}
