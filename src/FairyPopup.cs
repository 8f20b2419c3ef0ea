/*
 * Fills a popup from its parameters dictionary in one of two modes chosen by the isReward flag.
 * The effect mode shows an icon, a name, a description, the video group and the close cross. The
 * reward mode shows the main image and a reward icon instead. The confirm button closes the popup
 * and then runs the supplied ButtonFormat action, and in reward mode the back key takes that same
 * path.
 */
using Evmevan;
using CalviNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FairyPopup : SimplePopup
{
	[SerializeField] protected GameObject videoGroup;
	[SerializeField] protected Image icon;
	[SerializeField] protected TextMeshProUGUI effectName;
	[SerializeField] protected TextMeshProUGUI title;
	[SerializeField] protected TextMeshProUGUI description;
	[SerializeField] protected Text aux_Description;
	[SerializeField] private Image mainImage;
	[SerializeField] protected Image rewardIcon;
	[SerializeField] protected TextMeshProUGUI buttonDescrption;
	[SerializeField] protected Button comfirmButton;
	[SerializeField] protected Button crossButton;

	protected bool isReward;

	protected override void InitPopup()
	{
		base.InitPopup();
		// A null title falls back to the localized default; every other key is read without a
		// check and must be present.
		title.text = parameters[PopupProperty.Title] == null
			? Language.Get("txt_fairy_popup_title", "Fairy")
			: parameters[PopupProperty.Title].ToString();
		isReward = (bool) parameters["isReward"];
		if (!isReward)
		{
			icon.sprite = (Sprite) parameters[PopupProperty.Image];
			effectName.text = parameters["Name"].ToString();
			description.text = parameters[PopupProperty.Description].ToString();
			aux_Description.text = string.Empty;
			description.fontSize = 20;
		}
		else
		{
			description.text = Language.Get("txt_reward_colon", "Game") + "\n" + parameters[PopupProperty.Description].ToString();
			aux_Description.text = Language.Get("txt_video_reward", "Game");
			rewardIcon.sprite = (Sprite) parameters[PopupProperty.Image];
			description.fontSize = 27;
		}

		videoGroup.SetActive(!isReward);
		mainImage.enabled = isReward;

		var confirm = (ButtonFormat) parameters[PopupProperty.ConfirmButton];
		// In effect mode the label gets a sprite tag prefix; the reward mode label is text only.
		buttonDescrption.text = (isReward ? string.Empty : "<sprite=3> ") + Language.Get(confirm.ButtonText, "Game");
		// The button is reused on every show, so old listeners are cleared first; Close is added
		// before the action, so it runs first.
		comfirmButton.onClick.RemoveAllListeners();
		comfirmButton.onClick.AddListener(Close);
		comfirmButton.onClick.AddListener(confirm.ButtonAction.Invoke);

		crossButton.gameObject.SetActive(!isReward);
	}

	public override void Close()
	{
		base.Close();
		if (SceneInstance<PopupManager>.Instance.OnPopupClosed != null)
		{
			SceneInstance<PopupManager>.Instance.OnPopupClosed(typeof(AchievementMenu).ToString());
		}
	}

	public override void BackAction()
	{
		// The cross is hidden in reward mode, so back acts like confirm and the supplied action
		// still runs.
		if (isReward)
			comfirmButton.onClick.Invoke();
		else
			Close();
	}
}
