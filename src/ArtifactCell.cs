/*
 * Fills one owned artifact's row of the artifacts menu. UpdateInformations finds the artifact for
 * the row and shows its name, level and effects. It must run first, since the other methods use
 * the data it stores. UpdateProgressiveInformations sets the price text and the button;
 * OnUpgradeClicked asks ActionController for the upgrade.
 */
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An owned artifact in the artifacts menu, in purchase order after the purchase row: its icon,
/// name, level and effect, and the button that upgrades it for relics (free while
/// ArtifactTableView.IsFreeUpgrade) until its maximum level.
/// </summary>
public class ArtifactCell : GameTableViewCell
{
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Text artifactName;
    [SerializeField]
    protected TextMeshProUGUI level;
    [SerializeField]
    protected Text effect;
    [SerializeField]
    protected TextMeshProUGUI price;
    [SerializeField]
    protected Button upgradeButton;

    protected ArtifactData data;

    public override void UpdateInformations()
    {
        // With ArtifactTableView.CustomCellCount at 1, row 1 shows ArtifactsList[0], the first
        // artifact bought.
        data = DataCenter.ArtifactDataDic[DataCenter.Instance.ArtifactsList[RowNumber - ArtifactTableView.CustomCellCount]];
        icon.sprite = ArtifactTableView.Sprites.GetSpriteByName(data.IconName);
        artifactName.text = Language.Get(data.Name, "Artifact");
        level.text = Language.Get("txt_level", "Game") + " " + GameSave.GetArtifactLevel(data.Id);
        ArtifactEffect artifactEffect = DataCenter.Instance.ArtifactEffect.GetArtifactEffect(data.Id);
        // Percentage effects are multiplied by 100 before formatting, so a MainEffect of 0.15
        // fills the description with 15.
        effect.text = string.Format(Language.Get(data.Description, "Artifact"), (artifactEffect.MainEffect * (data.VariableFormat.Equals("Percentage") ? 100 : 1)).Round(2))
            + "\n" + Language.Get("txt_plus_all_damage", "Game") + " " + artifactEffect.DamageEffect.ToPercentage();
    }

    public override void UpdateProgressiveInformations()
    {
        long cost;
        // A free upgrade makes the button usable even when the relics fall short.
        bool canBuy = DataCenter.Instance.CheckArtifactUpgradePrice(data.Id, out cost) || ArtifactTableView.IsFreeUpgrade;
        bool isMax = GameSave.GetArtifactLevel(data.Id) >= data.MaxLv;
        // The maximum label takes precedence over a free upgrade's "0", which takes precedence
        // over the cost.
        price.text = isMax ? Language.Get("txt_max", "Game") : ArtifactTableView.IsFreeUpgrade ? "0" : cost.ToDecimalDisplay();
        upgradeButton.interactable = canBuy && !isMax;
    }

    public void OnUpgradeClicked()
    {
        if (GameSave.GetArtifactLevel(data.Id) < data.MaxLv)
        {
            SceneInstance<ActionController>.Instance.UpgradeArtifact(data.Id, ArtifactTableView.IsFreeUpgrade);
        }
    }
}
