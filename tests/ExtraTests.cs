/*
 * Tests the bingo board, the audio source wrapper, voice lines and the tutorial components by
 * building them directly and stepping the player loop to reach timed events. ExtraBattleTests then
 * load BattleScene as a player past the tutorial and drive the daily reward, achievements, tasks,
 * weapons and costume popups through console calls. Those tests read popups through Commands.Show
 * and compare currency and GameSave values before and after each call. Bingo is checked for
 * distinct numbers, line counting and a JSON round trip.
 */
using System.Linq;
using CalviNor;
using FrameWork;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Status = BingoNumber.NumberBoardStatus;

/// <summary>
/// The bingo board, the audio wrapper and voice lines, and the tutorial pieces.
/// </summary>
public class ExtraTests : GameTest
{
    static Bingo FullBoard()
    {
        // A 5×5 board drawn from 1 to 25 uses every number once, so any number from 1 to 25 is on
        // it and 26 is not.
        return new Bingo(5, 1, 25);
    }

    [Fact]
    public void BingoBoardHoldsDistinctNumbersInItsRange()
    {
        // Twenty-five distinct numbers need a range at least 25 wide. The range 1 to 20 holds only
        // 20, so that constructor throws.
        Bingo board = new Bingo(5, 1, 100);
        int[] all = board.Numbers.SelectMany(row => row).ToArray();
        Assert.Equal(25, all.Length);
        Assert.Equal(25, all.Distinct().Count());
        Assert.All(all, n => Assert.InRange(n, 1, 100));
        Assert.Throws<System.ArgumentException>(() => new Bingo(5, 1, 20));
    }

    [Fact]
    public void MarkingARowGivesABingoLine()
    {
        Bingo board = FullBoard();
        // Marking 26, which is not on the board, reports Unmarked. Four marks in row 2 report
        // Marked; the fifth completes the line, and every cell in that row then reports Bingo
        // while other rows stay Unmarked.
        Assert.Equal(Status.Unmarked, board.Mark(26));
        int[] row = board.Numbers[2];
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(Status.Marked, board.Mark(row[i]));
        }
        Assert.Equal(0, board.LineCount);
        Assert.Equal(Status.Bingo, board.Mark(row[4]));
        Assert.Equal(1, board.LineCount);
        Assert.Equal(Status.Bingo, board.GetStatus(2, 0));
        Assert.Equal(Status.Unmarked, board.GetStatus(1, 0));
    }

    [Fact]
    public void ColumnsAndBothDiagonalsCountAsLines()
    {
        Bingo board = FullBoard();
        // Both diagonals share the centre cell and count as two lines, and filling column 0 makes
        // a third. Cell [1][2] is in none of them, so marking it reports Marked.
        for (int i = 0; i < 5; i++)
        {
            board.Mark(board.Numbers[i][i]);
            board.Mark(board.Numbers[i][4 - i]);
        }
        Assert.Equal(2, board.LineCount);
        for (int i = 0; i < 5; i++)
        {
            board.Mark(board.Numbers[i][0]);
        }
        Assert.Equal(3, board.LineCount);
        Assert.Equal(Status.Bingo, board.GetStatus(3, 0));
        Assert.Equal(Status.Marked, board.Mark(board.Numbers[1][2]));
    }

    [Fact]
    public void BoardSurvivesAJsonRoundTrip()
    {
        Bingo board = new Bingo(5, 1, 100);
        board.Mark(board.Numbers[0][3]);
        // ToString must give JSON that Json.NET reads back with the same numbers, marks and Max.
        // PrintBoard on the copy must not throw.
        Bingo copy = JsonConvert.DeserializeObject<Bingo>(board.ToString());
        Assert.Equal(board.Numbers, copy.Numbers);
        Assert.Equal(board.Marks, copy.Marks);
        Assert.Equal(100, copy.Max);
        Assert.Equal(Status.Marked, copy.GetStatus(0, 3));
        copy.PrintBoard();
    }

    [Fact]
    public void AudioSourceReportsFinishAfterItsClipLength()
    {
        AdvanceAudioSource source = new GameObject("Audio").AddComponent<AdvanceAudioSource>();
        int finished = 0;
        source.AudioSourceDidFinish += s => finished++;
        // The clip lasts 1.5 seconds. At 1.2 s it still plays with no finish. At 1.7 s it has
        // stopped and raised AudioSourceDidFinish once, and two more seconds bring no second
        // event.
        source.InitWithAudioClip(new AudioClip { length = 1.5f });
        source.Play();
        PlayerLoop.Run(1.2f);
        Assert.True(source.BaseAudioSource.isPlaying);
        Assert.Equal(0, finished);
        PlayerLoop.Run(0.5f);
        Assert.False(source.BaseAudioSource.isPlaying);
        Assert.Equal(1, finished);
        PlayerLoop.Run(2f);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void StoppedOrLoopingAudioNeverFinishes()
    {
        AdvanceAudioSource source = new GameObject("Audio").AddComponent<AdvanceAudioSource>();
        int finished = 0;
        source.AudioSourceDidFinish += s => finished++;
        source.InitWithAudioClip(new AudioClip { length = 0.5f });
        source.Play();
        // Stopping before the end raises no finish event. With loop on, the 0.5 s clip keeps
        // playing long past its length, still without a finish event.
        source.Stop();
        source.BaseAudioSource.loop = true;
        PlayerLoop.Run(1f);
        source.Play();
        PlayerLoop.Run(2f);
        Assert.True(source.BaseAudioSource.isPlaying);
        Assert.Equal(0, finished);
    }

    [Fact]
    public void VoiceLinesPlayOnlyWhileVoicesAreOn()
    {
        VoiceOverController voice = VoiceOverController.Instance;
        // With voices off, a lookup returns null, and the off setting survives a PlayerPrefs
        // reload. Turning voices back on lets lines play again.
        Assert.NotNull(voice.PlayVoiceOverByName("txt_app_name"));
        voice.ToggleVO(false);
        Assert.False(VoiceOverController.IsOn);
        Assert.Null(voice.PlayVoiceOverByName("txt_app_name"));
        PlayerPrefs.Reload();
        Assert.False(VoiceOverController.IsOn);
        voice.ToggleVO(true);
        Assert.NotNull(voice.PlayVoiceOverByName("time travel 1"));
    }

    [Fact]
    public void GeneralSheetPointsTheArrowAndShowsItsText()
    {
        GameObject step = Object.Instantiate(Resources.Load<GameObject>("Tutorial/GeneralStep"));
        GeneralTutorialSheet sheet = step.GetComponent<GeneralTutorialSheet>();
        // The arrow sits at the target plus the offset, (10, 20) + (-5, 0) = (5, 20), and Right
        // turns it 90° about z. The key's English text fills the label and shows the text panel,
        // while a call without a key empties the text.
        sheet.SetIndicator(new Vector3(10f, 20f), IndicatorDirection.Right, new Vector3(-5f, 0f), "txt_tutorial_text_2", true);
        Text text = step.transform.Find("text").GetComponent<Text>();
        Assert.Equal("Open the hero tab to level up your hero.", text.text);
        Assert.True(step.transform.Find("textPanel").gameObject.activeSelf);
        RectTransform arrow = (RectTransform)step.transform.Find("indicator");
        Assert.Equal(new Vector3(5f, 20f), arrow.position);
        Assert.Equal(90f, arrow.localRotation.eulerAngles.z, 3);
        sheet.SetIndicator(Vector3.zero, IndicatorDirection.Down, Vector3.zero);
        Assert.Equal(string.Empty, text.text);
    }

    [Fact]
    public void TutorialStepsFollowTheButtonAndResumeAfterARestart()
    {
        Transform parent = null;
        // The button is nested under MenuButtons/ButtonBG/bg1 so the MainHero tutorial can find
        // it.
        foreach (string name in new[] { "MenuButtons", "ButtonBG", "bg1" })
        {
            GameObject level = new GameObject(name);
            level.transform.SetParent(parent);
            parent = level.transform;
        }
        GameObject button = new GameObject("MainHero");
        button.transform.SetParent(parent);
        button.AddComponent<Button>();
        TutorialManager manager = Singleton<TutorialManager>.Instance;
        bool finished = false;
        manager.OnTutorialFinished += () => finished = true;

        Assert.True(manager.Play("MainHero"));
        PlayerLoop.Tick();
        Assert.Equal(0, manager.CurrentStep);
        SimpleTutorialEntry entry = Object.FindObjectOfType<SimpleTutorialEntry>();
        // The entry holds its own copy of the button, which is the Button that is not the original
        // object. Clicking the copy advances to step 1 and saves 1 under TUTORIAL_STEP_MainHero.
        Button clone = entry.GetComponentsInChildren<Button>().Single(b => b.gameObject != button);
        Assert.True(entry.GetComponent<HighlightWithArrow>().enabled);
        Assert.Equal("Open the hero tab to level up your hero.", entry.transform.Find("generalText").GetComponent<Text>().text);
        Assert.Equal(0, PlayerPrefs.GetInt("TUTORIAL_STEP_MainHero"));

        clone.onClick.Invoke();
        PlayerLoop.Tick();
        Assert.Equal(1, manager.CurrentStep);
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_STEP_MainHero"));

        // A restart halfway: a new manager resumes at the saved step.
        PlayerPrefs.Save();
        // Destroy takes effect at the end of the frame, hence the Tick. After the prefs reload,
        // Singleton creates a new manager that resumes at the saved step.
        Object.Destroy(manager.gameObject);
        Object.Destroy(Object.FindObjectOfType<SimpleTutorialEntry>().gameObject);
        PlayerLoop.Tick();
        PlayerPrefs.Reload();
        manager = Singleton<TutorialManager>.Instance;
        manager.OnTutorialFinished += () => finished = true;
        Assert.True(manager.Play("MainHero"));
        Assert.Equal(1, manager.CurrentStep);
        Assert.False(finished);
        // The resumed step finishes within a second and fires OnTutorialFinished. A finished
        // tutorial then refuses to play again.
        PlayerLoop.Run(1f);
        Assert.True(finished);
        Assert.True(TutorialManager.IsFinished("MainHero"));
        Assert.False(manager.Play("MainHero"));
    }
}

/// <summary>
/// Daily reward, achievements, tasks, weapons and costumes in the battle as the start program builds it.
/// </summary>
public class ExtraBattleTests : GameTest
{
    /// <summary>
    /// First live instance of T in the loaded scene.
    /// </summary>
    static T Live<T>() where T : Component { return Object.FindObjectOfType<T>(); }

    /// <summary>A player past the tutorial opens the battle; the server time comes in.</summary>
    static new DataCenter StartBattle()
    {
        // Hides an inherited StartBattle. This version marks the tutorial done, runs two seconds
        // of frames and returns DataCenter.Instance.
        GameSave.GeneralTutorial = -1;
        Load("BattleScene");
        PlayerLoop.Run(2f);
        return DataCenter.Instance;
    }

    [Fact]
    public void DailyRewardIsClaimedOnceADayAndTheStripMovesOn()
    {
        DataCenter data = StartBattle();
        var handler = Live<DailyRewardHandler>();
        Assert.True(handler.IsDailyRewardReady);
        Assert.Equal(0, handler.GetCurrentDailyRewardIndex());
        long gems = data.PremiumCurrency;
        // With argument 2 the claim grants 20 gems, twice the 10 that the single claim in the next
        // test gives. The reply ends in True on success and in False once the day's reward is
        // taken.
        Assert.EndsWith("True", Run("call DailyRewardHandler.ClaimDailyReward 2"));
        Assert.Equal(gems + 20, (long)data.PremiumCurrency);
        Assert.False(handler.IsDailyRewardReady);
        Assert.Equal(1, handler.GetCurrentDailyRewardIndex());
        Assert.EndsWith("False", Run("call DailyRewardHandler.ClaimDailyReward"));

        // The next server day: day 2's gold, scaled by the stage's gold.
        GameSave.LastDailyRewardCollectTime -= 24 * 3600;
        // Moving the last claim back by 24 hours (86400 seconds) makes the reward ready again.
        Assert.True(handler.IsDailyRewardReady);
        double gold = data.MainCurrency;
        // Day 2 pays twice the stage's total monster gold, rounded up. For example, a total of
        // 12.3 gives 24.6, so 25 gold is added.
        double reward = 2 * data.CurrentStage.TotalStageMonsterGold;
        Assert.EndsWith("True", Run("call DailyRewardHandler.ClaimDailyReward"));
        PlayerLoop.Run(0.5f);
        Assert.Equal(gold + System.Math.Ceiling(reward), (double)data.MainCurrency);
        Assert.Equal(2, handler.GetCurrentDailyRewardIndex());
    }

    [Fact]
    public void DoubleClaimWithoutAVideoGrantsTheSingleReward()
    {
        DataCenter data = StartBattle();
        Run("call MainUIController.ShowDailyReward");
        PlayerLoop.Tick();
        long gems = data.PremiumCurrency;
        // Without a video, ShowVideo still grants the single 10 gems and uses up the day. The
        // popup's "todayRewardDesc: Claim" line then ends with gold.
        Run("call DailyRewardPopup.ShowVideo");
        Assert.Equal(gems + 10, (long)data.PremiumCurrency);
        string shown = Commands.Show(Live<DailyRewardPopup>());
        Assert.EndsWith("gold", shown.Split('\n').Single(l => l.Contains("todayRewardDesc: Claim ")));
        // Day 7's bundle cell shows its values.
        Assert.Contains("Day7/quantityText/textField: 50", shown);
        Assert.False(Live<DailyRewardHandler>().IsDailyRewardReady);
    }

    [Fact]
    public void DailyRewardPopupOpensWhereTheSceneHasNoRewardHandler()
    {
        // InitScene has no DailyRewardHandler, and opening the popup there must not log an
        // exception.
        Load("InitScene");
        var table = new System.Collections.Hashtable();
        table[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.DailyRewardPopup);
        Assert.DoesNotContain("Exception", Printed(() => PopupManager.Instance.ShowPopup(table)));
        Assert.IsType<DailyRewardPopup>(PopupManager.Instance.ActivePopup);
    }

    [Fact]
    public void DailyRewardWaitsForTheServerTimeAndWrapsAfterTheLastDay()
    {
        DataCenter data = StartBattle();
        var handler = Live<DailyRewardHandler>();
        // serverTime is private and static, so it is reached by reflection. While it is -1 the
        // reward is not ready and claims fail; the old value is put back before the wrap-around
        // check.
        var serverTime = typeof(CalviNor.InGameTimer).GetField("serverTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        object known = serverTime.GetValue(null);
        serverTime.SetValue(null, -1);
        Assert.False(handler.IsDailyRewardReady);
        Assert.EndsWith("False", Run("call DailyRewardHandler.ClaimDailyReward"));
        serverTime.SetValue(null, known);

        // Index 6 is the last day. Claiming it gives 50 gems and one time-travel potion and wraps
        // the index to 0.
        GameSave.DailyRewardIndex = 6;
        long gems = data.PremiumCurrency;
        int potions = data.TimeTravelPotion;
        Assert.EndsWith("True", Run("call DailyRewardHandler.ClaimDailyReward"));
        Assert.Equal(gems + 50, (long)data.PremiumCurrency);
        Assert.Equal(potions + 1, (int)data.TimeTravelPotion);
        Assert.Equal(0, handler.GetCurrentDailyRewardIndex());
    }

    [Fact]
    public void AchievementPopupCollectsEachReachedLevelsGemsOnce()
    {
        DataCenter data = StartBattle();
        // Achievement 3 at level 2 of 3 shows one Collect. The three collects together add 1 + 5 =
        // 6 gems, one payout per reached level, and the third call finds nothing, leaving no
        // Collect on the menu.
        GameSave.SetAchievementLevel(3, 2);
        Run("call MainUIController.ShowAchievement");
        PlayerLoop.Tick();
        var menu = Live<AchievementMenu>();
        Assert.Contains("3. Achievement 3: reach 1.00K  Lv.2/3", Commands.Show(menu));
        Assert.Contains("[Collect 1]", Commands.Show(menu));
        long gems = data.PremiumCurrency;
        Run("call AchievementMenu.Collect 3");
        Run("call AchievementMenu.Collect 3");
        Run("call AchievementMenu.Collect 3");
        Assert.Equal(gems + 1 + 5, (long)data.PremiumCurrency);
        Assert.DoesNotContain("Collect", Commands.Show(menu));
    }

    [Fact]
    public void TaskPopupFollowsTheTaskAndItsConfirmMovesToTheNextStep()
    {
        StartBattle();
        PlayerLoop.Tick();
        // Task 1's first step needs 100 gold. Gaining 150 ticks it, and after Confirm the popup
        // shows that step still ticked and the next one, 10 upgrades, at 0/10.
        Run("call TaskHandler.ShowProgress");
        PlayerLoop.Tick();
        var popup = Live<TaskPopup>();
        string shown = Commands.Show(popup);
        Assert.Contains("Task 1", shown);
        Assert.Contains("[ ] Reach 100: gold 0/100", shown);

        Run("call ActionController.GainMainCurrency 150");
        PlayerLoop.Run(0.5f);
        Assert.Contains("[x] Reach 100: gold", Commands.Show(popup));
        Run("call TaskPopup.Confirm");
        PlayerLoop.Tick();
        Run("call TaskHandler.ShowProgress");
        PlayerLoop.Tick();
        shown = Commands.Show(Live<TaskPopup>());
        Assert.Contains("[x] Reach 100: gold", shown);
        Assert.Contains("[ ] Reach 10: upgrade 0/10", shown);
    }

    [Fact]
    public void ChestShowsTheWeaponsDrawnWithTheirAmounts()
    {
        StartBattle();
        // Opening a wood chest with count 3 adds three weapon levels in total across ids 1 to 20.
        Run("call WeaponListHandler.OpenWeaponChest 3 0 wood");
        PlayerLoop.Tick();
        string shown = Commands.Show(Live<ChestPopup>());
        Assert.Contains("Weapon Box Wood", shown);
        Assert.Contains("You got 3 weapons!", shown);
        int levels = 0;
        for (int id = 1; id <= 20; id++)
        {
            levels += GameSave.GetWeaponLevel(id);
        }
        Assert.Equal(3, levels);
    }

    [Fact]
    public void WeaponDetailShowsLevelAndBonus()
    {
        StartBattle();
        // Weapon 2 at level 4 with modifier 0.4 shows "Lv 4" and +40% damage.
        GameSave.SetWeaponLevel(2, 4);
        GameSave.SetWeaponModifier(2, 0.4f);
        Run("call WeaponListHandler.ShowWeaponDetail 2");
        PlayerLoop.Tick();
        string shown = Commands.Show(Live<WeaponDetailPopup>());
        Assert.Contains("Weapon of Bram", shown);
        Assert.Contains("Lv 4", shown);
        Assert.Contains("+40% damage of Bram", shown);
    }

    [Fact]
    public void WeaponPageListsTheWeaponsAndShowsTheChosenOnesDetail()
    {
        StartBattle();
        GameSave.SetWeaponLevel(3, 2);
        GameSave.SetWeaponModifier(3, 0.2f);
        Run("call WeaponListHandler.ShowWeaponListPopup");
        PlayerLoop.Tick();
        var popup = Live<WeaponListPopup>();
        // Twenty icons, one per weapon, and the selection starts at id 1. Calling the icon
        // addressed as #2 selects weapon 3.
        Assert.Equal(20, Object.FindObjectsOfType<WeaponListIcon>().Length);
        Assert.Equal(1, (int)popup.SelectedWeaponId);
        Run("call WeaponListIcon#2.ShowWeaponDetail");
        Assert.Equal(3, (int)popup.SelectedWeaponId);
        string shown = Commands.Show(popup);
        Assert.Contains("weaponNameText: Weapon of Cora", shown);
        Assert.Contains("weaponLevelText: Lv 2", shown);
        Assert.Contains("+20% damage of Cora", shown);
        Assert.Contains("Weapon3/weaponLevel: 2", shown);
    }

    [Fact]
    public void WeaponSpinSpendsThePointsAndTheResultPopupWaitsForTheSpinner()
    {
        DataCenter data = StartBattle();
        // Five points buy one spin that spends all of them and adds five weapon levels. The second
        // Charge and 2.5 seconds of frames let the spinner run before the result popup opens.
        Run("call ActionController.GainWeaponPoints 5");
        Run("call WeaponListHandler.ShowSpinPopup");
        PlayerLoop.Tick();
        Run("call WeaponSpinPopup.Charge");
        Assert.Equal(0, (int)data.WeaponPoint);
        int levels = 0;
        for (int id = 1; id <= 20; id++)
        {
            levels += GameSave.GetWeaponLevel(id);
        }
        Assert.Equal(5, levels);
        Run("call WeaponSpinPopup.Charge");
        PlayerLoop.Run(2.5f);

        Run("call WeaponSpinResultHandler.ShowWeaponResultPopup");
        PlayerLoop.Tick();
        var result = Live<WeaponResultPopup>();
        Assert.Contains("You got 5 weapons!", Commands.Show(result));
        // The single confirm button is hidden by hand, and the popup must show it again within 1.5
        // seconds.
        var single = Field<UnityEngine.UI.Button>(result, "singleConfirmButton");
        single.gameObject.SetActive(false);
        PlayerLoop.Run(1.5f);
        Assert.True(single.gameObject.activeSelf);
    }

    [Fact]
    public void CostumeMenuListsTheCategorysPartsAndBuysOne()
    {
        DataCenter data = StartBattle();
        var table = new System.Collections.Hashtable();
        // The costume popup opens on the weapon category with two parts: part 0 unlocked and part
        // 1, wp_01, locked.
        table[PopupProperty.Prefab] = Resources.Load<GameObject>("Prefab/Popup/CustomizationPopup");
        Live<PopupManager>().ShowPopup(table);
        PlayerLoop.Tick();
        var menu = Live<CustomizationMenuController>();
        Assert.Equal("weapon", (string)menu.CurrentCategory);
        Assert.Equal(2, (int)menu.Parts.Count);
        var gun = menu.Parts[1];
        Assert.Equal("wp_01", (string)gun.Data.Mark);
        Assert.True(gun.IsLock);
        Assert.False(menu.Parts[0].IsLock);

        // Exactly 200 gems pay for wp_01. Confirming leaves 0 gems, unlocks the part and sets
        // entry 1 of VellafenCustomization.
        Run("call ActionController.GainPremiumCurrency 200");
        gun.UnlockButtonClicked();
        PlayerLoop.Tick();
        var confirm = Live<CustomizationConfirmPopup>();
        string shown = Commands.Show(confirm);
        Assert.Contains("+10% TapDamage", shown);
        Assert.Contains("200", shown);
        confirm.Confirm();
        Assert.False(gun.IsLock);
        Assert.Equal(0, (long)data.PremiumCurrency);
        Assert.True(data.VellafenCustomization[1]);

        // Switching to the head category lists two parts, with hd_00 first.
        Run("call CustomizationMenuController.ShowCategory head");
        Assert.Equal(2, (int)menu.Parts.Count);
        Assert.Equal("hd_00", (string)menu.Parts[0].Data.Mark);
    }
}
