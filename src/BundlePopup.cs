/*
 * Presents one shop bundle: its name, original and sale prices, saving amount and percentage,
 * icon, a countdown, and a card per reward line. The bundle id is copied from MainUIController on
 * each enable, where UpdateInformations and UpdateCards fill the view from ShopItemDic. Buying
 * goes through ActionController, and a purchase event for this bundle closes the popup. Closing
 * without buying may queue a reject popup. The reject button either prestiges for the Odin bundle
 * or closes directly, and both paths clear MainUIController's bundle id.
 */
using Evmevan;
using CalviNor;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BundlePopup : SimplePopup
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private TMPro.TextMeshProUGUI name;

    [SerializeField]
    protected TMPro.TextMeshProUGUI oriPrice;

    [SerializeField]
    protected TMPro.TextMeshProUGUI salePrice;

    [SerializeField]
    protected TMPro.TextMeshProUGUI savePriceDesc;

    [SerializeField]
    protected TMPro.TextMeshProUGUI savePercentage;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    protected CountDownTMPro timer;

    [SerializeField]
    protected TMPro.TextMeshProUGUI timerText;

    [SerializeField]
    private GameObject timerBox;

    [SerializeField]
    private GameObject cardPrefab;

    private DateTime targetDate;
    protected int id;
    /// <summary>
    /// Static, so the value is shared by every instance and exposed through the BundleId property.
    /// </summary>
    protected static int bundleId;
    public static int BundleId
    {
        get { return bundleId; }
        set { bundleId = value; }
    }

    protected ShopItemData data;

    private void OnEnable()
    {
        ActionController.OnStorePurchased += OnBundlePurchased;
        UpdateInformations();
        UpdateCards();
    }

    private void OnDisable()
    {
        ActionController.OnStorePurchased -= OnBundlePurchased;
    }

    protected override void InitPopup()
    {
        // An already bought bundle shows the closed-offer text, other non-special offers count
        // down to their saved bundle time, and special offers hide the timer. data must already be
        // set, as UpdateInformations does on enable.
        if (GameSave.GetPurchaseRecord(BundleId) > 0)
        {
            timerText.text = Language.Get("txt_offer_closed", "Game");
        }
        else if (data.IAPType != IAPType.SpecialOffer)
        {
            ParseDateTime(GameSave.GetBundleTime(bundleId));
            timer.FormatType = "countdown";
            timer.SetCountDown(targetDate, null, "0d 00:00:00");
            timer.Play();
        }
        else
        {
            timerBox.gameObject.SetActive(false);
        }

        base.InitPopup();
    }

    private ShopItemData GetData()
    {
        return DataCenter.ShopItemDic[bundleId];
    }

    public void UpdateInformations()
    {
        // Copies the selected bundle id; an id missing from ShopItemDic makes GetData throw.
        bundleId = SceneInstance<MainUIController>.Instance.BundleId;
        data = GetData();
        name.text = Language.Get(data.Name, "Shop");
        // Shows "..." while offline or while IAPController isn't initialized.
        oriPrice.text = Application.internetReachability == NetworkReachability.NotReachable || !IAPController.Instance.IsInitialized ? "..." : data.OriginalPrice;
        salePrice.text = string.Format(Language.Get("txt_save_price", "Game"), (Application.internetReachability == NetworkReachability.NotReachable || !IAPController.Instance.IsInitialized ? "..." : data.DisplayPrice));
        float ori = 0, sale = 0;
        string currencySymbol = data.OriginalPrice;
        // Keeps only digits, dot and sign for parsing, while currencySymbol keeps the remaining
        // symbol. For example, "$20.00" parses as 20 with currencySymbol "$".
        string originalDigits = data.OriginalPrice.Replace("USD ", string.Empty);
        string saleDigits = data.DisplayPrice.Replace("USD ", string.Empty);
        originalDigits = System.Text.RegularExpressions.Regex.Replace(originalDigits, @"[^0-9.+-]", string.Empty);
        saleDigits = System.Text.RegularExpressions.Regex.Replace(saleDigits, @"[^0-9.+-]", string.Empty);
        currencySymbol = System.Text.RegularExpressions.Regex.Replace(currencySymbol, @"[\d-.\s+]", string.Empty);
        float.TryParse(originalDigits, out ori);
        float.TryParse(saleDigits, out sale);
        // The saving amount is the parsed original price minus the sale price, prefixed with the
        // symbol left after stripping digits.
        savePriceDesc.text = string.Format(Language.Get("txt_save_price", "Game"), (currencySymbol + (ori - sale)));
        // Rounds the saving to the nearest ten percent: an original of 20 and a sale of 12 give
        // 8/20*10 = 4, and 4 times 10 is 40, shown as "-40%".
        int saveValue = (int)(Math.Round((ori - sale) / ori * 10, MidpointRounding.AwayFromZero) * 10);
        savePercentage.text = string.Format("-{0}%", saveValue);
        icon.sprite = ShopTableView.Sprites.GetSpriteByName(data.IconName);
        // A purchase record above 0 disables the buy button.
        bool canBuy = GameSave.GetPurchaseRecord(bundleId) <= 0;
        buyButton.interactable = canBuy;
        buyButton.GetComponent<ImageSetter>().SetUIActive(canBuy);
    }

    private void UpdateCards()
    {
        // Cards are cloned from a template kept inside the table. All other children are destroyed
        // first, so repeated enables don't stack cards.
        Transform table = cardPrefab.transform.parent;
        foreach (Transform child in table)
        {
            if (child != cardPrefab.transform)
            {
                Destroy(child.gameObject);
            }
        }
        string[] delimiter = new string[] {" + "};
        string description = Language.Get(data.Description);
        // Each " + "-separated part of the localized description becomes one card.
        string[] rewardDesc = description.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
        ContentSizeFitter fitter = table.GetComponent<ContentSizeFitter>();
        if (fitter != null)
        {
            // With 4 or more cards, the fitter grows the table; with fewer, the table is fixed to
            // its parent's size.
            bool isExceed = (rewardDesc.Length >= 4 ? true : false);
            if (!isExceed)
            {
                Vector2 size = table.parent.GetComponent<RectTransform>().GetSize();
                table.GetComponent<RectTransform>().SetSize(size);
            }
            fitter.enabled = isExceed;
        }
        foreach (string desc in rewardDesc)
        {
            GameObject go = Instantiate(cardPrefab, table);
            BundleCard card = go.GetComponent<BundleCard>();
            bool isMarked = false;
            string sprite = string.Empty;
            // The first matching keyword picks the icon, so the order of these checks matters;
            // text that matches none gets icon_store_31.
            if (desc.Contains(Language.Get("txt_premium_currency_name")))
            {
                sprite = "icon_store_23";
            }
            else if (desc.Contains(Language.Get("txt_normal_currency_name")))
            {
                sprite = "icon_store_10";
            }
            else if (desc.Contains("DPS"))
            {
                sprite = "icon_store_11";
            }
            else if (desc.Contains(Language.Get("txt_relic_currency_name")))
            {
                sprite = "icon_store_12";
            }
            else if (desc.Contains(Language.Get("txt_master_21")))
            {
                sprite = "icon_store_21";
            }
            else if (desc.Contains(Language.Get("txt_thor_attack_fold")))
            {
                sprite = "icon_store_22";
            }
            else
            {
                sprite = "icon_store_31";
            }
            card.SetCard(sprite, desc, isMarked);
            go.SetActive(true);
        }
    }

    public void OnButtonClicked()
    {
        // A purchase is requested only if the bundle isn't already bought; the id is cleared
        // either way.
        if (GameSave.GetPurchaseRecord(bundleId) <= 0)
        {
            SceneInstance<ActionController>.Instance.PurchasePackage(bundleId);
        }
        SceneInstance<MainUIController>.Instance.BundleId = 0;
    }

    public void OnRejectButtonClicked()
    {
        switch (bundleId)
        {
            // Rejecting the Odin bundle resets effect items and prestiges instead of closing.
            case (int)BundleName.Odin:
                DataCenter.ResetEffectItemDic();
                SceneInstance<ActionController>.Instance.Prestige();
                break;
            default:
                // base.Close skips this class's Close override, so no reject popup is queued from
                // here.
                base.Close();
                if (!BundleController.Instance.CheckBundleEnd(bundleId))
                {
                    PluginWrapper.Instance.bundleOpenedFrom = PluginWrapper.BundlePopupShowType.NA;
                }
                break;
        }
        SceneInstance<MainUIController>.Instance.BundleId = 0;
    }

    public override void Close()
    {
        // A bought bundle closes with the purchase sound. Otherwise the reject popup is queued,
        // unless CheckBundleFloatingButton returns true, in which case bundleOpenedFrom is reset.
        if (GameSave.GetPurchaseRecord(BundleId) > 0)
        {
            SoundManager.Instance.Play("StorePurchaseButton");
            base.Close();
        }
        else
        {
            base.Close();
            if (!SceneInstance<MainUIController>.Instance.CheckBundleFloatingButton(bundleId))
            {
                ShowRejectBundlePopup();
            }
            else
            {
                PluginWrapper.Instance.bundleOpenedFrom = PluginWrapper.BundlePopupShowType.NA;
            }
        }
    }

    private void ClosePopup()
    {
        base.Close();
    }

    private void OnEventDateReceived()
    {
        
    }

    private void ParseDateTime(string dateTime)
    {
        DateTime.TryParse(dateTime, out targetDate);
        Debug.Log("BundleNotification: " + targetDate.ToString());
    }

    private void OnBundlePurchased(int id)
    {
        // Purchases of other bundles are ignored.
        if (bundleId == id)
        {
            Close();
        }
    }

    public void ShowRejectBundlePopup()
    {
        Hashtable popupHash = new Hashtable();
        popupHash[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.RejectBundlePopup);
        PopupManager.Instance.AddPopupToQueueAndShow(popupHash);
    }
}
