using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;

/// <summary>
/// Asks before a costume part is bought (CustomizationPart.UnlockButtonClicked): the part's name,
/// icon and bonus above the price question; confirm buys it.
/// </summary>
public class CustomizationConfirmPopup : SimplePopup
{
    [SerializeField]
    protected TextMeshProUGUI effectText;

    protected override void InitPopup()
    {
        CustomizationContentData data = (CustomizationContentData)parameters["data"];
        parameters[PopupProperty.Title] = data.Name;
        parameters[PopupProperty.Image] = CustomizationMenuController.Sprites.GetSpriteByName(data.Icon);
        base.InitPopup();
        effectText.text = string.Format(Language.Get(data.EffectDescription, "Game"), (data.EffectValue * 100f).Round(2));
    }
}
