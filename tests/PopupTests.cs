/*
 * Exercises popups and UI animations mostly without a scene: each test builds its own
 * PopupManager, opens popups from Hashtable property tables, and ticks the frame loop so queued
 * work happens. Private fields such as titles, buttons and the math-gate answer are read by
 * reflection. The tweens, the swirl and the gift effect are timed by advancing simulated seconds
 * and counting their end callbacks. The last three tests boot the battle scene and check that
 * table cells enable their buttons only when level and currency allow.
 */
using System;
using System.Collections;
using System.Reflection;
using CalviNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The popups: the queue, the plain popup's buttons, the loading popup and the back key.
/// </summary>
public class PopupTests : GameTest
{
    /// <summary>
    /// Built in the constructor, which runs after GameTest's reset, so every test starts with an
    /// empty queue.
    /// </summary>
    readonly PopupManager manager;

    public PopupTests()
    {
        manager = new GameObject("PopupManager").AddComponent<PopupManager>();
    }

    static string Title(SimplePopup popup)
    {
        // Reads the text of the private popupTitle label of a shown popup.
        FieldInfo f = typeof(SimplePopup).GetField("popupTitle", BindingFlags.Instance | BindingFlags.NonPublic);
        return ((TextMeshProUGUI)f.GetValue(popup)).text;
    }

    /// <summary>
    /// Builds the property table that ShowPopup and AddPopupToQueueAndShow take; a null button
    /// format leaves that button hidden.
    /// </summary>
    Hashtable Message(string title, ButtonFormat confirm = null, ButtonFormat dismiss = null)
    {
        Hashtable table = new Hashtable();
        table[PopupProperty.Prefab] = manager.GetPopupPrefab(PopupPrefab.SimplePopup);
        table[PopupProperty.Title] = title;
        table[PopupProperty.ConfirmButton] = confirm;
        table[PopupProperty.DismissButton] = dismiss;
        return table;
    }

    static int OpenPopups()
    {
        // Counts live SimplePopup objects, so the queue test can check that two are never open at
        // once.
        return UnityEngine.Object.FindObjectsOfType<SimplePopup>().Length;
    }

    [Fact]
    public void QueuedPopupsShowOneAtATimeInOrder()
    {
        manager.AddPopupToQueueAndShow(Message("first"));
        manager.AddPopupToQueueAndShow(Message("second"));
        manager.AddPopupToQueueAndShow(Message("third"));
        foreach (string title in new[] { "first", "second", "third" })
        {
            // Each tick lets the manager open the next queued popup, once the previous one was
            // closed.
            PlayerLoop.Tick();
            Assert.Equal(1, OpenPopups());
            Assert.Equal(title, Title(manager.ActivePopup));
            manager.ActivePopup.Close();
        }
        PlayerLoop.Tick();
        Assert.Equal(0, OpenPopups());
        Assert.Null(manager.ActivePopup);
    }

    [Fact]
    public void ConfirmButtonRunsItsActionAndClosesThePopup()
    {
        int confirmed = 0, dismissed = 0;
        // Only the confirm action runs; after a tick the popup object is destroyed, so Unity's
        // overloaded null check on popup is true.
        SimplePopup popup = manager.ShowPopup(Message("txt_reward", new ButtonFormat("txt_ok", () => confirmed++), new ButtonFormat("txt_cancel", () => dismissed++)));
        Assert.Same(popup, manager.ActivePopup);
        popup.Confirm();
        PlayerLoop.Tick();
        Assert.Equal(1, confirmed);
        Assert.Equal(0, dismissed);
        Assert.True(popup == null);
        Assert.Null(manager.ActivePopup);
    }

    [Fact]
    public void ButtonsWithoutAFormatAreHidden()
    {
        SimplePopup popup = manager.ShowPopup(Message("txt_oops", new ButtonFormat("txt_ok")));
        FieldInfo dismiss = typeof(SimplePopup).GetField("dismissButton", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo confirm = typeof(SimplePopup).GetField("confirmButton", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.False(((Component)dismiss.GetValue(popup)).gameObject.activeSelf);
        Assert.True(((Component)confirm.GetValue(popup)).gameObject.activeSelf);
    }

    [Fact]
    public void PopupShownOnTopDoesNotReleaseTheQueue()
    {
        manager.AddPopupToQueueAndShow(Message("queued"));
        manager.AddPopupToQueueAndShow(Message("next"));
        // ShowPopup opens over the queue without taking from it; closing it brings up the first
        // queued popup, and only that one is open.
        SimplePopup top = manager.ShowPopup(Message("on top"));
        Assert.Same(top, manager.ActivePopup);
        top.Close();
        PlayerLoop.Tick();
        Assert.Equal("queued", Title(manager.ActivePopup));
        Assert.Equal(1, OpenPopups());
    }

    [Fact]
    public void BackKeyClosesTheActivePopup()
    {
        manager.ShowPopup(Message("a"));
        // Escape held for one tick and released on the next acts as a back press and closes the
        // active popup.
        Input.keysHeld.Add(KeyCode.Escape);
        PlayerLoop.Tick();
        Input.keysHeld.Remove(KeyCode.Escape);
        PlayerLoop.Tick();
        Assert.Null(manager.ActivePopup);
    }

    [Fact]
    public void LoadingPopupClosesWhenItsConditionHolds()
    {
        bool done = false;
        int timedOut = 0;
        // With a 10 s timeout the popup is still open after 1 s, and 0.2 s after the condition
        // turns true it closes without calling the timeout action.
        manager.ShowAdvanceLoadingPopup(() => done, () => timedOut++, 10f);
        PlayerLoop.Run(1f);
        Assert.NotNull(manager.ActivePopup);
        done = true;
        PlayerLoop.Run(0.2f);
        Assert.Null(manager.ActivePopup);
        Assert.Equal(0, timedOut);
    }

    [Fact]
    public void LoadingPopupGivesUpAfterItsTimeout()
    {
        int timedOut = 0;
        // With a 2 s timeout the action has not run at 1.5 s and has run once by 2.5 s, which also
        // closes the popup.
        manager.ShowAdvanceLoadingPopup(() => false, () => timedOut++, 2f);
        PlayerLoop.Run(1.5f);
        Assert.Equal(0, timedOut);
        PlayerLoop.Run(1f);
        Assert.Equal(1, timedOut);
        Assert.Null(manager.ActivePopup);
    }

    [Fact]
    public void MathGateRunsTheActionOnlyAfterTheRightSum()
    {
        int ran = 0;
        manager.HandleShowMathGatePopup(() => ran++);
        MathGatePopup gate = (MathGatePopup)manager.ActivePopup;
        // The private answer is read so that answer + 1, e.g. 12 for 11, can be typed as the wrong
        // entry.
        int answer = (int)typeof(MathGatePopup).GetField("answer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gate);
        foreach (char digit in (answer + 1).ToString()) gate.Input(digit - '0');
        gate.Enter();
        Assert.Equal(0, ran);
        Assert.Equal(Evmevan.Language.Get("txt_math_gate_fail_title", "Game"), Title(manager.ActivePopup));
        manager.ActivePopup.Close();
        // Two backspaces clear the wrong entry, e.g. both digits of 12.
        gate.Backspace();
        gate.Backspace();
        foreach (char digit in answer.ToString()) gate.Input(digit - '0');
        gate.Enter();
        PlayerLoop.Tick();
        Assert.Equal(1, ran);
        Assert.Null(manager.ActivePopup);
    }

    [Fact]
    public void PageTweensEndInTheFrameLoop()
    {
        GameObject icon = new GameObject("Icon");
        CalviNor.UIAnimation.UITweenResizeAnimation grow = icon.AddComponent<CalviNor.UIAnimation.UITweenResizeAnimation>();
        int ended = 0;
        MethodVoid onEnd = () => ended++;
        CalviNor.UIAnimation.UITweenResizeAnimation.OnAnimationEnd += onEnd;
        // SetInitStatus(false, true) starts the icon at scale 0; FadeIn has not ended after 0.1 s
        // and has ended once, at full scale, by 0.4 s.
        grow.SetInitStatus(false, true);
        Assert.Equal(0f, grow.TargetRecTransform.localScale.x);
        grow.FadeIn();
        PlayerLoop.Run(0.1f);
        Assert.Equal(0, ended);
        PlayerLoop.Run(0.3f);
        Assert.Equal(1, ended);
        Assert.Equal(1f, grow.TargetRecTransform.localScale.x, 3);
        // FadeOut fires the same static end event and leaves the icon inactive.
        grow.FadeOut();
        PlayerLoop.Run(0.4f);
        // The static handler is removed before asserting, so a failing assertion cannot leave it
        // attached for later tests.
        CalviNor.UIAnimation.UITweenResizeAnimation.OnAnimationEnd -= onEnd;
        Assert.Equal(2, ended);
        Assert.False(icon.activeSelf);

        GeneralPopupAnimation popup = new GameObject("Popup").AddComponent<GeneralPopupAnimation>();
        int closed = 0;
        popup.Show();
        PlayerLoop.Run(0.4f);
        // The close callback is held until the close animation finishes, which takes under 0.4 s,
        // and then the popup object is hidden.
        popup.Close(() => closed++);
        Assert.Equal(0, closed);
        PlayerLoop.Run(0.4f);
        Assert.Equal(1, closed);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void SwirlEndsAtItsAngleAndDistance()
    {
        SwirlEffect swirl = new GameObject("Weapon").AddComponent<SwirlEffect>();
        int completed = 0;
        MethodVoid onComplete = () => completed++;
        SwirlEffect.OnSwirlComplete += onComplete;
        // The swirl has not completed after 0.5 s, has completed once by 1.1 s, and ends at x 1, y
        // 2.
        swirl.Play(90f, 2f, 1f, 1, new Vector3(1f, 0f, 0f));
        PlayerLoop.Run(0.5f);
        Assert.Equal(0, completed);
        PlayerLoop.Run(0.6f);
        SwirlEffect.OnSwirlComplete -= onComplete;
        Assert.Equal(1, completed);
        Assert.Equal(1f, swirl.transform.position.x, 3);
        Assert.Equal(2f, swirl.transform.position.y, 3);
    }

    [Fact]
    public void FairyGiftFallsThenBurstsWhereItLanded()
    {
        GameObject effect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/Effect/GiftEffect"));
        GiftEffectHandler gift = effect.GetComponent<GiftEffectHandler>();
        int bursts = 0;
        gift.Callback = position => bursts++;
        // Played from height 3, the gift has not burst after 1.5 s and bursts once by 2.5 s.
        gift.Play(new Vector3(0f, 3f, 0f));
        PlayerLoop.Run(1.5f);
        Assert.Equal(0, bursts);
        PlayerLoop.Run(1f);
        Assert.Equal(1, bursts);
    }

    /// <summary>
    /// Hides GameTest.StartBattle: it skips only the general tutorial and returns the scene's
    /// ActionController instead of DataCenter.
    /// </summary>
    static new ActionController StartBattle()
    {
        GameSave.GeneralTutorial = -1;
        Load("BattleScene");
        PlayerLoop.Run(1f);
        return SceneInstance<ActionController>.Instance;
    }

    [Fact]
    public void SkillRowUnlocksItsSkillForGoldFromItsUnlockLevel()
    {
        ActionController action = StartBattle();
        // Plenty of gold, so only the unlock level decides whether the skill row's button works.
        action.GainMainCurrency(1e15);
        PlayerLoop.Run(0.3f);
        ActiveSkillCell cell = new GameObject("SkillCell").AddComponent<ActiveSkillCell>();
        // Points the cell at the first row after the table's custom cells, paired here with the
        // skill of order 0.
        cell.SetRowNumber(MainHeroTableView.CustomCellCount);
        ActiveSkillData skill = DataCenter.Instance.GetActiveSkillDataByOrder(0);
        // Below the unlock level the button is disabled, and a click leaves the skill at level 0.
        Assert.True(DataCenter.Instance.Vellafen.Level < skill.UnLockLevel);
        Assert.False(cell.LevelupButton.interactable);
        cell.OnLevelupClicked();
        Assert.Equal(0, GameSave.GetActiveSkillLevel(skill.Id));

        // After UpgradeMainHero with the unlock level and a refresh, the button enables, and a
        // click buys level 1 for gold.
        Assert.True(action.UpgradeMainHero(skill.UnLockLevel));
        PlayerLoop.Run(0.3f);
        cell.UpdateProgressiveInformations();
        Assert.True(cell.LevelupButton.interactable);
        double gold = DataCenter.Instance.MainCurrency;
        cell.OnLevelupClicked();
        PlayerLoop.Run(0.3f);
        Assert.Equal(1, GameSave.GetActiveSkillLevel(skill.Id));
        Assert.True(DataCenter.Instance.MainCurrency < gold);
    }

    [Fact]
    public void StoreRowOffersItsGemItemOnlyWhenTheGemsCoverThePrice()
    {
        ActionController action = StartBattle();
        int row = DataCenter.EffectItemDic.FindIndex(item => item.CurrencyType == ShopCurrency.Gem && item.Price > 0);
        ShopItemData item = DataCenter.EffectItemDic[row];
        // Gaining the negative of the current gems brings them to zero.
        action.GainPremiumCurrency(-DataCenter.Instance.PremiumCurrency);
        ShopCell cell = new GameObject("ShopCell").AddComponent<ShopCell>();
        cell.SetRowNumber(row);
        Button buy = (Button)typeof(ShopCell).GetField("purchaseButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cell);
        Assert.False(buy.interactable);

        Assert.Equal(Evmevan.Language.Get(item.Name, "Shop"), ((TextMeshProUGUI)typeof(ShopCell).GetField("title", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cell)).text);

        // The boundary: price - 1 gems leave the button disabled, and exactly the price enables
        // it.
        action.GainPremiumCurrency(item.Price - 1);
        cell.UpdateProgressiveInformations();
        Assert.False(buy.interactable);
        action.GainPremiumCurrency(1);
        cell.UpdateProgressiveInformations();
        Assert.True(buy.interactable);
    }

    [Fact]
    public void ArtifactRowOpensTheSpinPopupOnlyWhenTheRelicsCoverTheNextArtifact()
    {
        ActionController action = StartBattle();
        PopupManager popups = SceneInstance<PopupManager>.Instance;
        long price;
        // Relics go to zero, and CheckArtifactPrice passes the next artifact's price back through
        // its out parameter.
        action.GainRelics(-DataCenter.Instance.Relics);
        DataCenter.Instance.CheckArtifactPrice(out price);
        ArtifactHandlerCell cell = new GameObject("ArtifactHandlerCell").AddComponent<ArtifactHandlerCell>();
        cell.SetRowNumber(0);
        Assert.False(cell.PurchaseButton.interactable);
        // While the relics fall short, a click opens no popup.
        cell.OnPurchaseClicked();
        Assert.Null(popups.ActivePopup);

        // Exactly the price in relics enables the button, and a click opens the SpinPopup.
        action.GainRelics(price);
        cell.UpdateProgressiveInformations();
        Assert.True(cell.PurchaseButton.interactable);
        cell.OnPurchaseClicked();
        Assert.IsType<SpinPopup>(popups.ActivePopup);
    }
}
