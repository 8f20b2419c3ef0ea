/*
 * Drives the battle scene through console command lines and the PlayerLoop clock, then checks
 * GameSave, DataCenter and the text the popups show, for artifacts bought, upgraded and salvaged
 * and for weapons drawn from chests, spins and the lucky draw. "call" lines invoke game methods,
 * and "show" lines return an object's fields as "name: value" text that the asserts search. Each
 * test begins with StartBattle. After opening a popup, the tests tick the loop before they read it
 * or tap it. Expected values come from DataCenter's tables and from the same helpers the game
 * uses, such as the seeded draw in NextDraw.
 */
using System.Collections.Generic;
using System.Linq;
using CalviNor;
using UnityEngine;
using Xunit;

/// <summary>Artifacts (spin, list, salvage, upgrade) and weapons (chests, spin, list, lucky draw) in the battle.</summary>
public class ArtifactTests : GameTest
{
	/// <summary>
	/// Returns the console's "show" output for the named type, and the tests look for "field:
	/// value" pieces in it.
	/// </summary>
	static string Show(string type) { return Run("show " + type); }

	/// <summary>
	/// Null when no such object is alive, which is how the tests check that a popup closed.
	/// </summary>
	static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>A player past the tutorial opens the battle and its artifacts menu.</summary>
	static new DataCenter StartBattle()
	{
		// This is set before the scene loads, so the battle is built for a player who has already
		// passed the tutorial.
		GameSave.GeneralTutorial = -1;
		Load("BattleScene");
		// One second of frames lets the loaded scene start before the menu is switched.
		PlayerLoop.Run(1f);
		Run("call MenuController.SwitchMenu 2");
		PlayerLoop.Run(0.3f);
		return DataCenter.Instance;
	}

	/// <summary>The artifacts menu's row of the n-th owned artifact.</summary>
	static ArtifactCell Row(int n) { return Object.FindObjectsOfType<ArtifactCell>().Single(c => c.RowNumber == n + ArtifactTableView.CustomCellCount); }

	/// <summary>
	/// The sum of every weapon's level, so it is 0 while no weapon has been drawn and rises by one
	/// for each level a draw adds.
	/// </summary>
	static int WeaponLevels { get { return DataCenter.WeaponDataDic.Keys.Sum(GameSave.GetWeaponLevel); } }

	/// <summary>The artifact the seeded weighted draw gives now, among those not owned.</summary>
	static int NextDraw(DataCenter data)
	{
		// Owned artifacts are left out of the pool, so this must run before the purchase adds the
		// drawn id to ArtifactsList.
		var pool = DataCenter.ArtifactDataDic.Values.Where(a => !data.ArtifactsList.Contains(a.Id)).Cast<ProbabilitySet>().ToList();
		return Calculation.GetRandomIdInSet(pool, GameSave.ArtifactRandomSeed);
	}

	/// <summary>
	/// Buys one artifact through the spin popup, then checks the charge, the effect, the shown
	/// result and the table's count.
	/// </summary>
	[Fact]
	public void SpinPopupBuysTheDrawnArtifactShowsItsRarityAndAppliesItsEffect()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainRelics 100");
		long price;
		// The price is read before buying, so 100 - price is the balance left after this one
		// purchase.
		data.CheckArtifactPrice(out price);
		int expected = NextDraw(data);
		Run("call ArtifactHandlerCell.OnPurchaseClicked");
		// The click only opens the SpinPopup; the tick is needed before Charge can reach it.
		PlayerLoop.Tick();
		Run("call SpinPopup.Charge");
		Assert.Equal(100 - price, data.Relics);
		Assert.Equal(new List<int> { expected }, data.ArtifactsList);
		ArtifactData artifact = DataCenter.ArtifactDataDic[expected];
		// A level 1 artifact's main effect is its InitValue, compared to 4 decimal places.
		Assert.Equal(artifact.InitValue, data.ArtifactEffect.GetArtifactEffect(expected).MainEffect, 4);
		Assert.True(data.ArtifactEffect.AllDamageModifier > 0);

		// 2.5 seconds lets the spin reach its result handler before it is shown.
		PlayerLoop.Run(2.5f);
		string shown = Show("SpinResultHandler");
		Assert.Contains("name: " + Evmevan.Language.Get(artifact.Name, "Artifact"), shown);
		Assert.Contains("rarityText: " + Evmevan.Language.Get(DataCenter.ArtifactRarityDic[artifact.Rarity].Text, "Game"), shown);
		Run("call SpinResultHandler.Comfirm");
		PlayerLoop.Tick();
		Assert.Null(Live<SpinPopup>());
		Assert.Contains("count: 1/" + DataCenter.ArtifactDataDic.Count, Show("ArtifactTableView"));
	}

	/// <summary>
	/// No relics are granted here, so clicking purchase opens no popup and adds no artifact.
	/// </summary>
	[Fact]
	public void NoSpinWithoutTheRelics()
	{
		DataCenter data = StartBattle();
		Run("call ArtifactHandlerCell.OnPurchaseClicked");
		PlayerLoop.Tick();
		Assert.Null(Live<SpinPopup>());
		Assert.Empty(data.ArtifactsList);
	}

	[Fact]
	public void ArtifactListCountsByRaritySalvagesAndTheMenuUpgrades()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainRelics 1000");
		Run("call ActionController.PurchaseArtifact");
		Run("call ActionController.PurchaseArtifact");
		PlayerLoop.Tick();
		// With 1000 relics the two purchases give two different artifacts, because owned ones
		// leave the pool.
		int first = data.ArtifactsList[0], second = data.ArtifactsList[1];

		// Upgrading from the artifacts menu raises the level and the effect.
		float effect = data.ArtifactEffect.GetArtifactEffect(first).MainEffect;
		// The balance and the cost are read before the upgrade so the relics it takes can be
		// checked exactly.
		long relics = data.Relics, cost;
		data.CheckArtifactUpgradePrice(first, out cost);
		Row(0).OnUpgradeClicked();
		Assert.Equal(2, GameSave.GetArtifactLevel(first));
		Assert.Equal(relics - cost, data.Relics);
		Assert.True(data.ArtifactEffect.GetArtifactEffect(first).MainEffect > effect);
		Assert.Contains("level: Lv 2", Commands.Show(Row(0)));

		Run("call ArtifactListButton.OnClick");
		PlayerLoop.Tick();
		string list = Show("ArtifactListPopup");
		foreach (int rarity in DataCenter.ArtifactRarityDic.Keys)
		{
			int owned = data.ArtifactsList.Count(id => DataCenter.ArtifactDataDic[id].Rarity == rarity);
			int total = DataCenter.ArtifactDataDic.Values.Count(a => a.Rarity == rarity);
			// The label index is the rarity minus one; for example, rarity 1 is checked on
			// collectedArtifactPerRarityText0.
			Assert.Contains("collectedArtifactPerRarityText" + (rarity - 1) + ": " + owned + "/" + total, list);
		}

		// The owned artifact's detail offers the salvage: its relics come back and its effect goes.
		Run("call ActionController.GainPremiumCurrency 100");
		// The premium currency granted just above pays for the salvage. The refund is read first,
		// while the artifact still has its level.
		long back = data.GetRelicsBackFromArtifact(second);
		relics = data.Relics;
		// The icon's data field is private, so it is read by reflection to find the icon of the
		// second artifact.
		var iconData = typeof(ArtifactIcon).GetField("data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		Object.FindObjectsOfType<ArtifactIcon>().First(i => ((ArtifactData)iconData.GetValue(i)).Id == second).OnClick();
		Assert.Equal(second, ArtifactListPopup.SelectedArtifactId);
		PlayerLoop.Tick();
		Assert.Contains("artifactName: " + Evmevan.Language.Get(DataCenter.ArtifactDataDic[second].Name, "Artifact"), Show("ArtifactPopup"));
		Run("call ArtifactPopup.Confirm");
		Assert.Equal(relics + back, data.Relics);
		Assert.Equal(0, GameSave.GetArtifactLevel(second));
		Assert.Equal(new List<int> { first }, data.ArtifactsList);
		Assert.Equal(0f, data.ArtifactEffect.GetArtifactEffect(second).MainEffect);
	}

	[Fact]
	public void SalvageNeedsTheGemsAndUpgradeStopsAtTheMaximum()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainRelics 1000");
		Run("call ActionController.PurchaseArtifact");
		int id = data.ArtifactsList[0];
		// Adding the negative of the balance leaves 0 premium currency, so the confirm below must
		// fail and keep level 1.
		Run("call ActionController.GainPremiumCurrency " + (-data.PremiumCurrency));
		Run("call ArtifactListButton.OnClick");
		PlayerLoop.Tick();
		// This is set directly rather than by clicking an icon, before EnterDetail opens the popup
		// for it.
		ArtifactListPopup.SelectedArtifactId = id;
		Run("call ArtifactListPopup.EnterDetail");
		PlayerLoop.Tick();
		Run("call ArtifactPopup.Confirm");
		Assert.Equal(1, GameSave.GetArtifactLevel(id));

		PlayerLoop.Tick();
		// With the level put straight at MaxLv, the upgrade click must leave it unchanged.
		GameSave.SetArtifactLevel(id, DataCenter.ArtifactDataDic[id].MaxLv);
		Row(0).OnUpgradeClicked();
		Assert.Equal(DataCenter.ArtifactDataDic[id].MaxLv, GameSave.GetArtifactLevel(id));
	}

	[Fact]
	public void WeaponChestFromTheStoreAddsTheDrawnLevelsAndTheCollectionLevelRaisesHeroDamage()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainMainCurrency 1000000000000");
		Run("call ActionController.UpgradeHero 1 1");
		// Every weapon starts at level 1 and the collection at level 0, so the chest's 5 drawn
		// levels show as the weapon count + 5.
		foreach (int id in DataCenter.WeaponDataDic.Keys) GameSave.SetWeaponLevel(id, 1);
		GameSave.WeaponCollectionLevel = 0;
		double damage = data.HeroDic[1].Damage;
		Run("call ActiveEffectController.ExecuteStoreEffect 15");
		PlayerLoop.Tick();
		Assert.Equal(DataCenter.WeaponDataDic.Count + 5, WeaponLevels);
		Assert.Equal(0, data.WeaponPoint);
		string chest = Show("ChestPopup");
		Assert.Contains("Weapon Box Wood", chest);
		Assert.Contains("You got 5 weapons!", chest);
		Assert.Equal(1, GameSave.WeaponCollectionLevel);
		// The hero's damage must be at least 4.99 times what it was before the chest.
		Assert.True(data.HeroDic[1].Damage >= damage * 4.99);
	}

	[Fact]
	public void TheSeededDrawRepeatsAndSpendsAtMostOneHundredTwentyPoints()
	{
		StartBattle();
		GameSave.WeaponRandomSeed = 7;
		WeaponListHandler.Instance.DrawWeapon(3);
		int[] levels = DataCenter.WeaponDataDic.Keys.Select(GameSave.GetWeaponLevel).ToArray();
		foreach (int id in DataCenter.WeaponDataDic.Keys) GameSave.SetWeaponLevel(id, 0);
		// The same seed from the same zeroed levels must give the same 3 levels again.
		GameSave.WeaponRandomSeed = 7;
		WeaponListHandler.Instance.DrawWeapon(3);
		Assert.Equal(levels, DataCenter.WeaponDataDic.Keys.Select(GameSave.GetWeaponLevel).ToArray());

		// Asking for 130 spends at most 120 points, leaving 10, and the levels go from 3 to 3 +
		// 120 = 123.
		WeaponListHandler.Instance.DrawWeapon(130);
		Assert.Equal(10, DataCenter.Instance.WeaponPoint);
		Assert.Equal(123, WeaponLevels);
	}

	[Fact]
	public void WeaponSpinResultPopupSpinsAgainAndTheListShowsEachWeaponsDetail()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainWeaponPoints 2");
		Run("call WeaponListHandler.ShowSpinPopup");
		PlayerLoop.Tick();
		Dictionary<int, int> before = DataCenter.WeaponDataDic.Keys.ToDictionary(id => id, GameSave.GetWeaponLevel);
		Run("call WeaponSpinPopup.Charge");
		Assert.Equal(0, data.WeaponPoint);
		PlayerLoop.Run(2.5f);
		// Spin again with the points bought meanwhile.
		Run("call ActionController.GainWeaponPoints 1");
		// One point was gained during the 2.5 seconds, so the result popup offers to spin again.
		Run("call WeaponSpinResultHandler.ShowWeaponResultPopup");
		PlayerLoop.Run(1.5f);
		string result = Show("WeaponResultPopup");
		Assert.Contains("You got 2 weapons!", result);
		// This is the first weapon whose level rose in the 2-point spin, and its row text shows
		// the old and new levels.
		int drawn = before.Keys.First(id => GameSave.GetWeaponLevel(id) > before[id]);
		Assert.Contains("Weapon" + drawn + "/levelText: Lv " + before[drawn] + " <sprite=6>  " + GameSave.GetWeaponLevel(drawn), result);
		// With one point left, the tap on the result popup lands on the spin-again button.
		Assert.Contains("spinAgainButton", Run("call Finger.Tap WeaponResultPopup"));
		PlayerLoop.Tick();
		Run("call WeaponSpinPopup.Charge");
		Assert.Equal(0, data.WeaponPoint);
		// The two spins drew 2 + 1 = 3 levels in all.
		Assert.Equal(before.Values.Sum() + 3, WeaponLevels);
		PlayerLoop.Run(2.5f);
		Run("call WeaponSpinResultHandler.ShowWeaponResultPopup");
		PlayerLoop.Run(1.5f);
		// No points left: the popup offers only its single confirm.
		Assert.Equal(new[] { "singleConfirmButton" }, Live<WeaponResultPopup>().GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.name));
		Run("call Finger.Tap WeaponResultPopup");
		PlayerLoop.Tick();
		Assert.Null(Live<WeaponSpinPopup>());

		Run("call WeaponListHandler.ShowWeaponListPopup");
		PlayerLoop.Tick();
		// The icon's index is the weapon id minus one.
		Run("call WeaponListIcon#" + (drawn - 1) + ".ShowWeaponDetail");
		string list = Show("WeaponListPopup");
		Assert.Contains("weaponNameText: " + Evmevan.Language.Get("txt_weapon_" + drawn, "Game"), list);
		Assert.Contains("weaponLevelText: Lv " + GameSave.GetWeaponLevel(drawn), list);
	}

	[Fact]
	public void LuckyDrawRaisesTheLowestWeapon()
	{
		StartBattle();
		// Weapon 4 is alone at the lowest level, 1, so each lucky draw must raise it and the
		// collection level by one.
		foreach (int id in DataCenter.WeaponDataDic.Keys) GameSave.SetWeaponLevel(id, id == 4 ? 1 : 3);
		GameSave.WeaponCollectionLevel = 1;
		Run("call WeaponListHandler.DrawFortuneWeapon 1");
		Assert.Equal(2, GameSave.GetWeaponLevel(4));
		Assert.Equal(2, GameSave.WeaponCollectionLevel);
		Run("call WeaponListHandler.DrawFortuneWeapon 1");
		Assert.Equal(3, GameSave.GetWeaponLevel(4));
		Assert.Equal(3, GameSave.WeaponCollectionLevel);
		// At level 3 the modifier is the weapon's base Modifier times 3.
		Assert.Equal(DataCenter.WeaponDataDic[4].Modifier * 3, GameSave.GetWeaponModifier(4), 4);
	}

	[Fact]
	public void AFreeUpgradeCostsNoRelicsOnceAndTheLastArtifactLeavesTheRowAtMax()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainRelics 100000");
		// One purchase for each artifact in the table leaves none to draw, so the price reads MAX
		// and the button is disabled.
		foreach (int unused in DataCenter.ArtifactDataDic.Keys) Run("call ActionController.PurchaseArtifact");
		PlayerLoop.Tick();
		Assert.Contains("price: MAX", Show("ArtifactHandlerCell"));
		Assert.False(Live<ArtifactHandlerCell>().PurchaseButton.interactable);

		// Switching to menu 4 and back rebuilds the artifacts menu, so it reads the free upgrade
		// set here.
		GameSave.FreeUpgradeTime = InGameTimer.ServerTime;
		Run("call MenuController.SwitchMenu 4");
		PlayerLoop.Run(1f);
		Run("call MenuController.SwitchMenu 2");
		PlayerLoop.Tick();
		Assert.True(ArtifactTableView.IsFreeUpgrade);
		long relics = data.Relics;
		Row(0).OnUpgradeClicked();
		Assert.Equal(relics, data.Relics);
		// The free upgrade is used once, and -1 marks it spent, so the second click costs relics.
		Assert.Equal(-1, GameSave.FreeUpgradeTime);
		Row(0).OnUpgradeClicked();
		Assert.True(data.Relics < relics);
		// Level 1 + the free upgrade + the paid upgrade gives level 3.
		Assert.Equal(3, GameSave.GetArtifactLevel(data.ArtifactsList[0]));
	}

	[Fact]
	public void TheWeaponSpinNeedsPoints()
	{
		// With no weapon points the charge draws nothing, and the spin popup stays open.
		StartBattle();
		Run("call WeaponListHandler.ShowSpinPopup");
		PlayerLoop.Tick();
		Run("call WeaponSpinPopup.Charge");
		PlayerLoop.Run(2.5f);
		Assert.Equal(0, WeaponLevels);
		Assert.NotNull(Live<WeaponSpinPopup>());
	}
}
