/*
 * Plays the battle scene through the same text commands a player's input produces, checking
 * damage, gold, bosses, stages, heroes, skills, the fairy, coins, saving and offline time. Tests
 * set save values on GameSave where needed, start the battle with StartBattle, then drive time
 * with PlayerLoop and input with Run or direct calls. The helpers tap, grant gold, buy hero
 * levels, and read or write private fields by reflection to force states that are otherwise random
 * or slow to reach. Results are read from DataCenter, from GameSave and from the text printed by
 * show commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalviNor;
using UnityEngine;
using Xunit;

/// <summary>The battle as the start program builds it (BattleScene), played with the player's commands.</summary>
public class BattleTests : GameTest
{
	/// <summary>
	/// Command that performs one tap on the current enemy.
	/// </summary>
	const string Tap = "call Finger.Touch";

	/// <summary>
	/// Returns the first loaded object of the type, or null when there is none.
	/// </summary>
	static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>Taps (one every few frames) until the condition holds; false if it never did.</summary>
	static bool TapUntil(System.Func<bool> done, int taps = 400)
	{
		// The condition is checked before each tap, so nothing is tapped if it already holds.
		for (int i = 0; i < taps && !done(); i++)
		{
			Run(Tap);
			PlayerLoop.Run(0.1f);
		}
		return done();
	}

	static void GiveGold(string amount)
	{
		// The amount is a string passed unchanged into the command line, so values beyond long's
		// range, such as 1e30, can be given.
		Run("call ActionController.GainMainCurrency " + amount);
		PlayerLoop.Run(0.3f);
	}

	/// <summary>Buys main-hero levels, so that each tap kills.</summary>
	static void Strengthen(int levels)
	{
		GiveGold("1000000000000");
		// Asserts that the purchase reported True, so a failed upgrade stops the test here rather
		// than later.
		Assert.Contains("True", Run("call ActionController.UpgradeMainHero " + levels));
	}

	static object GetField(object target, string name)
	{
		// Looks up a non-public instance field on the object's runtime type. A private field
		// declared only on a base class is not found this way, and GetValue on the null result
		// throws NullReferenceException.
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static void SetField(object target, string name, object value)
	{
		// Same lookup as GetField but writes the value, which lets a test force an outcome that is
		// normally rolled at random.
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void TapsHurtTheEnemyAndItsCoinsAreCollectedIntoTheGoldOnTheHud()
	{
		DataCenter data = StartBattle();
		Enemy enemy = data.CurrentEnemy;
		double hp = enemy.Hp, damage = data.GetTapDamage();
		Run(Tap);
		// The assertion uses "at most" because the tap may land as a critical hit.
		Assert.True(enemy.Hp <= hp - damage);
		// The HP bar text uses the same number format as the enemy's remaining HP.
		Assert.Contains("hpBar/description: " + enemy.Hp.ToDecimalDisplay() + " HP", Run("show MainUIController"));

		// An index above 1 means the first enemy died, and the 5 s that follow let its coins be
		// gathered into gold.
		Assert.True(TapUntil(() => data.CurrentStage.CurrentIndexOfEnemy > 1));
		PlayerLoop.Run(5f);
		Assert.True(data.MainCurrency > 0);
		Assert.Contains("mainCurrency: " + data.MainCurrency.ToDecimalDisplay(), Run("show MainUIController"));
	}

	[Fact]
	public void SomeTapsAreCriticalAndDealTheCriticalMultiple()
	{
		GameSave.TotalRound = 29;
		DataCenter data = StartBattle();
		// Seeding after the battle starts makes this run's critical rolls repeatable.
		Random.InitState(7);
		double damage = data.GetTapDamage(), critical = damage * data.CriticalDamageModifier;
		var hits = new List<double>();
		for (int i = 0; i < 600; i++)
		{
			double hp = data.CurrentEnemy.Hp;
			Run(Tap);
			hits.Add(hp - data.CurrentEnemy.Hp);
			// A frame between taps lets each tap finish before the next HP is read.
			PlayerLoop.Tick();
		}
		// Each hit must be either plain tap damage or the critical multiple. The critical compare
		// uses a tolerance of one part in a million because the product is a floating-point value.
		Assert.All(hits, hit => Assert.True(hit == damage || System.Math.Abs(hit - critical) < 1e-6 * critical));
		Assert.Contains(hits, hit => hit > damage);
		// Fewer than 30 criticals in 600 taps keeps the rate below 5 percent.
		Assert.True(hits.Count(hit => hit > damage) < 30);
	}

	[Fact]
	public void KillingTheRoundBringsTheBossWhoseTimeoutSendsThePlayerBackUntilTheyReturn()
	{
		DataCenter data = StartBattle();
		Strengthen(50);
		Assert.True(TapUntil(() => data.CurrentEnemy.Type == EnemyType.Boss));
		Assert.True(data.CurrentEnemy.BossTimer.IsCounting);
		Assert.Contains("bossHpBar/timeText", Run("show MainUIController"));

		// 31 s outlasts the boss timer, so the boss leaves, progress stops and the button offers
		// the boss fight again.
		PlayerLoop.Run(31f);
		Assert.NotEqual(EnemyType.Boss, data.CurrentEnemy.Type);
		Assert.False(GameSave.IsOnProgress);
		Assert.Contains("leaveBattleButtonDescription/textField: Fight Boss", Run("show MainUIController"));

		// BossSwitch toggles between the boss fight and the normal enemies.
		Run("call MainUIController.BossSwitch");
		Assert.Equal(EnemyType.Boss, data.CurrentEnemy.Type);
		// Leaving the fight on purpose stops its timer; the switch brings the boss back.
		Run("call MainUIController.BossSwitch");
		Assert.NotEqual(EnemyType.Boss, data.CurrentEnemy.Type);
		Assert.True(GameSave.BossPaused);
		Run("call MainUIController.BossSwitch");
		Assert.Equal(EnemyType.Boss, data.CurrentEnemy.Type);
		Assert.True(data.CurrentEnemy.BossTimer.IsCounting);
		// Killing the boss ends round 1, and a second later the stage bar for round 2 reads 1 /
		// 10.
		Assert.True(TapUntil(() => data.CurrentStage.CurrentRound == 2));
		PlayerLoop.Run(1f);
		Assert.Contains("stageBar/description: 1 / 10", Run("show MainUIController"));
	}

	[Fact]
	public void BeatingTheFifthBossMovesToTheNextStageWithItsBackground()
	{
		// Saved progress is set near the end of stage 1, so a few kills lead to the fifth boss.
		GameSave.TotalRound = 4;
		GameSave.EnemyIndex = 9;
		GameSave.IsOnProgress = true;
		DataCenter data = StartBattle();
		Assert.Equal(1, data.CurrentStage.CurrentStage);
		Assert.Equal(1, data.CurrentStage.BackgroundIndex);
		Strengthen(100);
		// Round 6 is the first round of stage 2, because each stage here holds five rounds, and
		// the HUD's currentStage shows the round number 6.
		Assert.True(TapUntil(() => data.CurrentStage.CurrentRound == 6));
		PlayerLoop.Run(2f);
		Assert.Equal(2, data.CurrentStage.CurrentStage);
		Assert.Equal(2, data.CurrentStage.BackgroundIndex);
		// Within the 2 s the stage transition has finished and hidden itself.
		Assert.False(Live<TransitionHandler>().transform.Find("stageTransition").gameObject.activeSelf);
		Assert.Equal(EnemyType.NormalMonster, data.CurrentEnemy.Type);
		Assert.Contains("currentStage: 6", Run("show MainUIController"));
	}

	[Fact]
	public void HiredHeroesFightAloneAndABossWoundsOneUntilItsReviveTimeUnlessShielded()
	{
		GameSave.TotalRound = 29;
		GameSave.EnemyIndex = 10;
		DataCenter data = StartBattle();
		GiveGold("1000000000000000000000000000000");
		Assert.Contains("True", Run("call ActionController.UpgradeHero 1 1"));
		Assert.Contains("True", Run("call ActionController.UpgradeHero 2 1"));
		// The HUD shows hero DPS in the same short number format.
		Assert.Contains("Hero DPS <color=#E17B28>" + data.CurrentHeroDamage.ToDecimalDisplay(), Run("show MainUIController"));
		double hp = data.CurrentEnemy.Hp;
		// No taps happen here, so the HP drop comes from the heroes alone.
		PlayerLoop.Run(3f);
		Assert.True(data.CurrentEnemy.Hp < hp);

		Run("call MainUIController.BossSwitch");
		Assert.Equal(EnemyType.Boss, data.CurrentEnemy.Type);
		// The boss rolled to wound a hero when 29 of its seconds are left.
		SetField(data.CurrentEnemy, "isKillHero", true);
		SetField(data.CurrentEnemy, "killTime", 29f);
		// 1.5 s lets the boss timer pass 29 s left, so the forced wound lands on one of the two
		// heroes.
		PlayerLoop.Run(1.5f);
		Hero hero1 = data.HeroDic[1], hero2 = data.HeroDic[2];
		// The wounded hero is whichever one is no longer alive.
		Hero wounded = hero1.IsAlive ? hero2 : hero1;
		Assert.False(wounded.IsAlive);
		// One second past that hero's revive time brings it back.
		PlayerLoop.Run(GameSetting.GetReviveTime(wounded.Id) + 1f);
		Assert.True(wounded.IsAlive);

		// Under the Guardian shield the roll does nothing.
		GameSave.IsGuardianShield = true;
		SetField(data.CurrentEnemy, "isKillHero", true);
		SetField(data.CurrentEnemy, "killTime", 29f);
		PlayerLoop.Run(3f);
		Assert.True(hero1.IsAlive && hero2.IsAlive);
	}

	[Fact]
	public void AWeakPointAppearsOnTheEnemyAndATapOnItDealsWeakPointDamage()
	{
		GameSave.TotalRound = 29;
		DataCenter data = StartBattle();
		WeakPointGenerator generator = WeakPointGenerator.Instance;
		for (int i = 0; i < 60 && generator.WeakPointCount == 0; i++) PlayerLoop.Run(1f);
		// Waits up to 60 s for a weak point, and exactly one must appear.
		Assert.Equal(1, generator.WeakPointCount);
		double hp = data.CurrentEnemy.Hp, damage = data.GetWeakPointDamage();
		Assert.True(damage > data.GetTapDamage());
		Run("call WeakPointHandler.OnMouseDown");
		Assert.True(data.CurrentEnemy.Hp <= hp - damage);
		// The tap used the point up.
		Assert.Equal(0, generator.WeakPointCount);

		// A tap on the weak point that kills the enemy ends the point once.
		Strengthen(150);
		// With 150 levels the tap on the next point kills, and the point count drops to 0, not
		// below.
		for (int i = 0; i < 60 && generator.WeakPointCount == 0; i++) PlayerLoop.Run(1f);
		Enemy enemy = data.CurrentEnemy;
		Run("call WeakPointHandler.OnMouseDown");
		Assert.Equal(EnemyStatus.Dead, enemy.Status);
		Assert.Equal(0, generator.WeakPointCount);
	}

	[Fact]
	public void ANewWeakPointSetsOffFromWhereItWasPlaced()
	{
		GameSave.TotalRound = 29;
		StartBattle();
		// Seeding after the battle starts makes the point's spawn moment and place repeatable.
		Random.InitState(3);
		for (int i = 0; i < 1800 && WeakPointGenerator.Instance.WeakPointCount == 0; i++) PlayerLoop.Tick();
		Transform point = Live<WeakPointHandler>().transform;
		Vector3 placed = point.position;
		PlayerLoop.Tick();
		// On the frame after it is placed, the point moves less than 0.1 units, so it starts from
		// its placed position instead of jumping.
		Assert.True(Vector3.Distance(placed, point.position) < 0.1f, placed + " to " + point.position);
	}

	[Fact]
	public void TapsChargeTheRageAndADrawnThunderStartsAutoTapForItsPeriod()
	{
		GameSave.TotalRound = 29;
		DataCenter data = StartBattle();
		RageController rage = RageController.Instance;
		// Taps with no frames between them, up to 600, until the private charged flag is set.
		for (int i = 0; i < 600 && !(bool)GetField(rage, "charged"); i++)
		{
			Run("call Finger.Touch");
		}
		Assert.True((bool)GetField(rage, "charged"));
		// Charging alone does not start auto tap.
		Assert.False(InputHandler.IsAutoTap);

		// A bolt: down-left, right, down-left.
		Run("call InputHandler.PointerDown 600 1000");
		Run("call InputHandler.Drag 400 800");
		Run("call InputHandler.Drag 600 800");
		Run("call InputHandler.PointerUp 400 600");
		// Recognition is not immediate, so up to 200 frames run with 5 ms sleeps between them
		// until auto tap starts.
		for (int i = 0; i < 200 && !InputHandler.IsAutoTap; i++) { PlayerLoop.Tick(); System.Threading.Thread.Sleep(5); }
		Assert.True(InputHandler.IsAutoTap);
		Assert.True(rage.InRageMode);
		double hp = data.CurrentEnemy.Hp;
		PlayerLoop.Run(1f);
		// Auto tap damages the enemy with no tap command issued.
		Assert.True(data.CurrentEnemy.Hp < hp);
		// After 30 more seconds the rage period is over, and both auto tap and rage mode are off.
		PlayerLoop.Run(30f);
		Assert.False(InputHandler.IsAutoTap);
		Assert.False(rage.InRageMode);

		// A drawn symbol hidden before its time comes back from the pool with the next gesture and hides after its 2 s.
		Run("call MainUIController.GestureEffect Thunder false true");
		GameObject symbol = Live<AutoDeactivater>().gameObject;
		symbol.SetActive(false);
		Run("call MainUIController.GestureEffect Thunder false true");
		// The second call reactivates the same pooled object instead of making another.
		Assert.True(symbol.activeSelf);
		PlayerLoop.Run(2.5f);
		Assert.False(symbol.activeSelf);
	}

	[Fact]
	public void TheFairyFliesInOnItsTimerAndATapOnItGivesAFreeGift()
	{
		DataCenter data = StartBattle();
		FairyAnimator fairy = FairyController.Instance.Fairy;
		Assert.False(fairy.gameObject.activeSelf);
		// The fairy first appears between 74 and 76 s into the battle.
		PlayerLoop.Run(74f);
		Assert.False(fairy.gameObject.activeSelf);
		PlayerLoop.Run(2f);
		Assert.True(fairy.gameObject.activeSelf);
		// Left alone it flies off after its stay, and the next one comes on the same timer.
		PlayerLoop.Run(20f);
		// It stays less than 20 s, and the next one appears within 75 s.
		Assert.False(fairy.gameObject.activeSelf);
		PlayerLoop.Run(75f);
		Assert.True(fairy.gameObject.activeSelf);

		double gold = data.MainCurrency;
		long gems = data.PremiumCurrency, keys = data.Relics;
		// Tapping the fairy starts its gift, and 12 s of frames let the gift finish.
		Run("call FairyAnimator.OnMouseDown");
		PlayerLoop.Run(12f);
		// The ad stand-in has no video, so only the free gifts are drawn: a rain of gold, gems or keys.
		Assert.True(data.MainCurrency > gold || data.PremiumCurrency > gems || data.Relics > keys);
		// No popup is left open afterwards.
		Assert.Null(PopupManager.Instance.ActivePopup);
	}

	[Fact]
	public void DuringTheTutorialTheFairyTriesAgainEveryThreeSeconds()
	{
		// With a tutorial step of 3, the tutorial is still running when the scene loads.
		GameSave.GeneralTutorial = 3;
		Load("BattleScene");
		PlayerLoop.Run(80f);
		Assert.True(TutorialController.IsTutorial);
		Assert.False(FairyController.Instance.Fairy.gameObject.activeSelf);
		// The fairy does not show and its timer is rearmed to at most 3 s, so after 80 s the time
		// left is between 0.1 and 3 s.
		Assert.InRange(Field<Timer>(FairyController.Instance, "fairyTimer").RemainTime, 0.1f, 3f);
	}

	[Fact]
	public void ACoinRainFallsFromTheTopOfTheScreen()
	{
		StartBattle();
		Run("call ActiveEffectController.CoinRain 750");
		// One frame lets the drops spawn.
		PlayerLoop.Tick();
		GiftEffectHandler[] drops = Object.FindObjectsOfType<GiftEffectHandler>();
		Assert.NotEmpty(drops);
		// Each drop's animator starts more than 3 units above the camera.
		Assert.All(drops, drop => Assert.True(Field<Component>(drop, "giftAnimator").transform.position.y > Camera.main.transform.position.y + 3f));
	}

	[Fact]
	public void AStageTransitionStartedFromAnEndCallbackRunsItsOwnCallback()
	{
		StartBattle();
		TransitionHandler transition = Live<TransitionHandler>();
		int ended = 0;
		// The fade-out is started from inside the fade-in's end callback, and its own callback
		// must still run exactly once.
		transition.StartStageTransitionFadeIn(false, () => transition.StartStageTransitionFadeOut(true, () => ended++));
		PlayerLoop.Run(2f);
		Assert.Equal(1, ended);
		Assert.False(transition.transform.Find("stageTransition").gameObject.activeSelf);
	}

	[Fact]
	public void AnActiveSkillRunsItsEffectForItsPeriodThenCoolsDownAndIsReadyAgain()
	{
		GameSave.TotalRound = 29;
		DataCenter data = StartBattle();
		GiveGold("1000000");
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 3"));
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 2"));
		Assert.Contains("True", Run("call ActionController.UpgradeMainHero 30"));
		ActiveSkillBox fanaticism = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[ActiveSkillData.Fanaticism];
		Assert.Equal(ActiveSkillBox.SkillStatus.Ready, fanaticism.Status);
		// Tap damage before the skill, kept to compare against during and after it.
		double tap = data.GetTapDamage();

		fanaticism.OnClick();
		Assert.Equal(ActiveSkillBox.SkillStatus.Running, fanaticism.Status);
		// "+30% tap damage": taps deal 1.3 times as much while it runs.
		Assert.Equal(tap * 1.3, data.GetTapDamage(), 1.0);
		// While the skill runs, VerifyActiveSkill reports it as unavailable.
		Assert.False(ActiveEffectController.Instance.VerifyActiveSkill(ActiveSkillData.Fanaticism));
		// 31 s ends the effect, and the cooldown then shows 08:00, which is 480 s.
		PlayerLoop.Run(31f);
		Assert.Equal(tap, data.GetTapDamage());
		Assert.Equal(ActiveSkillBox.SkillStatus.CoolingDown, fanaticism.Status);
		Assert.Contains("SkillBox3/timeText: 08:00", Run("show ActiveSkillButtonManager"));
		PlayerLoop.Run(480f);
		Assert.Equal(ActiveSkillBox.SkillStatus.Ready, fanaticism.Status);
		Assert.True(ActiveEffectController.Instance.VerifyActiveSkill(ActiveSkillData.Fanaticism));

		// The shadow clone fights beside the hero while its skill lasts.
		double hp = data.CurrentEnemy.Hp;
		Run("call ActionController.UseActiveSkill 2");
		PlayerLoop.Run(5f);
		Assert.True(data.CurrentEnemy.Hp < hp);

		// The heavenly strike lands one blow of its power; fortune raises the gold dropped while it lasts.
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 1"));
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 5"));
		hp = data.CurrentEnemy.Hp;
		Run("call ActionController.UseActiveSkill 1");
		PlayerLoop.Run(1f);
		// The strike takes at least tap damage times its Power from the enemy's HP.
		Assert.True(hp - data.CurrentEnemy.Hp >= tap * data.ActiveSkillDynamicData[ActiveSkillData.HeavenlyStrike].Power);
		Run("call ActionController.UseActiveSkill 5");
		// While fortune runs, the gold-drop modifier equals its Power; 31 s later it is back to 0.
		Assert.Equal(data.ActiveSkillDynamicData[ActiveSkillData.LegendaryFortune].Power, data.ActiveGoldDropModifier);
		PlayerLoop.Run(31f);
		Assert.Equal(0f, data.ActiveGoldDropModifier);

		// Guardian defeats the enemy and wounds a hero, who "revives 50% sooner"; Energize readies the next skill.
		Assert.Contains("True", Run("call ActionController.UpgradeHero 1 1"));
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 7"));
		Assert.Contains("True", Run("call ActionController.UpgradeActiveSkill 10"));
		// Printed collects the output of the action, and no exception text may appear in it.
		Assert.DoesNotContain("Exception", Printed(() => { Run("call ActionController.UseActiveSkill 7"); PlayerLoop.Run(1f); }));
		// After one second, the hero's remaining dead time lies between half the revive time minus
		// one second and half the revive time.
		Assert.InRange(data.HeroDic[1].DeadTime, 0.5f * GameSetting.GetReviveTime(1) - 1f, 0.5f * GameSetting.GetReviveTime(1));
		Assert.DoesNotContain("Exception", Printed(() => { Run("call ActionController.UseActiveSkill 10"); PlayerLoop.Run(1f); }));
	}

	[Fact]
	public void TimeAwayOffersTheOfflineGoldWhichIsCollectedIntoGold()
	{
		GameSave.SetHeroLevel(1, 5);
		// The last server time is set 7200 s, two hours, before now, so starting the battle counts
		// that as time away.
		GameSave.LastEffectiveServerGameTime = InGameTimer.CurrentSystemTime - 7200;
		DataCenter data = StartBattle();
		PlayerLoop.Run(2f);
		double bonus = GameSave.OfflineBonus;
		Assert.True(bonus > 0);
		// The offline gold button is shown while a bonus is waiting.
		Assert.True(((GameObject)GetField(MainUIController.Instance, "offlineGoldButton")).activeSelf);

		double gold = data.MainCurrency;
		Run("call MainUIController.CollectOfflineBonus");
		PlayerLoop.Run(2f);
		Assert.Equal(0, GameSave.OfflineBonus);
		// Gold rises by the rounded bonus, with up to 20 more allowed.
		Assert.InRange(data.MainCurrency - gold, System.Math.Round(bonus), System.Math.Round(bonus) + 20);
	}

	[Fact]
	public void SecondsPlayedBeforeAPauseAreNotTimeAwayAndTheServerTimeIsUtcInAnyZone()
	{
		string zone = System.Environment.GetEnvironmentVariable("TZ");
		// Tokyo is nine hours ahead of UTC, and ClearCachedData makes .NET read the new zone. A
		// stamp taken as local time would be 32400 s off, far outside the 5 s window.
		System.Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		System.TimeZoneInfo.ClearCachedData();
		try
		{
			StartBattle();
			Assert.InRange(GameSave.LastEffectiveServerGameTime, InGameTimer.CurrentSystemTime - 5, InGameTimer.CurrentSystemTime);
		}
		finally
		{
			// The zone is restored even if an assertion fails.
			System.Environment.SetEnvironmentVariable("TZ", zone);
			System.TimeZoneInfo.ClearCachedData();
		}
		// 55 s played, then the app is away until 30 min 27 s after the last server time: 29 min 32 s away.
		PlayerLoop.Run(55f);
		// The pause, with the last server time moved back while paused, is how the test makes the
		// app appear to have been away.
		PlayerLoop.Pause(true);
		GameSave.LastEffectiveServerGameTime -= 30 * 60 + 27;
		PlayerLoop.Pause(false);
		PlayerLoop.Run(2f);
		// Time already played before the pause is not counted as time away, so no offline bonus is
		// given.
		Assert.Equal(0, GameSave.OfflineBonus);
	}

	[Fact]
	public void TheGameSavesEveryThirtySecondsOnPauseAndOnQuitSoARestartContinuesIt()
	{
		DataCenter data = StartBattle();
		Strengthen(20);
		Assert.True(TapUntil(() => data.CurrentStage.CurrentIndexOfEnemy > 4));
		// 31 s passes one 30 s save, so the saved gold matches the live gold.
		PlayerLoop.Run(31f);
		Assert.Equal(data.MainCurrency, GameSave.MainCurrency);
		// The saved enemy index is one less than the current index.
		Assert.Equal(data.CurrentStage.CurrentIndexOfEnemy - 1, GameSave.EnemyIndex);

		Assert.True(TapUntil(() => data.CurrentStage.CurrentIndexOfEnemy > 6));
		PlayerLoop.Run(4f);
		// Pausing saves at once, without waiting for the next periodic save.
		PlayerLoop.Pause(true);
		Assert.Equal(data.MainCurrency, GameSave.MainCurrency);
		PlayerLoop.Pause(false);

		Assert.True(TapUntil(() => data.CurrentStage.CurrentIndexOfEnemy > 8));
		PlayerLoop.Run(4f);
		double gold = data.MainCurrency;
		int index = data.CurrentStage.CurrentIndexOfEnemy, level = data.Vellafen.Level;
		// Quitting saves too, and PlayerPrefs.Reload then reads the stored values as a new run of
		// the app would.
		PlayerLoop.Quit();

		// A new run of the app reads the save file.
		PlayerPrefs.Reload();
		data = StartBattle();
		Assert.Equal(gold, data.MainCurrency);
		Assert.Equal(index, data.CurrentStage.CurrentIndexOfEnemy);
		Assert.Equal(level, data.Vellafen.Level);
	}

	[Fact]
	public void ACoinIsPaidOnceWhenCollectedAndKeyCoinsPayRelics()
	{
		DataCenter data = StartBattle();
		double gold = data.MainCurrency;
		long relics = data.Relics;
		// Three coins worth 10 gold each and two key coins worth 1 relic each are dropped at
		// (0,2), five objects in all.
		CoinController.Instance.DropCoin(3, 10.0, new Vector3(0, 2), Currency.Coin, false);
		CoinController.Instance.DropCoin(2, 1.0, new Vector3(0, 2), Currency.Key, false);
		CoinEffect[] dropped = Object.FindObjectsOfType<CoinEffect>();
		Assert.Equal(5, dropped.Length);
		// Each coin is clicked twice and later auto collected, yet each pays once: exactly 30 gold
		// and 2 relics.
		foreach (CoinEffect coin in dropped) { coin.OnMouseDown(); coin.OnMouseDown(); }
		PlayerLoop.Run(1f);
		foreach (CoinEffect coin in dropped) coin.AutoCollect(true);
		PlayerLoop.Run(1f);
		Assert.Equal(gold + 30, data.MainCurrency);
		Assert.Equal(relics + 2, data.Relics);
		// Collected coins are removed from the scene.
		Assert.Empty(Object.FindObjectsOfType<CoinEffect>());
	}

	[Fact]
	public void UncollectedCoinsLandAndAreGatheredOnTheSlowTick()
	{
		DataCenter data = StartBattle();
		double gold = data.MainCurrency;
		CoinController.Instance.DropCoin(4, 5.0, false);
		PlayerLoop.Run(1f);
		// After one second the four 5-gold coins are still lying uncollected.
		Assert.Equal(4, Object.FindObjectsOfType<CoinEffect>().Length);
		PlayerLoop.Run(4f);
		// By 5 s they have been gathered, adding 4 × 5 = 20 gold.
		Assert.Equal(gold + 20, data.MainCurrency);
	}

	[Fact]
	public void AStrongerShakeIsNotCutShortAndTheCameraSettlesBack()
	{
		StartBattle();
		CameraShaker shaker = CameraShaker.Instance;
		Vector3 rest = shaker.transform.localPosition;
		// The high shake starts, and a frame runs before the low request.
		shaker.Shake(CameraShaker.IntensityLevel.High);
		PlayerLoop.Tick();
		shaker.Shake(CameraShaker.IntensityLevel.Low);
		PlayerLoop.Run(0.2f);
		// It is still shaking at 0.2 s, so the low request did not cut the high shake short.
		Assert.True(shaker.IsShaking);
		PlayerLoop.Run(0.3f);
		Assert.False(shaker.IsShaking);
		// Once it stops, the camera is back at its resting local position.
		Assert.Equal(rest, shaker.transform.localPosition);
	}

	[Fact]
	public void TheUniqueSkillBlockerEndsOnItsTimeoutWhichEachHitRestarts()
	{
		StartBattle();
		UniqueSkillBlocker blocker = UniqueSkillBlocker.Instance;
		int ended = 0;
		blocker.Show(() => ended++, 2);
		PlayerLoop.Run(1.5f);
		// At 1.5 s the timeout restarts, so the 2 s now count from here, and the blocker ends 2.5
		// s after the restart.
		blocker.ResetTimeout();
		PlayerLoop.Run(1.5f);
		Assert.Equal(0, ended);
		Assert.True(blocker.IsShowing);
		PlayerLoop.Run(1f);
		Assert.Equal(1, ended);
		Assert.False(blocker.IsShowing);

		blocker.Show(() => ended++, 2);
		// Showing again while already showing ends the first at once and runs its callback, so
		// ended goes from 1 to 2. The second ends on its own timeout and adds 10.
		blocker.Show(() => ended += 10, 2);
		Assert.Equal(2, ended);
		PlayerLoop.Run(2.5f);
		Assert.Equal(12, ended);
	}

	[Fact]
	public void ADyingEnemyTakesNoMoreHitsAndIsRemovedAfterItsDieClip()
	{
		DataCenter data = StartBattle();
		Strengthen(20);
		Enemy enemy = data.CurrentEnemy;
		GameObject body = enemy.EnemyAnimation.gameObject;
		Run(Tap);
		// With 20 levels a single tap kills the first enemy.
		Assert.Equal(EnemyStatus.Dead, enemy.Status);
		Assert.False(enemy.EnemyAnimation.IsAllowAttack);
		// A dead enemy refuses further hits.
		Assert.False(enemy.GotAttacked(1.0, AttackType.Normal));
		PlayerLoop.Run(1.5f);
		// The body is destroyed within 1.5 s, and the next enemy is alive.
		Assert.True(body == null);
		Assert.Equal(EnemyStatus.Alive, data.CurrentEnemy.Status);
	}

	[Fact]
	public void AnUnlearnedSkillsButtonIsLockedUntilTheSkillIsLearned()
	{
		DataCenter data = StartBattle();
		ActiveSkillBox box = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[ActiveSkillData.MagicWeapon];
		Assert.Equal(ActiveSkillBox.SkillStatus.Locked, box.Status);
		box.OnClick();
		// Clicking a locked skill starts no effect timer.
		Assert.Empty(ActiveEffectController.Instance.ActiveEffectTimer);
		GiveGold("1000000");
		Run("call ActionController.UpgradeActiveSkill 4");
		Assert.Equal(ActiveSkillBox.SkillStatus.Ready, box.Status);
		box.OnClick();
		Assert.Equal(ActiveSkillBox.SkillStatus.Running, box.Status);
		// Running the magic weapon skill turns on ActiveForceWeakPoint.
		Assert.True(data.ActiveForceWeakPoint);
	}

	[Fact]
	public void AnEventEggIsGatheredIntoTheEventPoints()
	{
		StartBattle();
		int points = GameSave.BingoPoint;
		EventCurrencyController.Instance.CreateEgg();
		PlayerLoop.Run(2f);
		// The egg is counted as one bingo point within 2 s.
		Assert.Equal(points + 1, GameSave.BingoPoint);
	}

	[Fact]
	public void TheStatisticsPageShowsTheLifetimeFigures()
	{
		GameSave.TotalRound = 41;
		GameSave.PrestigeTimes = 2;
		StartBattle();
		StatisticsUpdate page = new GameObject("Statistics").AddComponent<StatisticsUpdate>();
		// setStatistics fills the page, and Commands.Show prints its fields.
		page.setStatistics();
		string shown = Commands.Show(page);
		// A TotalRound of 41 shows as stage 42 for both the highest and the current stage.
		Assert.Contains("highestStage: 42", shown);
		Assert.Contains("currentStage: 42", shown);
		Assert.Contains("prestiges: 2", shown);
	}

	[Fact]
	public void APowerUpIntroPlaysForItsTimeThenCallsTheSkillBack()
	{
		StartBattle();
		var holder = new GameObject("Intros");
		// The holder is inactive while the component is added and its private intro list is set,
		// so the list is in place before the component wakes.
		holder.SetActive(false);
		PowerUpIntroController controller = holder.AddComponent<PowerUpIntroController>();
		SetField(controller, "powerUpIntroList", new[] { new GameObject("Guardian").AddComponent<SimplePowerUpIntro>() });
		holder.SetActive(true);
		PlayerLoop.Tick();

		// The skill's PowerUpIntro names the intro object called Guardian.
		var skill = new ActiveSkillData { Name = "txt_skill_guardian", PowerUpIntro = "Guardian" };
		bool called = false;
		controller.PlayPowerUpIntro(skill, () => called = true);
		// At 1 s the intro is still playing and its callback has not run; by 2 s the callback has
		// run and playing has stopped.
		PlayerLoop.Run(1f);
		Assert.True(controller.IsPlayingIntro);
		Assert.False(called);
		Assert.Contains("Guardian", Commands.Show(controller));
		PlayerLoop.Run(1f);
		Assert.True(called);
		Assert.False(controller.IsPlayingIntro);
	}
}
