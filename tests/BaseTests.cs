/*
 * Exercises the shared helpers and components the game builds on. Most tests create their objects
 * directly, and only the battle HUD check loads BattleScene. The formatting tests pin exact
 * strings for countdowns, big numbers and percentages. The others cover key conversion, delegate
 * calls, time conversion, the main-thread dispatcher, the queue, singleton and per-scene lookup,
 * copying, pooling, hierarchy helpers, renderer sorting, gesture encoding and button copies.
 * Frame-driven tests advance the engine with PlayerLoop.Tick and PlayerLoop.Run, so work queued
 * for a frame appears only after one of those calls.
 */
using System;
using System.Collections.Generic;
using CalviNor;
using CalviNor.Extensions;
using CalviNor.Extensions.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The base pieces: number and time formats as the game's labels show them, table keys, events,
/// gesture directions and the one-per-scene / one-per-run components.
/// </summary>
public class BaseTests : GameTest
{
    /// <summary>
    /// Builds a bare label whose deadline is secondsLeft after InGameTimer.RealTime, forces one
    /// TimeUpdate and returns the text in the label's countdownText field, so each format can be
    /// read without waiting for frames.
    /// </summary>
    static string CountdownText(string formatType, double secondsLeft)
    {
        CountDownTMPro label = new GameObject("Timer").AddComponent<CountDownTMPro>();
        label.SetCountDown(InGameTimer.RealTime.AddSeconds(secondsLeft), null, "0d 00:00:00");
        // The format is set after SetCountDown and before TimeUpdate, so the single update renders
        // in that format.
        label.FormatType = formatType;
        label.TimeUpdate();
        return Field<TextMeshProUGUI>(label, "countdownText").text;
    }

    /// <summary>
    /// 90061.5 s is 86400 + 3600 + 60 + 1.5: one day, one hour, one minute and one second, with the
    /// half second dropped. countdownSimple keeps only the two largest units, so 3725.5 s gives 1h
    /// 2m. Without a day field the hours run past 24, giving 25:01:01. The empty format matches
    /// that but drops the hour field under an hour, so 125.9 s gives 02:05.
    /// </summary>
    [Theory]
    [InlineData("countdown", 90061.5, "1d 01:01:01")]
    [InlineData("countdown", 59.5, "0d 00:00:59")]
    [InlineData("countdownSimple", 90061.5, "1d 1h")]
    [InlineData("countdownSimple", 3725.5, "1h 2m")]
    [InlineData("countdownSimple", 65.5, "1m 5s")]
    [InlineData("countdownWithoutDay", 90061.5, "25:01:01")]
    [InlineData("", 90061.5, "25:01:01")]
    [InlineData("", 125.9, "02:05")]
    public void CountdownLabelShowsTheTimeLeftInItsFormat(string formatType, double secondsLeft, string expected)
    {
        Assert.Equal(expected, CountdownText(formatType, secondsLeft));
    }

    /// <summary>
    /// A deadline already one second past makes the first update show the idle message and fire the
    /// end callback exactly once.
    /// </summary>
    [Fact]
    public void CountdownLabelShowsItsIdleMessageAndCallsBackOncePassed()
    {
        new GameObject("Clock").AddComponent<InGameTimer>();
        CountDownTMPro label = new GameObject("Timer").AddComponent<CountDownTMPro>();
        int ended = 0;
        label.SetCountDown(InGameTimer.RealTime.AddSeconds(-1), () => ended++, "0d 00:00:00");
        label.FormatType = "countdown";
        label.TimeUpdate();
        Assert.Equal("0d 00:00:00", Field<TextMeshProUGUI>(label, "countdownText").text);
        Assert.Equal(1, ended);
        // With a no-internet message beside it, the idle message is still the one shown at the end.
        label.SetCountDown(InGameTimer.RealTime.AddSeconds(-1), () => ended++, "Ready", "No internet");
        label.TimeUpdate();
        Assert.Equal("Ready", Field<TextMeshProUGUI>(label, "countdownText").text);
    }

    [Fact]
    public void FairyTimerShowsWholeSecondsLeft()
    {
        // 65.9 s shows as 01:05, with the fraction cut rather than rounded; at 3600 s an hour
        // field appears.
        FairyTimer timer = new GameObject("FairyTimer").AddComponent<FairyTimer>();
        timer.OnCounting(65.9f, 120f);
        Assert.Equal("01:05", Field<TextMeshProUGUI>(timer, "timeText").text);
        timer.OnCounting(3600f, 7200f);
        Assert.Equal("01:00:00", Field<TextMeshProUGUI>(timer, "timeText").text);
    }

    /// <summary>
    /// 999.6 rounds to a thousand, and 999995 is 999.995K, which rounds to 1000.00K, so both move
    /// up a unit. Values under a thousand round to whole numbers, so 12.5 gives 13. After T the
    /// units have two letters: aa is 1e15 and ab is 1e18, so ba, 26 steps after aa, is 1e93.
    /// Negative values keep their sign.
    /// </summary>
    [Theory]
    [InlineData(0d, "0")]
    [InlineData(12.5d, "13")]
    [InlineData(999d, "999")]
    [InlineData(999.6d, "1.00K")]
    [InlineData(1234d, "1.23K")]
    [InlineData(123456d, "123.46K")]
    [InlineData(999995d, "1.00M")]
    [InlineData(1234567d, "1.23M")]
    [InlineData(2.5e9d, "2.50B")]
    [InlineData(1e12d, "1.00T")]
    [InlineData(1.5e15d, "1.50aa")]
    [InlineData(1e18d, "1.00ab")]
    [InlineData(1e93d, "1.00ba")]
    [InlineData(-2500d, "-2.50K")]
    public void BigNumbersShowTwoPlacesAndAUnit(double value, string expected)
    {
        // The extension call and the static call must give the same string.
        Assert.Equal(expected, value.ToDecimalDisplay());
        Assert.Equal(expected, SystemExtensions.ToDecimalDisplay(value));
    }

    [Fact]
    public void NumbersBelowAThousandShowTheAskedPlaces()
    {
        // AchievementHandler.ReportProgress shows progress as "120.00/500.00".
        Assert.Equal("120.00/500.00", 120d.ToDecimalDisplay(2) + "/" + 500d.ToDecimalDisplay(2));
        Assert.Equal("1.50K", 1500d.ToDecimalDisplay(2));
        // A long is formatted like a double of the same value.
        Assert.Equal("42", 42L.ToDecimalDisplay());
    }

    /// <summary>
    /// Up to two decimal places are kept and trailing zeros are dropped: 0.125 gives 12.5% and
    /// 0.333333 gives 33.33%.
    /// </summary>
    [Theory]
    [InlineData(0.25f, "25%")]
    [InlineData(0.125f, "12.5%")]
    [InlineData(0.07f, "7%")]
    [InlineData(1.5f, "150%")]
    [InlineData(0.333333f, "33.33%")]
    public void FractionsShowAsPercentages(float value, string expected)
    {
        Assert.Equal(expected, value.ToPercentage());
    }

    [Fact]
    public void RoundKeepsTheAskedPlacesAwayFromZero()
    {
        // ArtifactPopup: 0.125 as a percentage to two places is 12.5.
        Assert.Equal(12.5f, (0.125f * 100).Round(2));
        // 0.125 lies midway between 0.12 and 0.13 and goes up to 0.13, away from zero.
        Assert.Equal(0.13f, 0.125f.Round(2));
    }

    [Fact]
    public void TableKeysBecomeNumbers()
    {
        // Each string key is parsed into an int key, and its value is kept unchanged.
        Dictionary<int, string> rows = new Dictionary<string, string> { { "1", "a" }, { "25", "b" } }.ConvertKey();
        Assert.Equal("b", rows[25]);
        Assert.Equal(2, rows.Count);
        // A key that is not a number throws FormatException rather than being skipped.
        Assert.Throws<FormatException>(() => new Dictionary<string, int> { { "x", 1 } }.ConvertKey());
    }

    [Fact]
    public void SafeInvokeCallsEveryListenerAndIgnoresNone()
    {
        List<int> got = new List<int>();
        MethodInt method = null;
        // On a null delegate SafeInvoke does nothing and does not throw.
        method.SafeInvoke(1);
        method += v => got.Add(v);
        method += v => got.Add(v * 10);
        method.SafeInvoke(2);
        // The object-array overload passes its arguments to the same listeners, so both calls add
        // values in subscription order.
        SystemExtensions.SafeInvoke(method, new object[] { 3 });
        Assert.Equal(new[] { 2, 20, 3, 30 }, got);
    }

    [Fact]
    public void SafeInvokeLetsAListenersExceptionThroughAsItself()
    {
        MethodVoid method = () => throw new InvalidOperationException("listener");
        // The listener's exception reaches the caller unwrapped, with its own type and message.
        Assert.Equal("listener", Assert.Throws<InvalidOperationException>(() => method.SafeInvoke()).Message);
    }

    [Fact]
    public void ReviveCostRoundsPartPeriodsUp()
    {
        // Every 180 s of revive time left costs one gem, rounded up.
        Assert.Equal(1L, GameSetting.GetReviveCost(180f));
        // 181 s is just over one 180 s period, so 181 / 180 rounds up to 2 gems.
        Assert.Equal(2L, GameSetting.GetReviveCost(181f));
        Assert.Equal(8L, (7.5f).CeilToLong());
    }

    [Fact]
    public void UnixTimeIsReadAsUtc()
    {
        // 90000 seconds after the epoch is one day and one hour later.
        DateTime date = Tools.UnixTimeStampToDateTime(86400 + 3600);
        Assert.Equal(new DateTime(1970, 1, 2, 1, 0, 0, DateTimeKind.Utc), date);
        // The Kind is Utc, not Local, so a later conversion does not shift it by the machine's
        // zone.
        Assert.Equal(DateTimeKind.Utc, date.Kind);
    }

    [Fact]
    public void BirthdayGateCountsWholeYears()
    {
        DateTime today = DateTime.Today;
        // A birthday exactly 13 years before today passes; one day later the person is still 12
        // and fails.
        Assert.True(today.AddYears(-13).ValidateDateByStandardCOPPA(13));
        Assert.False(today.AddYears(-13).AddDays(1).ValidateDateByStandardCOPPA(13));
        Assert.True(today.AddYears(-30).ValidateDateByStandardCOPPA(13));
    }

    [Fact]
    public void ASceneInstanceIsFoundAgainAfterItsSceneObjectIsGone()
    {
        InGameCoordinate first = new GameObject("Coordinate").AddComponent<InGameCoordinate>();
        Assert.Same(first, SceneInstance<InGameCoordinate>.Instance);
        // DestroyImmediate removes the object at once, so the next lookup cannot return the old
        // one.
        UnityEngine.Object.DestroyImmediate(first.gameObject);
        InGameCoordinate second = new GameObject("Coordinate").AddComponent<InGameCoordinate>();
        // The lookup returns the new object instead of a destroyed reference.
        Assert.Same(second, SceneInstance<InGameCoordinate>.Instance);
    }

    [Fact]
    public void DispatcherRunsQueuedWorkOnTheNextFrameInOrder()
    {
        List<string> done = new List<string>();
        // The worker thread queues three items after the main thread has queued one, and Join
        // makes sure all four are queued before any frame runs.
        System.Threading.Thread worker = new System.Threading.Thread(() =>
        {
            Dispatcher.Instance.Enqueue(() => done.Add("first"));
            Dispatcher.Instance.Enqueue(Steps(done));
            Dispatcher.Instance.Enqueue(() => done.Add("last"));
        });
        Dispatcher.Instance.Enqueue(() => done.Add("zero"));
        worker.Start();
        worker.Join();
        // Nothing runs at enqueue time, on either thread.
        Assert.Empty(done);
        PlayerLoop.Tick();
        // One frame runs every queued item in order, and the coroutine runs only up to its first
        // yield, so only step 1 appears.
        Assert.Equal(new[] { "zero", "first", "step 1", "last" }, done);
        PlayerLoop.Run(0.2f);
        // The rest of the coroutine runs on a later frame and adds step 2 last.
        Assert.Equal("step 2", done[done.Count - 1]);
    }

    [Fact]
    public void AQueuedItemThatFailsToStartLetsTheNextOneRun()
    {
        new GameObject("QueueSystem").AddComponent<QueueSystem>();
        int ran = 0;
        // The first item throws when started, and the second must still run within the following
        // second of frames.
        QueueSystem.AddWaitingQueue(new SimpleQueue(() => throw new InvalidOperationException("broken")));
        QueueSystem.AddWaitingQueue(new SimpleQueue(() => ran++));
        QueueSystem.ExecuteQueues();
        PlayerLoop.Run(1f);
        Assert.Equal(1, ran);
    }

    /// <summary>
    /// Coroutine for the dispatcher test, with one entry before its yield and one after it.
    /// </summary>
    static System.Collections.IEnumerator Steps(List<string> done)
    {
        done.Add("step 1");
        yield return null;
        done.Add("step 2");
    }

    [Fact]
    public void ASingletonIsMadeOnDemandKeptAcrossScenesAndNotDoubled()
    {
        // Reading Instance creates the dispatcher if none exists.
        Dispatcher dispatcher = Dispatcher.Instance;
        Dispatcher copy = new GameObject("Copy").AddComponent<Dispatcher>();
        // The second component is destroyed on the next frame, and Unity's overloaded == then
        // reports it as null.
        PlayerLoop.Tick();
        Assert.True(copy == null);
        Assert.Same(dispatcher, Dispatcher.Instance);
        // After another scene loads, the first dispatcher is still alive and is still the one
        // Instance returns.
        UnityEngine.SceneManagement.SceneManager.LoadScene("ResetGame");
        PlayerLoop.Tick();
        Assert.False(dispatcher == null);
        Assert.Same(dispatcher, Dispatcher.Instance);
    }

    [Fact]
    public void CopiesAndInstancesArePlacedByTheirRules()
    {
        Transform parent = new GameObject("Parent").transform;
        parent.position = new Vector3(10, 0, 0);
        GameObject prefab = new GameObject("Prefab");
        prefab.transform.position = new Vector3(1, 2, 0);

        // World objects keep the prefab's place; UI keeps its place relative to the parent.
        Assert.Equal(new Vector3(1, 2, 0), prefab.ToInstantiate(parent).transform.position);
        GameObject ui = prefab.ToInstantiateForUI(parent);
        // The prefab's (1,2,0) becomes a local position under the parent at x 10, which gives
        // (11,2,0).
        Assert.Equal(new Vector3(11, 2, 0), ui.transform.position);
        Assert.Same(parent, ui.transform.parent);

        // The copy keeps the world position of the object copied and is parented to the given
        // transform.
        GameObject copy = ui.CopyObject(prefab.transform);
        Assert.Equal(ui.transform.position, copy.transform.position);
        Assert.Same(prefab.transform, copy.transform.parent);
    }

    [Fact]
    public void APooledObjectIsReusedByNameOnceFreeAndAnEmptiedPoolMakesANewOne()
    {
        GameObject first = ReuseableObjectManager.Instantiate("PooledSpark", Vector3.zero, Quaternion.identity);
        ReuseableObjectManager.Instantiate("PooledSpark", Vector3.zero, Quaternion.identity);
        // Only an inactive pooled object is handed out again; while both were active, a second one
        // had to be made.
        first.SetActive(false);
        Assert.Same(first, ReuseableObjectManager.Instantiate("PooledSpark", Vector3.zero, Quaternion.identity));

        ReuseableObjectManager.Clear("PooledSpark");
        // After Clear, Instantiate still returns an object for the name.
        Assert.NotNull(ReuseableObjectManager.Instantiate("PooledSpark", Vector3.zero, Quaternion.identity));
    }

    [Fact]
    public void ChildrenAreFoundAtAnyDepthAndKeepTheirScaleWhenMoved()
    {
        Transform root = new GameObject("Root").transform;
        Transform child = new GameObject("Child").transform;
        Transform grandchild = new GameObject("Button").transform;
        child.SetParent(root);
        grandchild.SetParent(child);
        // The search passes through the child to reach the grandchild.
        Assert.Same(grandchild, root.FindRecursively("Button"));
        Assert.Null(root.FindRecursively("Missing"));

        Transform big = new GameObject("Big").transform;
        big.localScale = new Vector3(2, 2, 2);
        // Under a parent scaled by 2, the local scale stays 1 instead of shrinking to keep the
        // world size.
        grandchild.SetParentAndKeepScale(big);
        Assert.Same(big, grandchild.parent);
        Assert.Equal(Vector3.one, grandchild.localScale);

        // The null entry is passed over without throwing, and the other two objects are
        // deactivated.
        GameObject[] group = { root.gameObject, big.gameObject, null };
        group.SetActive(false);
        Assert.False(root.gameObject.activeSelf);
        Assert.False(big.gameObject.activeSelf);
    }

    [Fact]
    public void SortingAndLayersReachChildrenOnlyWhenAsked()
    {
        GameObject hero = new GameObject("Hero");
        MeshRenderer body = hero.AddComponent<MeshRenderer>();
        GameObject effect = new GameObject("Effect");
        effect.transform.SetParent(hero.transform);
        MeshRenderer glow = effect.AddComponent<MeshRenderer>();

        // Without the recursive flag only the object's own renderer changes, and the child keeps
        // Default and 0.
        hero.SetSortingLayerWithOrder("Effect", 1000);
        Assert.Equal(("Effect", 1000), (body.sortingLayerName, body.sortingOrder));
        Assert.Equal(("Default", 0), (glow.sortingLayerName, glow.sortingOrder));
        hero.SetSortingLayerWithOrder("Effect", 1100, true);
        Assert.Equal(("Effect", 1100), (glow.sortingLayerName, glow.sortingOrder));
        // This setter reaches the children without any flag.
        hero.SetSortingOrderRecursively(7);
        Assert.Equal((7, 7), (body.sortingOrder, glow.sortingOrder));

        hero.SetGameObjectLayer("UI");
        // The layer change reaches the child.
        Assert.Equal(LayerMask.NameToLayer("UI"), effect.layer);
    }

    [Fact]
    public void GestureStrokesAreReadInOrderAndReversed()
    {
        GameObject go = new GameObject("Gesture");
        // The object is inactive before AddComponent, so the detector's Awake does not run while
        // its pattern methods are called directly.
        go.SetActive(false);
        GestureDetector detector = go.AddComponent<GestureDetector>();
        List<Vector3> square = new List<Vector3>
        {
            new Vector3(0, 0), new Vector3(10, 0), new Vector3(10, 10), new Vector3(0, 10), new Vector3(0, 0), new Vector3(10, 10),
        };
        // Six points give five strokes, one for each consecutive pair: right, up, left, down, then
        // the diagonal from (0,0) to (10,10).
        List<int> pattern = detector.GeneratePattern(square);
        Assert.Equal(new[] { GestureStroke.Right, GestureStroke.Up, GestureStroke.Left, GestureStroke.Down, GestureStroke.RightUp },
            pattern.ConvertAll(code => (GestureStroke)code));
        // Drawn backwards: from (10,10) down-left to (0,0), then up, right, down, left.
        Assert.Equal(new[] { GestureStroke.LeftDown, GestureStroke.Up, GestureStroke.Right, GestureStroke.Down, GestureStroke.Left },
            detector.Reverse(pattern).ConvertAll(code => (GestureStroke)code));
    }

    [Fact]
    public void InitGameIsFoundThoughItNeverSetsItsInstance()
    {
        // InitGame sets its instance only in Enable(), which no engine calls; Start never ran here.
        InitGame init = new GameObject("InitGame").AddComponent<InitGame>();
        Assert.Same(init, InitGame.Instance);
    }

    [Fact]
    public void TheBattleHudShowsGoldInItsShortForm()
    {
        GameSave.GeneralTutorial = -1;
        Load("BattleScene");
        PlayerLoop.Run(1f);
        // The gold is given through the command line, and 0.3 s of frames later the HUD shows
        // 1234567 as 1.23M.
        Commands.Run("call ActionController.GainMainCurrency 1234567");
        PlayerLoop.Run(0.3f);
        Assert.Contains("mainCurrency: 1.23M", Commands.Run("show MainUIController"));
    }

    [Fact]
    public void ACopiedButtonClicksTheOriginalOnlyWhenAsked()
    {
        Transform overlay = new GameObject("Overlay").transform;
        UnityEngine.UI.Button original = new GameObject("MainHero").AddComponent<UnityEngine.UI.Button>();
        int clicks = 0;
        original.onClick.AddListener(() => clicks++);

        UnityEngine.UI.Button copy = original.gameObject.CopyButton(overlay);
        bool stepDone = false;
        copy.onClick.AddListener(() => stepDone = true);
        // Clicking the copy also clicks the original, so the original's counter rises and the
        // copy's own listener runs.
        copy.onClick.Invoke();
        Assert.Equal((1, true), (clicks, stepDone));
        stepDone = false;
        // Clicking the original does not reach the copy's listener.
        original.onClick.Invoke();
        Assert.Equal((2, false), (clicks, stepDone));

        // With false, the copy's click is not passed on to the original.
        original.gameObject.CopyButton(overlay, false).onClick.Invoke();
        Assert.Equal(2, clicks);
    }
}
