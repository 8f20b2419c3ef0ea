/*
 * Asks for the player's birthday before entering the game. The confirm button stays inactive until
 * a date is picked, and EnterGame saves the date, applies the age policy and closes into the game.
 * The popup also opens the terms and privacy pages.
 */
using CalviNor;
using System;
using UnityEngine;

public class BirthdayPopup : MonoBehaviour
{
    [SerializeField]
    protected DateSelectionView datePicker;

    [SerializeField]
    protected TMPro.TextMeshProUGUI selectedDateText;

    [SerializeField]
    protected ImageSetter confirmButton;

    [SerializeField]
    protected GeneralPopupAnimation popupAnimation;

    bool isEnteredValidBirthday;
    string cachedBirthday;
    DateTime cachedDate;

    private void Start()
    {
        confirmButton.SetStatus(ButtonStatus.Deactive);
    }

    public void Show()
    {
        popupAnimation.Show();
    }

    public void SelectDate()
    {
        if(!datePicker.gameObject.activeSelf)
        {
            datePicker.gameObject.SetActive(true);
        }
        datePicker.Show();
    }

    public void OnDateSelected(DateTime dt)
    {
        isEnteredValidBirthday = true;
        cachedDate = dt;
        // Stored with DateTime.ToString, so the saved text follows the current culture's format.
        cachedBirthday = dt.ToString();
        confirmButton.SetStatus(ButtonStatus.Normal);
        // Shown as day-month-year, so 5 March 2001 becomes "05-03-2001".
        selectedDateText.text = string.Format("{0:00}-{1:00}-{2}", dt.Day, dt.Month, dt.Year);
    }

    public void EnterGame()
    {
        // Ignored until a date has been picked.
        if(isEnteredValidBirthday)
        {
            GameSave.IsValidBirthday = true;
            GameSave.PlayerBirthday = cachedBirthday;

            // Passes the result of the COPPA age check against 13 to the plugin.
            PluginWrapper.Instance.SetAgePolicyByCOPPA(cachedDate.ValidateDateByStandardCOPPA(13));

            // The game is entered only after the close animation ends.
            popupAnimation.Close(SceneInstance<InitGame>.Instance.EnterGame);
        }
    }

    public void ShowTerm()
    {
        PluginWrapper.Instance.ShowTermsOfService();
    }

    public void ShowPrivacyPolicy()
    {
        PluginWrapper.Instance.ShowPrivacyPolicy();
    }
}
