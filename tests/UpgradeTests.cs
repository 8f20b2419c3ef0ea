/*
 * Plays the battle built by StartBattle through console commands: "call" commands go through Run,
 * and "show" returns a component's printed fields as "label: value" text. Tests check that text
 * against the DataCenter and GameSave state. Time is advanced with PlayerLoop.Run between steps
 * whose effects appear only after frames have passed, so the order of calls and waits matters. The
 * helpers wrap the common commands: reading a component, adding gold, and opening menu tab 1.
 * Amounts are passed as strings, so values such as 1e200 reach the command as written.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The upgrade menus of the battle as the start program builds them, played with the player's commands.</summary>
public class UpgradeTests : GameTest
{
	/// <summary>
	/// Prefixes "show " to a name such as "HeroCell#0" and returns Run's text unchanged, so callers
	/// search it with Contains.
	/// </summary>
	static string Show(string component) { return Run("show " + component); }

	static void Gold(string amount)
	{
		Run("call ActionController.GainMainCurrency " + amount);
		PlayerLoop.Run(0.3f);
	}

	static void OpenHeroes()
	{
		// Tab 1 is the heroes tab; TheBottomMenuSwitchesTabsAndTheMenuBarTextsFollow sees it
		// switch CurrentMenu to MenuContent.Heroes.
		Run("call MenuController.OnMenuClick 1");
		PlayerLoop.Run(0.5f);
	}

	[Fact]
	public void MainHeroLevelsUpByOneTenAndAHundredForGoldRaisingTapDamage()
	{
		DataCenter data = StartBattle();
		Run("call MainHeroCell.OnFirstClick");
		Assert.Equal(1, data.Vellafen.Level);
		Assert.Contains("level: 1\n", Show("MainHeroCell"));

		Gold("1000000000");
		// Gold, the price of one level and tap damage are read before the click, so the assertion
		// can check that exactly that one-level price was charged.
		double gold = data.MainCurrency, price, tap = data.GetTapDamage();
		data.CheckMainHeroPrice(1, out price);
		Run("call MainHeroCell.OnFirstClick");
		Assert.Equal(2, data.Vellafen.Level);
		Assert.Equal(gold - price, data.MainCurrency);
		// The level reaches 112 through three buys: 1 + 1 gives 2, then +10 gives 12, then +100
		// gives 112.
		Run("call MainHeroCell.OnSecondClick");
		Run("call MainHeroCell.OnThirdClick");
		Assert.Equal(112, data.Vellafen.Level);
		Assert.True(data.GetTapDamage() > tap);
		string row = Show("MainHeroCell");
		Assert.Contains("level: 112", row);
		Assert.Contains("price: <sprite=0> " + data.Vellafen.BaseUpgradePrice.ToDecimalDisplay(), row);
		// The description is the hero's damage divided by the store's permanent DPS multiplier,
		// formatted with ToDecimalDisplay.
		Assert.Contains("description: " + (data.Vellafen.Damage / GameSave.StoreDPSPermanentMultiplier).ToDecimalDisplay(), row);
	}

	[Fact]
	public void AHeroIsHiredLevelledGetsItsPassiveSkillsAndEvolvesAtItsCap()
	{
		DataCenter data = StartBattle();
		OpenHeroes();
		Assert.Contains("price: <sprite=0> ", Show("HeroCell#0"));
		// Hero 5's price is hidden as "???", while hero 0 shows a price and a lock with fill 1.
		Assert.Contains("price: ???", Show("HeroCell#5"));
		Assert.Contains("lock: fill 1", Show("HeroCell#0"));

		Gold("1e200");
		Hero hero = data.GetHeroByOrder(0);
		Run("call HeroCell#0.OnFirstClick");
		Assert.Equal(1, hero.Level);
		Assert.DoesNotContain("lock", Show("HeroCell#0"));
		Run("call HeroCell#0.OnSecondClick");
		Assert.Equal(11, hero.Level);
		// At level 11 the first button reads Unlock Skill, so the next first click buys a skill
		// instead of a level.
		Assert.Contains("buttonDescription: Unlock Skill", Show("HeroCell#0"));
		double damage = hero.Damage;
		Run("call HeroCell#0.OnFirstClick");
		Assert.Single(hero.OwnedSkill);
		Assert.True(hero.Damage > damage);

		// Ten presses of +100 from 11 would give 1011, but the level stops at the cap of 1000.
		for (int i = 0; i < 10; i++) Run("call HeroCell#0.OnThirdClick");
		Assert.Equal(1000, hero.Level);
		// Six clicks unlock skills 2 to 7. The seventh click evolves the hero: EvolveCount becomes
		// 1 and the cap doubles to 2000. Since it is the only hired hero, its damage equals
		// TotalHeroDPS.
		for (int i = 0; i < 6; i++) Run("call HeroCell#0.OnFirstClick");
		Assert.Equal(7, hero.OwnedSkill.Count);
		Run("call HeroCell#0.OnFirstClick");
		Assert.Equal(1, hero.EvolveCount);
		Assert.Equal(hero.Damage, data.TotalHeroDPS);
		Assert.Equal(2000, hero.MaxLevel);
		// Past the old cap, gold for 26 levels buys 26 with the +100 button.
		int level = hero.Level;
		data.CheckHeroPrice(hero.Id, 26, out double cost);
		// Gaining the negative of the balance sets gold to zero. The "R" format with the invariant
		// culture writes the double so that it parses back to the same value.
		Run("call ActionController.GainMainCurrency " + (-data.MainCurrency).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		// 1% over the price of 26 levels affords 26 but not 27 levels, so the +100 button buys
		// only what the gold covers.
		Gold((cost * 1.01).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		Run("call HeroCell#0.OnThirdClick");
		Assert.Equal(level + 26, hero.Level);

		Run("call ActionController.KillRandomHero");
		PlayerLoop.Run(1f);
		string row = Show("HeroCell#0");
		Assert.Contains("buttonDescription: Recover", row);
		// After one second the countdown shows the hero's revive time minus one second, rounded,
		// in the time format.
		Assert.Contains("countDownText: Returns in <color=#1A89FFFF>" + Mathf.RoundToInt(GameSetting.GetReviveTime(hero.Id) - 1f).ToTimeFormat(), row);
	}

	[Fact]
	public void TheDetailPopupsShowTheHeroesAndTheChosenSkinIsSavedAndWorn()
	{
		DataCenter data = StartBattle();
		// Skin 1 of hero 0 is unlocked first, so the main hero popup lists a Skin_1 cell.
		GameSave.SetHeroSkinUnlock(0, 1);
		Run("call MainHeroCell.ShowHeroDetail");
		PlayerLoop.Run(0.5f);
		string popup = Show("MainHeroPopup");
		Assert.Contains("lvText: Lv <color=#1A89FF>1</color>", popup);
		Assert.Contains("descriptionText: Vellafen fights beside you.", popup);
		Assert.Contains("Skin_1/skinName: skin1", popup);
		// The skin cell's button is clicked with null event data. The choice is saved and worn
		// only once the popup is closed on the next line.
		Object.FindObjectsOfType<SkinCell>().Single(c => c.name == "Skin_1").CellButton.OnPointerClick(null);
		Run("call MainHeroPopup.Close");
		Assert.Equal(1, GameSave.GetHeroSkinIndex(0));
		Assert.Equal("skin1", data.Vellafen.MainHeroAnimation.AnimationController.Skeleton.Skin.Name);

		Gold("1e9");
		OpenHeroes();
		Run("call HeroCell#0.OnFirstClick");
		// The test waits 1.5 s after hiring and 0.5 s after opening the popup before reading it.
		PlayerLoop.Run(1.5f);
		Run("call HeroCell#0.ShowHeroDetail");
		PlayerLoop.Run(0.5f);
		popup = Show("HeroPopup");
		Assert.Contains("nameText: Aria", popup);
		Assert.Contains("lvText: Lv. <#1A89FF>1</color>", popup);
		Assert.Contains("skillName: Power Strike", popup);
		Assert.Contains("unlockLevel: Lv10", popup);
		Assert.DoesNotContain("skinName", popup);
	}

	[Fact]
	public void AnActiveSkillIsLearnedAtItsLevelAndUpgradedForGold()
	{
		DataCenter data = StartBattle();
		Gold("1e12");
		ActiveSkillData skill = data.GetActiveSkillDataByOrder(0);
		// Even with 1e12 gold, the click leaves the skill at level 0 while the main hero is below
		// UnLockLevel.
		Run("call ActiveSkillCell#0.OnLevelupClicked");
		Assert.Equal(0, data.ActiveSkillDynamicData[skill.Id].Level);

		// After UnLockLevel - 1 more levels, the click learns the skill at level 1 for InitCost.
		// The next price shown is InitCost times CostModifier.
		Run("call ActionController.UpgradeMainHero " + (skill.UnLockLevel - 1));
		double gold = data.MainCurrency;
		Run("call ActiveSkillCell#0.OnLevelupClicked");
		Assert.Equal(1, data.ActiveSkillDynamicData[skill.Id].Level);
		Assert.Equal(gold - skill.InitCost, data.MainCurrency);
		Assert.Contains("price: " + (skill.InitCost * skill.CostModifier).ToDecimalDisplay(), Show("ActiveSkillCell#0"));
		Run("call ActiveSkillCell#0.OnLevelupClicked");
		Assert.Equal(2, data.ActiveSkillDynamicData[skill.Id].Level);
	}

	[Fact]
	public void AWoundedHeroIsRevivedForGemsOrTheGemShopOpens()
	{
		DataCenter data = StartBattle();
		Gold("1e9");
		OpenHeroes();
		Run("call HeroCell#0.OnFirstClick");
		Hero hero = data.GetHeroByOrder(0);
		// Once the hero dies, clicking the revive popup with no gems opens the store popup and
		// leaves the hero dead.
		Run("call ActionController.KillRandomHero 0 0.5");
		PlayerLoop.Run(1f);
		Assert.False(hero.IsAlive);
		Assert.Contains("description: Aria is wounded and needs rest.", Show("RevivePopup"));
		Run("call RevivePopup.OnClick");
		PlayerLoop.Run(0.5f);
		Assert.NotNull(Object.FindObjectOfType<StorePopup>());
		Assert.False(hero.IsAlive);

		Run("call ActionController.GainPremiumCurrency 100");
		Run("call ActionController.ShowRevivePopup " + hero.Id);
		PlayerLoop.Run(0.5f);
		long price;
		// The revive popup charges the cost computed with factor 0.7. Tapping the dead hero's cell
		// charges the cost with factor 0 below.
		data.CheckReviveCost(hero.Id, out price, 0.7f);
		Run("call RevivePopup.OnClick");
		Assert.True(hero.IsAlive);
		Assert.Equal(100 - price, data.PremiumCurrency);

		Run("call ActionController.KillRandomHero");
		data.CheckReviveCost(hero.Id, out price, 0f);
		long gems = data.PremiumCurrency;
		Run("call HeroCell#0.OnFirstClick");
		Assert.True(hero.IsAlive);
		Assert.Equal(gems - price, data.PremiumCurrency);
	}

	[Fact]
	public void PrestigeGoesThroughTimeTravelAndStartsAgainWithTheRelics()
	{
		DataCenter data = StartBattle();
		Gold("1e30");
		Run("call ActionController.UpgradeMainHero 400");
		Run("call ActionController.GainPremiumCurrency 50");
		// The bonus is computed before prestige. It appears in the popup's data4 field and later
		// becomes the relic count.
		long bonus = data.GetPrestigeBonus(true);
		Assert.True(bonus > 0);
		Run("call ActionController.ShowPrestige");
		PlayerLoop.Run(0.5f);
		Assert.Contains("data4: <sprite=2> " + bonus.ToDecimalDisplay(), Show("PrestigePopup"));
		Run("call PrestigePopup.Comfirm");
		PlayerLoop.Run(0.5f);
		// Rejecting the bundle offer lets the PrestigeScene load. After 35 s of frames,
		// BattleScene is active again.
		Run("call BundlePopup.OnRejectButtonClicked");
		PlayerLoop.Run(0.1f);
		Assert.Equal("PrestigeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		PlayerLoop.Run(35f);
		Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		// DataCenter.Instance is read again after the scene change rather than keeping the earlier
		// reference.
		data = DataCenter.Instance;
		// Relics equal the bonus and gems are kept, while the hero level, stage and prestige count
		// show the restart.
		Assert.Equal(bonus, data.Relics);
		Assert.Equal(50, data.PremiumCurrency);
		Assert.Equal(1, data.Vellafen.Level);
		Assert.Equal(1, GameSave.PrestigeTimes);
		Assert.Contains("currentStage: 1", Show("StageProgress"));
	}

	[Fact]
	public void TheBottomMenuSwitchesTabsAndTheMenuBarTextsFollow()
	{
		DataCenter data = StartBattle();
		var menu = MenuController.Instance;
		Assert.Equal(MenuContent.MainHero, menu.CurrentMenu);
		Run("call MenuController.OnMenuClick 1");
		PlayerLoop.Run(1f);
		Assert.Equal(MenuContent.Heroes, menu.CurrentMenu);
		Assert.NotNull(Object.FindObjectOfType<HeroCell>());

		// Clicking the open tab again hides the menu (MenuContent.Hiden). The bar then shows tap
		// damage and the gold balance.
		Run("call MenuController.OnMenuClick 1");
		PlayerLoop.Run(1f);
		Assert.Equal(MenuContent.Hiden, menu.CurrentMenu);
		Gold("12345");
		string bar = Show("MenuInfoUpdater");
		Assert.Contains("battleInfoText: Tap Damage " + data.Vellafen.Damage.ToDecimalDisplay(), bar);
		Assert.Contains("currencyInfoText: " + data.MainCurrency.ToDecimalDisplay(), bar);

		Run("call MenuController.OnMenuClick 0");
		PlayerLoop.Run(1f);
		Assert.Equal(MenuContent.MainHero, menu.CurrentMenu);
		Assert.NotNull(Object.FindObjectOfType<MainHeroCell>());
		Gold("1000");
		// With the main hero tab open, the bar no longer shows the gold balance.
		Assert.DoesNotContain("currencyInfoText: " + data.MainCurrency.ToDecimalDisplay(), Show("MenuInfoUpdater"));
	}

	[Fact]
	public void TheTenButtonBuysWhatTheGoldAffordsWhenTenLevelsCostTooMuch()
	{
		DataCenter data = StartBattle();
		// With the starting gold, the +10 click buys nothing and the level stays 1.
		Run("call MainHeroCell.OnSecondClick");
		Assert.Equal(1, data.Vellafen.Level);
		double ten;
		data.CheckMainHeroPrice(10, out ten);
		// One gold short of ten levels; CheckMainHeroUpgradableLevel reports how many of 1 to 9
		// the gold covers, and the +10 button buys exactly that many.
		Gold((ten - 1).ToString(System.Globalization.CultureInfo.InvariantCulture));
		int affordable = data.CheckMainHeroUpgradableLevel();
		Assert.InRange(affordable, 1, 9);
		Run("call MainHeroCell.OnSecondClick");
		Assert.Equal(1 + affordable, data.Vellafen.Level);
	}

	[Fact]
	public void AnUpgradeTapHoldsBackTheDetailPopupUntilTheNextTap()
	{
		StartBattle();
		Gold("1000");
		// After an upgrade tap, the first detail request opens no popup; only the second one does.
		Run("call MainHeroCell.OnFirstClick");
		Run("call MainHeroCell.ShowHeroDetail");
		PlayerLoop.Run(0.5f);
		Assert.Null(Object.FindObjectOfType<MainHeroPopup>());
		Run("call MainHeroCell.ShowHeroDetail");
		PlayerLoop.Run(0.5f);
		Assert.NotNull(Object.FindObjectOfType<MainHeroPopup>());
	}

	[Fact]
	public void PrestigeWaitsForItsUnlockAndSkipsTheOfferWhenThePrestigeBundleIsOwned()
	{
		DataCenter data = StartBattle();
		Gold("1e30");
		Run("call ActionController.ShowPrestige");
		PlayerLoop.Run(0.5f);
		// Without level 400 or a hire, Comfirm leaves the prestige popup open and shows no bundle
		// offer.
		Assert.Contains("conditionText: Get your hero to level 400 or hire Lisa", Show("PrestigePopup"));
		Run("call PrestigePopup.Comfirm");
		PlayerLoop.Run(0.5f);
		Assert.NotNull(Object.FindObjectOfType<PrestigePopup>());
		Assert.Null(Object.FindObjectOfType<BundlePopup>());

		Run("call ActionController.UpgradeMainHero 400");
		// With purchase record 26 set to 1, Comfirm goes straight to the PrestigeScene without a
		// bundle popup to reject.
		GameSave.SetPurchaseRecord(26, 1);
		Run("call PrestigePopup.Comfirm");
		PlayerLoop.Run(0.1f);
		Assert.Equal("PrestigeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}
}
