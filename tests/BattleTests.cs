using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A battle test: it runs once the battle's scripts are part of the game build.</summary>
public sealed class BattleFactAttribute : FactAttribute
{
	public BattleFactAttribute()
	{
		if (typeof(GameSave).Assembly.GetType("MainUIController") == null) Skip = "the battle's scripts are not in the game build yet";
	}
}

/// <summary>The battle as the start program builds it, played with the player's commands. The battle's
/// scripts are reached by name (Commands.Live), so this file builds before they do.</summary>
public class BattleTests : GameTest
{
	const string Tap = "call MainUIController.FingerTapAttack";

	static dynamic Live(string type) { return Commands.Live(type); }

	static Object[] LiveAll(string type) { return Object.FindObjectsOfType(typeof(GameSave).Assembly.GetType(type)); }

	static string Run(string command)
	{
		string result = Commands.Run(command);
		Assert.False(result.StartsWith("error"), result);
		return result;
	}

	/// <summary>A player past the tutorial opens the battle.</summary>
	static dynamic StartBattle()
	{
		GameSave.GeneralTutorial = -1;
		Load("BattleScene");
		PlayerLoop.Run(1f);
		return Live("DataCenter");
	}

	/// <summary>Taps (one a few frames) until the condition holds; false if it never did.</summary>
	static bool TapUntil(System.Func<bool> done, int taps = 400)
	{
		for (int i = 0; i < taps && !done(); i++)
		{
			Run(Tap);
			PlayerLoop.Run(0.1f);
		}
		return done();
	}

	/// <summary>Buys main-hero levels with gold given as a console credit, so each tap kills.</summary>
	static void Strengthen(int levels)
	{
		Run("call ActionController.GainMainCurrency 1000000000000");
		PlayerLoop.Run(0.3f);
		Assert.Contains("True", Run("call ActionController.UpgradeMainHero " + levels));
	}

	[BattleFact]
	public void TapsHurtTheEnemyAndItsCoinsAreCollectedIntoTheGoldOnTheHud()
	{
		dynamic data = StartBattle();
		dynamic enemy = data.CurrentEnemy;
		double hp = enemy.Hp, damage = data.GetTapDamage();
		Run(Tap);
		Assert.True((double)enemy.Hp <= hp - damage);
		Assert.Contains("hpBar/description: " + ((double)enemy.Hp).ToDecimalDisplay() + " HP", Run("show MainUIController"));

		Assert.True(TapUntil(() => (int)data.CurrentStage.CurrentIndexOfEnemy > 1));
		PlayerLoop.Run(5f);
		double gold = data.MainCurrency;
		Assert.True(gold > 0);
		Assert.Contains("mainCurrency: " + gold.ToDecimalDisplay(), Run("show MainUIController"));
	}

	[BattleFact]
	public void SomeTapsAreCriticalAndDealTheCriticalMultiple()
	{
		GameSave.TotalRound = 29;
		dynamic data = StartBattle();
		Random.InitState(7);
		double damage = data.GetTapDamage(), critical = damage * (float)data.CriticalDamageModifier;
		var hits = new List<double>();
		for (int i = 0; i < 600; i++)
		{
			double hp = data.CurrentEnemy.Hp;
			Run(Tap);
			hits.Add(hp - (double)data.CurrentEnemy.Hp);
			PlayerLoop.Tick();
		}
		Assert.All(hits, hit => Assert.True(hit == damage || System.Math.Abs(hit - critical) < 1e-6 * critical));
		Assert.Contains(hits, hit => hit > damage);
		Assert.True(hits.Count(hit => hit > damage) < 30);
	}

	[BattleFact]
	public void KillingTheRoundBringsTheBossWhoseTimeoutSendsThePlayerBackUntilTheyReturn()
	{
		dynamic data = StartBattle();
		Strengthen(50);
		Assert.True(TapUntil(() => data.CurrentEnemy.Type.ToString() == "Boss"));
		Assert.True(data.CurrentEnemy.BossTimer.IsCounting);
		Assert.Contains("bossHpBar/timeText", Run("show MainUIController"));

		PlayerLoop.Run(31f);
		Assert.NotEqual("Boss", data.CurrentEnemy.Type.ToString());
		Assert.False(GameSave.IsOnProgress);
		Assert.Contains("leaveBattleButtonDescription/textField: Fight Boss", Run("show MainUIController"));

		Run("call MainUIController.BossSwitch");
		Assert.Equal("Boss", data.CurrentEnemy.Type.ToString());
		Assert.True(TapUntil(() => (int)data.CurrentStage.CurrentRound == 2));
		PlayerLoop.Run(1f);
		Assert.Contains("stageBar/description: 1 / 10", Run("show MainUIController"));
	}

	[BattleFact]
	public void BeatingTheFifthBossMovesToTheNextStageWithItsBackground()
	{
		GameSave.TotalRound = 4;
		GameSave.EnemyIndex = 9;
		GameSave.IsOnProgress = true;
		dynamic data = StartBattle();
		Assert.Equal(1, (int)data.CurrentStage.CurrentStage);
		Assert.Equal(1, (int)data.CurrentStage.BackgroundIndex);
		Strengthen(100);
		Assert.True(TapUntil(() => (int)data.CurrentStage.CurrentRound == 6));
		PlayerLoop.Run(2f);
		Assert.Equal(2, (int)data.CurrentStage.CurrentStage);
		Assert.Equal(2, (int)data.CurrentStage.BackgroundIndex);
		Assert.False(Live("TransitionHandler").transform.Find("stageTransition").gameObject.activeSelf);
		Assert.Equal("Normal", data.CurrentEnemy.Type.ToString());
		Assert.Contains("currentStage: 6", Run("show MainUIController"));
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	[BattleFact]
	public void HiredHeroesFightAloneAndABossWoundsOneUntilItsReviveTimeUnlessShielded()
	{
		GameSave.TotalRound = 29;
		GameSave.EnemyIndex = 10;
		dynamic data = StartBattle();
		Run("call ActionController.GainMainCurrency 1000000000000000000000000000000");
		PlayerLoop.Run(0.3f);
		Assert.Contains("True", Run("call ActionController.UpgradeHero 1 1"));
		Assert.Contains("True", Run("call ActionController.UpgradeHero 2 1"));
		Assert.Contains("Hero DPS <color=#E17B28>" + ((double)data.CurrentHeroDamage).ToDecimalDisplay(), Run("show MainUIController"));
		double hp = data.CurrentEnemy.Hp;
		PlayerLoop.Run(3f);
		Assert.True((double)data.CurrentEnemy.Hp < hp);

		Run("call MainUIController.BossSwitch");
		Assert.Equal("Boss", data.CurrentEnemy.Type.ToString());
		// The boss rolled to wound a hero when 29 of its seconds are left.
		dynamic boss = data.CurrentEnemy;
		SetField(boss, "isKillHero", true);
		SetField(boss, "killTime", 29f);
		PlayerLoop.Run(1.5f);
		dynamic hero1 = data.HeroDic[1], hero2 = data.HeroDic[2];
		dynamic wounded = hero1.IsAlive ? hero2 : hero1;
		Assert.False(wounded.IsAlive);
		PlayerLoop.Run(GameSetting.GetReviveTime(wounded.Id) + 1f);
		Assert.True(wounded.IsAlive);

		// Under the Guardian shield the roll does nothing.
		GameSave.IsGuardianShield = true;
		SetField(data.CurrentEnemy, "isKillHero", true);
		SetField(data.CurrentEnemy, "killTime", 29f);
		PlayerLoop.Run(3f);
		Assert.True(hero1.IsAlive && hero2.IsAlive);
	}

	[BattleFact]
	public void AWeakPointAppearsOnTheEnemyAndATapOnItDealsWeakPointDamage()
	{
		GameSave.TotalRound = 29;
		dynamic data = StartBattle();
		dynamic generator = Live("WeakPointGenerator");
		for (int i = 0; i < 60 && generator.WeakPointCount == 0; i++) PlayerLoop.Run(1f);
		Assert.Equal(1, (int)generator.WeakPointCount);
		double hp = data.CurrentEnemy.Hp, damage = data.GetWeakPointDamage();
		Assert.True(damage > (double)data.GetTapDamage());
		Run("call WeakPointHandler.OnMouseDown");
		Assert.True((double)data.CurrentEnemy.Hp <= hp - damage);
		Assert.Equal(0, (int)generator.WeakPointCount);
	}

	static bool AutoTap { get { return (bool)typeof(GameSave).Assembly.GetType("InputHandler").GetProperty("IsAutoTap").GetValue(null); } }

	[BattleFact]
	public void TapsChargeTheRageAndADrawnThunderStartsAutoTapForItsPeriod()
	{
		GameSave.TotalRound = 29;
		dynamic data = StartBattle();
		dynamic rage = Live("RageController");
		for (int i = 0; i < 600 && !(bool)GetField(rage, "charged"); i++)
		{
			Run("call InputHandler.PointerDown 360 640");
			Run("call InputHandler.PointerUp 360 640");
			PlayerLoop.Tick();
		}
		Assert.True((bool)GetField(rage, "charged"));
		Assert.False(AutoTap);

		// A bolt: down-left, right, down-left.
		Run("call InputHandler.PointerDown 600 1000");
		Run("call InputHandler.Drag 400 800");
		Run("call InputHandler.Drag 600 800");
		Run("call InputHandler.PointerUp 400 600");
		for (int i = 0; i < 200 && !AutoTap; i++) { PlayerLoop.Tick(); System.Threading.Thread.Sleep(5); }
		Assert.True(AutoTap);
		Assert.True(rage.InRageMode);
		double hp = data.CurrentEnemy.Hp;
		PlayerLoop.Run(1f);
		Assert.True((double)data.CurrentEnemy.Hp < hp);
		PlayerLoop.Run(30f);
		Assert.False(AutoTap);
		Assert.False(rage.InRageMode);
	}

	[BattleFact]
	public void TheFairyFliesInOnItsTimerAndATapOnItGivesAFreeGift()
	{
		dynamic data = StartBattle();
		dynamic fairyController = Live("FairyController");
		dynamic fairy = fairyController.Fairy;
		Assert.False(fairy.gameObject.activeSelf);
		PlayerLoop.Run(74f);
		Assert.False(fairy.gameObject.activeSelf);
		PlayerLoop.Run(2f);
		Assert.True(fairy.gameObject.activeSelf);
		// Left alone it flies off after its stay, and the next one comes on the same timer.
		PlayerLoop.Run(20f);
		Assert.False(fairy.gameObject.activeSelf);
		PlayerLoop.Run(75f);
		Assert.True(fairy.gameObject.activeSelf);

		double gold = data.MainCurrency;
		long gems = data.PremiumCurrency, keys = data.Relics;
		Run("call FairyAnimator.OnMouseDown");
		PlayerLoop.Run(12f);
		// The ad stand-in has no video, so only the free gifts are drawn: a rain of gold, gems or keys.
		Assert.True((double)data.MainCurrency > gold || (long)data.PremiumCurrency > gems || (long)data.Relics > keys);
		Assert.Null(Live("PopupManager").ActivePopup);
	}

	[BattleFact]
	public void AnActiveSkillRunsItsEffectForItsPeriodThenCoolsDownAndIsReadyAgain()
	{
		GameSave.TotalRound = 29;
		dynamic data = StartBattle();
		Run("call ActionController.GainMainCurrency 1000000");
		PlayerLoop.Run(0.3f);
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 3"));
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 2"));
		dynamic fanaticism = Live("ActiveSkillButtonManager").ActiveSkillTimerDic[3];
		Assert.Equal("Ready", fanaticism.Status.ToString());
		double tap = data.GetTapDamage();

		fanaticism.OnClick();
		Assert.Equal("Running", fanaticism.Status.ToString());
		Assert.True((double)data.GetTapDamage() > tap);
		Assert.False(Live("ActiveEffectController").VerifyActiveSkill(3));
		PlayerLoop.Run(31f);
		Assert.Equal(tap, (double)data.GetTapDamage());
		Assert.Equal("CoolingDown", fanaticism.Status.ToString());
		Assert.Contains("SkillBox2/timeText: 08:00", Run("show ActiveSkillButtonManager"));
		PlayerLoop.Run(480f);
		Assert.Equal("Ready", fanaticism.Status.ToString());
		Assert.True(Live("ActiveEffectController").VerifyActiveSkill(3));

		// The shadow clone fights beside the hero while its skill lasts.
		double hp = data.CurrentEnemy.Hp;
		Run("call ActionController.UseActiveSkill 2");
		PlayerLoop.Run(5f);
		Assert.True((double)data.CurrentEnemy.Hp < hp);

		// The heavenly strike lands one blow of its power; fortune raises the gold dropped while it lasts.
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 1"));
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 5"));
		hp = data.CurrentEnemy.Hp;
		Run("call ActionController.UseActiveSkill 1");
		PlayerLoop.Run(1f);
		Assert.True(hp - (double)data.CurrentEnemy.Hp >= tap * (float)data.ActiveSkillDynamicData[1].Power);
		Run("call ActionController.UseActiveSkill 5");
		Assert.Equal((float)data.ActiveSkillDynamicData[5].Power, (float)data.ActiveGoldDropModifier);
		PlayerLoop.Run(31f);
		Assert.Equal(0f, (float)data.ActiveGoldDropModifier);
	}

	[BattleFact]
	public void TimeAwayOffersTheOfflineGoldWhichIsCollectedIntoGold()
	{
		GameSave.SetHeroLevel(1, 5);
		GameSave.LastEffectiveServerGameTime = InGameTimerNow() - 7200;
		dynamic data = StartBattle();
		PlayerLoop.Run(2f);
		double bonus = GameSave.OfflineBonus;
		Assert.True(bonus > 0);
		Assert.True(((GameObject)GetField(Live("MainUIController"), "offlineGoldButton")).activeSelf);

		double gold = data.MainCurrency;
		Run("call MainUIController.CollectOfflineBonus");
		PlayerLoop.Run(2f);
		Assert.Equal(0, GameSave.OfflineBonus);
		Assert.InRange((double)data.MainCurrency - gold, System.Math.Round(bonus), System.Math.Round(bonus) + 20);
	}

	static int InGameTimerNow() { return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds; }

	[BattleFact]
	public void TheGameSavesEveryThirtySecondsOnPauseAndOnQuitSoARestartContinuesIt()
	{
		dynamic data = StartBattle();
		Strengthen(20);
		Assert.True(TapUntil(() => (int)data.CurrentStage.CurrentIndexOfEnemy > 4));
		PlayerLoop.Run(31f);
		Assert.Equal((double)data.MainCurrency, GameSave.MainCurrency);
		Assert.Equal((int)data.CurrentStage.CurrentIndexOfEnemy - 1, GameSave.EnemyIndex);

		Assert.True(TapUntil(() => (int)data.CurrentStage.CurrentIndexOfEnemy > 6));
		PlayerLoop.Run(4f);
		PlayerLoop.Pause(true);
		Assert.Equal((double)data.MainCurrency, GameSave.MainCurrency);
		PlayerLoop.Pause(false);

		Assert.True(TapUntil(() => (int)data.CurrentStage.CurrentIndexOfEnemy > 8));
		PlayerLoop.Run(4f);
		double gold = data.MainCurrency;
		int index = data.CurrentStage.CurrentIndexOfEnemy, level = data.Vellafen.Level;
		PlayerLoop.Quit();

		// A new run of the app reads the save file.
		PlayerPrefs.Reload();
		data = StartBattle();
		Assert.Equal(gold, (double)data.MainCurrency);
		Assert.Equal(index, (int)data.CurrentStage.CurrentIndexOfEnemy);
		Assert.Equal(level, (int)data.Vellafen.Level);
	}

	[BattleFact]
	public void ACoinIsPaidOnceWhenCollectedAndKeyCoinsPayRelics()
	{
		dynamic data = StartBattle();
		dynamic coins = Live("CoinController");
		double gold = data.MainCurrency;
		long relics = data.Relics;
		coins.DropCoin(3, 10.0, new Vector3(0, 2), Currency.Coin, false);
		coins.DropCoin(2, 1.0, new Vector3(0, 2), Currency.Key, false);
		var dropped = LiveAll("CoinEffect");
		Assert.Equal(5, dropped.Length);
		foreach (dynamic coin in dropped) { coin.OnMouseDown(); coin.OnMouseDown(); }
		PlayerLoop.Run(1f);
		foreach (dynamic coin in dropped) coin.AutoCollect(true);
		PlayerLoop.Run(1f);
		Assert.Equal(gold + 30, (double)data.MainCurrency);
		Assert.Equal(relics + 2, (long)data.Relics);
		Assert.Empty(LiveAll("CoinEffect"));
	}

	[BattleFact]
	public void UncollectedCoinsLandAndAreGatheredOnTheSlowTick()
	{
		dynamic data = StartBattle();
		double gold = data.MainCurrency;
		Live("CoinController").DropCoin(4, 5.0, false);
		PlayerLoop.Run(1f);
		Assert.Equal(4, LiveAll("CoinEffect").Length);
		PlayerLoop.Run(4f);
		Assert.Equal(gold + 20, (double)data.MainCurrency);
	}

	[BattleFact]
	public void AStrongerShakeIsNotCutShortAndTheCameraSettlesBack()
	{
		StartBattle();
		dynamic shaker = Live("CameraShaker");
		Vector3 rest = shaker.transform.localPosition;
		shaker.Shake(CameraShakerLevel("High"));
		PlayerLoop.Tick();
		shaker.Shake(CameraShakerLevel("Low"));
		PlayerLoop.Run(0.2f);
		Assert.True(shaker.IsShaking);
		PlayerLoop.Run(0.3f);
		Assert.False(shaker.IsShaking);
		Assert.Equal(rest, (Vector3)shaker.transform.localPosition);
	}

	static dynamic CameraShakerLevel(string name) { return System.Enum.Parse(typeof(GameSave).Assembly.GetType("CameraShaker+IntensityLevel"), name); }

	[BattleFact]
	public void TheUniqueSkillBlockerEndsOnItsTimeoutWhichEachHitRestarts()
	{
		StartBattle();
		dynamic blocker = Live("UniqueSkillBlocker");
		int ended = 0;
		blocker.Show((System.Action)(() => ended++), 2);
		PlayerLoop.Run(1.5f);
		blocker.ResetTimeout();
		PlayerLoop.Run(1.5f);
		Assert.Equal(0, ended);
		Assert.True(blocker.IsShowing);
		PlayerLoop.Run(1f);
		Assert.Equal(1, ended);
		Assert.False(blocker.IsShowing);

		blocker.Show((System.Action)(() => ended++), 2);
		blocker.Show((System.Action)(() => ended += 10), 2);
		Assert.Equal(2, ended);
		PlayerLoop.Run(2.5f);
		Assert.Equal(12, ended);
	}

	[BattleFact]
	public void ADyingEnemyTakesNoMoreHitsAndIsRemovedAfterItsDieClip()
	{
		dynamic data = StartBattle();
		Strengthen(20);
		dynamic enemy = data.CurrentEnemy;
		GameObject body = enemy.EnemyAnimation.gameObject;
		Run(Tap);
		Assert.Equal("Dead", enemy.Status.ToString());
		Assert.False(enemy.EnemyAnimation.IsAllowAttack);
		Assert.False(enemy.GotAttacked(1.0, AttackType.Normal));
		PlayerLoop.Run(1.5f);
		Assert.True(body == null);
		Assert.Equal("Alive", data.CurrentEnemy.Status.ToString());
	}

	[BattleFact]
	public void AnUnlearnedSkillsButtonIsLockedUntilTheSkillIsLearned()
	{
		dynamic data = StartBattle();
		dynamic box = Live("ActiveSkillButtonManager").ActiveSkillTimerDic[4];
		Assert.Equal("Locked", box.Status.ToString());
		box.OnClick();
		Assert.Empty(Live("ActiveEffectController").ActiveEffectTimer);
		Run("call ActionController.GainMainCurrency 1000000");
		PlayerLoop.Run(0.3f);
		Run("call ActionController.UpgradeActiveSkill 4");
		Assert.Equal("Ready", box.Status.ToString());
		box.OnClick();
		Assert.Equal("Running", box.Status.ToString());
		Assert.True(data.ActiveForceWeakPoint);
	}

	[BattleFact]
	public void AnEventEggIsGatheredIntoTheEventPoints()
	{
		StartBattle();
		int points = GameSave.BingoPoint;
		Live("EventCurrencyController").CreateEgg();
		PlayerLoop.Run(2f);
		Assert.Equal(points + 1, GameSave.BingoPoint);
	}

	[BattleFact]
	public void TheStatisticsPageShowsTheLifetimeFigures()
	{
		GameSave.TotalRound = 41;
		GameSave.PrestigeTimes = 2;
		StartBattle();
		var page = new GameObject("Statistics");
		dynamic stats = page.AddComponent(typeof(GameSave).Assembly.GetType("StatisticsUpdate"));
		stats.setStatistics();
		string shown = Commands.Show((Component)stats);
		Assert.Contains("highestStage: 42", shown);
		Assert.Contains("currentStage: 42", shown);
		Assert.Contains("prestiges: 2", shown);
	}

	[BattleFact]
	public void APowerUpIntroPlaysForItsTimeThenCallsTheSkillBack()
	{
		StartBattle();
		System.Type introType = typeof(GameSave).Assembly.GetType("SimplePowerUpIntro");
		var prefab = new GameObject("Guardian");
		System.Array intros = System.Array.CreateInstance(introType, 1);
		intros.SetValue(prefab.AddComponent(introType), 0);
		var holder = new GameObject("Intros");
		holder.SetActive(false);
		Component controller = holder.AddComponent(typeof(GameSave).Assembly.GetType("PowerUpIntroController"));
		controller.GetType().GetField("powerUpIntroList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(controller, intros);
		holder.SetActive(true);
		PlayerLoop.Tick();

		dynamic skill = System.Activator.CreateInstance(typeof(GameSave).Assembly.GetType("ActiveSkillData"));
		skill.Name = "txt_skill_guardian";
		skill.PowerUpIntro = "Guardian";
		bool called = false;
		((dynamic)controller).PlayPowerUpIntro(skill, (System.Action)(() => called = true));
		PlayerLoop.Run(1f);
		Assert.True(((dynamic)controller).IsPlayingIntro);
		Assert.False(called);
		Assert.Contains("Guardian", Commands.Show(controller));
		PlayerLoop.Run(1f);
		Assert.True(called);
		Assert.False(((dynamic)controller).IsPlayingIntro);
	}

	static object GetField(object target, string name)
	{
		return target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
	}
}
