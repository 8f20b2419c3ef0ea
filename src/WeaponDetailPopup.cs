using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weapon's detail (WeaponListHandler.ShowWeaponDetail): its name, its hero, its level and
/// the damage bonus it gives that hero (the description's number; "damageModifier" is a percentage
/// text), with its icon.
/// </summary>
public class WeaponDetailPopup : SimplePopup
{
    [SerializeField]
    protected TextMeshProUGUI levelText;
    [SerializeField]
    protected TextMeshProUGUI heroNameText;
    [SerializeField]
    protected Image weaponIcon;

    protected override void InitPopup()
    {
        WeaponData data = DataCenter.WeaponDataDic[(int)parameters["id"]];
        parameters[PopupProperty.Title] = data.WeaponName;
        parameters[PopupProperty.Description] = string.Format(Language.Get(data.Description, "Game"), ((string)parameters["damageModifier"]).TrimEnd('%'));
        if (parameters[PopupProperty.CrossButton] == null)
        {
            parameters[PopupProperty.CrossButton] = new ButtonFormat();
        }
        base.InitPopup();
        levelText.text = Language.Get("txt_level", "Game") + " " + parameters["weaponLevel"];
        heroNameText.text = (string)parameters["heroName"];
        weaponIcon.sprite = Resources.Load<SpriteReference>("ImageDic/WeaponImages").GetSpriteByName(WeaponListHandler.weaponKey + parameters["iconId"]);
    }
}
