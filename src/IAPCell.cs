/*
 * Shop cell for in-app purchase items. After the base update, it shows a promotion tag when the
 * plugin wrapper holds a bonus for the product, swaps in the special frame for non-normal types
 * and shows a type tag for skins. The description splits the localized text at '+' into a main
 * line and a bottom title.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CalviNor;
using Evmevan;

public class IAPCell : ShopCell
{
    [SerializeField]
    private GameObject extraTag;
    [SerializeField]
    private TextMeshProUGUI extraMessage;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private GameObject typeTag;
    [SerializeField]
    private GameObject bottomTitleGO;
    [SerializeField]
    private Text bottomTitleText;

    public override void UpdateInformations()
    {
        base.UpdateInformations();

        StoreBonus storeBonus;
        // The tag and its message appear only when the promotion dictionary has an entry for this
        // product id.
        if (PluginWrapper.Instance.IAPPromotion.TryGetValue(data.ProductId, out storeBonus))
        {
            extraTag.SetActive(true);
            extraMessage.text = storeBonus.Message;
        }
        else
        {
            extraTag.SetActive(false);
        }

        // Both objects are reset on every update, so a tag or background left from an earlier
        // product does not persist.
        typeTag.SetActive(false);
        backgroundImage.gameObject.SetActive(false);
        if (data.IAPType != IAPType.Normal)
        {
            GetComponent<Image>().sprite = specialFrameSprite;
            if (data.IAPType == IAPType.Skin)
            {
                typeTag.SetActive(true);
            }
        }
    }

    protected override void SetDefaultDescription()
    {
        var text = string.Format(Language.Get(data.Description, "Shop"), data.Value);

        // For example, "Gems+50% bonus" gives the description "Gems" and the bottom title "+50%
        // bonus". Any text after a second '+' is dropped.
        var texts = text.Split('+');
        description.text = texts[0];

        if (texts.Length > 1)
        {
            bottomTitleGO.SetActive(true);
            bottomTitleText.text = $"+{texts[1]}";
        }
        else
        {
            bottomTitleGO.SetActive(false);
        }
    }

    protected override ShopItemData GetData(int index)
    {
        // index selects an IAP entry, and that entry's Id keys the shop item dictionary.
        return DataCenter.ShopItemDic[DataCenter.IAPDic[index].Id];
    }
}
