using System.Linq;
using CalviNor;
using UnityEngine;
using Xunit;
using Language = Evmevan.Language;
using Object = UnityEngine.Object;

/// <summary>The tutorial, the comic, sound, settings, cheats and the debug harnesses, played as the start program does.</summary>
public class TutorialTests : GameTest
{

	static string Screen(string type) { return Commands.Run("show " + type); }

	static string Text(string key) { return Language.Get(key, "Game"); }

	/// <summary>Taps the button the tutorial's step points at (its copy over the real one).</summary>
	static void Tap(string type = "TutorialController") { Run("call Finger.Tap " + type); PlayerLoop.Run(1); }

	static string Playing { get { return Speakers.Playing(); } }

	/// <summary>A new player boots, skips the comic into the battle.</summary>
	static void NewPlayer()
	{
		Load("InitScene");
		PlayerLoop.Run(26);
		Run("call ComicController.StartGame");
		PlayerLoop.Run(5);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	/// <summary>A player who has played before and finished the tutorial boots straight into the battle.</summary>
	static void ReturningPlayer()
	{
		GameSave.IsNewGame = false;
		GameSave.GeneralTutorial = -1;
		Load("InitScene");
		PlayerLoop.Run(26);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	/// <summary>The app quits and the player opens it again on this device: straight into the battle.</summary>
	static void Restart()
	{
		PlayerLoop.Quit();
		PlayerPrefs.Reload();
		Load("InitScene");
		PlayerLoop.Run(26);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	/// <summary>Touches the field until the condition holds.</summary>
	static void TouchUntil(System.Func<bool> done)
	{
		Run("call Finger.At 360 640");
		for (int i = 0; i < 200 && !done(); i++) { Run("call Finger.Touch"); PlayerLoop.Run(0.2f); }
		Assert.True(done());
	}

	/// <summary>On the main hero tab (the menu bar's first), a second tap on the main hero's level-up shows its +10 and +100
	/// buttons; each further tap buys 100 levels.</summary>
	static void LevelUpMainHero(int hundreds)
	{
		Tap("ButtonStyleSetter#0");
		Run("call Finger.Tap MainHeroCell");
		Run("call Finger.Tap MainHeroCell");
		for (int i = 0; i < hundreds; i++) Assert.Equal("button2", Run("call Finger.Tap MainHeroCell").Split(' ').Last());
	}

	[Fact]
	public void FirstSessionTutorialStepsFollowThePlayersActions()
	{
		NewPlayer();
		DataCenter data = DataCenter.Instance;
		Assert.True(TutorialController.IsTutorial);
		Assert.Equal(1, GameSave.GeneralTutorial);
		Tap();
		// Gold from the cheat panel: the main hero panel is open, so the arrow points at its level-up button.
		Run("call Cheat.CheatGold");
		PlayerLoop.Run(2);
		double gold = data.MainCurrency, price;
		data.CheckMainHeroPrice(1, out price);
		Assert.Contains("button0", Run("call Finger.Tap TutorialController"));
		Assert.Equal(2, data.Vellafen.Level);
		Assert.Equal(gold - price, data.MainCurrency);
		// Saved as the level-up step came, so a restart now resumes at the weak-point step.
		Assert.Equal(3, GameSave.GeneralTutorial);
		// A kill ends the weak-point step; the heroes tab with its hint follows, then hero 1's recruit.
		TouchUntil(() => Screen("TutorialController").Contains(Text("txt_tutorial_text_3")));
		Assert.True(Object.FindObjectOfType<GeneralTutorialSheet>().transform.Find("indicator").gameObject.activeSelf);
		Tap();
		Tap();
		Assert.Equal(1, data.HeroDic[1].Level);
		Assert.Equal(6, GameSave.GeneralTutorial);
		// The first skill unlocks with the main hero's level: the main hero tab, the skill's level-up, the skill bar, the skill.
		LevelUpMainHero(1);
		Tap("ButtonStyleSetter#1"); // the heroes tab
		Run("call Cheat.CheatGold");
		PlayerLoop.Run(2);
		Assert.Contains(Text("txt_tutorial_text_6"), Screen("TutorialController"));
		Assert.Equal(10, GameSave.GeneralTutorial);
		Tap();
		Tap();
		Assert.Equal(1, data.ActiveSkillDynamicData[0].Level);
		Assert.Contains(Text("txt_tutorial_text_7"), Screen("TutorialController"));
		Tap();
		Tap();
		Assert.False(TutorialController.IsTutorial);
		// Relics for an artifact: the hint popup, the artifacts tab, the purchase, a tap on the spin.
		Run("call Cheat.CheatRunes");
		PlayerLoop.Run(2);
		Assert.Contains(Text("txt_tutorial_text_5"), Screen("PopupManager"));
		Tap("PopupManager");
		Tap();
		long relics = data.Relics, cost;
		data.CheckArtifactPrice(out cost);
		Tap();
		Assert.Equal("tapArea", Run("call Finger.Tap SpinPopup").Split(' ').Last());
		Assert.Equal(relics - cost, data.Relics);
		Assert.Single(data.ArtifactsList);
		Assert.Equal(14, GameSave.GeneralTutorial);
		// Level 400 unlocks time travel: the prestige popup, then the newest skill's level-up ends the tutorial for good.
		PlayerLoop.Run(3);
		for (int i = 0; i < 10; i++) { Run("call Cheat.CheatGold"); PlayerLoop.Run(0.1f); }
		LevelUpMainHero(3);
		PlayerLoop.Run(1);
		Assert.Contains(Text("txt_prestige_unlock_popup_desc"), Screen("PopupManager"));
		Tap("PopupManager");
		Assert.Equal("levelupButton(Clone)", Object.FindObjectOfType<GeneralTutorialSheet>().GetComponentInChildren<UnityEngine.UI.Button>(true).name);
		Assert.Equal(-1, GameSave.GeneralTutorial);
	}

	[Fact]
	public void ARestartResumesTheSavedStep()
	{
		NewPlayer();
		Tap();
		// With the heroes panel open, the level-up step first points at the main hero tab.
		Run("call MenuController.SwitchMenu 1");
		Run("call ActionController.GainMainCurrency 1000");
		PlayerLoop.Run(2);
		Assert.Contains(Text("txt_tutorial_text_2"), Screen("TutorialController"));
		Assert.Equal(3, GameSave.GeneralTutorial);

		Restart();
		Assert.True(TutorialController.IsTutorial);
		Assert.DoesNotContain(Text("txt_tutorial_text_2"), Screen("TutorialController"));
		// Resumed at the weak-point step: a kill ends it, and the recruit step follows.
		TouchUntil(() => Screen("TutorialController").Contains(Text("txt_tutorial_text_3")));
		Assert.Equal(6, GameSave.GeneralTutorial);
	}

	[Fact]
	public void ARestartAfterAStepSkippedForWhatThePlayerHasResumesAtTheStepThatWaits()
	{
		NewPlayer();
		Tap();
		// The main hero is past level 1 when the level-up step comes, so the weak-point step waits.
		Run("call DataCenter.UpgradeMainHero 1");
		Run("call ActionController.GainMainCurrency 1000");
		PlayerLoop.Run(2);
		Restart();
		// Hero 1 is hired before the recruit step comes, so the skill step waits.
		Run("call ActionController.UpgradeHero 1 1");
		TouchUntil(() => GameSave.GeneralTutorial > 4);
		PlayerLoop.Run(1);
		Restart();
		Run("call DataCenter.UpgradeMainHero 100");
		Run("call MenuController.SwitchMenu 1");
		Run("call Cheat.CheatGold");
		PlayerLoop.Run(2);
		Assert.Contains(Text("txt_tutorial_text_6"), Screen("TutorialController"));
	}

	[Fact]
	public void TheWeakPointStepShowsWhenTheNextMonsterComesAndItsTapHitsTheWeakPoint()
	{
		NewPlayer();
		Tap();
		Run("call ActionController.GainMainCurrency 1000");
		PlayerLoop.Run(2);
		// The player fights on to the boss before levelling up; the monster after the boss brings the weak point.
		TouchUntil(() => DataCenter.Instance.CurrentEnemy.Type == EnemyType.Boss);
		Tap();
		TouchUntil(() => Object.FindObjectOfType<WeakPointTutorial>() != null);
		Assert.True(DataCenter.Instance.ActiveForceWeakPoint);
		var hits = new System.Collections.Generic.List<AttackType>();
		MethodAttackType onAttacked = type => hits.Add(type);
		ActionController.OnAttacked += onAttacked;
		for (int i = 0; i < 100 && Object.FindObjectOfType<WeakPointTutorial>() != null; i++) { Run("call WeakPointTutorial.WeakPointAttack"); PlayerLoop.Run(0.2f); }
		ActionController.OnAttacked -= onAttacked;
		Assert.Null(Object.FindObjectOfType<WeakPointTutorial>());
		Assert.Contains(AttackType.WeakPoint, hits);
		Assert.False(DataCenter.Instance.ActiveForceWeakPoint);
	}

	[Fact]
	public void AFinishedTutorialDoesNotStartAgain()
	{
		GameSave.IsNewGame = false;
		GameSave.GeneralTutorial = -1;
		Load("InitScene");
		PlayerLoop.Run(26);
		Assert.False(TutorialController.IsTutorial);
		Assert.Equal(0, Object.FindObjectOfType<TutorialController>().transform.childCount);
	}

	[Fact]
	public void ComicPagesForwardOnTapCanBeSkippedStartsTheGameAndReplaysFromSettings()
	{
		Load("InitScene");
		PlayerLoop.Run(27);
		Assert.Contains("Panel2", Screen("ComicController"));
		Assert.DoesNotContain("Panel4", Screen("ComicController"));
		Run("call Finger.Touch");
		Run("call Finger.Touch");
		PlayerLoop.Run(0.5f);
		// Panel 4 starts the second page: the first page's panels are gone.
		Assert.Contains("Panel4", Screen("ComicController"));
		Assert.DoesNotContain("Panel1", Screen("ComicController"));
		Run("call Finger.Touch");
		Run("call Finger.Touch");
		PlayerLoop.Run(0.5f);
		Assert.Contains("startButton", Screen("ComicController"));
		Assert.DoesNotContain("skipButton", Screen("ComicController"));
		Run("call ComicController.StartGame");
		PlayerLoop.Run(5);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.False(GameSave.IsNewGame);

		Run("call MainUIController.ShowSetting");
		PlayerLoop.Run(1);
		Run("call SettingMenu.ShowStory");
		PlayerLoop.Run(4);
		Assert.Contains("Panel2", Screen("ComicController"));
		Run("call ComicController.SkipComic");
		PlayerLoop.Run(1);
		Assert.False(Resources.FindObjectsOfTypeAll<ComicController>().Single(c => c.gameObject.scene.name != null).gameObject.activeSelf);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// Watched again after that skip mid-way: the panels come up on their own again.
		Run("call SettingMenu.ShowStory");
		PlayerLoop.Run(4);
		Assert.Contains("Panel2", Screen("ComicController"));
	}

	[Fact]
	public void EscapePressedTwiceSkipsTheComicOnce()
	{
		GameAnalyticsSDK.GameAnalytics.Events.Clear();
		Load("InitScene");
		PlayerLoop.Run(27);
		for (int i = 0; i < 2; i++)
		{
			Input.keysHeld.Add(KeyCode.Escape);
			PlayerLoop.Tick();
			Input.keysHeld.Remove(KeyCode.Escape);
			PlayerLoop.Tick();
		}
		PlayerLoop.Run(5);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Single(GameAnalyticsSDK.GameAnalytics.Events, "Design:GameFlow:Comic:Skip");
	}

	[Fact]
	public void MusicEffectsAndVoicesPlayByNameAndTheSettingsTogglesAreKept()
	{
		ReturningPlayer();
		Assert.Contains("bgm0", Playing);
		Run("call SoundManager.Play UIButtonClick false");
		Assert.Contains("UIButtonClick", Playing);
		// A battle event's voice line: the first skill used.
		Run("call ActionController.GainMainCurrency 1000000000");
		PlayerLoop.Run(1);
		Run("call ActionController.UpgradeMainHero 60");
		Run("call ActiveSkillCell#0.OnLevelupClicked");
		Run("call ActionController.UseActiveSkill 0");
		Assert.Contains("skillActivate", Playing);

		// While a popup is open the intro plays instead of the battle music, and stops when it closes.
		while (PopupManager.Instance.ActivePopup != null) { PopupManager.Instance.ActivePopup.Close(); PlayerLoop.Run(1); }
		Run("call MainUIController.ShowSetting");
		PlayerLoop.Run(1);
		Assert.Contains("intro", Playing);
		Run("call SettingPopup.Close");
		PlayerLoop.Run(1);
		Assert.DoesNotContain("intro", Playing);
		Assert.Contains("bgm", Playing);
		// A popup shown over another shares its substitute, which stops once they close.
		Run("call MainUIController.ShowSetting");
		PlayerLoop.Run(1);
		PopupManager.Instance.ShowPopup(new System.Collections.Hashtable { { PopupProperty.Prefab, PopupManager.Instance.GetPopupPrefab(PopupPrefab.GameServicesPopup) } });
		PlayerLoop.Run(1);
		Run("call GameServicesPopup.Close");
		Run("call SettingPopup.Close");
		PlayerLoop.Run(1);
		Assert.DoesNotContain("intro", Playing);
		Run("call MainUIController.ShowSetting");
		PlayerLoop.Run(1);
		Run("call SettingMenu.ToggleMusic false");
		Run("call SettingMenu.ToggleSfx false");
		Run("call SettingMenu.ToggleVO false");
		PlayerLoop.Run(2);
		Assert.Equal("", Playing);
		Run("call SoundManager.Play UIButtonClick false");
		Assert.Null(VoiceOverController.Instance.PlayVoiceOverByName("MasterWounded"));
		Assert.Equal("", Playing);
		PopupManager.Instance.ActivePopup.Close();
		PlayerLoop.Run(1);

		Restart();
		Assert.Equal("", Playing);
		Assert.False(GameSave.MusicOn);
		Assert.False(GameSave.SfxOn);
		Assert.False(VoiceOverController.IsOn);
		Run("call MainUIController.ShowSetting");
		PlayerLoop.Run(1);
		Run("call SettingMenu.ToggleMusic true");
		Assert.Contains("bgm", Playing);
	}

	[Fact]
	public void TheSoundPoolReusesItsTenPlayersInTurn()
	{
		NewPlayer();
		AdvanceAudioSource first = SoundManager.Instance.Play("Hit", false);
		for (int i = 1; i < 10; i++) Assert.NotSame(first, SoundManager.Instance.Play("Hit" + i, false));
		Assert.Same(first, SoundManager.Instance.Play("UIButtonClick", false));
		Assert.Equal("UIButtonClick", first.BaseAudioSource.clip.name);
		Assert.Null(SoundManager.Instance.Play("", false));
	}

	[Fact]
	public void SettingsTogglesLanguageRestoreLinksStatisticsAndCloudPage()
	{
		NewPlayer();
		Run("call MainUIController.ShowSetting");
		PlayerLoop.Run(1);
		Assert.True(GameSave.NotificationOn);
		Run("call SettingMenu.ToggleNotification");
		Assert.False(GameSave.NotificationOn);
		Run("call SettingMenu.ToggleVibration");
		Assert.False(GameSave.VibrationOn);
		// Turning one on again asks the math gate first.
		Run("call SettingMenu.ToggleVibration");
		PlayerLoop.Run(1);
		Assert.False(GameSave.VibrationOn);
		Assert.IsType<MathGatePopup>(PopupManager.Instance.ActivePopup);
		PopupManager.Instance.ActivePopup.Close();
		PlayerLoop.Run(1);

		Run("call SettingMenu.ChangeLanguages French");
		Assert.Equal("French", Localization.language);
		Assert.Equal("French", GameSave.GameLanguage);
		Assert.Equal(Evmevan.LanguageCode.FRENCH, Language.CurrentLanguage());
		// Only English texts exist: French falls back to them.
		Assert.Equal("OK", Text("txt_ok"));
		Run("call SettingMenu.ChangeLanguages Klingon");
		Assert.Equal("English", Localization.language);

		Assert.Contains("Restore", Printed(() => Run("call SettingMenu.RestorePurchase")));
		Assert.Contains("OpenURL: ", Printed(() => Run("call SettingMenu.ShowPrivacyPolicy")));
		Run("call SettingPopup.SwitchPage 2");
		Assert.Contains("highestStage: 1", Screen("SettingPopup"));
		Run("call SettingPopup.SwitchPage 4");
		PlayerLoop.Run(1);
		Assert.True(GetPage(4).gameObject.activeSelf);

		// The chosen language outlasts a restart.
		Run("call SettingMenu.ChangeLanguages German");
		Restart();
		Assert.Equal("German", Localization.language);
		Assert.Equal(Evmevan.LanguageCode.GERMAN, Language.CurrentLanguage());
	}

	static Component GetPage(int i)
	{
		var pages = (System.Array)typeof(SettingPopup).GetField("settingPages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<SettingPopup>());
		return (Component)pages.GetValue(i);
	}

	[Fact]
	public void CheatButtonsAddGoldGemsRelicsAndWeaponsAndAReportedCheatIsCounted()
	{
		ReturningPlayer();
		Run("call Cheat.CheatGold");
		PlayerLoop.Run(1);
		Assert.True(DataCenter.Instance.MainCurrency >= 1e10);
		Run("call Cheat.CheatGems");
		Assert.Equal(100, DataCenter.Instance.PremiumCurrency);
		Run("call Cheat.CheatRunes");
		PlayerLoop.Run(1);
		Assert.Equal(100, DataCenter.Instance.Relics);
		System.Func<int> weaponLevels = () => DataCenter.WeaponDataDic.Keys.Sum(GameSave.GetWeaponLevel);
		int levels = weaponLevels();
		Run("call Cheat.CheatWeapon");
		Assert.Equal(levels + 1, weaponLevels());
		Run("call Cheat.CheatFortuneWeapon");
		Assert.Equal(levels + 2, weaponLevels());

		Run("call CheatHandler.CheatHandle Injection");
		Run("call CheatHandler.CheatHandle Unknown");
		Assert.Equal(2, GameSave.CheatCount);
		Assert.Equal(1, GameSave.InjectionCount);
		Assert.Equal(0, GameSave.SpeedHackCount);
	}

	[Fact]
	public void DebugHarnessesRunTheirButtonsGesturesAndNoNetworkPaths()
	{
		Load("Debug");
		PlayerLoop.Run(1);
		string board = Printed(() => { Run("call GUI.Press Init"); Run("call GUI.Press Print"); });
		Assert.Equal(5, board.Trim().Split('\n').Length);
		Run("call GUI.Type 7");
		Run("call GUI.Press Bingo");

		Run("call TestPointInput.OnPointerDown null");
		Assert.Contains("resultText: Detecting", Screen("TestPointInput"));
		foreach (int x in new[] { 100, 200, 300 }) { Run("call Finger.At " + x + " 100"); Run("call TestPointInput.OnDrag null"); }
		Run("call TestPointInput.OnPointerUp null");
		// The stroke is analysed on a worker thread; its result shows on a later frame.
		for (int i = 0; i < 300 && Screen("TestPointInput").Contains("Detecting"); i++) { System.Threading.Thread.Sleep(5); PlayerLoop.Tick(); }
		Assert.DoesNotContain("Detecting", Screen("TestPointInput"));
		Assert.NotEmpty(Object.FindObjectsOfType<LineRenderer>());
		Run("call TestPointInput.Clear");
		PlayerLoop.Run(0.1f);
		Assert.Contains("resultText: -", Screen("TestPointInput"));
		Assert.Empty(Object.FindObjectsOfType<LineRenderer>());

		Assert.Contains("Button press exception", Commands.Run("call ThrowMeAnException.CrashForMe"));
		Run("call GUI.Press Query");
		PlayerLoop.Run(1);
		Assert.Contains("CallOnError", Printed(() => { Run("call UIWebView.LoadUrlAsync http://example.com/page"); PlayerLoop.Run(0.5f); }));
		Assert.Contains("It is an external", Printed(() => { Run("call UIWebView.LoadUrlAsync external:share"); PlayerLoop.Run(0.5f); }));
	}
}
