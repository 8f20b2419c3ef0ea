/*
 * Shows the salvage confirmation for one artifact together with its details, filled from the
 * parameters that ArtifactListPopup.ShowArtifactSalvage builds. InitPopup reads those parameters
 * and loads the icon sprite once for both image slots. It then fills the salvage block and the
 * detail block. The sell button runs the caller's confirm action and then closes the popup.
 */
using Evmevan;
using CalviNor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArtifactPopup : SimplePopup
{
	[SerializeField]
	protected Image artifactIcon;

	[SerializeField]
	protected TMPro.TextMeshProUGUI cost;

	[SerializeField]
	protected Text description;

	[SerializeField]
	protected Button sellButton;

	[SerializeField]
	protected ImageSetter buttonSetter;

	[SerializeField]
	[Header("Artifact Detail")]
	private Text artifactName;

	[SerializeField]
	private Image artifactFrame;

	[SerializeField]
	private TMPro.TextMeshProUGUI lv;

	[SerializeField]
	private Image artifactDetailIcon;

	[SerializeField]
	private Text mainEffect;

	[SerializeField]
	private Text sideEffect;

	[SerializeField]
	private Text story;

	private int id;

	private ArtifactData data;

	private Sprite icon;

    protected override void InitPopup()
	{
		base.InitPopup();
		// The casts throw if artifactData is missing or another type; id must be a boxed int.
		data = (ArtifactData)parameters["artifactData"];
		icon = ArtifactTableView.Sprites.GetSpriteByName(data.IconName);
		id = (int)parameters["id"];
		UpdateSalvageInfo();
		UpdateArtifactDetail();
        // Listeners are cleared first because the button persists across shows; without this, each
        // show would add another sell callback.
        sellButton.onClick.RemoveAllListeners();
        sellButton.onClick.AddListener(((ButtonFormat)parameters[PopupProperty.ConfirmButton]).ButtonAction.Invoke);
        sellButton.onClick.AddListener(Close);
	}

	private void UpdateSalvageInfo()
	{
		artifactIcon.sprite = icon;
		// Shows the price over the current premium balance.
		cost.text = parameters["cost"] + "/" + SystemExtensions.ToDecimalDisplay(DataCenter.Instance.PremiumCurrency);
        description.text = parameters[PopupProperty.Description].ToString();
		bool isEnoughGem = (bool)parameters["isEnoughGem"];
		// When gems are short, the button shows its deactive look.
		buttonSetter.SetStatus((!isEnoughGem) ? ButtonStatus.Deactive : ButtonStatus.Normal);
	}

	private void UpdateArtifactDetail()
	{
		artifactName.text = Language.Get(data.Name, "Artifact");
		artifactDetailIcon.sprite = icon;
		story.text = Language.Get(data.Story, "Artifact");
		ArtifactRarityData artifactRarityData = DataCenter.ArtifactRarityDic[data.Rarity];
		artifactFrame.sprite = ArtifactTableView.Sprites.GetSpriteByName(artifactRarityData.UIFrame);
        int artifactLevel = GameSave.GetArtifactLevel(data.Id);
		ArtifactEffect artifactEffect = DataCenter.Instance.ArtifactEffect.GetArtifactEffect(data.Id);
        lv.text = string.Format(Language.Get("txt_level", "Game") + ". <#1A89FF>{0}</color>", artifactLevel);
        // Percentage-format effects are scaled by 100 before rounding to 2 places, so 0.153
        // becomes 15.3 in the description.
        mainEffect.text = string.Format(Language.Get(data.Description, "Artifact"),
            (artifactEffect.MainEffect * ((data.VariableFormat.Equals("Percentage")) ? 100 : 1)).Round(2));
		sideEffect.text = string.Format("+{0} {1}", Language.Get("txt_all_damage", "Game"), artifactEffect.DamageEffect.ToPercentage());
	}
}
