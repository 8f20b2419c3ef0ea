/*
 * Runs the game's account, store, cross-promotion, analytics and leaderboard wrappers and checks
 * what they report through their callbacks. Every ParseAgent reply in the account tests goes to
 * Done, which writes the shared fields code, error and message. Answered resets code, makes the
 * call and ticks frames until Done has run, so each assertion reads the answer to the call just
 * made. Restart checks that the signed-in user comes from the save folder. Tests that change
 * global settings, such as network reachability or purchase verification, put them back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evmevan.BRIDATEC;
using Parse;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The game's service wrappers (ParseAgent, IAPAgent/IAPAndroid, BRIDATECAgent) over the stand-ins.</summary>
public class ServicesTests : GameTest
{
	/// <summary>
	/// Hold the last answer written by Done; each Answered call overwrites them.
	/// </summary>
	PFCode code;
	ParseException.ErrorCode error;
	string message;

	void Done(PFCode c, ParseException.ErrorCode e, string m) { code = c; error = e; message = m; }

	/// <summary>Runs frames until the agent has answered.</summary>
	void Answered(Action call)
	{
		// Reset to -1 so that a code left by an earlier call cannot pass for this call's answer.
		code = (PFCode)(-1);
		call();
		// Ticks at most five frames and stops as soon as Done has written a code; an answer that
		// comes back synchronously needs no ticks.
		for (int i = 0; i < 5 && code == (PFCode)(-1); i++) PlayerLoop.Tick();
		Assert.NotEqual((PFCode)(-1), code);
	}

	/// <summary>A later run on this device: the store is read back from the save folder.</summary>
	void Restart()
	{
		// Clearing the loop ends the running session. With the path moved, no user is found, which
		// shows the user is read from the save folder. Restoring the path lets the next access
		// read the stored user back.
		string dir = Application.persistentDataPath;
		PlayerLoop.Clear();
		Application.persistentDataPath = dir + "-elsewhere";
		Assert.Null(ParseUser.CurrentUser);
		Application.persistentDataPath = dir;
	}

	[Fact]
	public void GameServicesAccountIsSignedUpOnceThenSignedIn()
	{
		// An unused id checks as SUCCESS, and signing in fails with ObjectNotFound until the
		// account has been signed up.
		Answered(() => ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GOOGLE_PLAY_GAMES, "g1", Done));
		Assert.Equal(PFCode.SUCCESS, code);
		Answered(() => ParseAgent.Instance.signInGPGames("g1", "t", Done));
		Assert.Equal(ParseException.ErrorCode.ObjectNotFound, error);
		Answered(() => ParseAgent.Instance.signUpGPGames("g1", "t", Done));
		Assert.Equal(PFCode.SUCCESS, code);
		Assert.True(ParseAgent.Instance.isUserLinked(ParseAccountType.GOOGLE_PLAY_GAMES));
		Assert.Equal("g1", ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES));
		string id = ParseUser.CurrentUser.ObjectId;

		// After sign-up, the same id checks as ACCOUNT_EXIST and a second sign-up is refused.
		// Signing in again with a different token, "t2", reaches the same ObjectId.
		Answered(() => ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GOOGLE_PLAY_GAMES, "g1", Done));
		Assert.Equal(PFCode.ACCOUNT_EXIST, code);
		Answered(() => ParseAgent.Instance.signUpGPGames("g1", "t", Done));
		Assert.Equal(ParseException.ErrorCode.AccountAlreadyLinked, error);
		Answered(() => ParseAgent.Instance.logoutCurrentUser(Done));
		Assert.False(ParseAgent.Instance.IsCurrentUserAvailable);
		Answered(() => ParseAgent.Instance.signInGPGames("g1", "t2", Done));
		Assert.Equal(PFCode.SUCCESS, code);
		Assert.Equal(id, ParseUser.CurrentUser.ObjectId);
	}

	[Fact]
	public void SavedUserDataIsReadBackByALaterRun()
	{
		// Saving before anyone is signed in answers USER_NO_LOGIN and not an error code.
		Answered(() => ParseAgent.Instance.saveUserData(Done));
		Assert.Equal(PFCode.USER_NO_LOGIN, code);
		Answered(() => ParseAgent.Instance.signUp("ann", "pw", string.Empty, Done));
		ParseAgent.Instance.setUserData<string>("data", "{\"PRESTIGE_TIMES\":\"3\"}");
		Answered(() => ParseAgent.Instance.saveUserData(Done));
		Assert.Equal(PFCode.SUCCESS, code);

		Restart();
		Assert.True(ParseAgent.Instance.IsCurrentUserAvailable);
		Assert.True(ParseAgent.Instance.IsUserDataAvailable);
		Assert.Equal("{\"PRESTIGE_TIMES\":\"3\"}", ParseAgent.Instance.getUserData("data"));
		// A wrong password answers the general PARSE_ERROR.
		Answered(() => ParseAgent.Instance.signIn("ann", "wrong", Done));
		Assert.Equal(PFCode.PARSE_ERROR, code);
	}

	[Fact]
	public void LinkingAnAccountOwnedByAnotherUserIsRefused()
	{
		// fb1 belongs to the first user. The second user, signed up with g2, cannot link it, and
		// the refused link leaves no Facebook id. Unlinking Google Play leaves an empty string,
		// not null.
		Answered(() => ParseAgent.Instance.signUpFacebook("fb1", "t", Done));
		Answered(() => ParseAgent.Instance.logoutCurrentUser(Done));
		Answered(() => ParseAgent.Instance.signUpGPGames("g2", "t", Done));
		Answered(() => ParseAgent.Instance.linkUserFacebook("fb1", "t", Done));
		Assert.Equal(ParseException.ErrorCode.AccountAlreadyLinked, error);
		Assert.False(ParseAgent.Instance.isUserLinked(ParseAccountType.FACEBOOK));
		Answered(() => ParseAgent.Instance.unlinkUserGPGames(Done));
		Assert.Equal(string.Empty, ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES));
	}

	[Fact]
	public void MergeMovesTheLinkAndMarksTheOldAccount()
	{
		Answered(() => ParseAgent.Instance.signUpFacebook("fb1", "t", Done));
		string fbUser = ParseUser.CurrentUser.ObjectId;
		Answered(() => ParseAgent.Instance.logoutCurrentUser(Done));
		Answered(() => ParseAgent.Instance.signUpGPGames("g3", "t", Done));
		string gsUser = ParseUser.CurrentUser.ObjectId;

		// Asked from the g3 user about fb1, CheckAccountMerge reports canMerge and names the
		// Facebook user as secondaryId. MergeAccount is then called with that user as primaryId.
		string answer = null;
		var ask = new Dictionary<string, object> { { "objectId", gsUser }, { "account_type", "gpgames" }, { "id", "fb1" }, { "token", "t" } };
		ParseAgent.Instance.callCloudFunction<string>("CheckAccountMerge", ask, (c, e, m, r) => answer = r);
		PlayerLoop.Tick();
		Assert.Contains("\"canMerge\":true", answer);
		Assert.Contains("\"secondaryId\":\"" + fbUser + "\"", answer);

		var merge = new Dictionary<string, object> { { "primaryId", fbUser }, { "secondaryId", gsUser }, { "data", "{}" } };
		ParseAgent.Instance.callCloudFunction<string>("MergeAccount", merge, (c, e, m, r) => code = c);
		PlayerLoop.Tick();
		Assert.Equal(PFCode.SUCCESS, code);
		// After sync, the g3 user carries mergeTo with the Facebook user's id and has no Google
		// Play link. Signing in with g3 afterwards lands on the Facebook user, so the link has
		// moved.
		Answered(() => ParseAgent.Instance.syncCurrentUser(Done));
		Assert.Equal(fbUser, ParseAgent.Instance.getUserData("mergeTo"));
		Assert.False(ParseAgent.Instance.isUserLinked(ParseAccountType.GOOGLE_PLAY_GAMES));
		Answered(() => ParseAgent.Instance.signInGPGames("g3", "t", Done));
		Assert.Equal(fbUser, ParseUser.CurrentUser.ObjectId);
	}

	[Fact]
	public void ServerTimeAndConfigComeFromTheStandInServer()
	{
		string date = null;
		ParseAgent.Instance.callCloudFunction<string>("getServerTime", new Dictionary<string, object>(), (c, e, m, r) => date = r);
		PlayerLoop.Tick();
		// The reported time must lie between 1 second ahead of and 5 seconds behind the local UTC
		// clock.
		Assert.InRange((DateTime.UtcNow - DateTime.Parse(date).ToUniversalTime()).TotalSeconds, -1, 5);

		// Server config values reach currentParseConfig only through syncConfigFile. TryGetValue
		// converts them to the type asked for, here a string to DateTime and a long to int, and
		// returns false for a key that is not set.
		ParseServer.Config["PROMOTION_END_DATE"] = "2030-01-02T00:00:00Z";
		ParseServer.Config["NEWS_VERSION"] = 4L;
		Answered(() => ParseAgent.Instance.syncConfigFile(Done));
		DateTime end;
		int news;
		Assert.True(ParseAgent.Instance.currentParseConfig.TryGetValue("PROMOTION_END_DATE", out end));
		Assert.Equal(2030, end.Year);
		Assert.True(ParseAgent.Instance.currentParseConfig.TryGetValue("NEWS_VERSION", out news));
		Assert.Equal(4, news);
		Assert.False(ParseAgent.Instance.currentParseConfig.TryGetValue("HOLIDAY_ACTIVE", out bool _));
	}

	[Fact]
	public void OfflineCallsAnswerNoConnection()
	{
		// With no network, syncConfigFile answers NO_CONNECTION with ConnectionFailed, and connect
		// reports false before any frame runs.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			Answered(() => ParseAgent.Instance.syncConfigFile(Done));
			Assert.Equal(PFCode.NO_CONNECTION, code);
			Assert.Equal(ParseException.ErrorCode.ConnectionFailed, error);
			bool connected = true;
			BRIDATECAgent.Instance.connect(c => connected = c);
			Assert.False(connected);
		}
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	[Fact]
	public void CrossPromotionConnectsButHasNoInterstitialReady()
	{
		// connect answers true at once. Even so, no interstitial is ready for "menu" and
		// showInterstitial returns false.
		bool connected = false;
		BRIDATECAgent.Instance.connect(c => connected = c);
		Assert.True(connected);
		Assert.False(BRIDATECAgent.Instance.isInterstitialReady("menu"));
		Assert.False(BRIDATECAgent.Instance.showInterstitial("menu", () => { }));
	}

	[Fact]
	public void StoreSetupStopsWithoutTheHiddenPublicKey()
	{
		// Without a store key, init answers INITIALIZATION_INCOMPLETE with its message, and a
		// purchase made afterwards gets the same code synchronously.
		IAPCode result = IAPCode.UNKNOWN;
		string why = null;
		IAPAgent.Instance.init((c, m) => { result = c; why = m; });
		Assert.Equal(IAPCode.INITIALIZATION_INCOMPLETE, result);
		Assert.Equal("GPlay Key is EMPTY!", why);
		Assert.False(IAPAgent.Instance.isShopInit);
		IAPAgent.Instance.purchaseItem("product_gem_pack_1", (c, m, p) => result = c);
		Assert.Equal(IAPCode.INITIALIZATION_INCOMPLETE, result);
	}

	/// <summary>IAPAndroid with a store key given, as a device with the key would have it.</summary>
	class KeyedStore : IAPAndroid
	{
		/// <summary>
		/// Returning true lets init go on as though a store key were configured.
		/// </summary>
		public override bool configureBuilder(ConfigurationBuilder builder) { return true; }
	}

	[Fact]
	public void UnpaidPurchaseIsDeclinedAndRestoreFindsNothing()
	{
		// With verification off, the store's own result decides the purchase.
		IAPSetting.isUseVerification = false;
		try
		{
			var store = new GameObject("store").AddComponent<KeyedStore>();
			IAPCode result = IAPCode.UNKNOWN;
			store.init((c, m) => result = c);
			// init's SUCCESS arrives within 1.1 seconds of frames. The product list then answers
			// synchronously, with a price of 0.99 in USD and "$0.99" as the formatted price.
			PlayerLoop.Run(1.1f);
			Assert.Equal(IAPCode.SUCCESS, result);
			List<IAPProduct> products = null;
			store.requestIAPProduct((c, m, list, owned) => products = list);
			IAPProduct pack = products.Find(p => p.m_id == "product_gem_pack_1");
			Assert.Equal(0.99, pack.m_currencyAmount, 3);
			Assert.Equal("USD", pack.m_currencyCode);
			Assert.Equal("$0.99", pack.m_formattedPrice);

			IAPVerifiedProduct bought = null;
			// A product not in PaidByTest is declined with empty validationData, and restore finds
			// nothing. Once the product is added to PaidByTest, the same purchase succeeds.
			store.purchaseItem("product_gem_pack_1", (c, m, p) => { result = c; bought = p; });
			Assert.Equal(IAPCode.PAYMENT_DECLINE, result);
			Assert.Empty(bought.validationData);
			List<IAPVerifiedProduct> restored = null;
			store.restorePurchases((c, m, list) => restored = list);
			Assert.Empty(restored);

			UnityPurchasing.PaidByTest.Add("product_gem_pack_1");
			store.purchaseItem("product_gem_pack_1", (c, m, p) => result = c);
			Assert.Equal(IAPCode.SUCCESS, result);
		}
		finally { IAPSetting.isUseVerification = true; }
	}

	[Fact]
	public void VerifiedPurchaseFailsWhenTheServerAddressCannotBeDecrypted()
	{
		// With verification left on, the purchase goes to the verification step and answers
		// SERVER_DOWN within half a second of frames.
		var store = new GameObject("store").AddComponent<KeyedStore>();
		IAPCode result = IAPCode.UNKNOWN;
		store.init((c, m) => result = c);
		PlayerLoop.Run(1.1f);
		store.requestIAPProduct((c, m, list, owned) => { });
		store.purchaseItem("product_gem_pack_2", (c, m, p) => result = c);
		PlayerLoop.Run(0.5f);
		Assert.Equal(IAPCode.SERVER_DOWN, result);
	}

	[Fact]
	public void AnalyticsEventsReachTheStandInWithTheirValues()
	{
		// The event list is cleared so it holds only this test's events. The expected list shows
		// the formatting: a value is added as "=3", and the empty fourth part of the stage-12
		// event is dropped. LogFirstSession logs only while IsFirstSession is true, so the Comic
		// event is missing.
		GameAnalyticsSDK.GameAnalytics.Events.Clear();
		var ga = new GameObject("ga").AddComponent<GameAnalyticsManager>();
		ga.LogDesignEvent("Ads:OfflineGold:Watched");
		ga.LogDesignEvent("Prestige:Level", 3f);
		ga.LogProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Stage", "12", string.Empty);
		ga.LogProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Stage", string.Empty, "x", 5);
		ga.LogResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Gem", 25, "Effect", "Fairy");
		GameSave.IsFirstSession = false;
		ga.LogFirstSession("FirstSession:Comic:Started");
		GameSave.IsFirstSession = true;
		ga.LogFirstSession("FirstSession:Prestige:FirstTime");
		Assert.Equal(new[] {
			"Design:Ads:OfflineGold:Watched", "Design:Prestige:Level=3", "Progression:Complete:Stage:12",
			"Progression:Complete:Stage=5", "Resource:Source:Gem:25:Effect:Fairy", "Design:FirstSession:Prestige:FirstTime" },
			GameAnalyticsSDK.GameAnalytics.Events);
	}

	[Fact]
	public void ScoresArePostedOnlyWhenSignedInWithGameServicesOn()
	{
		// The score of 40 is posted before GameAgent connects, and 50 is posted after game
		// services are switched off; neither counts. Of 30 and 20, the best kept is 30, which
		// submitScore reports back.
		var board = new GameObject("board").AddComponent<LeaderboardHandler>();
		GameSave.GameServiceActive = true;
		board.PostLeaderBoard("kills", 40);
		long best = -1;

		GameAgent.Instance.connect(c => { });
		board.PostLeaderBoard("kills", 30);
		board.PostLeaderBoard("kills", 20);
		GameSave.GameServiceActive = false;
		board.PostLeaderBoard("kills", 50);
		GameAgent.Instance.submitScore("kills", 0, (c, m, s) => best = s);
		Assert.Equal(30, best);
	}
}
