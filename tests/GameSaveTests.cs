/*
 * Checks the save store through its public accessors. Values flushed by Save must survive a
 * simulated restart, and a fresh install must show its defaults. The round counter must feed the
 * highest-round record, Prestige must clear only the per-run values, and ResetAll must wipe
 * everything. The whole store must also round-trip through a string dictionary. Restart clears
 * live objects and rereads the prefs, so each assertion reads what the store holds rather than
 * what memory holds. Wallet is a save object like DataCenter, so the tests also see Save, Load and
 * ResetAll reach components.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameSaveTests : GameTest
{
	/// <summary>A save object as DataCenter is one: writes its gold into the save, reads it back, starts over.</summary>
	class Wallet : CalviNor.GameSaveObject
	{
		public double Gold;
		public bool WasReset;
		/// <summary>
		/// Save copies Gold into MainCurrency and Load copies it back; the restart test expects a
		/// newly added Wallet to hold the saved value.
		/// </summary>
		public override void Save() { GameSave.MainCurrency = Gold; }
		public override void Load() { Gold = GameSave.MainCurrency; }
		/// <summary>
		/// Reset records that it ran and destroys the component; after ResetAll the test expects
		/// SaveObjectList to be empty.
		/// </summary>
		public override void Reset() { WasReset = true; Destroy(this); }
	}

	/// <summary>
	/// Relaunch in miniature: every live object is cleared and the prefs are reread, so anything
	/// written without a following Save is gone, as TotalRound shows.
	/// </summary>
	static void Restart()
	{
		PlayerLoop.Clear();
		PlayerPrefs.Reload();
	}

	[Fact]
	public void SavedValuesComeBackAfterARestart()
	{
		var wallet = new GameObject("wallet").AddComponent<Wallet>();
		// A huge double with 17 significant digits: exact equality after the restart requires the
		// save to keep full double precision.
		wallet.Gold = 1.2345678901234567e250;
		// long.MaxValue - 1 cannot be held exactly by a double, so getting it back checks that gem
		// counts keep all 64 bits.
		GameSave.PremiumCurrency = long.MaxValue - 1;
		GameSave.StoreDPSPermanentMultiplier = 1.7f;
		GameSave.GameLanguage = "French";
		GameSave.SetHeroLevel(3, 120);
		GameSave.SetWeaponModifier(3, 0.35f);
		GameSave.SetAchievementProgress(7, 123456789.125);
		// Only skin 5 of hero 0 is unlocked; after the restart the neighbouring skin 4 must still
		// read locked.
		GameSave.SetHeroSkinUnlock(0, 5);
		string bundleTime = new System.DateTime(2026, 3, 4, 5, 6, 7).ToString();
		// Setting a bundle time alone also marks bundle 23 as started, while bundle 24 stays
		// unstarted.
		GameSave.SetBundleTime(23, bundleTime);
		GameSave.SetSelectedCustomization("weapon", "weapon_03");
		GameSave.IsNewGame = false;
		GameSave.Save();
		GameSave.TotalRound = 99; // set after the save: lost on restart

		Restart();
		Assert.Equal(1.2345678901234567e250, GameSave.MainCurrency);
		Assert.Equal(long.MaxValue - 1, GameSave.PremiumCurrency);
		Assert.Equal(1.7f, GameSave.StoreDPSPermanentMultiplier);
		Assert.Equal("French", GameSave.GameLanguage);
		Assert.Equal(120, GameSave.GetHeroLevel(3));
		Assert.Equal(0.35f, GameSave.GetWeaponModifier(3));
		Assert.Equal(123456789.125, GameSave.GetAchievementProgress(7));
		Assert.True(GameSave.GetHeroSkinUnlock(0, 5));
		Assert.False(GameSave.GetHeroSkinUnlock(0, 4));
		Assert.Equal(bundleTime, GameSave.GetBundleTime(23));
		Assert.True(GameSave.GetBundleStart(23));
		Assert.False(GameSave.GetBundleStart(24));
		Assert.Equal("weapon_03", GameSave.GetSelectedCustomization("weapon"));
		Assert.False(GameSave.IsNewGame);
		Assert.Equal(0, GameSave.TotalRound);
		// A Wallet created after the restart already holds the saved gold, without any explicit
		// Load call in the test.
		Assert.Equal(1.2345678901234567e250, new GameObject("wallet").AddComponent<Wallet>().Gold);
	}

	[Fact]
	public void AFreshInstallHasTheDefaultsCallersExpect()
	{
		// Several counters and times start at -1 rather than 0, hero 0 starts at level 1 while
		// hero 1 starts at 0, and multipliers start at 1.
		Assert.True(GameSave.IsNewGame);
		Assert.True(GameSave.IsOnProgress);
		Assert.Equal(-1, GameSave.ArtifactPurchasedCount);
		Assert.Equal(-1, GameSave.LastEffectiveServerGameTime);
		Assert.Equal(-1, GameSave.FreeUpgradeTime);
		Assert.Equal(1, GameSave.GetHeroLevel(0));
		Assert.Equal(0, GameSave.GetHeroLevel(1));
		Assert.Equal(1f, GameSave.StoreDPSPermanentMultiplier);
		Assert.Equal(1f, GameSave.FairyDPSMultiplier);
		Assert.Equal("0000", GameSave.SocialReward);
		Assert.Equal("English", GameSave.GameLanguage);
	}

	[Fact]
	public void TotalRoundRaisesHighestRoundButNeverLowersIt()
	{
		// Writing 40 then 12: TotalRound follows the last write, while HighestRound keeps the
		// larger 40.
		GameSave.TotalRound = 40;
		GameSave.TotalRound = 12;
		Assert.Equal(12, GameSave.TotalRound);
		Assert.Equal(40, GameSave.HighestRound);
	}

	[Fact]
	public void PrestigeResetsTheRunAndKeepsWhatCarriesOver()
	{
		// Both groups are filled before Prestige: the run's progress, which must go back to its
		// defaults, and the lasting progress, which must survive.
		GameSave.MainCurrency = 5e9;
		GameSave.Relics = 300;
		GameSave.TotalRound = 85;
		GameSave.EnemyIndex = 4;
		GameSave.IsOnProgress = false;
		GameSave.SetHeroLevel(0, 400);
		GameSave.SetHeroLevel(5, 60);
		// A negative level is kept: hero 25 still reads -2 after Prestige, while heroes 0 and 5 go
		// back to 1 and 0.
		GameSave.SetHeroLevel(25, -2);
		GameSave.SetHeroEvolveCount(5, 1);
		GameSave.SetActiveSkillLevel(2, 3);
		GameSave.UnlockPassiveSkill(5, 1);
		GameSave.FairyDPSMultiplier = 3f;
		GameSave.HeroLevelUpTimes = 77;
		GameSave.SetArtifactLevel(11, 4);
		GameSave.SetWeaponLevel(5, 2);
		GameSave.SetPurchaseRecord(26, 1);
		GameSave.StoreRelicsPermanentMultiplier = 2f;
		// what ActionController.ExecutePrestige leaves for the next run
		GameSave.CachedRelics = 120;
		GameSave.PrestigeTimes++;
		GameSave.IsTimeTravelling = true;

		// Restart after Prestige makes the assertions read what Prestige wrote to the store, not
		// values left in memory.
		GameSave.Prestige();
		Restart();

		Assert.Equal(0, GameSave.MainCurrency);
		Assert.Equal(0, GameSave.TotalRound);
		Assert.Equal(0, GameSave.EnemyIndex);
		Assert.True(GameSave.IsOnProgress);
		Assert.Equal(1, GameSave.GetHeroLevel(0));
		Assert.Equal(0, GameSave.GetHeroLevel(5));
		Assert.Equal(-2, GameSave.GetHeroLevel(25));
		Assert.Equal(0, GameSave.GetHeroEvolveCount(5));
		Assert.Equal(0, GameSave.GetActiveSkillLevel(2));
		Assert.False(GameSave.VerifyPassiveSkill(5, 1));
		Assert.Equal(1f, GameSave.FairyDPSMultiplier);

		Assert.Equal(300, GameSave.Relics);
		Assert.Equal(85, GameSave.HighestRound);
		Assert.Equal(77, GameSave.HeroLevelUpTimes);
		Assert.Equal(4, GameSave.GetArtifactLevel(11));
		Assert.Equal(2, GameSave.GetWeaponLevel(5));
		Assert.Equal(1, GameSave.GetPurchaseRecord(26));
		Assert.Equal(2f, GameSave.StoreRelicsPermanentMultiplier);
		Assert.Equal(120, GameSave.CachedRelics);
		Assert.Equal(1, GameSave.PrestigeTimes);
		Assert.True(GameSave.IsTimeTravelling);
	}

	[Fact]
	public void ResetAllStartsTheSaveObjectsOverAndClearsEveryValue()
	{
		var wallet = new GameObject("wallet").AddComponent<Wallet>();
		GameSave.PrestigeTimes = 3;
		GameSave.SetArtifactLevel(2, 5);
		GameSave.IsNewGame = false;
		GameSave.Save();

		// ResetAll calls Reset on each live save object and empties SaveObjectList; after the
		// restart ToDictionary has no entries at all.
		GameSave.ResetAll();
		Assert.True(wallet.WasReset);
		Assert.Empty(GameSave.SaveObjectList);
		Restart();
		Assert.Equal(0, GameSave.PrestigeTimes);
		Assert.Equal(0, GameSave.GetArtifactLevel(2));
		Assert.True(GameSave.IsNewGame);
		Assert.Empty(GameSave.ToDictionary());
	}

	[Fact]
	public void TheWholeSaveGoesToADictionaryAndBack()
	{
		GameSave.PrestigeTimes = 4;
		GameSave.TotalRound = 250;
		GameSave.SetHeroLevel(7, 33);
		// Values come out as strings under upper-case keys, e.g. PrestigeTimes 4 becomes "4".
		Dictionary<string, string> cloud = GameSave.ToDictionary();
		// ParseController's account merge reads these two keys
		Assert.Equal("4", cloud["PRESTIGE_TIMES"]);
		Assert.Equal("250", cloud["TOTAL_ROUND"]);

		GameSave.ResetAll();
		GameSave.SetHeroLevel(9, 10);
		// ResetHeroLevelDict drops the hero 9 level set after ResetAll, so it reads 0 before the
		// dictionary is loaded back.
		GameSave.ResetHeroLevelDict();
		Assert.Equal(0, GameSave.GetHeroLevel(9));
		GameSave.FromDictionary(cloud);
		Restart();
		Assert.Equal(4, GameSave.PrestigeTimes);
		// The restored TOTAL_ROUND of 250 is checked through HighestRound after the restart.
		Assert.Equal(250, GameSave.HighestRound);
		Assert.Equal(33, GameSave.GetHeroLevel(7));
	}
}
