/*
 * Runs a settings screen made of pages, each a fade-cross animation indexed by SettingPage.
 * SwitchPage fades the target page in and the current one out, and tracks currentPage. Back
 * returns to the main page first and closes only from there. The version label is built on init
 * and rebuilt on localization changes while the popup is enabled. Showing saves the game. Closing
 * disables the scroll view, raises whatsNewClosed if the What's New page was open, and reports the
 * close to PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using CalviNor.UIAnimation;
using Evmevan;
using TMPro;

public class SettingPopup : SimplePopup
{
    [SerializeField]
    private UITweenFadeCrossAnimation[] settingPages;

    [SerializeField]
    private ScrollRectHandler scrollview;

    [SerializeField]
    private TextMeshProUGUI versionNumber;
    
    [SerializeField]
    private GameObject rateUsButton;

    public delegate void PageChangeEvent();
    public event PageChangeEvent whatsNewClosed;

    private SettingPage currentPage;

    protected override void InitPopup()
    {
        base.InitPopup();

        string build = CurrentBundleVersion.buildNumber;
        versionNumber.text = string.Format(Language.Get("txt_version"), Application.version, build);
        // The rate button appears only once the rating status is above 0.
        rateUsButton.gameObject.SetActive(GameSave.RatingStatus > 0);

        SoundManager.instance.OnPopupShow();
    }

    private void OnEnable()
    {
        Localization.LocalizeUpdate += OnLocalize;
    }

    private void OnDisable()
    {
        // Resets to the main page so the next opening starts there. Through SwitchPage, this also
        // plays the click sound.
        SwitchPage((int)SettingPage.MainPage);

        Localization.LocalizeUpdate -= OnLocalize;
    }

    /// <summary>
    /// pageIndex must be a valid settingPages index in SettingPage order, from MainPage at 0 to
    /// WhatsNew at 6.
    /// </summary>
    public void SwitchPage(int pageIndex)
    {
        int currentIndex = (int)currentPage;
        if (currentIndex != pageIndex)
        {
            // The page is activated before FadeIn so that it can animate in.
            if (!settingPages[pageIndex].gameObject.activeSelf)
            {
                settingPages[pageIndex].gameObject.SetActive(true);
            }

            settingPages[pageIndex].FadeIn();
            settingPages[currentIndex].FadeOut();

            currentPage = (SettingPage)pageIndex;
        }

        // This runs even when the page did not change, as does the click sound, so reselecting
        // Statistics refreshes it.
        if (pageIndex == (int)SettingPage.Statistics)
        {
            StatisticsUpdate.Instance.setStatistics();
        }

        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.Play("UIButtonClick", false);
        }
    }

    public override void BackAction()
    {
        if (currentPage == SettingPage.MainPage)
        {
            base.BackAction();
        }
        else
        {
            SwitchPage((int)SettingPage.MainPage);
        }
    }

    public override void Close()
    {
        scrollview.SetEnable(false);
        // Checked before base.Close, so listeners learn that What's New was the page being left.
        if (currentPage == SettingPage.WhatsNew)
        {
            whatsNewClosed.SafeInvoke();
        }

        base.Close();

        SoundManager.instance.OnPopupClose();

        // Reports the closed popup by its type name, "SettingPopup".
        SceneInstance<PopupManager>.Instance.OnPopupClosed?.Invoke(typeof(SettingPopup).ToString());
    }

    public override void PopupDidShow()
    {
        base.PopupDidShow();

        GameSave.Save();

        scrollview.SetEnable(true);
    }

    private void OnLocalize()
    {
        versionNumber.text = string.Format(Language.Get("txt_version", "Game"), Application.version, CurrentBundleVersion.buildNumber);
    }

    public enum SettingPage
    {
        MainPage,
        Language,
        Statistics,
        Tutorial,
        CloudSave,
        Facebook,
        WhatsNew,
    }
}
