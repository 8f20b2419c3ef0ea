using Evmevan;
using CalviNor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The detail of an artifact not owned yet: name, picture in its rarity frame, story and the
/// effect it gives at level 1. The parameters must hold artifactData.
/// </summary>
public class ArtifactInfoPopup : SimplePopup
{
	[SerializeField]
	protected Text artifactName;

	[SerializeField]
	protected Image artifactIcon;

	[SerializeField]
	protected Image artifactFrame;

	[SerializeField]
	protected Text mainEffect;

	[SerializeField]
	protected Text story;

	protected override void InitPopup()
	{
		base.InitPopup();
		ArtifactData data = (ArtifactData)parameters["artifactData"];
		artifactName.text = Language.Get(data.Name, "Artifact");
		artifactIcon.sprite = ArtifactTableView.Sprites.GetSpriteByName(data.IconName);
		artifactFrame.sprite = ArtifactTableView.Sprites.GetSpriteByName(DataCenter.ArtifactRarityDic[data.Rarity].UIFrame);
		story.text = Language.Get(data.Story, "Artifact");
		mainEffect.text = string.Format(Language.Get(data.Description, "Artifact"),
			data.InitValue * (data.VariableFormat.Equals("Percentage") ? 100 : 1));
	}
}
