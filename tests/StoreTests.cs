using System;
using System.Linq;
using CalviNor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The store, the offers, the skins and the costumes, played in the battle with the player's commands.</summary>
public class StoreTests : GameTest
{
	static void Strengthen()
	{
		Run("call ActionController.GainMainCurrency 1000000000000");
		PlayerLoop.Run(0.3f);
		Run("call ActionController.UpgradeMainHero 100");
	}

	static ShopCell Row(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<ShopCell>().Single(c => Commands.Show(c).Contains("title: " + name));
	}

	[Fact]
	public void GemItemsApplyTheirEffectsAndTooFewGemsOpenThePacksThatCoverTheShortfall()
	{
		DataCenter data = StartBattle();
		Run("call ActionController.GainPremiumCurrency 250");
		Run("call MenuController.SwitchMenu 3");
		PlayerLoop.Run(0.5f);
		double gold = data.MainCurrency;
		Row("Coin Rain").OnClick();
		Row("Guardian Shield").OnClick();
		Row("Auto Tap").OnClick();
		Row("Battlecry").OnClick();
		PlayerLoop.Run(6f);
		Assert.Equal(250 - 20 - 80 - 50 - 50, data.PremiumCurrency);
		Assert.True(data.MainCurrency > gold);
		Assert.True(GameSave.IsGuardianShield);
		Assert.True(InputHandler.IsAutoTap);
		Assert.Equal(1.1f, GameSave.StoreDPSMultiplier, 3);
		Assert.Equal(4, new[] { 2, 7, 3, 8 }.Count(id => GameSave.GetPurchaseRecord(id) == 1));
		// The next Battlecry costs more: its row shows and checks that price, which 50 gems do not reach.
		ShopCell battlecry = Row("Battlecry");
		Assert.Contains("price: <sprite=1> 75", Commands.Show(battlecry));
		Assert.False(Field<Button>(battlecry, "purchaseButton").interactable);
		Row("Auto Tap").OnClick();
		// The shop menu's other page lists the gem packs; the switch to the effects brings the items back.
		Run("call MenuSwitcher.Switch 1");
		PlayerLoop.Run(0.5f);
		Assert.Contains("ShopIAP/tableViewScript/IAPCell(Clone)/title: Gem Pack 1", Run("show ShopTableView"));
		Assert.Contains("IAPCell(Clone)/description: 100 Gems", Run("show ShopTableView"));
		// A pack whose text gives a bonus after '+' shows it under its row, on the row that showed the plain pack.
		ShopItemData pack = DataCenter.ShopItemDic[40];
		string text = pack.Description;
		try
		{
			pack.Description = "{0} Gems+50 Bonus";
			Run("call ShopTableView.UpdateInformations");
			IAPCell row = UnityEngine.Object.FindObjectsOfType<IAPCell>().Single(c => Commands.Show(c).Contains("title: Gem Pack 1"));
			Assert.True(Field<GameObject>(row, "bottomTitleGO").activeSelf);
			Assert.Equal("+50 Bonus", Field<Text>(row, "bottomTitleText").text);
		}
		finally { pack.Description = text; }
		// The switcher tells the listeners the inspector gives its callback.
		int switchedTo = -1;
		Field<MenuCallback>(Commands.Live("MenuSwitcher"), "callback").AddListener(i => switchedTo = i);
		Run("call MenuController.SwitchToShopEffect");
		PlayerLoop.Run(0.5f);
		Assert.Contains("ShopEffect/tableViewScript/ShopCell(Clone)/title: Coin Rain", Run("show ShopTableView"));
		Assert.Equal(0, switchedTo);

		// No gems left for a wounded hero's revive: the store opens on the packs that cover it.
		Strengthen();
		Run("call ActionController.UpgradeHero 1 1");
		Run("call ActionController.KillRandomHero");
		PlayerLoop.Run(0.5f);
		Assert.Contains("Recover Now", Run("show RevivePopup"));
		Run("call RevivePopup.OnClick");
		PlayerLoop.Run(0.5f);
		string store = Run("show StorePopup");
		Assert.Contains("premiumCurrency: 0", store);
		Assert.Contains("StorePopupCell/name: 100 Gems", store);
		Assert.Contains("StorePopupCell/name: 15000 Gems", store);
		Assert.Equal(0f, PluginWrapper.Instance.InsufficientGemCount);
	}

	[Fact]
	public void AGemPackGoesToTheUnpaidBillingAndGrantsNothing()
	{
		DataCenter data = StartBattle();
		PopupManager.Instance.ShowGemShopPopup();
		PlayerLoop.Run(0.5f);
		Run("call StorePopupCell#2.OnClick");
		Assert.False(IAPController.Instance.IsInitialized);
		Assert.Equal("LoadingPopup(Clone)", PopupManager.Instance.ActivePopup.name);
		PlayerLoop.Run(21f);
		Assert.IsType<StorePopup>(PopupManager.Instance.ActivePopup);
		Assert.Equal(0, data.PremiumCurrency);
		Assert.Equal(0, GameSave.GetPurchaseRecord(ShopItemData.Id_GemPack3));
	}

	[Fact]
	public void ATimedBundleShowsItsButtonPopupAndCardsUntilItsTimeRunsOut()
	{
		GameSave.TotalRound = 3;
		StartBattle();
		// The offer starts 5 s after its round is reached; the fairy brings its button in.
		PlayerLoop.Run(16f);
		BundleFloatingButton button = UnityEngine.Object.FindObjectsOfType<BundleFloatingButton>().Single(b => b.BundleId == 24);
		Assert.Contains("countdown: 23:59:", Commands.Show(button));
		button.OnClick();
		PlayerLoop.Run(1.2f);
		string popup = Run("show BundlePopup");
		Assert.Contains("name: Dps Bundle", popup);
		Assert.Contains("savePercentage: -50%", popup);
		Assert.Contains("timer/countdownText: 0d 23:59:", popup);
		Assert.Contains("BundleCard(Clone)/description: 300 Gems", popup);
		Assert.Contains("BundleCard(Clone)/description: x2 DPS", popup);
		Run("call BundlePopup.OnRejectButtonClicked");
		PlayerLoop.Run(0.5f);

		// The Odin bundle has no floating button, so turning it down asks again.
		Run("call ActionController.PrestigeBundlePopup");
		PlayerLoop.Run(0.5f);
		Run("call BundlePopup.Close");
		PlayerLoop.Run(0.5f);
		Assert.Contains("rejectButtonText: I don't need you", Run("show RejectBundlePopup"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<BundleFloatingButton>());

		Assert.True(BundleController.Instance.BundleInCountdown.ContainsKey(24));
		GameSave.SetBundleTime(24, InGameTimer.RealTime.AddSeconds(2).ToString());
		PlayerLoop.Run(4f);
		Assert.False(BundleController.Instance.BundleInCountdown.ContainsKey(24));
		Assert.DoesNotContain("countdown:", Commands.Show(button));

		// "Help me!" buys the Odin bundle, which the unpaid billing refuses; "I don't need you" travels in time.
		Run("call RejectBundlePopup.OnConfirmButtonClicked");
		Assert.Equal("LoadingPopup(Clone)", PopupManager.Instance.ActivePopup.name);
		PlayerLoop.Run(21f);
		Assert.Equal(0, GameSave.GetPurchaseRecord((int)BundleName.Odin));
		Run("call RejectBundlePopup.OnRejectButtonClicked");
		PlayerLoop.Run(8f);
		Assert.Equal(1, GameSave.PrestigeTimes);
	}

	[Fact]
	public void TheSkinOfferCountsDownAndAnOwnedSkinIsChosenInTheHeroPopup()
	{
		Parse.ParseServer.Config["SKIN_PROMOTION_END_DATE"] = DateTime.Now.AddDays(2).ToString("s");
		Parse.ParseServer.Save();
		GameSave.SetHeroSkinUnlock(0, 5);
		DataCenter data = StartBattle();
		PlayerLoop.Run(3f);
		Run("call MainUIController.ShowSkinIAPPopup 34");
		PlayerLoop.Run(0.5f);
		string offer = Run("show SkinIAPPopup");
		Assert.Contains("countdownText: 1d 23:59:", offer);
		Assert.Contains("BundleCard(Clone)/description: Costume", offer);
		Run("call SkinIAPPopup.Close");
		// A shop id with no offer opens expired and without cards.
		Run("call MainUIController.ShowSkinIAPPopup 999");
		PlayerLoop.Run(1.5f);
		offer = Run("show SkinIAPPopup");
		Assert.Contains("countdownText: 0d 00:00:00", offer);
		Assert.DoesNotContain("BundleCard", offer);
		Run("call SkinIAPPopup.Close");

		float critical = data.CriticalDamageModifier;
		Run("call MenuController.SwitchMenu 0");
		PlayerLoop.Run(0.5f);
		Run("call MainHeroCell.ShowHeroDetail");
		PlayerLoop.Run(0.5f);
		GameObject skin = GameObject.Find("Skin_5");
		skin.GetComponent<SkinCell>().CellButton.OnPointerClick(null);
		Run("call MainHeroPopup.Close");
		Assert.Equal(5, GameSave.GetHeroSkinIndex(0));
		Assert.Equal(critical * 1.5f, data.CriticalDamageModifier, 3);
	}

	[Fact]
	public void ACostumePartIsBoughtWithItsGemsPreviewedSavedAndItsBonusCountsAfterARestart()
	{
		DataCenter data = StartBattle();
		Strengthen();
		double tap = data.GetTapDamage();
		Run("call MenuController.SwitchMenu 0");
		PlayerLoop.Run(0.5f);
		Run("call CustomizationCell.OnClick");
		PlayerLoop.Run(0.5f);
		Assert.Contains("wp_01/effectText/textField: +10% TapDamage", Run("show CustomizationMenuController"));
		Run("call ActionController.GainPremiumCurrency 200");
		Run("call CustomizationPart#1.UnlockButtonClicked");
		PlayerLoop.Run(0.5f);
		Run("call CustomizationConfirmPopup.Confirm");
		Assert.Equal(0, data.PremiumCurrency);
		Assert.InRange(data.GetTapDamage(), tap * 1.1 - 1, tap * 1.1);

		Run("call CustomizationPart#1.Selected true");
		Assert.Equal("wp_01", GameSave.GetSelectedCustomization("weapon"));
		Run("call CustomizationHeroPopup.Close");
		GameSave.Save();
		PlayerLoop.Run(0.5f);
		Load("BattleScene");
		PlayerLoop.Run(1f);
		Assert.InRange(DataCenter.Instance.GetTapDamage(), tap * 1.1 - 1, tap * 1.1);
	}
}
