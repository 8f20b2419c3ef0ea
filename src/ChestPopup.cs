/*
 * Fills the weapon-chest result popup. It sums the item amounts for the description and sets the
 * title and a default OK button before the base popup runs. It then picks the chest picture by
 * type and rebuilds one icon per item, dropping those from the previous opening.
 */
using System.Collections.Generic;
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What came out of a weapon chest ("items", a list of ChestItem; "chestType", wood, iron or
/// gold): the chest's name, the number of weapons and one icon with its amount per weapon.
/// </summary>
public class ChestPopup : SimplePopup
{
    [SerializeField]
    protected Transform itemContainer;
    [SerializeField]
    protected Image chestImage;

    /// <summary>
    /// Icons built by the last InitPopup, destroyed and replaced on the next one.
    /// </summary>
    protected List<GameObject> itemObjects = new List<GameObject>();

    protected override void InitPopup()
    {
        List<ChestItem> items = (List<ChestItem>)parameters["items"];
        string chestType = (string)parameters["chestType"];
        // Amounts 3 and 2 give a total of 5 for the txt_got_weapons format.
        int total = 0;
        foreach (ChestItem item in items)
        {
            total += item.Amount;
        }
        parameters[PopupProperty.Title] = "txt_shop_weapon_box_" + chestType;
        parameters[PopupProperty.Description] = string.Format(Language.Get("txt_got_weapons", "Game"), total);
        // A confirm button set by the caller is kept; only a null one gets the OK default.
        if (parameters[PopupProperty.ConfirmButton] == null)
        {
            parameters[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok");
        }
        base.InitPopup();
        chestImage.sprite = Resources.Load<SpriteReference>("ImageDic/WeaponImages").GetSpriteByName("chest_" + chestType);

        foreach (GameObject itemObject in itemObjects)
        {
            Destroy(itemObject);
        }
        itemObjects.Clear();
        foreach (ChestItem item in items)
        {
            GameObject itemObject = new GameObject("ChestItem");
            itemObject.transform.SetParent(itemContainer, false);
            itemObject.AddComponent<Image>().sprite = item.Icon;
            GameObject amount = new GameObject("Amount");
            amount.transform.SetParent(itemObject.transform, false);
            // The label is a child of its icon, so destroying the icon removes it too.
            amount.AddComponent<TextMeshProUGUI>().text = "x" + item.Amount;
            itemObjects.Add(itemObject);
        }
    }
}
