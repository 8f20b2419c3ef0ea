/*
 * Presents a limited-time skin offer for the shop item passed as "ShopId". InitPopup looks up the
 * item and decides from the PluginWrapper promotion end date whether the offer is still running.
 * It then shows the price, spawns an animated preview of the hero in that skin and starts a
 * countdown to the end date. UpdateCards rebuilds one card per " + " part of the item's localized
 * description. An unknown id gets an already-expired timer and no cards, and a purchase goes
 * through only while the offer is active.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using Evmevan;
using TMPro;

public class SkinIAPPopup : SimplePopup
{
    [SerializeField]
    protected Transform heroIconContainer;
    [SerializeField]
    protected CountDownTMPro timer;
    [SerializeField]
    protected GameObject timerbox;
    [SerializeField]
    protected TextMeshProUGUI price;
    [SerializeField]
    protected ImageSetter buttonImage;
    [SerializeField]
    private GameObject cardPrefab;

    protected GameObject heroIcon;
    protected int shopId = -1;
    protected int heroId = -1;
    private bool itemActive;
    private HeroData heroData;
    private ShopItemData shopData;

    protected override void InitPopup()
    {
        base.InitPopup();

        shopId = (int)parameters["ShopId"];

        System.DateTime endDate;

        if (DataCenter.ShopItemDic.TryGetValue(shopId, out shopData))
        {
            endDate = PluginWrapper.Instance.skinPromotionEndDate;

            // All skin offers share one promotion end date, and the offer counts as active only
            // while real time is before it.
            itemActive = InGameTimer.RealTime < endDate;

            if (shopData.CurrencyType == ShopCurrency.Real)
            {
                // Only real-money items set the price here, and they show "..." until IAP is
                // initialized. Other currency types leave the label untouched.
                price.text = IAPController.Instance.IsInitialized ? shopData.DisplayPrice : "...";
            }

            heroId = shopData.HeroId;

            if (DataCenter.HeroDataDic.TryGetValue(heroId, out heroData))
            {
                // The earlier preview is destroyed so that reopening does not stack hero models.
                if (heroIcon != null)
                {
                    Destroy(heroIcon);
                }

                heroIcon = (Resources.Load("Prefab/Heroes/" + heroData.PrefabName) as GameObject).ToInstantiate(heroIconContainer);
                heroIcon.layer = LayerMask.NameToLayer("UI");
                heroIcon.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "idle", true);

                heroIcon.transform.localScale = new Vector3(160, 160, 1);
                heroIcon.transform.localPosition = Vector3.up * 12f;
                heroIcon.SetGameObjectLayer("PopupEffect");

                // The skin is applied only when SkinId is below the hero's skin count. Otherwise,
                // the preview keeps its default skin.
                if (shopData.SkinId < heroData.SkinData.Count)
                {
                    heroIcon.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SetSkin(DataCenter.SkinDic[shopData.SkinId].SkinName);
                }
            }

            // The buy button is active only while the offer runs and no purchase of this item is
            // on record.
            buttonImage.SetUIActive(itemActive && GameSave.GetPurchaseRecord(shopData.Id) <= 0);
        }
        else
        {
            // Set one second in the past, so the countdown starts already expired.
            endDate = InGameTimer.RealTime.AddSeconds(-1);
            itemActive = false;
        }

        timer.FormatType = "countdown";
        timer.SetCountDown(endDate, null, "0d 00:00:00");
        timer.Play();

        UpdateCards();
    }

    private void UpdateCards()
    {
        // cardPrefab sits inside the container as a template. Every other child is a card from a
        // previous opening and is destroyed, while the template is kept.
        Transform container = cardPrefab.transform.parent;
        foreach (Transform child in container)
        {
            if (child != cardPrefab.transform)
            {
                Destroy(child.gameObject);
            }
        }

        // The separator includes the spaces. For example, "A + B + C" makes three cards, while
        // "A+B" stays one card.
        string[] pattern = { " + " };
        // An unknown shop id has no offer text, so it gets no cards.
        string description = shopData != null ? Language.Get(shopData.Description) : string.Empty;
        string[] attributes = description.Split(pattern, System.StringSplitOptions.RemoveEmptyEntries);

        var fitter = container.GetComponent<ContentSizeFitter>();
        if (fitter != null)
        {
            // With more than three cards, the size fitter grows the container. With three or
            // fewer, the fitter is off and the container takes its parent's size.
            bool fitterEnable = attributes.Length > 3;
            if (!fitterEnable)
            {
                Vector2 size = container.parent.GetComponent<RectTransform>().GetSize();
                container.GetComponent<RectTransform>().SetSize(size);
            }

            fitter.enabled = fitterEnable;
        }

        foreach (string attr in attributes)
        {
            GameObject clone = Instantiate(cardPrefab, container);
            BundleCard card = clone.GetComponent<BundleCard>();

            bool isMarked = false;
            string iconName = string.Empty;
            // Icons are chosen by localized keywords in the card text. A costume line gets icon 29
            // only for NetherSkinUnlock and otherwise gets an empty icon name.
            if (attr.Contains(Language.Get("txt_costume")))
            {
                switch (shopId)
                {
                    case (int)ShopItem.NetherSkinUnlock:
                        iconName = "icon_store_29";
                        break;
                }
            }
            else if (attr.Contains(Language.Get("txt_normal_currency_name")))
            { 
                iconName = "icon_store_1";
            }
            else if (attr.Contains(Language.Get("txt_critical")))
            {
                iconName = "icon_store_22";
            }
            else
            {
                // Lines matching no keyword get the Nether icon on the Nether offer and the
                // critical icon elsewhere.
                if (shopId == (int)ShopItem.NetherSkinUnlock)
                {
                    iconName = "icon_store_29";
                }
                else
                {
                    iconName = "icon_store_22";
                }
            }

            card.SetCard(iconName, attr, isMarked);

            clone.SetActive(true);
        }
    }

    public void OnButtonClick()
    {
        // Taps are ignored once the offer has expired or the id was unknown.
        if (itemActive)
        {
            Close();
            SceneInstance<ActionController>.Instance.PurchasePackage(shopData.Id);
        }
    }
}
