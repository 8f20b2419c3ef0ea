/*
 * Shows the daily reward: the current day's icon, a localized description of what it grants, and
 * two collect buttons, one plain and one that plays a video ad and then claims double. Reward
 * index, readiness and claiming all come from the scene's DailyRewardHandler, and its availability
 * event is handled while the popup is enabled. UpdateInformations rebuilds the description from
 * DataCenter.DailyRewardDataDic and ends with UpdateCollectButton, so each refresh also resyncs
 * both buttons with readiness. A successful claim plays the icon transition and floats the last
 * description text, then refreshes again.
 */
using Evmevan;
using DG.Tweening;
using CalviNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class DailyRewardPopup : SimplePopup
{
	[SerializeField] private DailyRewardCellGroup cellGroup;
	[SerializeField] private Button collectButton;
	[SerializeField] private Button collectDoubleButton;
	[SerializeField] private TextMeshProUGUI todayRewardDesc;
	[SerializeField] private FloatInEffect effect;
	[SerializeField] private Image todayRewardIcon;
	[SerializeField] private ZoomFadeTransition todayRewardIconTransition;

	/// <summary>
	/// Index shown by the last UpdateInformations; -1 until the first refresh, so it differs from
	/// any valid index.
	/// </summary>
	private int currentReward = -1;
	/// <summary>
	/// Set by an availability event and cleared by a successful claim; while false, the next event
	/// refreshes even if the index has not changed.
	/// </summary>
	private bool isRewardAvaliable;
	/// <summary>
	/// Kept between refreshes so the claim methods can float the text of the reward just claimed,
	/// since they call Play before UpdateInformations overwrites it.
	/// </summary>
	private string currentRewardDes = string.Empty;

	#region PopupBase
	protected void OnEnable()
	{
		// The handler can be absent from the scene, so the refresh and the subscription are skipped
		// and this popup then never hears of a new reward.
		if (SceneInstance<DailyRewardHandler>.Instance != null)
		{
			UpdateInformations();
			UpdateRewardImage();
			SceneInstance<DailyRewardHandler>.Instance.OnDailyRewardAvaliable += OnDailyRewardAvaliable;
		}

		// Ad availability is checked only on enable, with a reward ready; UpdateCollectButton later
		// overrides it with reward readiness alone.
		var isAvaliable = SSAgent.Instance.isVideoAdsAvailable() && SceneInstance<DailyRewardHandler>.Instance != null
			&& SceneInstance<DailyRewardHandler>.Instance.IsDailyRewardReady;
		collectDoubleButton.GetComponent<ImageSetter>().SetUIActive(isAvaliable);
		collectDoubleButton.interactable = isAvaliable;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (SceneInstance<DailyRewardHandler>.Instance != null)
			SceneInstance<DailyRewardHandler>.Instance.OnDailyRewardAvaliable -= OnDailyRewardAvaliable;
	}

	protected void OnDailyRewardAvaliable()
	{
		UpdateCollectButton();
		// Refreshes only when the index moved or no ready reward had been seen yet, so repeated
		// events for the same reward only resync the buttons.
		if (currentReward != SceneInstance<DailyRewardHandler>.Instance.GetCurrentDailyRewardIndex() || !isRewardAvaliable)
		{
			isRewardAvaliable = true;
			UpdateInformations();
			UpdateRewardImage();
		}
	}
	#endregion

	protected void UpdateRewardImage()
	{
		// Sprite names are one-based while the handler's index is zero-based: index 0 loads
		// icon_day_1.
		todayRewardIcon.sprite = DailyRewardHandler.Sprites.GetSpriteByName($"icon_day_{SceneInstance<DailyRewardHandler>.Instance.GetCurrentDailyRewardIndex() + 1}");
	}

	public void UpdateInformations()
	{
		cellGroup.UpdateCells();
		currentReward = SceneInstance<DailyRewardHandler>.Instance.GetCurrentDailyRewardIndex();
		DailyRewardData curData;
		// An index missing from the table leaves the description, active frame and buttons as they
		// were; only the cells and currentReward have been updated.
		if (!DataCenter.DailyRewardDataDic.TryGetValue(currentReward, out curData)) return;

		var data = DataCenter.DailyRewardDataDic[currentReward];

		if (curData.VariableFormat == "Percentage")
		{
			// Percentage values are stored as fractions: a value of 0.25 gives 25 and is shown as
			// 25%.
			currentRewardDes = string.Format(Language.Get(curData.Desc, "Game"), (data.Value[0] * 100) + "%");
		}
		else if (curData.DailyRewardEffect == DailyRewardEffectType.Gold)
		{
			// Gold rewards scale with the current stage's monster gold: a factor of 2 with a stage
			// total of 500 formats the display of 1000.
			currentRewardDes =
				string.Format(Language.Get(curData.Desc, "Game"), (data.Value[0] * DataCenter.Instance.CurrentStage.TotalStageMonsterGold).ToDecimalDisplay());
		}
		else if (curData.DailyRewardEffect == DailyRewardEffectType.Bundle)
		{
			// Bundle entries use four values: Value[0] as is, Value[1] scaled by the prestige
			// bonus, Value[2] as is and Value[3] scaled by stage gold; parts two to four each get
			// a leading " + ".
			float prestigePointBonus = data.Value[1] * DataCenter.Instance.GetPrestigeBonus(false);
			double gold = data.Value[3] * DataCenter.Instance.CurrentStage.TotalStageMonsterGold;
			currentRewardDes = string.Format(Language.Get(curData.Desc, "Game"), data.Value[0], " + " + prestigePointBonus,
				" + " + data.Value[2], " + " + gold.ToDecimalDisplay());
		}
		else
		{
			currentRewardDes = string.Format(Language.Get(curData.Desc, "Game"), DataCenter.DailyRewardDataDic[currentReward].Value[0]);
		}
		
		todayRewardDesc.text = currentRewardDes;
		cellGroup.SetActiveFrame(currentReward);

		UpdateCollectButton();
	}

	public void RewardImageTransition()
	{
	}

	/// <summary>
	/// Called from UpdateInformations and from every availability event, so both buttons track
	/// handler readiness after the popup opens.
	/// </summary>
	protected void UpdateCollectButton()
	{
		var isAvaliable = SceneInstance<DailyRewardHandler>.Instance.IsDailyRewardReady;

		collectButton.GetComponent<ImageSetter>().SetUIActive(isAvaliable);
		collectButton.interactable = isAvaliable;

		collectDoubleButton.GetComponent<ImageSetter>().SetUIActive(isAvaliable);
		collectDoubleButton.interactable = isAvaliable;
	}

	public void ClaimDailyReward()
	{
		// The icon passed to the transition is read after the claim, so it uses whatever index the
		// handler reports once the claim is done.
		var claimed = SceneInstance<DailyRewardHandler>.Instance.ClaimDailyReward();

		if (claimed)
		{
			isRewardAvaliable = false;
			todayRewardIconTransition.PlayTransition(
				DailyRewardHandler.Sprites.GetSpriteByName($"icon_day_{SceneInstance<DailyRewardHandler>.Instance.GetCurrentDailyRewardIndex() + 1}"));

			// The floating text starts at the plain collect button and rises one unit, whichever
			// button was used.
			effect.transform.position = collectButton.transform.position;
			if (!effect.gameObject.activeSelf)
			{
				effect.gameObject.SetActive(true);
			}
			effect.Play(currentRewardDes, collectButton.transform.position, collectButton.transform.position + new Vector3(0, 1), 16);
			UpdateInformations();
		}
	}
	
	private void ClaimDoubleDailyReward()
	{
		// Passes 2 to the handler; the remaining steps match ClaimDailyReward.
		var claimed = SceneInstance<DailyRewardHandler>.Instance.ClaimDailyReward(2);

		if (claimed)
		{
			isRewardAvaliable = false;
			todayRewardIconTransition.PlayTransition(
				DailyRewardHandler.Sprites.GetSpriteByName($"icon_day_{SceneInstance<DailyRewardHandler>.Instance.GetCurrentDailyRewardIndex() + 1}"));

			effect.transform.position = collectButton.transform.position;
			if (!effect.gameObject.activeSelf)
			{
				effect.gameObject.SetActive(true);
			}
			effect.Play(currentRewardDes, collectButton.transform.position, collectButton.transform.position + new Vector3(0, 1), 16);
			UpdateInformations();
		}
	}

	public void ShowVideo()
	{
		// Manual session handling is switched on here and off in OnRewardVideo; the design event
		// is logged when the ad is requested, not when it ends.
		GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);
		SSAgent.Instance.showVideoAds(null, OnRewardVideo);
		GameAnalyticsManager.Instance.LogDesignEvent("Ads:DailyReward:Watched");
	}

	private void OnRewardVideo(bool _success)
	{
		GameAnalyticsManager.Instance.SetEnableManualSessionHandling(false);
		// A failed video still claims the single reward.
		if (_success)
		{
			ClaimDoubleDailyReward();
		}
		else
		{
			ClaimDailyReward();
		}
	}
	
	public override void Close()
	{
		base.Close();
		// Listeners on the popup manager receive this class's name after the base close.
		if (SceneInstance<PopupManager>.Instance.OnPopupClosed != null)
		{
			SceneInstance<PopupManager>.Instance.OnPopupClosed(typeof(DailyRewardPopup).ToString());
		}
	}
}
