/*
 * Shows a countdown to the Easter event end date saved in GameSave, plus a button that jumps to
 * the shop's effect list. The countdown starts in InitPopup and is restarted whenever
 * PluginWrapper reports event dates. GoToStore switches menus, scrolls the shop table to the top,
 * closes the popup and logs an analytics event.
 */
using Evmevan;
using CalviNor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BundleNotificationPopup : SimplePopup
{
    [SerializeField]
    private CountDownTMPro timerText;

    private DateTime targetDate;
    private TableViewBase tableView;


    private void OnEnable()
    {
        PluginWrapper.OnEventDateReceived += OnEventDateReceived;
    }

    private void OnDisable()
    {
        PluginWrapper.OnEventDateReceived -= OnEventDateReceived;
    }

    protected override void InitPopup()
    {
        ParseDateTime(GameSave.EasterEventEndDate);
        // Uses the simple countdown format here; a later date update switches to the full
        // "countdown" format.
        timerText.FormatType = "countdownSimple";
        timerText.SetCountDown(targetDate, null, "0d 00:00:00");
        timerText.Play();
        base.InitPopup();
    }

    public override void Close()
    {
        base.Close();
    }

    public override void BackAction()
    {
        // Back closes the popup the same way Close does.
        base.Close();
    }

    private void OnEventDateReceived()
    {
        // An empty date leaves the running countdown untouched and only logs.
        if (GameSave.EasterEventEndDate != string.Empty)
        {
            ParseDateTime(GameSave.EasterEventEndDate);
            timerText.FormatType = "countdown";
            timerText.SetCountDown(targetDate, null, "0d 00:00:00");
            timerText.Play();
        }
        else
        {
            Debug.Log("GS_EasterEventEndDate: " + GameSave.EasterEventEndDate);
        }
    }

    public void GoToStore()
    {
        MenuController.Instance.SwitchMenu(MenuContent.Shop);
        MenuController.Instance.SwitchToShopEffect();
        tableView = ScrollToTop ("Menus/ShopMenu/ShopEffect");
        Close();
        
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("Current_Stage: ", PluginWrapper.Instance.FlurryParamRounding(DataCenter.Instance.CurrentStage.CurrentRound, 100));
        eventParams.Add("Prestige_Count: ", PluginWrapper.Instance.FlurryParamRounding(GameSave.PrestigeTimes, 10));
        PluginWrapper.Instance.LogFlurryEvent("BundlePopup_Go_To_Store", eventParams);
    }

    private void ParseDateTime(string dateTime)
    {
        // A string that doesn't parse leaves targetDate at DateTime.MinValue, since TryParse sets
        // its out value to default on failure.
        DateTime.TryParse(dateTime, out targetDate);
        Debug.Log("BundleNotification: " + targetDate.ToString());
    }

    public TableViewBase ScrollToTop(string path)
    {
        // GameObject.Find returns null for a missing or inactive object, so the path must name an
        // active object with a TableViewBase.
        var element = GameObject.Find(path).GetComponent<TableViewBase>();
        element.TableViewScript.scrollY = 0;
        return element;
    }
}
