/*
 * Hosts the bingo event screens, keeps the shown point balance current and closes itself when a
 * new in-game day starts. Scrolling is enabled only while the popup is shown. Closing, or backing
 * out from the prize page, returns the menu switcher to its first page.
 */
using CalviNor;
using System;
using UnityEngine;

public class BingoPopup : SimplePopup
{
    [SerializeField]
    protected TMPro.TextMeshProUGUI currency;        // 보유중인 재화

    [SerializeField]
    protected ScrollRectHandler scrollHandler;

    [SerializeField]
    MenuSwitcher menuSwitch;

    [SerializeField]
    BingoPrizePage prizePage;

    protected void OnEnable()
    {
        // Fills the balance right away; the amount argument is ignored and GameSave.BingoPoint is
        // read instead.
        OnSpecialEventCurrencyIncrease(0);
        ActionController.OnSpecialEventCurrencyIncrease += OnSpecialEventCurrencyIncrease;
        InGameTimer.OnNewDay += OnNewDay;
    }

    private void OnNewDay(DateTime date)
    {
        Close();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ActionController.OnSpecialEventCurrencyIncrease -= OnSpecialEventCurrencyIncrease;
        InGameTimer.OnNewDay -= OnNewDay;
    }

    protected override void InitPopup()
    {
        base.InitPopup();
    }

    public override void PopupDidShow()
    {
        base.PopupDidShow();
        scrollHandler.SetEnable(true);
    }

    public override void Close()
    {
        scrollHandler.SetEnable(false);
        // Resets to the first menu so the next open doesn't start on the prize page.
        menuSwitch.Switch(0);
        base.Close();
    }
    
    void OnSpecialEventCurrencyIncrease(int amount)
    {
        currency.text = GameSave.BingoPoint.ToString();
    }

    public override void BackAction()
    {
        // Back from the prize page returns to the first menu instead of closing.
        if(prizePage.gameObject.activeSelf)
        {
            menuSwitch.Switch(0);
        }
        else
        {
            Close();
        }
    }
}
