/*
 * Drives start-up, sign-in, cloud save, Facebook and remote-config flows end to end through the
 * command console and a stepped player loop, then checks the active scene, GameSave fields and the
 * current Parse user. Small helpers carry most steps: Press sends a "call" command and runs 0.3
 * seconds of frames, Confirm accepts whichever popup is on top, Until ticks frames until a
 * condition holds, and BootReturning boots a player who has played before into the battle. Restart
 * quits the loop and reloads PlayerPrefs from the save folder, so later steps see only what was
 * written to disk. Within one test, GameSave and the Parse current user carry over from step to
 * step, so the order of steps matters.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Boot, Parse sign-in, cloud save, Facebook, remote config, reset and the Parse test console.</summary>
public class BootTests : GameTest
{
	/// <summary>
	/// Asks the console to show the first object of the given type and returns its text; tests
	/// search it for label and value pairs such as "loadingText: 30%".
	/// </summary>
	static string Screen(string type) { return Commands.Run("show " + type); }

	/// <summary>
	/// The console's reply starts with "called" only when it found and invoked the method, so a
	/// misspelled button fails here. The 0.3 seconds of frames give the handler's popups and
	/// coroutines time to run.
	/// </summary>
	static void Press(string button) { Assert.StartsWith("called", Commands.Run("call " + button)); PlayerLoop.Run(0.3f); }

	/// <summary>Presses the confirm button of the popup on top.</summary>
	static void Confirm() { CalviNor.PopupManager.Instance.ActivePopup.Confirm(); PlayerLoop.Run(0.3f); }

	/// <summary>
	/// Text dump of the popup PopupManager has on top, used to check labels such as dismissLabel or
	/// a popup's message.
	/// </summary>
	static string TopPopup { get { return Commands.Show(CalviNor.PopupManager.Instance.ActivePopup); } }

	/// <summary>Presses a console button and waits for its answer on the console's message line.</summary>
	static void Press(ParseDemoScript demo, string button)
	{
		// The message line's text before the press is the baseline. The wait ends as soon as the
		// text differs, so a reply identical to the previous message would time out.
		string before = demo.m_message.text;
		Press("ParseDemoScript." + button);
		Until(() => demo.m_message.text != before);
	}

	static string Message(ParseDemoScript demo) { return demo.m_message.text; }

	/// <summary>Runs frames until the condition holds; the stand-in services answer on worker threads.</summary>
	static void Until(System.Func<bool> done)
	{
		// At most 300 passes of a 5 ms sleep and one frame, about 1.5 seconds of wall time. The
		// final assert fails the test if the condition never held.
		for (int i = 0; i < 300 && !done(); i++) { System.Threading.Thread.Sleep(5); PlayerLoop.Tick(); }
		Assert.True(done());
	}

	[Fact]
	public void ParseConsoleButtonsCallTheServerAndPrintTheResult()
	{
		Load("ParseDemo");
		var demo = Object.FindObjectOfType<ParseDemoScript>();
		demo.m_usernameField.text = "alice";
		demo.m_passwordField.text = "secret";
		// Signing up makes the new user current, so the object id field shown by the console must
		// equal ParseUser.CurrentUser.ObjectId.
		Press(demo, "OnSignUpClicked");
		Assert.StartsWith("Sign Up Result: SUCCESS", Message(demo));
		string id = demo.m_objectIdField.text;
		Assert.Equal(ParseUser.CurrentUser.ObjectId, id);

		// The saved data is a JSON object with string values. Logout clears the data field, and
		// login must bring it back unchanged.
		demo.m_dataField.text = "{\"GOLD\":\"5\"}";
		Press(demo, "OnSaveDataClicked");
		Assert.StartsWith("Save Data Result: SUCCESS", Message(demo));
		Press(demo, "OnLogoutClicked");
		Assert.StartsWith("Logout Result: SUCCESS", Message(demo));
		// One message carries both the logout result and the fetch note, so the same text is
		// checked with both StartsWith and EndsWith.
		Assert.EndsWith("Please Login Before Fetch Data", Message(demo));
		Assert.Equal("", demo.m_dataField.text);

		Press(demo, "OnLoginClicked");
		Assert.StartsWith("Login Result: SUCCESS", Message(demo));
		Assert.Equal(id, demo.m_objectIdField.text);
		Assert.Equal("{\"GOLD\":\"5\"}", demo.m_dataField.text);

		demo.m_queryField.text = "{\"GOLD\":\"5\"}";
		Press(demo, "OnFindObjectClicked");
		// Press returns at the first change of the message line. The query's result naming the
		// object id is awaited separately.
		Until(() => Message(demo).Contains("Result: " + id));

		// Choosing login method 2 hides the normal login fields and shows the Facebook panel used
		// by the link steps below.
		Press("ParseDemoScript.OnLoginMethodChanged 2");
		Assert.False(demo.m_normalLoginObj.activeSelf);
		Assert.True(demo.m_facebookObj.activeSelf);
		demo.m_fbIdField.text = "fb-7";
		Press(demo, "OnLinkedClicked");
		Assert.StartsWith("Linked Result: SUCCESS", Message(demo));
		Assert.Equal("fb-7", demo.m_userIdField.text);
		Press(demo, "OnCheckAccountAvailableClicked");
		// While the Facebook id is linked, the check reports ACCOUNT_EXIST. After unlinking,
		// IsLinked prints False.
		Assert.StartsWith("Check Account Null Result: ACCOUNT_EXIST", Message(demo));
		Press(demo, "OnUnlinkedClicked");
		Assert.StartsWith("Unlink Result: SUCCESS", Message(demo));
		Press(demo, "OnIsLinkedClicked");
		Assert.Equal("Check if Account is Linked With Facebook : False", Message(demo));

		Press(demo, "OnGetServerDateClicked");
		Assert.StartsWith("Server Date Result: SUCCESS", Message(demo));
		Press(demo, "OnGetRandomUserIdClicked");
		// No other user is found, so the reply carries ObjectNotFound.
		Assert.Contains("ObjectNotFound", Message(demo));
		Press(demo, "OnGetConfigClicked");
		Assert.Contains("ANDROID : ", Message(demo));
		// The console's screen dump must include the current message text.
		Assert.Contains(demo.m_message.text, Screen("ParseDemoScript"));
	}

	static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	/// <summary>
	/// The "data" field of the current Parse user holds the save as JSON text with string values,
	/// such as "PRESTIGE_TIMES":"3".
	/// </summary>
	static string CloudData { get { return (string)ParseAgent.Instance.getUserData("data"); } }

	/// <summary>Boots a player who has played before and waits until the battle is on.</summary>
	static void BootReturning()
	{
		// Clearing IsNewGame skips the comic. The 25 seconds of frames cover loading until the
		// battle scene is active.
		GameSave.IsNewGame = false;
		Load("InitScene");
		PlayerLoop.Run(25);
		Assert.Equal("BattleScene", Scene);
	}

	/// <summary>
	/// The app quits and starts again on this device, the services' state read back from the save
	/// folder; a fresh install loses the local save.
	/// </summary>
	void Restart(bool freshInstall = false)
	{
		PlayerLoop.Quit();
		// A fresh install keeps the services' files in the save folder and deletes only
		// playerprefs.json, the local save.
		if (freshInstall) File.Delete(Path.Combine(SaveDir, "playerprefs.json"));
		// The assert and the isLogined call run while the data path points at a different folder.
		// The path is restored before PlayerPrefs reads from SaveDir again.
		Application.persistentDataPath = SaveDir + "-elsewhere";
		Assert.False(FB.IsInitialized);
		GameAgent.Instance.isLogined();
		Application.persistentDataPath = SaveDir;
		// After a fresh install, IsNewGame reads true on reload, as the cloud-backup test checks.
		PlayerPrefs.Reload();
	}

	/// <summary>Signs in to game services from the menu; the Parse account follows.</summary>
	static void SignIn()
	{
		// The later CloudData and linked-id checks depend on this sign-in leaving a Parse user
		// current.
		Press("GSController.LoginInWithAction 0");
		Assert.True(ParseAgent.Instance.IsCurrentUserAvailable);
	}

	[Fact]
	public void NewPlayerSeesTheComicAndAReturningOneGoesStraightIntoBattle()
	{
		Load("InitScene");
		// One second in, the loading screen shows the version and 30%, and Parse is already
		// initialized. After 25 more seconds a new player is still in InitScene with the comic
		// active and loading at 100%.
		PlayerLoop.Run(1);
		string loading = Screen("InitGame");
		Assert.Contains("versionCode: Version " + Application.version + " (", loading);
		Assert.Contains("loadingText: 30%", loading);
		Assert.True(ParseController.Instance.IsInitialized);
		PlayerLoop.Run(25);
		Assert.Equal("InitScene", Scene);
		Assert.True(Object.FindObjectOfType<ComicController>().gameObject.activeInHierarchy);
		Assert.Contains("loadingText: 100%", Screen("InitGame"));
		// Starting from the comic loads the battle and clears IsNewGame, so after the restart
		// below the same device boots straight into BattleScene.
		Press("ComicController.StartGame");
		PlayerLoop.Run(5);
		Assert.Equal("BattleScene", Scene);
		Assert.False(GameSave.IsNewGame);

		Restart();
		Load("InitScene");
		PlayerLoop.Run(25);
		Assert.Equal("BattleScene", Scene);
	}

	[Fact]
	public void GameServicesSignInSignsUpThenSignsInLogsOutAndSwitches()
	{
		BootReturning();
		// A returning player boots with no Parse user. The first sign-in creates one, links it to
		// the local game services id and uploads the save, in which IS_NEW_GAME is "0".
		Assert.False(ParseAgent.Instance.IsCurrentUserAvailable);
		SignIn();
		Assert.Equal(GameAgent.LocalAccountId, ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES));
		string first = ParseUser.CurrentUser.ObjectId;
		Assert.Contains("\"IS_NEW_GAME\":\"0\"", CloudData);

		// Logging out and signing in again with the same local id finds the same account instead
		// of creating a second one.
		Press("ParseController.Logout");
		Assert.False(ParseAgent.Instance.IsCurrentUserAvailable);
		SignIn();
		Assert.Equal(first, ParseUser.CurrentUser.ObjectId);

		// Signing in with another id creates a different account. Its uploaded save carries the
		// local PrestigeTimes of 3.
		GameSave.PrestigeTimes = 3;
		Press("ParseController.LoginGPGS g-other token");
		Assert.NotEqual(first, ParseUser.CurrentUser.ObjectId);
		Assert.Equal("g-other", ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES));
		Assert.Contains("\"PRESTIGE_TIMES\":\"3\"", CloudData);

		GameSave.PrestigeTimes = 8;
		// Going back to the first id replaces the local 8 with 3 from the cloud, so the unsaved
		// local change is lost. One frame lets the load finish.
		Press("ParseController.LoginGPGS " + GameAgent.LocalAccountId + " token");
		PlayerLoop.Run(1);
		Assert.Equal(first, ParseUser.CurrentUser.ObjectId);
		Assert.Equal(3, GameSave.PrestigeTimes);
	}

	[Fact]
	public void SwitchingToAnotherFacebookAccountSignsInWithIt()
	{
		BootReturning();
		// Each LoginFacebook with a new id ends on a different account whose Facebook link is that
		// new id.
		Press("ParseController.LoginFacebook fb-b token");
		string first = ParseUser.CurrentUser.ObjectId;
		Press("ParseController.LoginFacebook fb-c token");
		PlayerLoop.Run(1);
		Assert.NotEqual(first, ParseUser.CurrentUser.ObjectId);
		Assert.Equal("fb-c", ParseAgent.Instance.getLinkedID(ParseAccountType.FACEBOOK));
	}

	[Theory]
	[InlineData(9, 5, 2, 50, 9, 5)]
	[InlineData(3, 10, 3, 20, 3, 20)]
	[InlineData(3, 30, 3, 20, 3, 30)]
	public void MergeOfferKeepsTheSaveWithMorePrestigesThenMoreRounds(int facebookPrestiges, int facebookRound, int prestiges, int round, int keptPrestiges, int keptRound)
	{
		// Row values are the Facebook account's prestiges and round, then the signed-in account's,
		// then the pair that must remain. In row 1, 9 prestiges beat 2, so 9 and 5 stay even
		// though round 50 is higher. Rows 2 and 3 tie at 3 prestiges, so the higher round wins:
		// 20, then 30.
		BootReturning();
		GameSave.PrestigeTimes = facebookPrestiges;
		GameSave.TotalRound = facebookRound;
		// The Facebook account is created first with the first pair of values, then left by
		// logging out.
		Press("ParseController.LoginFacebook fb-b token");
		string facebookAccount = ParseUser.CurrentUser.ObjectId;
		Press("ParseController.Logout");
		GameSave.PrestigeTimes = prestiges;
		GameSave.TotalRound = round;
		SignIn();
		Assert.NotEqual(facebookAccount, ParseUser.CurrentUser.ObjectId);

		// Linking that Facebook id while signed in to another account raises a popup with a Cancel
		// option. Both popups shown in turn are confirmed.
		Press("ParseController.LoginFacebook fb-b token");
		Assert.Contains("dismissLabel: Cancel", TopPopup);
		Confirm();
		Confirm();
		PlayerLoop.Run(1);
		// The account that remains is the Facebook one, now also linked to the local game services
		// id and holding the kept save.
		Assert.Equal(facebookAccount, ParseUser.CurrentUser.ObjectId);
		Assert.Equal(GameAgent.LocalAccountId, ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES));
		Assert.Equal(keptPrestiges, GameSave.PrestigeTimes);
		Assert.Equal(keptRound, GameSave.TotalRound);
	}

	[Fact]
	public void CloudBackupIsRestoredOnAFreshInstallAndAutosaveNeedsAUser()
	{
		// GeneralTutorial -1 puts the player past the tutorial so the menu opens. The cloud-save
		// button moves the services popup from page 0 to page 1.
		GameSave.GeneralTutorial = -1;
		BootReturning();
		Press("MainUIController.ShowGameServices");
		Press("GameServicesPopup.OnCloudSaveButtonPressed");
		PlayerLoop.Run(1);
		var pages = Field<CalviNor.UIAnimation.UITweenFadeCrossAnimation[]>(Object.FindObjectOfType<GameServicesPopup>(), "pages");
		Assert.False(pages[0].gameObject.activeSelf);
		Assert.True(pages[1].gameObject.activeSelf);
		var autoSave = Object.FindObjectOfType<CloudSaveMenuAutoSave>();
		// Auto-save stays off until a user is signed in. After SignIn the toggle turns it on.
		Assert.False(GameSave.AutoSaveEnabled);
		SignIn();
		autoSave.OnAutoSaveClicked();
		Assert.True(GameSave.AutoSaveEnabled);
		GameSave.PrestigeTimes = 4;
		Press("DailyRewardHandler.ClaimDailyReward");
		Press("ParseController.BackupData");
		Assert.Contains("\"PRESTIGE_TIMES\":\"4\"", CloudData);
		Assert.Contains("\"DAILY_REWARD_INDEX\":\"1\"", CloudData);
		GameSave.PrestigeTimes = 5;
		// With auto-save on, a pause and resume uploads the save without an explicit backup, so
		// the cloud picks up PrestigeTimes 5.
		PlayerLoop.Pause(true);
		PlayerLoop.Pause(false);
		Assert.Contains("\"PRESTIGE_TIMES\":\"5\"", CloudData);

		GameSave.PrestigeTimes = 1;
		// LoadGameData overwrites the local 1 with the cloud's 5.
		Press("ParseController.LoadGameData");
		PlayerLoop.Run(1);
		Assert.Equal(5, GameSave.PrestigeTimes);

		// After a fresh install the local save reads as new, yet boot reaches BattleScene with 5
		// prestiges restored from the cloud.
		Restart(true);
		Assert.True(GameSave.IsNewGame);
		Load("InitScene");
		PlayerLoop.Run(25);
		Assert.Equal("BattleScene", Scene);
		Assert.Equal(5, GameSave.PrestigeTimes);

		Press("ParseController.Logout");
		// After logout, a newly added auto-save component reads auto-save as off and shows the
		// Google Play Games sign-in text.
		autoSave = new GameObject("AutoSave").AddComponent<CloudSaveMenuAutoSave>();
		Assert.False(GameSave.AutoSaveEnabled);
		Assert.Contains("Sign in with Google Play Games", Screen("CloudSaveMenuAutoSave"));
	}

	[Fact]
	public void FacebookLinksShowsFriendsInvitesSharesAndUnlinks()
	{
		BootReturning();
		SignIn();
		// Logging in through the social menu gives FB a user id and token. These are passed to
		// LoginFacebook to link that id to the Parse user.
		Press("SocialMenu.OnLoginButtonClick");
		Assert.True(FB.IsLoggedIn);
		Press("ParseController.LoginFacebook " + FB.LocalUserId + " " + AccessToken.CurrentAccessToken.TokenString);
		Assert.Equal(FB.LocalUserId, ParseAgent.Instance.getLinkedID(ParseAccountType.FACEBOOK));
		Assert.Contains("Facebook account linked.", TopPopup);

		// Printed captures the log while the leaderboard opens, and no exception may appear. One
		// frame later the user info and a single-entry player list are loaded.
		Assert.DoesNotContain("Exception", Printed(() => Press("LeaderboardButton.OnClick")));
		PlayerLoop.Run(1);
		Assert.Equal(FB.LocalUserId, SocialMenu.Instance.UserInfo["id"]);
		Assert.Equal(FB.LocalUserEmail, SocialMenu.Instance.UserInfo["email"]);
		Assert.Single(SocialMenu.Instance.PlayerList);
		Assert.Contains("App request \"Invite Friends\"", Printed(() => Press("LeaderboardPopup.OnInviteFriendClicked")));

		// The share text is prepared first. The share button then logs a share link, and
		// publishing the screenshot logs a photo post followed by a thank-you popup.
		SocialWrapper.Instance.PrepareTextForSharing("Stage 10!", "txt_share");
		Assert.Contains("Share link", Printed(() => Press("SocialWrapper.OnClickFacebookShare")));
		Assert.Contains("POST me/photos", Printed(() => { Press("SocialMenu.PublishScreenshot"); PlayerLoop.Run(1); }));
		Assert.Contains("Thanks for sharing!", TopPopup);

		Press("ParseController.UnlinkAccount FACEBOOK");
		Assert.False(ParseAgent.Instance.isUserLinked(ParseAccountType.FACEBOOK));
	}

	[Fact]
	public void RemoteConfigAsksForTheUpdateAndSetsDatesAndStoreLink()
	{
		DateTime promotionEnd = DateTime.Now.AddDays(3);
		// A required version of 99.0.0 raises the update popup, so boot stays in InitScene and
		// ParseController is not initialized. The holiday flag, promotion end date and store link
		// still reach PluginWrapper.
		ParseServer.Config["ANDROID_VERSION"] = "99.0.0";
		ParseServer.Config["HOLIDAY_ACTIVE"] = true;
		ParseServer.Config["PROMOTION_END_DATE"] = promotionEnd;
		ParseServer.Config["GOOGLE_PLAY_STORE_LINK"] = "https://store.example/game";
		ParseServer.Save();
		Load("InitScene");
		PlayerLoop.Run(30);
		Assert.Equal("InitScene", Scene);
		Assert.NotNull(GameObject.Find("UpdateGamePopup(Clone)"));
		Assert.False(ParseController.Instance.IsInitialized);
		Assert.True(PluginWrapper.Instance.HolidayActive);
		// The date is compared within one second rather than exactly.
		Assert.Equal(promotionEnd, PluginWrapper.Instance.PromotionEndDate, TimeSpan.FromSeconds(1));
		Assert.Equal("https://store.example/game", PluginWrapper.Instance.AppstoreLink);
	}

	[Fact]
	public void ResetClearsTheSaveAndBootsAgain()
	{
		GameSave.GeneralTutorial = -1;
		BootReturning();
		GameSave.PrestigeTimes = 6;
		Press("DailyRewardHandler.ClaimDailyReward");
		Assert.Equal(1, GameSave.DailyRewardIndex);
		// Within half a second, loading ResetGame zeroes prestiges and the daily reward index and
		// marks the game as new. About nine seconds later InitScene is active, and three seconds
		// after that the comic shows, as it does for a new player.
		Load("ResetGame");
		PlayerLoop.Run(0.5f);
		Assert.Equal(0, GameSave.PrestigeTimes);
		Assert.Equal(0, GameSave.DailyRewardIndex);
		Assert.True(GameSave.IsNewGame);
		PlayerLoop.Run(9);
		Assert.Equal("InitScene", Scene);
		PlayerLoop.Run(3);
		Assert.True(Object.FindObjectOfType<ComicController>().gameObject.activeInHierarchy);
	}

	[Fact]
	public void UploadWithoutAUserFailsAndWithOneSucceeds()
	{
		BootReturning();
		string failed = null, saved = null;
		PGCloudSavedGameManager.msgCallback onFail = m => failed = m, onSave = m => saved = m;
		// The events are static, so the handlers are removed in finally to keep them from reaching
		// later tests.
		PGCloudSavedGameManager.SaveGameDataDidFailEvent += onFail;
		PGCloudSavedGameManager.SaveGameDataDidSuccessEvent += onSave;
		try
		{
			// Without a user, the upload reports failure at once and never reports success. After
			// SignIn it succeeds within half a second.
			PGCloudSavedGameManager.Instance.UploadToCloud();
			Assert.NotNull(failed);
			Assert.Null(saved);
			SignIn();
			PGCloudSavedGameManager.Instance.UploadToCloud();
			PlayerLoop.Run(0.5f);
			Assert.NotNull(saved);
		}
		finally
		{
			PGCloudSavedGameManager.SaveGameDataDidFailEvent -= onFail;
			PGCloudSavedGameManager.SaveGameDataDidSuccessEvent -= onSave;
		}
	}

	[Fact]
	public void WithoutNetworkTheGameStartsWithoutParse()
	{
		GameSave.IsNewGame = false;
		// The network is set to unreachable. A returning player still reaches BattleScene in five
		// seconds without Parse initializing, and finally restores reachability for later tests.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			Load("InitScene");
			PlayerLoop.Run(5);
			Assert.Equal("BattleScene", Scene);
			Assert.False(ParseController.Instance.IsInitialized);
		}
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	[Fact]
	public void AnUnreadableCloudSaveLeavesTheLocalSave()
	{
		BootReturning();
		SignIn();
		GameSave.PrestigeTimes = 2;
		// The cloud data is replaced with text that is not valid JSON. Loading it must keep the
		// local PrestigeTimes of 2 and stay in BattleScene.
		ParseAgent.Instance.setUserData("data", "{not a save");
		ParseAgent.Instance.saveUserData((code, error, message) => { });
		Press("ParseController.LoadGameData");
		PlayerLoop.Run(1);
		Assert.Equal("BattleScene", Scene);
		Assert.Equal(2, GameSave.PrestigeTimes);
	}
}
