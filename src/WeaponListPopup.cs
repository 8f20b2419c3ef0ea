/*
 * Extends the hero popup with a weapon page that is filled only when the "WeaponPage" parameter is
 * true. After the base setup, the page takes its summary texts from string parameters. Icons are
 * created once from DataCenter.WeaponDataDic and kept in weaponIcons across later InitPopup calls.
 * On every init each icon re-reads its level and lock, and the first icon's ShowWeaponDetail runs.
 * RefreshWeaponDetail stores the chosen id, moves the selection mark and fills the detail from
 * DataCenter and GameSave.
 */
using System.Collections.Generic;
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hero detail popup with its weapon page (WeaponListHandler.ShowWeaponListPopup opens it with
/// "WeaponPage" true): the collection progress and bonus, an icon per weapon with its level, and
/// the detail of the weapon chosen in the list. Without the weapon page it is the plain hero popup.
/// </summary>
public class WeaponListPopup : HeroPopup
{
    [SerializeField] protected GameObject weaponPage;
    [SerializeField] protected TextMeshProUGUI setProgressText;
    [SerializeField] protected TextMeshProUGUI upgradeInfoText;
    [SerializeField] protected TextMeshProUGUI upgradeDescriptionText;
    [SerializeField] protected Transform weaponIconContainer;
    [SerializeField] protected WeaponListIcon weaponIconPrefab;
    [SerializeField] protected TextMeshProUGUI weaponNameText;
    [SerializeField] protected TextMeshProUGUI weaponLevelText;
    [SerializeField] protected TextMeshProUGUI weaponDescriptionText;
    [SerializeField] protected Image weaponDetailIcon;

    protected List<WeaponListIcon> weaponIcons = new List<WeaponListIcon>();

    public int SelectedWeaponId { get; private set; }

    protected override void InitPopup()
    {
        base.InitPopup();
        // A missing or non-bool "WeaponPage" value counts as false, so the plain hero popup shows
        // without a cast error.
        bool isWeaponPage = parameters["WeaponPage"] is bool && (bool)parameters["WeaponPage"];
        weaponPage.SetActive(isWeaponPage);
        if (!isWeaponPage)
        {
            return;
        }
        setProgressText.text = (string)parameters["setProgress"];
        upgradeInfoText.text = (string)parameters["upgradeInfo"];
        upgradeDescriptionText.text = (string)parameters["upgradeDescription"];

        // Hiding the template keeps it out of the list; each clone is switched on below.
        weaponIconPrefab.gameObject.SetActive(false);
        // Icons are built only on the first weapon-page init, and later inits reuse the same
        // objects.
        if (weaponIcons.Count == 0)
        {
            SpriteReference sprites = Resources.Load<SpriteReference>("ImageDic/WeaponImages");
            foreach (WeaponData data in DataCenter.WeaponDataDic.Values)
            {
                WeaponListIcon icon = Instantiate(weaponIconPrefab, weaponIconContainer, false);
                icon.gameObject.name = "Weapon" + data.Id;
                icon.gameObject.SetActive(true);
                icon.Init(this);
                icon.Id = data.Id;
                icon.Type = "weapon";
                icon.SetIconImage(sprites.GetSpriteByName(WeaponListHandler.weaponKey + data.Icon));
                weaponIcons.Add(icon);
            }
        }
        // Level and lock are read again on every init, reused icons included.
        foreach (WeaponListIcon icon in weaponIcons)
        {
            icon.SetLevelText();
            icon.SetLock();
        }
        if (weaponIcons.Count > 0)
        {
            // The first icon follows WeaponDataDic's enumeration order.
            weaponIcons[0].ShowWeaponDetail();
        }
    }

    /// <summary>
    /// Shows the weapon's detail and marks its icon as the chosen one.
    /// </summary>
    public void RefreshWeaponDetail(int weaponId)
    {
        SelectedWeaponId = weaponId;
        foreach (WeaponListIcon icon in weaponIcons)
        {
            // Only the icon with a matching Id is marked; an unknown id leaves none marked.
            icon.ShowSelectedImage(icon.Id == weaponId);
        }
        WeaponData data = DataCenter.WeaponDataDic[weaponId];
        weaponNameText.text = Language.Get(data.WeaponName, "Game");
        weaponLevelText.text = Language.Get("txt_level", "Game") + " " + GameSave.GetWeaponLevel(weaponId);
        // The modifier is a fraction shown as a percentage number: 0.125 becomes 12.5 and prints
        // "12.5" with "0.##".
        weaponDescriptionText.text = string.Format(Language.Get(data.Description, "Game"), (GameSave.GetWeaponModifier(weaponId) * 100f).ToString("0.##"));
        weaponDetailIcon.sprite = Resources.Load<SpriteReference>("ImageDic/WeaponImages").GetSpriteByName(WeaponListHandler.weaponKey + data.Icon);
    }
}
