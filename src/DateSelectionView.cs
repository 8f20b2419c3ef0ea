using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The birthday picker: a day, month and year are chosen, and a valid date is handed to the
/// BirthdayPopup it sits in, which then shows it.
/// </summary>
public class DateSelectionView : MonoBehaviour
{
    [SerializeField]
    protected Text message;

    public void Show()
    {
        gameObject.SetActive(true);
        message.text = string.Empty;
    }

    public void Select(int year, int month, int day)
    {
        if (year < 1900 || year > DateTime.Now.Year || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
        {
            message.text = "?";
            return;
        }
        GetComponentInParent<BirthdayPopup>().OnDateSelected(new DateTime(year, month, day));
        gameObject.SetActive(false);
    }
}
