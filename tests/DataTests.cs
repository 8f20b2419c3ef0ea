/*
 * Checks the GameSetting tables as DataCenter loads them: ids named by constants in code exist in
 * their tables, tables refer only to existing entries, and the weighted draw, price formulas and
 * language lookups give the expected values. Constants reflects over a type's public int
 * constants, so new ids are covered without editing the tests. The language tests switch the
 * current language and build a Localization component directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalviNor;
using Evmevan;
using UnityEngine;
using Xunit;

/// <summary>The GameSetting tables, the ids the code names, and the language texts.</summary>
public class DataTests : GameTest
{
	/// <summary>
	/// Only literal public static int fields count, optionally filtered by a name prefix.
	/// GetRawConstantValue reads the compiled value without needing an instance.
	/// </summary>
	static IEnumerable<int> Constants(System.Type type, string prefix = "")
	{
		return type.GetFields(BindingFlags.Public | BindingFlags.Static)
			.Where(f => f.IsLiteral && f.FieldType == typeof(int) && f.Name.StartsWith(prefix)).Select(f => (int)f.GetRawConstantValue());
	}

	[Fact]
	public void TablesLoadWithTheIdsTheCodeNames()
	{
		// Hero ids run from 0 through MaxHeroCount inclusive with no gap, and the last id is
		// Nakoruru's.
		for (int i = 0; i <= GameSetting.MaxHeroCount; i++)
			Assert.Equal(i, DataCenter.HeroDataDic[i].Id);
		Assert.Equal(HeroData.NakoruruHeroId, GameSetting.MaxHeroCount);
		Assert.Equal("E25", DataCenter.EnemyDataDic[25].PrefabName);
		Assert.Equal(11, DataCenter.ArtifactDataDic[11].Id);
		// Only ShopItemData constants starting with Id_ are taken as shop ids.
		Assert.All(Constants(typeof(ShopItemData), "Id_"), id => Assert.Equal(id, DataCenter.ShopItemDic[id].Id));
		Assert.All(Constants(typeof(ActiveSkillData)), id => Assert.Equal(id, DataCenter.ActiveSkillDataDic[id].Id));
		Assert.All(Constants(typeof(FairyEffectData)), id => Assert.Equal(id, DataCenter.FairyDataDic[id].Id));
		Assert.All(DataCenter.FairyDataDic.Values, f => Assert.Contains(f.Price, new[] { "Free", "Video" }));
		// Weapon keys must be exactly 1 to 20 and daily reward keys 0 to 6. The single Bundle
		// reward carries at least four values.
		Assert.Equal(Enumerable.Range(1, 20), DataCenter.WeaponDataDic.Keys.OrderBy(k => k));
		Assert.Equal(Enumerable.Range(0, 7), DataCenter.DailyRewardDataDic.Keys.OrderBy(k => k));
		Assert.True(DataCenter.DailyRewardDataDic.Values.Single(d => d.DailyRewardEffect == DailyRewardEffectType.Bundle).Value.Length >= 4);
	}

	[Fact]
	public void TablesReferToEachOther()
	{
		foreach (StageData stage in DataCenter.StageList)
		{
			// Every stage has five bosses, every boss and pool enemy exists in the enemy table,
			// and every stage uses the Thunder shape.
			Assert.Equal(5, stage.BossIds.Count);
			Assert.All(stage.BossIds.Concat(stage.MonsterPool), id => Assert.True(DataCenter.EnemyDataDic.ContainsKey(id)));
			Assert.Equal(GestureShape.Thunder, stage.ShapePattern);
		}
		Assert.Contains(DataCenter.PatternMapDic[4], s => s.ShapePattern == GestureShape.Thunder);
		Assert.True(DataCenter.PatternDataMapDic.ContainsKey(GestureShape.Thunder));
		foreach (var bundle in DataCenter.BundleVsShopItemDic)
			Assert.Contains(DataCenter.ShopItemDic[bundle.Value], DataCenter.BundleDic);
		Assert.All(DataCenter.HeroDataDic[0].SkinData, index => Assert.True(DataCenter.SkinDic.ContainsKey(index)));
		Assert.All(DataCenter.HeroDataDic.Values.SelectMany(h => h.Skills), id => Assert.True(DataCenter.PassiveSkillTypeDataDic.ContainsKey(id)));
		Assert.All(DataCenter.CustomizationContentDic, c => Assert.Equal(c.Key, c.Value.Mark));
		Assert.True(DataCenter.CustomizationContentHelperDic[0].ContainsKey("weapon"));
		// Task 1's steps keep table order, 3 then 2, rather than being sorted by id.
		Assert.Equal(new[] { 3, 2 }, DataCenter.TaskDic[1].StepList.Select(s => s.Id));
	}

	[Fact]
	public void WeightedDrawFollowsTheTableWeights()
	{
		List<ProbabilitySet> fairies = DataCenter.FairyDataDic.Values.Cast<ProbabilitySet>().ToList();
		float total = fairies.Sum(f => f.Probability);
		var counts = new Dictionary<int, int>();
		// Draws use the 4000 seeds 0 to 3999. RelicsRain must never come up, and CoinRain's share
		// must lie within 0.03 of its weight of 15 over the summed weight; with a total of 100
		// that is 0.12 to 0.18.
		for (int seed = 0; seed < 4000; seed++)
		{
			int id = Calculation.GetRandomIdInSet(fairies, seed);
			counts[id] = counts.TryGetValue(id, out int n) ? n + 1 : 1;
		}
		Assert.False(counts.ContainsKey(FairyEffectData.RelicsRainId));
		Assert.InRange(counts[FairyEffectData.CoinRainId] / 4000f, 15 / total - 0.03f, 15 / total + 0.03f);
		// The same seed must give the same id, and an empty set gives 0.
		Assert.Equal(Calculation.GetRandomIdInSet(fairies, 7), Calculation.GetRandomIdInSet(fairies, 7));
		Assert.Equal(0, Calculation.GetRandomIdInSet(new List<ProbabilitySet>(), 7));
	}

	[Fact]
	public void PricesRiseByLevel()
	{
		ArtifactData artifact = DataCenter.ArtifactDataDic[11];
		// For artifact 11, the price at level 1 is 3 and at level 4 is 18. The return value for
		// arguments 3 and 2 is 5 + 3 + 7 = 15.
		Assert.Equal(3L, GameSetting.GetArtifactUpgradePrice(1, artifact.CostCoX, artifact.CostCoY));
		Assert.Equal(18L, GameSetting.GetArtifactUpgradePrice(4, artifact.CostCoX, artifact.CostCoY));
		Assert.Equal(5L + 3L + 7L, GameSetting.GetArtifactReturnValue(3, 2, artifact.CostCoX, artifact.CostCoY));
		var center = new DataCenter();
		Assert.Equal(50, center.GetStorePrice(ShopItemData.Id_DPS_Leaderboard));
		// Two earlier Battlecry purchases raise the leaderboard item's price from 50 to 113, while
		// AutoTap stays at 50.
		GameSave.StoreBattlecryPurchasedCount = 2;
		Assert.Equal(113, center.GetStorePrice(ShopItemData.Id_DPS_Leaderboard));
		Assert.Equal(50, center.GetStorePrice(ShopItemData.Id_AutoTap));
	}

	[Fact]
	public void KeysGiveTheCurrentLanguagesText()
	{
		Language.SwitchLanguage(LanguageCode.ENGLISH);
		Assert.Equal("MAX", Language.Get("txt_max", "Game"));
		Assert.Equal("Level Up +5 DPS", string.Format(Language.Get("txt_level_up_dps", "Game"), 5));
		Assert.Equal("Nakoruru", Language.Get(DataCenter.HeroDataDic[HeroData.NakoruruHeroId].Name, "Game"));
		Assert.Equal("Nakoruru", Language.Find("txt_master_21"));
		// An unknown key comes back unchanged. The checks below therefore treat text equal to its
		// key as a missing translation.
		Assert.Equal("txt_no_such_key", Language.Get("txt_no_such_key", "Game"));
		Assert.All(DataCenter.ArtifactDataDic.Values, a => Assert.NotEqual(a.Name, Language.Get(a.Name, "Artifact")));
		var keys = DataCenter.HeroDataDic.Values.SelectMany(h => h.SkillName.Append(h.Name).Append(h.Description))
			.Concat(DataCenter.FairyDataDic.Values.SelectMany(f => new[] { f.Name, f.Description }))
			.Concat(DataCenter.ShopItemDic.Values.SelectMany(i => new[] { i.Name, i.Description }))
			.Concat(DataCenter.ActiveSkillDataDic.Values.SelectMany(a => new[] { a.Name, a.Description }))
			.Concat(DataCenter.PassiveSkillTypeDataDic.Values.Select(p => p.Description))
			.Concat(DataCenter.DailyRewardDataDic.Values.SelectMany(d => new[] { d.Desc, d.ShortDesc }));
		Assert.All(keys, key => Assert.NotEqual(key, Language.Find(key)));
		// English is an available system language here, and French is not.
		Assert.True(Language.IsLanguageAvailable(SystemLanguage.English));
		Assert.False(Language.IsLanguageAvailable(SystemLanguage.French));
	}

	[Fact]
	public void SwitchingLanguageIsSavedAndFallsBackToEnglish()
	{
		var go = new GameObject("Localization");
		// The object stays inactive while LanguageNames is filled, so the component wakes with the
		// list already in place.
		go.SetActive(false);
		var localization = go.AddComponent<Localization>();
		localization.LanguageNames = new List<LanguageName>
		{
			new LanguageName { language = "English", code = LanguageCode.ENGLISH },
			new LanguageName { language = "French", code = LanguageCode.FRENCH },
		};
		go.SetActive(true);
		int updates = 0;
		Localization.LocalizeUpdate += () => updates++;

		// Setting the language fires LocalizeUpdate once and stores the name in PlayerPrefs and
		// GameSave. The French lookup of txt_max still gives "MAX".
		Localization.language = "French";
		Assert.Equal(LanguageCode.FRENCH, Language.CurrentLanguage());
		Assert.Equal("French", PlayerPrefs.GetString("Language"));
		Assert.Equal("French", GameSave.GameLanguage);
		Assert.Equal(1, updates);
		Assert.Equal("MAX", Language.Get("txt_max", "Game"));

		// A name not in LanguageNames falls back to English, and the fallback is what gets saved.
		Localization.language = "Klingon";
		Assert.Equal(LanguageCode.ENGLISH, Language.CurrentLanguage());
		Assert.Equal("English", PlayerPrefs.GetString("Language"));
	}

	[Fact]
	public void TheNextScenesLocalizationLeavesTheLoadedTextsInPlace()
	{
		Load("InitScene");
		// Set installs the English texts directly. The lookup one frame after the second load must
		// still find them.
		Localization.Set("English", new Dictionary<string, string> { { "txt_greeting", "Hello" } });
		// InitScene again (as after a reset): its own Localization is a duplicate, removed as it wakes.
		Load("InitScene");
		PlayerLoop.Run(1);
		Assert.Equal("Hello", Localization.Get("txt_greeting"));
	}
}
