using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalviNor;
using FrameWork;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Daily reward, achievements, beginner tasks, easter eggs and bingo in the battle as the start program builds it.</summary>
public class RewardTests : GameTest
{
	const string Tap = "call MainUIController.FingerTapAttack";

	static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	static new string Run(string command)
	{
		string result = Commands.Run(command);
		Assert.False(result.StartsWith("error"), result);
		PlayerLoop.Run(0.2f);
		return result;
	}

	static string Screen<T>() where T : Component { return Commands.Show(Live<T>()); }

	/// <summary>A player past the tutorial opens the battle; the server time comes in.</summary>
	static new DataCenter StartBattle()
	{
		GameSave.GeneralTutorial = -1;
		Load("BattleScene");
		PlayerLoop.Run(2f);
		return DataCenter.Instance;
	}

	/// <summary>The clock moves on to the next server day; the timer asks the server again about once a minute.</summary>
	static void NextDay()
	{
		GameSave.LastDailyRewardCollectTime -= 24 * 3600;
		GameSave.LastEffectiveServerGameTime -= 24 * 3600;
		PlayerLoop.Run(61f);
	}

	/// <summary>A returning player past the tutorial boots straight into the battle.</summary>
	static void BootReturning()
	{
		GameSave.IsNewGame = false;
		GameSave.GeneralTutorial = -1;
		Load("InitScene");
		PlayerLoop.Run(25f);
	}

	/// <summary>What the game-services stand-in keeps: achievements and best scores.</summary>
	JObject Services { get { return JObject.Parse(File.ReadAllText(Path.Combine(SaveDir, "gameservices.json"))); } }

	static GameObject DailyButton
	{
		get { return MainUIController.Instance.RewardGroup.Cast<Transform>().Single(t => t.name.StartsWith(MainUIController.dailyRewardButtonName)).gameObject; }
	}

	[Fact]
	public void DailyRewardButtonOpensTheStripAndTodaysRewardIsClaimedOnceADayVideoOrNot()
	{
		DataCenter data = StartBattle();
		Assert.True(DailyButton.activeSelf);
		DailyButton.GetComponent<Button>().onClick.Invoke();
		PlayerLoop.Run(0.5f);
		string shown = Screen<DailyRewardPopup>();
		Assert.Contains("cellGroup/Day1/dayText/textField: Day 1", shown);
		Assert.Contains("cellGroup/Day6/quantityText/textField: " + (8 * data.CurrentStage.TotalStageMonsterGold).ToDecimalDisplay(), shown);
		Assert.Contains("todayRewardDesc: Claim 10 gems", shown);
		Assert.DoesNotContain("lockBG", shown);

		// The x2 button wants a video; the ad stand-in has none, so the single reward is granted.
		long gems = data.PremiumCurrency;
		Run("call DailyRewardPopup.ShowVideo");
		Run("call DailyRewardPopup.ClaimDailyReward");
		Assert.Equal(gems + 10, data.PremiumCurrency);
		Assert.False(DailyButton.activeSelf);
		shown = Screen<DailyRewardPopup>();
		Assert.Contains("Day1/lockBG: fill 1", shown);
		Assert.Contains("todayRewardDesc: Claim " + (2 * data.CurrentStage.TotalStageMonsterGold).ToDecimalDisplay() + " gold", shown);

		NextDay();
		Assert.True(DailyButton.activeSelf);
		double gold = data.MainCurrency, reward = System.Math.Ceiling(2 * data.CurrentStage.TotalStageMonsterGold);
		Run("call DailyRewardPopup.ClaimDailyReward");
		PlayerLoop.Run(0.5f);
		Assert.Equal(gold + reward, data.MainCurrency);
		Assert.Contains("Day2/lockBG: fill 1", Screen<DailyRewardPopup>());
	}

	[Fact]
	public void TapsAndKillsRaiseAchievementsWhoseGemsAreCollectedAndTheGameServicesHearOfThem()
	{
		BootReturning();
		DataCenter data = DataCenter.Instance;
		Run("call GSController.LoginInWithAction 0");
		for (int i = 0; i < 12; i++) Run(Tap);
		Assert.Equal(1, GameSave.GetAchievementLevel(8));
		int kills = DataCenter.Instance.CurrentStage.CurrentIndexOfEnemy - 1;
		Assert.True(kills > 0);

		Run("call MainUIController.ShowAchievement");
		string shown = Screen<AchievementMenu>();
		Assert.Contains("0. Achievement 0: reach 10  Lv.0/3  " + kills + ".00/10.00", shown);
		Assert.Contains("8. Achievement 8: reach 100  Lv.1/3  12.00/100.00  [Collect 1]", shown);
		long gems = data.PremiumCurrency;
		Run("call AchievementMenu.Collect 8");
		Run("call AchievementMenu.Collect 8");
		Assert.Equal(gems + 1, data.PremiumCurrency);
		Assert.Contains("Lv.1/3  12.00/100.00\n", Screen<AchievementMenu>());

		// The achievement went to game services at once; the kills reach the leaderboard within a minute.
		PlayerLoop.Run(60f);
		JObject services = Services;
		Assert.Equal(100.0, (double)services["achievements"]["ach_8_0"]);
		Assert.Equal(kills, (int)services["scores"]["LEADERBOARD_ID_PLACEHOLDER"]);
	}

	[Fact]
	public void AchievementsEarnedSignedOutAreMarkedAndPostedAfterSignIn()
	{
		BootReturning();
		for (int i = 0; i < 10; i++) Run(Tap);
		Assert.True(GameSave.GetTryPostAchievement(8));
		Assert.False(File.Exists(Path.Combine(SaveDir, "gameservices.json")) && Services["achievements"].HasValues);

		Run("call GSController.LoginInWithAction 0");
		Run("call ActionController.GainMainCurrency 20");
		PlayerLoop.Run(0.5f);
		JObject services = Services;
		Assert.Equal(100.0, (double)services["achievements"]["ach_1_0"]);
		// The retry posts the level that was earned, not the next one the achievement holds now.
		Assert.Equal(100.0, (double)services["achievements"]["ach_8_0"]);
		Assert.Null(services["achievements"]["ach_8_1"]);
		Assert.False(GameSave.GetTryPostAchievement(8));
	}

	[Fact]
	public void EachLevelIsPostedAndALastLevelOwedFromAnEarlierRunToo()
	{
		GameSave.SetAchievementLevel(8, 3);
		GameSave.SetTryPostAchievement(8, true);
		BootReturning();
		Run("call GSController.LoginInWithAction 0");
		Run("call ActionController.GainMainCurrency 20");
		Run("call ActionController.GainMainCurrency 200");
		JObject achievements = (JObject)Services["achievements"];
		Assert.Equal(100.0, (double)achievements["ach_1_0"]);
		Assert.Equal(100.0, (double)achievements["ach_1_1"]);
		Assert.Equal(100.0, (double)achievements["ach_8_2"]);
		Assert.False(GameSave.GetTryPostAchievement(8));
	}

	[Theory]
	[InlineData(-1, null)]
	[InlineData(4, null)]
	[InlineData(3, "previewBar/text: Relics\n0/5")]
	public void ASavedTaskResumesAtItsFirstStepAndNoneLeftRemovesTheBar(int saved, string bar)
	{
		GameSave.TaskTutorial = saved;
		StartBattle();
		if (bar == null) Assert.Null(Live<TaskHandler>());
		else Assert.Contains(bar, Screen<TaskHandler>());
	}

	[Fact]
	public void TaskStepsCountTheGamesEventsAndAFinishedTaskMovesToTheNext()
	{
		StartBattle();
		Assert.Contains("previewBar/text: Gold\n0/100", Screen<TaskHandler>());
		Run("call ActionController.GainMainCurrency 150");
		PlayerLoop.Run(0.5f);
		Assert.Contains("previewBar/fill: fill 1", Screen<TaskHandler>());
		string shown = Screen<TaskPopup>();
		Assert.Contains("stepsText: [x] Reach 100: gold\n[ ] Reach 10: upgrade", shown);
		Assert.Contains("taskProgress/fill: fill 0.5", shown);

		Run("call TaskPopup.Confirm");
		Run("call ActionController.UpgradeMainHero 4");
		Assert.Contains("previewBar/text: Upgrade\n4/10", Screen<TaskHandler>());
		Run("call ActionController.UpgradeMainHero 6");
		Assert.Contains("[x] Reach 10: upgrade", Screen<TaskPopup>());
		Run("call TaskPopup.Confirm");
		shown = Screen<TaskPopup>();
		Assert.Contains("popupTitle: Task 2", shown);
		Assert.Contains("stepsText: [ ] Reach 1: hero 0/1\n[ ] Reach 500: gold", shown);
		Assert.Contains("previewBar/text: Hero\n0/1", Screen<TaskHandler>());
	}

	[Fact]
	public void EggsStayHiddenAtChanceZeroACollectedEggWaitsForTheNextDayAndEventEggsFillTheBingoPoints()
	{
		StartBattle();
		// The egg's show chance is 0 in the code: whatever the server day, it stays hidden.
		UIEasterEgg egg = Resources.FindObjectsOfTypeAll<UIEasterEgg>().Single();
		Assert.False(egg.gameObject.activeSelf);

		// Shown as a non-zero chance would show it, tapping collects it; the manager keeps that until the next day.
		egg.Show();
		Button button = egg.GetComponentInChildren<UIEasterEggGraphics>().GetComponent<Button>();
		button.onClick.Invoke();
		Assert.False(button.interactable);
		Assert.True(UIEasterEggManager.Instance.GetEasterEggCollected(0));
		PlayerLoop.Run(3f);
		Assert.False(egg.gameObject.activeSelf);
		GameSave.Save();
		Assert.Equal("{\"0\":true}", GameSave.EasterEggCollected);
		NextDay();
		Assert.False(UIEasterEggManager.Instance.GetEasterEggCollected(0));

		// A monster's event egg is gathered into the bingo points the bingo popup shows.
		Run("call EventCurrencyController.CreateEgg");
		PlayerLoop.Run(2f);
		Assert.Equal(1, GameSave.BingoPoint);
		var table = new Hashtable();
		table[PopupProperty.Prefab] = Resources.Load<GameObject>("Prefab/Popup/BingoPopup").GetComponent<BingoPopup>().gameObject;
		PopupManager.Instance.ShowPopup(table);
		PlayerLoop.Run(0.5f);
		Assert.Contains("currency: 1", Screen<BingoPopup>());

		// The crack animation shows the number an egg drew and its mark on the board.
		Bingo board = new Bingo(5, 1, 25);
		int number = board.Numbers[1][3];
		SceneInstance<UIEasterEggCollectAnimation>.Instance.PlayAnimation(number, board.Mark(number), true, 0);
		Assert.Contains("bingoNumber/number: " + number, Screen<UIEasterEggCollectAnimation>());
		Assert.Equal(BingoNumber.NumberBoardStatus.Marked, board.GetStatus(1, 3));

		// The prizes popup lists the completed prizes; collecting closes it.
		table = new Hashtable();
		table[PopupProperty.Prefab] = Resources.Load<GameObject>("Prefab/Popup/BingoPrizesCollectPopup").GetComponent<BingoPrizesCollectPopup>().gameObject;
		table["RewardDic"] = new Dictionary<string, int> { { "Gem", 10 }, { "Bingo", 2 } };
		PopupManager.Instance.ShowPopup(table);
		PlayerLoop.Run(0.5f);
		BingoPrizesCollectPopup prizes = Live<BingoPrizesCollectPopup>();
		Assert.Equal(2, prizes.GetComponentsInChildren<PrizeReward>().Length);
		prizes.CollectPrizes();
		PlayerLoop.Run(1f);
		Assert.Null(Live<BingoPrizesCollectPopup>());
	}
}
