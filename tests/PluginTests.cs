/*
 * Plays the plug-in services end to end through the command interface. Each test writes save
 * values first, boots the loading scene, issues commands as a player's taps would, and advances
 * the frame loop in simulated seconds. Assertions read the top popup, printed console output, the
 * save, and the recorded notification and analytics lists. Failure paths are exercised on purpose:
 * the store is never initialised, and no video is ever available.
 */
using System;
using System.Linq;
using CalviNor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The plug-in services' jobs, played as the start program plays them: purchases, ads,
/// notifications, analytics, the age gate, the rate prompt and cross-promotion.</summary>
public class PluginTests : GameTest
{
	/// <summary>
	/// Hides GameTest.Run to add 0.3 s of frames after each command, so the popups and coroutines
	/// it starts have settled before the test reads the screen.
	/// </summary>
	static new string Run(string command)
	{
		string result = Commands.Run(command);
		Assert.False(result.StartsWith("error"), result);
		PlayerLoop.Run(0.3f);
		return result;
	}

	/// <summary>
	/// Text form of whichever popup the scene's PopupManager shows at the moment.
	/// </summary>
	static string TopPopup() { return Commands.Show(SceneInstance<PopupManager>.Instance.ActivePopup); }

	/// <summary>A player who has played before: InitScene boots straight into the battle.</summary>
	static void BootReturning()
	{
		// A cleared new-game flag and both tutorial counters at -1 send InitScene to the battle;
		// 30 s of frames covers the loading before the active scene is checked.
		GameSave.IsNewGame = false;
		GameSave.GeneralTutorial = -1;
		GameSave.TaskTutorial = -1;
		Load("InitScene");
		PlayerLoop.Run(30);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void RealMoneyPurchaseAndRestoreTakeTheFailurePathWithoutTheStoreKey()
	{
		BootReturning();
		Assert.False(IAPController.Instance.IsInitialized);
		Assert.Empty(DataCenter.ProductLocalPriceList);
		// Without an initialised store the package purchase returns False and leaves a loading
		// popup; 21 s of frames pass before the direct purchase is tried.
		Assert.Contains("False", Run("call ActionController.PurchasePackage 9"));
		Assert.Contains("Loading...", TopPopup());
		PlayerLoop.Run(21);

		Run("call PluginWrapper.PurchaseProduct 9 product_gold_permanent");
		Assert.Contains("Purchase Failed", TopPopup());
		Run("call CalviNor.SimplePopup.Confirm");
		// The failure path writes no purchase record for package 9.
		Assert.Equal(0, GameSave.GetPurchaseRecord(9));

		Run("call PluginWrapper.PurchaseRestore");
		Assert.Contains("Sorry, something went wrong.", TopPopup());
		Assert.Empty(IAPController.Instance.IAPRestoreProductList);
	}

	[Fact]
	public void RewardedVideoShowsTheNoVideoPopupAndItsGem()
	{
		BootReturning();
		Run("call PluginWrapper.ShowVideoAd Fairy");
		Assert.Contains("No video is available right now", TopPopup());
		long gems = DataCenter.Instance.PremiumCurrency;
		// The gem count taken before confirming shows that the no-video popup still grants exactly
		// one gem once the frames have run.
		Run("call CalviNor.SimplePopup.Confirm");
		PlayerLoop.Run(10);
		Assert.Equal(gems + 1, DataCenter.Instance.PremiumCurrency);
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesTheNotificationsAndReturningClearsThem()
	{
		GameSave.NotificationOn = true;
		BootReturning();
		Run("call ActionController.GainMainCurrency 1000000000000");
		Assert.Contains("True", Run("call ActionController.UpgradeHero 2 1"));
		// Wounding hero 2 for 600 makes the pause schedule a recovery notification naming that
		// hero.
		DataCenter.Instance.HeroDic[2].Die(600); // wounded by a boss
		// Pausing schedules four gold notifications and one recovery notice, all in the future;
		// resuming empties the list.
		PlayerLoop.Pause(true);
		var scheduled = PluginAgent.Instance.Scheduled;
		Assert.Equal(4, scheduled.Count(n => n.title == "Collect Gold"));
		Assert.Single(scheduled, n => n.body == string.Format(Evmevan.Language.Get("txt_local_notification_recovered", "Game"), Evmevan.Language.Get(DataCenter.HeroDataDic[2].Name)));
		Assert.All(scheduled, n => Assert.True(n.time > DateTime.Now));
		PlayerLoop.Pause(false);
		Assert.Empty(PluginAgent.Instance.Scheduled);

		// A free upgrade rolled on an earlier pause is still to come: every pause schedules it again.
		GameSave.LastFreeUpgradeResetTime = InGameTimer.ServerTime;
		// A free upgrade is due in an hour; Single after the second pause shows that resuming
		// removed the first copy, so pauses never stack it.
		GameSave.FreeUpgradeTime = InGameTimer.ServerTime + 3600;
		string freeUpgrade = string.Format(Evmevan.Language.Get("txt_free_reward_upgrade", "Game"), Evmevan.Language.Get("txt_artifact_upgrade"), 30);
		PlayerLoop.Pause(true);
		Assert.Single(PluginAgent.Instance.Scheduled, n => n.body == freeUpgrade);
		PlayerLoop.Pause(false);
		PlayerLoop.Pause(true);
		Assert.Single(PluginAgent.Instance.Scheduled, n => n.body == freeUpgrade);
		PlayerLoop.Pause(false);
	}

	[Fact]
	public void AnalyticsEventsOfTheGameReachTheStandIn()
	{
		GameAnalyticsSDK.GameAnalytics.Events.Clear();
		BootReturning();
		Run("call PluginWrapper.ShowVideoAd Fairy");
		Run("call CalviNor.SimplePopup.Confirm");
		var events = GameAnalyticsSDK.GameAnalytics.Events;
		Assert.Contains("Design:Loading:LoadStart", events);
		Assert.Contains("Design:Loading:LoadComplete", events);
		// The last two events must be the ad watch followed by its one-gem reward, in that order.
		Assert.Equal(new[] { "Design:Ads:Fairy:Watched", "Resource:Source:Gem:1:Effect:Fairy" }, events.Skip(events.Count - 2));
	}

	/// <summary>A new player enters a birthday in the birthday popup of the loading screen.</summary>
	static void EnterBirthday(DateTime birthday)
	{
		Load("InitScene");
		PlayerLoop.Run(30);
		Run("call InitGame.StartCoroutine ShowDatePicker");
		PlayerLoop.Run(2);
		Run("call BirthdayPopup.SelectDate");
		// The invalid date 30 February is chosen first, and the popup must show "?" as its message
		// before the real birthday is picked.
		Run("call DateSelectionView.Select " + birthday.Year + " 2 30");
		Assert.Contains("message: ?", Run("show BirthdayPopup"));
		Run("call DateSelectionView.Select " + birthday.Year + " " + birthday.Month + " " + birthday.Day);
		Run("call BirthdayPopup.EnterGame");
	}

	/// <summary>Whether a button gated by the age policy can be pressed.</summary>
	static bool GatedButtonWorks()
	{
		var gated = new GameObject("facebookButton");
		gated.AddComponent<Button>();
		gated.AddComponent<ButtonVerifyByCOPPA>();
		PlayerLoop.Tick();
		// One frame after it is added, the gate has set the private targetButton's interactable
		// flag from the age policy.
		return Field<Button>(gated.GetComponent<ButtonVerifyByCOPPA>(), "targetButton").interactable;
	}

	/// <summary>The math gate before a takeover page: the sum it asks, from the screen.</summary>
	static int OpenMathGate()
	{
		Run("call PluginWrapper.ShowTakeoverWithLoadingPopup News Showing_News");
		string formula = Run("show MathGatePopup");
		// Takes the text after "formulaString: " (15 characters), keeps the words made only of
		// digits and adds them; "3 + 4 = ?" gives 7.
		return formula.Substring(formula.IndexOf("formulaString: ") + 15).Split(' ').Where(w => w.Length > 0 && w.All(char.IsDigit)).Select(int.Parse).Sum();
	}

	[Fact]
	public void BirthdayUnderTheCoppaAgeRestrictsGatedButtonsAndTheMathGateChecksTheSum()
	{
		// An eight-year-old is under the age gate, so gated buttons stay off, and notifications
		// are off once the comic starts the game.
		EnterBirthday(DateTime.Today.AddYears(-8));
		Assert.False(PluginWrapper.Instance.IsValidAge);
		Assert.False(GatedButtonWorks());
		Run("call ComicController.StartGame");
		PlayerLoop.Run(5);
		Assert.False(GameSave.NotificationOn);
		Assert.Contains("notifications off", Printed(() => PlayerLoop.Pause(true)));
		PlayerLoop.Pause(false);

		int sum = OpenMathGate();
		// A single digit that differs from the sum, e.g. 8 for a sum of 7, which must bring up the
		// ask-a-parent popup.
		Run("call MathGatePopup.Input " + (sum + 1) % 10);
		Run("call MathGatePopup.Enter");
		Assert.Contains("Please ask a parent to help.", TopPopup());
		Run("call CalviNor.SimplePopup#1.Confirm");
		// Backspace removes the wrong digit before the right sum is typed one digit at a time.
		Run("call MathGatePopup.Backspace");
		foreach (char digit in sum.ToString()) Run("call MathGatePopup.Input " + digit);
		Assert.Contains("Showing News", Printed(() => Run("call MathGatePopup.Enter")));
		// The right sum opens the page, and the takeover is not yet over.
		Assert.False(PluginWrapper.Instance.IsTakeoverEnd);
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	public void TheAgeGateOpensOnTheThirteenthBirthday(int daysLater, bool adult)
	{
		// daysLater 0 makes the player thirteen today and passes the gate; one day later the
		// player is still twelve and fails it.
		EnterBirthday(DateTime.Today.AddYears(-13).AddDays(daysLater));
		Assert.Equal(adult, PluginWrapper.Instance.IsValidAge);
		Assert.Equal(adult, GatedButtonWorks());
	}

	[Fact]
	public void TheMathGateRefusesALeadingZero()
	{
		BootReturning();
		OpenMathGate();
		Run("call MathGatePopup.Input 0");
		// A leading 0 is dropped, so no inputField is shown, while a 0 after a 1 is kept as 10.
		Assert.DoesNotContain("inputField", Run("show MathGatePopup"));
		Run("call MathGatePopup.Input 1");
		Run("call MathGatePopup.Input 0");
		Assert.Contains("inputField: 10", Run("show MathGatePopup"));
	}

	/// <summary>The battle with the round's boss next and 398 kills counted; the boss is beaten.</summary>
	static void BeatTheBossAsFourHundredthKill()
	{
		GameSave.TotalRound = 4;
		GameSave.EnemyIndex = 9;
		GameSave.IsOnProgress = true;
		GameSave.KilledMonster = 398;
		BootReturning();
		GameSave.TotalMonstersDefeated = 398;
		Run("call ActionController.GainMainCurrency 1000000000000");
		Run("call ActionController.UpgradeMainHero 100");
		// At most 100 taps, stopping once the round moves past 4; the kill count must then have
		// reached 400.
		for (int i = 0; i < 100 && GameSave.TotalRound == 4; i++) Run("call MainUIController.FingerTapAttack");
		Assert.True(GameSave.TotalMonstersDefeated >= 400);
		PlayerLoop.Run(11);
	}

	[Fact]
	public void RatePromptAppearsOnTheFourHundredthKillAfterABossAndItsAnswerIsKept()
	{
		BeatTheBossAsFourHundredthKill();
		Assert.Contains("Rate Us", Run("show RatePopup"));
		Run("call RatePopup.Dismiss");
		// Dismissing stores RatingStatus 2, which survives a quit and a prefs reload; the next
		// test shows a player with status 2 gets no prompt.
		Assert.Equal(2, GameSave.RatingStatus);
		PlayerLoop.Quit();
		PlayerPrefs.Reload();
		Assert.Equal(2, GameSave.RatingStatus);
	}

	[Fact]
	public void APlayerWhoDeclinedIsNotAskedAgain()
	{
		GameSave.RatingStatus = 2;
		BeatTheBossAsFourHundredthKill();
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<RatePopup>());
	}

	[Fact]
	public void CrossPromotionConnectsBeforeParseAndAPopupCloseFindsNoInterstitial()
	{
		GameSave.IsNewGame = false;
		// With a network, the config check message appears within the first simulated second of
		// loading.
		Assert.Contains("Check Parse Config.", Printed(() => { Load("InitScene"); PlayerLoop.Run(1); }));
		PlayerLoop.Run(30);
		Run("call MainUIController.ShowGameServices");
		// Closing the services popup looks for an interstitial, finds none ready and says so,
		// while CanShowInterstitial still reads true.
		Assert.Contains("BRIDATEC interstitial not ready: menu", Printed(() => Run("call GameServicesPopup.Close")));
		Assert.True(BRIDATECController.Instance.CanShowInterstitial);
	}

	[Fact]
	public void OfflineTheCrossPromotionDoesNotConnectAndParseIsNotStarted()
	{
		// Reachability is static state, so the finally block restores it for the tests that
		// follow.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			string printed = Printed(() => { Load("InitScene"); PlayerLoop.Run(1); });
			Assert.Contains("Unable to connect to BRIDATEC", printed);
			Assert.DoesNotContain("Check Parse Config.", printed);
		}
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}
}
