/*
 * Connects game code to platform services as a single persistent MonoBehaviour. It covers in-app
 * purchases and restores, rewarded video ads, social-page rewards, rating prompts, news and
 * tutorial screens, and analytics events. Initialize starts the services and a 10-second timer.
 * RequestProductDetails, run by that timer or by outside code, copies store prices into DataCenter
 * and then starts the game service. Purchase, restore, video and takeover flows clear
 * isTakeoverEnd and show a loading popup that waits for IsTakeoverEnd to return true, with
 * TakeoverTimeout as a 10-second fallback. Purchase ids are held between PurchaseProduct and the
 * purchase callback, and social-reward flags persist in GameSave as a four-character string.
 */
using System;
using System.Linq;
using CalviNor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evmevan;

public class PluginWrapper : MonoBehaviour
{
    /// <summary>
    /// Set by the first wrapper to run Awake; later copies destroy themselves, so Instance keeps
    /// pointing at that first object.
    /// </summary>
    private static PluginWrapper instance;
    public static PluginWrapper Instance { get { return instance; } }
    public static videoCallback rewardVideoCallback;

    /// <summary>
    /// Read by OnVideoShownCallback and FinishVideoPopup after an ad, and by the popup button
    /// lambdas when pressed; NoVideoPopup overwrites it with a compensation reward before showing
    /// its popup.
    /// </summary>
    public static VideoReward CachedVideoReward;

    public const string VideoOffer = "videoOffer";
    public const string UnityUPID = "YOUR_UNITY_UPID";

    #region ____ SettingUp ____

    //Rating
    bool isRating = false, isNoRemainder = false;

    //Information of this plugin module
    private bool isInitialized = false;

	// Prestige definitions and properties
	public static bool PrestigeClicked;
    private int heroId = 0;
    public int HeroId { get { return heroId; } set { heroId = value; } }

    //Limited time promotion
    public const float PROMOTION_NOTIFICATION_INTERVAL = 15 * 60; // 15 minutes
    /// <summary>
    /// A parameterless DateTime is DateTime.MinValue, so the promotion reads as already ended until
    /// something assigns a real date.
    /// </summary>
    private DateTime promotionEndDate = new DateTime();
    public DateTime PromotionEndDate { get { return promotionEndDate; } set { promotionEndDate = value; } }
    [HideInInspector] public DateTime skinPromotionEndDate = new DateTime();
    private bool enableEasterFeature;
    /// <summary>
    /// Set to 10 or 50 by InitiateGetSocialReward and paid out later by GetSocialReward, so it
    /// holds the amount of whichever social action was started last.
    /// </summary>
    private int socialRewardAmount;
    private int socialReward = 50;
    private bool activeBundles;
    public bool ActiveBundles { get { return activeBundles; } set { activeBundles = value; } }
    private bool holidayActive;
    public bool HolidayActive { get { return holidayActive; } set { holidayActive = value; } }
    public Dictionary<string, StoreBonus> IAPPromotion = new Dictionary<string, StoreBonus>();

    // Promotion pack
    private bool isTakeoverEnd = true;
    /// <summary>
    /// Polled by every ShowAdvanceLoadingPopup condition in this class; false means a purchase,
    /// restore, video or takeover is still pending, and the matching callback sets it back to true.
    /// </summary>
    public bool IsTakeoverEnd { get { return isTakeoverEnd; } }

    /// <summary>
    /// Both restore lists are cleared and refilled by InternalPurchaseRestore after a successful
    /// restore, so they describe only the latest restore.
    /// </summary>
    public List<string> restoreItemListName = new List<string>();
    public List<int> restoreItemListId = new List<int>(); 
    public List<string> RestoreItemListName { get { return restoreItemListName; } }
    public List<int> RestoreItemListId { get { return restoreItemListId; } }
    /// <summary>
    /// Set to the number of products in the store's restore list, and used to choose the message of
    /// the restore info popup.
    /// </summary>
    private int restoreCount = 0;
    public int RestoreCount { get { return restoreCount; } }

    /// <summary>
    /// Keyed by a customization's SaveCode as text; an entry here overrides the content's own
    /// LimitedTime flag in CheckCustomizationAvailability.
    /// </summary>
    public Dictionary<string, bool> LimitedTimeCustomization = new Dictionary<string, bool>();

    //Language
    private Dictionary<string, string> tutorialTable, newsTable, eventNewsTable, updateNewsTable;
    /// <summary>
    /// Keys are facebook, instagram, twitter and youtube; true means that platform's reward was
    /// already granted, so InitiateGetSocialReward skips it.
    /// </summary>
    private Dictionary<string, bool> socialRewardTable;
    public Dictionary<string, bool> SocialRewardTable { get { return socialRewardTable; } }
    private string defaultTutorial = "Tutorial_Eng";
    private string defaultNews = "News_Eng";
    /// <summary>
    /// -1 stands for no news version recorded yet.
    /// </summary>
    private int newsVersionNum = -1;
    [HideInInspector] public string DefaultStoreLink;
    private string eventEndDate = "2017-03-14";
    public string EventEndDate { get { return eventEndDate; } }
    [HideInInspector] public string AppstoreLink = string.Empty;

    public static event MethodVoid OnEventDateReceived;
    public static event MethodVoid OnReceivedCargo;
    public string EventNewsLink { get { return eventNewsLink; } }
    private string eventNewsLink = "http://images.example/update-en/";
    private string updateNewsLink = "http://images.example/news-en/";

    //Policy
    private string fbPageLink = "https://www.studio.example/facebook/";
    private string twitterPageLink = "https://www.studio.example/twitter";
    private string instagramPageLink = "https://www.studio.example/instagram";
    private string youtubePageLink = "https://www.studio.example/youtube";
    private string privacyPolicyLink = "http://studio.example/index.php/contact-us/privacy-policy";
    private string customerSupportLink = "https://www.studio.example/index.php/contact-us/support";
    public string PrivacyPolicyLink { get { return privacyPolicyLink; } }
    public string UpdateNewsLink { get { return updateNewsLink; } }

    [HideInInspector] public bool IsRestoreButtonClicked = false;
    [HideInInspector] public bool JustExitLimbo = false;
    [HideInInspector] public bool IsValidAge = false;
    /// <summary>
    /// Static, so it is shared by every wrapper; the restore failure path sets it back to true.
    /// </summary>
    public static bool IsRequestEnd = true;
    /// <summary>
    /// -1 and an empty string mark that no purchase is in flight; PurchaseProduct sets both and
    /// OnPurchaseProduct resets them after handling the result.
    /// </summary>
    private int iapId = -1;
    private string prodId = string.Empty;
    public int NewsVersionNum{ get { return newsVersionNum; } set { newsVersionNum = value; } }

    [HideInInspector] public bool EnablePowerCore = false;
    [HideInInspector] public float InsufficientGemCount = 0.0f;

    /// <summary>
    /// Filled lazily by CachedRemoteCredits.
    /// </summary>
    protected RemoteCreditCollection cachedRemoteCredits;

    //AA Promotion
    public enum BundlePopupShowType { FloatingButton, Store, NA }
    [HideInInspector]
    public BundlePopupShowType bundleOpenedFrom;

	#endregion ____ SettingUp ____

    // Use this for initialization
    void Awake()
    {
        // Classic Unity singleton. The first instance claims the slot and survives scene loads,
        // while any later copy destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else if (instance != this)
        {
            // Destroy is deferred to the end of the frame, so the lines after this block still run
            // on the duplicate before it disappears.
            Destroy(gameObject);
        }

        DefaultStoreLink = "https://play.google.com/store/apps/dev?id=0000000000000000000";
        // Needs GameSave.SocialReward to hold at least four characters, because
        // GetSocialRewardTable indexes positions 0 to 3 directly.
        GetSocialRewardTable();
    }

    public delegate void SetAgeCallback(bool isValidAge);
    public static event SetAgeCallback OnAgeSet;

    public void SetAgePolicyByCOPPA(bool isValidAge)
    {
        // Stores the age check result where other code can read it through IsValidAge.
        IsValidAge = isValidAge;
        StartCoroutine(SetAgeRating(isValidAge));
    }

    public void SetMunerisAgeRatingToAdult()
    {
    }

    IEnumerator SetAgeRating(bool isValidAge)
    {
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Built from GameSave.CachedRemoteCredits on the first read, then the same object is returned
    /// on every later read.
    /// </summary>
    public RemoteCreditCollection CachedRemoteCredits
    {
        get
        {
            if (cachedRemoteCredits == null)
            {
                cachedRemoteCredits = new RemoteCreditCollection(GameSave.CachedRemoteCredits);
            }
            return cachedRemoteCredits;
        }
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled or destroyed wrapper
        // stops counting kills and stops receiving purchase results.
        ActionController.OnMonsterBeKilled += CheckStageForRate;
        IAPController.IAPPurchaseCallback += OnPurchaseProduct;
    }

    void OnDisable()
    {
        ActionController.OnMonsterBeKilled -= CheckStageForRate;
        IAPController.IAPPurchaseCallback -= OnPurchaseProduct;
    }

    void Update()
    {
    }

    public void Initialize()
    {
        // The guard makes repeat calls return at once, so services and the timeout coroutine start
        // only once per wrapper.
        if (isInitialized) return;

        Debug.Log("Plugin Wrapper started");
        isInitialized = true;
        // Keeps the device screen awake for as long as the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Analytics is started first so the LoadStart design event below has an initialized
        // manager to go to.
        GameAnalyticsManager.Instance.Initialize();
        GameAnalyticsManager.Instance.LogDesignEvent("Loading:LoadStart");
        SceneInstance<InitGame>.Instance.StartInitGameTimer();
        PGCloudSavedGameManager.Instance.Initialize();
        SSAgent.createInstanceIfNeeded();
        SSAgent.Instance.setConsent(true);
        if(SceneInstance<InitGame>.Instance != null)
        {
            SceneInstance<InitGame>.Instance.SetLoadingBar(30f);
        }
        // If product details have not been handled within 10 seconds, IAPTimeout empties the
        // product list and continues loading without store prices, so the loading screen is not
        // left waiting.
        StartCoroutine(HandleTimeout(10f, IAPTimeout));
        IAPController.Instance.Initialize(false);
    }

	public void SetNewsLinks(string language)
	{
		// A null table or a language missing from it leaves the current link unchanged, so the
		// default links stay in use.
		if (eventNewsTable != null && eventNewsTable.ContainsKey(language))
		{
			eventNewsLink = eventNewsTable[language];
		}
		if (updateNewsTable != null && updateNewsTable.ContainsKey(language))
		{
			updateNewsLink = updateNewsTable[language];
		}
	}

    public void RequestProductDetails(bool skipInitGameService = false)
    {
        StopCoroutine("HandleTimeout");
        var iapList = IAPController.Instance.IAPProductList;
        // Dictionary.Add throws on a key that is already present, so the three DataCenter price
        // lists must not already hold these product ids when this runs.
        foreach (var pair in iapList)
        {
            DataCenter.ProductLocalPriceList.Add(pair.Value.m_id, pair.Value.m_formattedPrice);
            DataCenter.ProductLocalPriceValueList.Add(pair.Value.m_id, pair.Value.m_currencyAmount);
            DataCenter.ProductLocalPriceCurrencyList.Add(pair.Value.m_id, pair.Value.m_currencyCode);
        }

        foreach (var pair in DataCenter.ShopItemDic)
        {
            // Only shop items with a Price of 0 take their price from the store. OriginalPrice
            // comes from ProductId, and DisplayPrice comes from PromotionId when one is set.
            // Example: ProductId priced 4.99 and PromotionId priced 2.99 give OriginalPrice 4.99
            // and DisplayPrice 2.99; with no PromotionId, both are 4.99.
            if (pair.Value.Price == 0)
            {
                if (pair.Value.ProductId != null && DataCenter.ProductLocalPriceList.ContainsKey(pair.Value.ProductId))
                {
                    pair.Value.OriginalPrice = DataCenter.ProductLocalPriceList[pair.Value.ProductId];
                    if (pair.Value.PromotionId == null)
                        pair.Value.DisplayPrice = pair.Value.OriginalPrice;
                }
                // If the promotion product has no store price, DisplayPrice keeps whatever value
                // it had before.
                if (pair.Value.PromotionId != null && DataCenter.ProductLocalPriceList.ContainsKey(pair.Value.PromotionId))
                    pair.Value.DisplayPrice = DataCenter.ProductLocalPriceList[pair.Value.PromotionId];
            }
        }
        // Passing true only refreshes prices; the default also moves the loading bar to 40 and
        // starts the game service.
        if (!skipInitGameService)
        {
			if(SceneInstance<InitGame>.Instance != null)
			{
				SceneInstance<InitGame>.Instance.SetLoadingBar(40f);
			}
            SceneInstance<GSController>.Instance.InitGameService();
        }
    }

    private void IAPTimeout()
    {
        // With an empty product list, the price loops in RequestProductDetails add nothing, and
        // shop items keep their existing price fields.
        IAPController.Instance.IAPProductList = new Dictionary<string, IAPProduct>();
        RequestProductDetails();
    }

    IEnumerator HandleTimeout(float timeout, System.Action callback)
    {
        yield return new WaitForSeconds(timeout);
        // Runs the callback after the delay unless the coroutine was stopped first.
        callback.Invoke();
    }

    public void PurchaseRestore()
    {
        // This flag tells InternalPurchaseRestore that the player started the restore, so it shows
        // result popups and releases the loading popup.
        IsRestoreButtonClicked = true;
        isTakeoverEnd = false;
        SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(() => IsTakeoverEnd), TakeoverTimeout, 10f);
        IAPController.Instance.RestorePurchases();
    }

    /// <summary>
    /// Also reached by restores the player did not start. Those finish silently, without popups or
    /// changes to the takeover state.
    /// </summary>
    public void InternalPurchaseRestore(bool _success)
    {
        Debug.Log("Restore Purchase");
        // A failed restore started by the player releases the loading popup and shows an alert;
        // any other failed restore just returns.
        if (!_success)
        {
            if (IsRestoreButtonClicked)
            {
                IsRequestEnd = true;
                isTakeoverEnd = true;
                IsRestoreButtonClicked = false;
                ShowAlertPopup(Language.Get("txt_math_gate_fail_title", "Game"), Language.Get("txt_sorry_fail", "Game"));
            }
            return;
        }
        restoreItemListName.Clear();
        restoreItemListId.Clear();
        if (IAPController.Instance.IAPRestoreProductList.Count > 0)
        {
            Dictionary<string, IAPVerifiedProduct> tempDict = IAPController.Instance.IAPRestoreProductList;
            restoreCount = IAPController.Instance.IAPRestoreProductList.Count;
            List<string> tempList = tempDict.Keys.ToList();
            Dictionary<string, IAPProduct> productDict = IAPController.Instance.IAPProductList;

            // Names come from the store product list, so a restored id missing from that list adds
            // no name.
            foreach(var pair in productDict)
            {
                if (tempList.Contains(pair.Key))
                {
                    restoreItemListName.Add(pair.Value.m_name);
                }
            }
            // Ids come from shop items matched on either ProductId or PromotionId, so the name and
            // id lists need not line up one to one.
            List<ShopItemData> restoreShopDataList = GetShopItemListByProductId(tempList);
            restoreItemListId = restoreShopDataList.Select(x => x.Id).ToList();

            foreach(string key in tempList) 
            {
                foreach (var pair in DataCenter.ShopItemDic)
                {
                    // Each restored key is checked against both ids of every shop item, so an item
                    // whose ProductId and PromotionId were both restored is granted twice.
                    if (key == pair.Value.ProductId || key == pair.Value.PromotionId)
                    {
                        bool isConsumeSuperIAP = true;

                        // Items of any IAPType other than Normal that already have a purchase
                        // record are skipped, so they are not granted again. Normal items are
                        // granted on every restore.
                        if (pair.Value.IAPType != IAPType.Normal && GameSave.GetPurchaseRecord(pair.Value.Id) > 0)
                        {
                            isConsumeSuperIAP = false;
                        }
                        if (isConsumeSuperIAP)
                        {
                            Debug.Log("restore " + key);
                            SceneInstance<ActionController>.Instance.OnPurchasePackageSuccess(pair.Value.Id, true);
                        }
                    }
                }
            }

            // Restored goods are uploaded to cloud save only when a signed-in user is available.
            if (SceneInstance<ParseController>.Instance.IsCurrentUserAvailable)
            {
                PGCloudSavedGameManager.Instance.UploadToCloud();
            }
        }
        else
        {
            Debug.Log("No purchase can be restored");
        }
        // The info popup tells the player whether anything was restored, based on RestoreCount.
        if (IsRestoreButtonClicked)
        {
            isTakeoverEnd = true;
            IsRestoreButtonClicked = false;
            SceneInstance<ActionController>.Instance.ShowRestoreInfoPopup(RestoreCount > 0);        
        }
    }

    /// <summary>
    /// Each shop item is added at most once, even when both its ProductId and PromotionId are in
    /// the list. List.Contains makes this a linear scan for every item.
    /// </summary>
    List<ShopItemData> GetShopItemListByProductId(List<string> productIdList)
    {
        List<ShopItemData> result = new List<ShopItemData>();
        foreach (var pair in DataCenter.ShopItemDic)
        {
            if (productIdList.Contains(pair.Value.ProductId) || productIdList.Contains(pair.Value.PromotionId))
            {
                result.Add(pair.Value);
            }
        }
        return result;
    }

    public bool CheckCustomizationAvailability(CustomizationContentData data)
    {
        bool customizationAvailability;
        // Example: a LimitedTime item with no dictionary entry is unavailable; an entry of true
        // makes it available whatever its LimitedTime flag says.
        if(!LimitedTimeCustomization.TryGetValue(data.SaveCode.ToString(), out customizationAvailability))
        {
            return !data.LimitedTime;
        }
        return customizationAvailability;
    }

    public void PurchaseProduct(int id, string productId)
    {
        // When offline, IsNetworkAvailable shows the no-internet popup itself, and no purchase is
        // started.
        if (IsNetworkAvailable)
        {
            Debug.Log("Purchase Package " + productId);
            isTakeoverEnd = false;
            SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(() => IsTakeoverEnd), TakeoverTimeout, 10f);
            // Only one purchase is tracked at a time; a second call before the callback replaces
            // these ids.
            this.iapId = id;
            this.prodId = productId;
            IAPController.Instance.Purchase(productId);
        }
    }

    public void OnPurchaseProduct(int _code, string _content, IAPVerifiedProduct _verifiedProduct)
    {
        // Set first so the loading popup closes on every result code, not just success.
        isTakeoverEnd = true;
        if (_code == 0)
        {
            // Result code 0: the package is granted, the purchase is confirmed with the store, and
            // the business event is logged.
            SceneInstance<ActionController>.Instance.OnPurchasePackageSuccess(iapId, false);
            IAPController.Instance.ConfirmPurchase(prodId);
            // Must run before prodId and iapId are reset below, since the logging method reads
            // both.
            LogIAPPurchaseGA(_verifiedProduct);
        }
        else if (_code == 4)
        {
            // For code 4, a package with an id above 18 that already has a purchase record is
            // granted again. Other code-4 results show nothing.
            if (iapId > 18 && GameSave.GetPurchaseRecord(iapId) > 0)
            {
                Debug.Log("IAP Package ID: " + iapId + " already purchased, restoring purchase.");
                SceneInstance<ActionController>.Instance.OnPurchasePackageSuccess(iapId, false);
            }
        }
        else if (_code == 1022)
        {
            // Code 1022 shows the purchase-cancelled alert rather than the generic failure popup.
            ShowAlertPopup(Language.Get("txt_purchase_failed", "Game"), Language.Get("txt_purchase_cancel", "Game"));
        }
        else
        {
            // For any other code, the numeric code and the content text are shown on two lines of
            // the failure popup.
            IAPFailPopup(_code + "\n" + _content);
        }
        prodId = string.Empty;
        iapId = -1;
    }

    private void LogIAPPurchaseGA(IAPVerifiedProduct _verifiedProduct) {
        // The indexers throw if prodId has no entry in the price lists, which is the case after
        // IAPTimeout emptied the product list.
        var currency_code = DataCenter.ProductLocalPriceCurrencyList[prodId];
        // Price is converted to hundredths of the currency unit, and the int cast truncates.
        // Example: 2.5 becomes 250.
        var price = (int)(DataCenter.ProductLocalPriceValueList[prodId] * 100);
        // Removes the bundle prefix so analytics gets the short product id.
        var productId = prodId.Replace("com.evmevan.thorclicker.", string.Empty);
        // The second validation entry is used as the order id only when more than one entry
        // exists; the first entry is passed as the receipt.
        var order_id = _verifiedProduct.validationData.Length <= 1 ? string.Empty : _verifiedProduct.validationData[1];

        ShopItemData item;
        // The event is logged only if iapId matches a shop item, because the item supplies its
        // consumable flag and IAP type.
        if (DataCenter.ShopItemDic.TryGetValue(iapId, out item)) {
            GameAnalyticsManager.Instance.LogBusinessEvent(
                currency_code,
                price,
                item.IsConsumable ? "Consumable" : "Non-Consumable",
                productId,
                item.IAPType.ToString(),
                _verifiedProduct.validationData[0],
                order_id
            );
        }
    }

    /// <summary>
    /// Callers pass text that is already localized; the OK button has no action beyond closing.
    /// </summary>
    void ShowAlertPopup(string title, string description)
    {
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        data[PopupProperty.Title] = title;
        data[PopupProperty.Description] = description;
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0, 100, 0));
        SceneInstance<PopupManager>.Instance.ShowPopup(data);
    }

    /// <summary>
    /// Polls a chain of Android Java objects for the geo-IP country, retrying every 60 seconds
    /// until it gets a non-empty code. Exceptions, such as a missing Java class, are logged and
    /// retried, so this coroutine keeps running until a code arrives.
    /// </summary>
    public IEnumerator UpdateAgeRatingWithGeoIpLocation()
    {
        bool receiveCountryCodeFromMuneris = false;
        while (!receiveCountryCodeFromMuneris)
        {
            try
            {
                AndroidJavaClass munerisInternalClass = new AndroidJavaClass("muneris.android.impl.MunerisInternal");
                AndroidJavaObject munerisInternalInstance = munerisInternalClass.CallStatic<AndroidJavaObject>("getInstance");
                AndroidJavaObject munerisContext = munerisInternalInstance.Call<AndroidJavaObject>("getMunerisContext");
                AndroidJavaObject geoIpLocation = munerisContext.Call<AndroidJavaObject>("getGeoIpLocation");
                string geoIpLocationCountry = geoIpLocation.Call<string>("getCountry");
                if (!string.IsNullOrEmpty(geoIpLocationCountry))
                {
                    // Stored in lower case, so it matches the keys of
                    // GameSetting.COPPACountryList.
                    GameSave.GeoIpLocationCountryCode = geoIpLocationCountry.ToLower();
                    receiveCountryCodeFromMuneris = true;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Receive country code from muneris error: " + e.Message);
            }

            if (!receiveCountryCodeFromMuneris)
            {
                yield return new WaitForSeconds(60);
            }
        }

        if (string.IsNullOrEmpty(GameSave.GeoIpLocationCountryCode))
        {
            yield break;
        }

        Debug.Log("Geo ip country: " + GameSave.GeoIpLocationCountryCode + " Is country in list " + IsCountryInCOPPAList());
        // Only countries outside the list get the adult rating call.
        if (IsCountryInCOPPAList() == false)
        {
            SetMunerisAgeRatingToAdult();
        }
        yield return null;
    }

    /// <summary>
    /// A missing list or a missing country code returns true, so an unknown country keeps the
    /// restricted handling. A known code returns its stored value, and a code absent from the list
    /// returns false.
    /// </summary>
    public bool IsCountryInCOPPAList()
    {
        if (GameSetting.COPPACountryList == null)
        {
            return true;
        }
        if (string.IsNullOrEmpty(GameSave.GeoIpLocationCountryCode))
        {
            return true;
        }
        bool result;
        if (GameSetting.COPPACountryList.TryGetValue(GameSave.GeoIpLocationCountryCode, out result))
        {
            return result;
        }
        return false;
    }

    //ads
    public bool CheckIsIAPAvailable()
    {
        return true;
    }

    public bool CheckVideoAvailability()
    {
        // In the editor, video is always reported as available, so the ad flow can be exercised
        // without the ad SDK.
        if (!Application.isEditor)
        {
            return SSAgent.Instance.isVideoAdsAvailable();
        }
        return true;
    }

    /// <summary>
    /// Has a side effect: each read that finds no network also shows the no-internet popup, so code
    /// that reads it several times can show that popup several times.
    /// </summary>
    public bool IsNetworkAvailable
    {
        get
        {
            if (AppDataManager.IsNetworkReachable)
            {
                Debug.Log("Can reach internet");
                return true;
            }
            else
            {
                Debug.Log("No internet connection");
                SceneInstance<PopupManager>.Instance.NoInternetPopup();
                return false;
            }
        }
    }

    public void ShowVideoAd(VideoRewardType rewardType)
    {
        // When offline, the no-internet popup from IsNetworkAvailable is followed by the
        // unstable-internet popup.
        if (!IsNetworkAvailable)
        {
            SceneInstance<PopupManager>.Instance.UnstableInternetPopup();
            return;
        }
        
        // Manual session handling is turned on before the ad and turned off again in
        // OnVideoShownCallback.
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);

        if (CheckVideoAvailability())
        {
            isTakeoverEnd = false;
            // Game sound is paused here and resumed in OnVideoShownCallback on both outcomes.
            PauseGameSound();
            SSAgent.Instance.showVideoAds(rewardType.ToString(), OnVideoShownCallback);
        }
        else
        {
            NoVideoPopup();
        }
        // The Watched event is logged on every call that gets past the network check, including
        // when no video was available.
        GameAnalyticsManager.Instance.LogDesignEvent("Ads:" + rewardType.ToString() + ":Watched");
    }

    void OnVideoShownCallback(bool _success)
    {
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(false);

        if (_success) {
            FinishVideoPopup();
            ResumeGameSound();
        } else {
            // CachedVideoReward must be set here. On a failed ad, an offline-gold reward falls
            // back to collecting the normal offline bonus.
            if (CachedVideoReward.RewardType == VideoRewardType.OfflineGold) {
                SceneInstance<MainUIController>.Instance.CollectOfflineBonus();
            }
            ResumeGameSound();
        }
    }

    //More (Settings Popup)
    public void ShowCustomerSupport()
    {
        // Opens the support page only when online; IsNetworkAvailable shows its popup otherwise.
        if (IsNetworkAvailable) {
            Application.OpenURL(customerSupportLink);
        }
    }

    public void ShowPrivacyPolicy()
    {
        if (IsNetworkAvailable && !Application.isEditor)
        {
            Application.OpenURL(privacyPolicyLink);
        }
    }

    public void ShowMoreApps()
    {
        BRIDATECController.Instance.ShowMoreGame();
    }

    public void RateApp()
    {
        RatePopupRate();
    }

    public void ShowRateApp()
    {
        // The pending reward is registered before the store page opens, and OnApplicationPause
        // pays it out when the player returns.
        InitiateGetSocialReward("rate");
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);
        Application.OpenURL(AppstoreLink);
    }

    public void ShowFBPage()
    {
        Application.OpenURL(fbPageLink);
    }

    public void ShowFaceBookPage()
    {
        // The social-page methods below follow the same order: register the reward, switch on
        // manual session handling, then open the page.
        InitiateGetSocialReward("facebook");
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);
        Application.OpenURL(fbPageLink);
    }

	public void ShowTwitterPage()
    {
        InitiateGetSocialReward("twitter");
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);
        Application.OpenURL(twitterPageLink);
    }

    public void ShowInstagramPage()
    {
        InitiateGetSocialReward("instagram");
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);
        Application.OpenURL(instagramPageLink);
    }

    public void ShowYoutubePage()
    {
        InitiateGetSocialReward("youtube");
        GameAnalyticsManager.Instance.SetEnableManualSessionHandling(true);
        Application.OpenURL(youtubePageLink);
    }

    private bool isFocus;

    void OnApplicationPause(bool pause)
    {
        // pause is false when the app returns to the foreground; only then is the pending social
        // reward run. It is cleared so it runs once.
        this.isFocus = !pause;
        if(!pause)
        {
            if(socialRewardCallback != null)
            {
                socialRewardCallback();
                socialRewardCallback = null;
            }
            GameAnalyticsManager.Instance.SetEnableManualSessionHandling(false);
        }
    }

    /// <summary>
    /// Holds BackToGetSocialReward while a social reward waits for the app to resume, and null
    /// otherwise.
    /// </summary>
    System.Action socialRewardCallback;

    void InitiateGetSocialReward(string type)
    {
        if (!IsNetworkAvailable)
        {
            Debug.Log("No Internet, unable to get social reward");
        }

        // Each platform pays 10 only once. The flag is set in memory here and written to GameSave
        // only when the reward is collected in GetSocialReward.
        if (socialRewardTable.ContainsKey(type) && !socialRewardTable[type] && IsNetworkAvailable)
        {
            socialRewardCallback = BackToGetSocialReward;
            socialRewardTable[type] = true;
            socialRewardAmount = 10;
        }

        // "rate" is not a key in the table, so it is handled here instead. It pays 50 while
        // RatingStatus is below 2, and GameRated then sets the status to 2 so this pays only once.
        if (type == "rate" && (GameSave.RatingStatus < 2) && IsNetworkAvailable)
        {
            socialRewardCallback = BackToGetSocialReward;
            GameRated();
            socialRewardAmount = 50;
        }
    }

    /// <summary>
    /// Closes the active popup and any open settings popup before queuing the reward popup, so the
    /// reward popup is not hidden behind them.
    /// </summary>
    void BackToGetSocialReward()
    {
        SceneInstance<PopupManager>.Instance.RemoveActivePopup();
        SettingPopup settingPopup = FindObjectOfType<SettingPopup>();
        if(settingPopup != null)
        {
            settingPopup.Close();
        }
        GetSocialRewardPopup();
    }

    void GetSocialReward()
    {
        // Saves the claimed flags before granting, so the platform stays marked as paid.
        SetSocialRewardTable();
        SceneInstance<ActionController>.Instance.GetSocialReward(socialRewardAmount);
    }

    bool isTemPauseSound = false;

    public void ShowTakeoverWithLoadingPopup(string eventName, string flurryName)
    {
        if (IsNetworkAvailable && !Application.isEditor)
        {
            // The pause, logging and loading popup run only through the callback given to
            // HandleShowMathGatePopup, and only on a device with a network.
            SceneInstance<PopupManager>.Instance.HandleShowMathGatePopup(
                () =>
                {
                    PauseGameSound();
                    isTakeoverEnd = false;
                    LogFlurryEvent(flurryName);
                    Debug.Log("Showing " + eventName);
                    SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(() => IsTakeoverEnd), TakeoverTimeout, 10f);
                }
            );
        }
    }
    /// <summary>
    /// Characters 0 to 3 map to facebook, instagram, twitter and youtube, and only '1' counts as
    /// claimed. Example: "1001" marks facebook and youtube as claimed.
    /// </summary>
    void GetSocialRewardTable()
    {
        string socialRewardString = GameSave.SocialReward;
        socialRewardTable = new Dictionary<string, bool>()
        {
            {"facebook" , socialRewardString[0] == '1' ?  true : false},
            {"instagram" , socialRewardString[1] == '1' ?  true : false},
            {"twitter" , socialRewardString[2] == '1' ?  true : false},
            {"youtube" , socialRewardString[3] == '1' ?  true : false},
        };
    }

    void SetSocialRewardTable()
    {
        // Written in the same order that GetSocialRewardTable reads, so the saved string
        // round-trips.
        string socialRewardString =
            SystemExtensions.ToInt(socialRewardTable["facebook"]).ToString() +
            SystemExtensions.ToInt(socialRewardTable["instagram"]).ToString() +
            SystemExtensions.ToInt(socialRewardTable["twitter"]).ToString() +
            SystemExtensions.ToInt(socialRewardTable["youtube"]).ToString();
        GameSave.SocialReward = socialRewardString;
    }

    public void ShowTutorial()
    {
        // The language-specific address is used only in the log line on the editor or offline
        // path.
        string tutorialAddress = defaultTutorial;
        if (tutorialTable != null)
        {
            if(tutorialTable.ContainsKey(Localization.language))
                tutorialAddress = tutorialTable[Localization.language];
        }

        if (IsNetworkAvailable && !Application.isEditor)
        {
            isTakeoverEnd = false;
            SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(() => IsTakeoverEnd), TakeoverTimeout, 10f);
            PauseGameSound();
        }
        else
        {
            Debug.Log("Try to show: " + tutorialAddress);
        }
    }

    /// <summary>
    /// Shared timeout for every loading popup in this class: it restores the paused sound and tells
    /// the player the connection is unstable.
    /// </summary>
    public void TakeoverTimeout()
    {
        ResumeGameSound();
        SceneInstance<PopupManager>.Instance.UnstableInternetPopup();
    }

    public void ShowTermsOfService()
    {
        if (IsNetworkAvailable)
            LogFlurryEvent("Showing_TOS");
    }

    //Flurry
    public void LogFlurryEvent(string eventName, Dictionary<string, string> param = null)
    {
    }

    public Dictionary<String, String> CommonFlurryLogParams()
    {
        Dictionary<String, String> tempResult = new Dictionary<string, string>();
        // Example: stage 345 is reported as "300+", prestige count 3 as "< 5", and highest stage
        // 12 as "10+".
        tempResult.Add("Current_Stage: ", Instance.FlurryParamRounding(DataCenter.Instance.CurrentStage.Data.Id, 100));
        tempResult.Add("Prestige_Count: ", Instance.FlurryParamRounding(GameSave.PrestigeTimes, 5));
        tempResult.Add("Highest_Stage: ", Instance.FlurryParamRounding(GameSave.HighestRound, 10));
        return tempResult;
    }

    public string FlurryParamRounding(int number, int levelsOfSeperation)
    {
        // Integer division floors the value into buckets of the given size. Example: 37 with 10
        // gives "30+", and 7 with 10 gives "< 10". A size of 0 throws DivideByZeroException.
        if (number / levelsOfSeperation < 1)
        {
            return "< " + levelsOfSeperation.ToString();
        }
        return ((number / levelsOfSeperation) * levelsOfSeperation).ToString() + "+";
    }

    public string FlurryParamRounding(long number, int levelsOfSeperation)
    {
        // The same bucketing as the int overload, for long counters.
        if (number / levelsOfSeperation < 1)
        {
            return "< " + levelsOfSeperation.ToString();
        }
        return ((number / levelsOfSeperation) * levelsOfSeperation).ToString() + "+";
    }

    public void ResumeGameSound()
    {
        if (GameSave.MusicOn)
        {
            SoundManager.Instance.ResumeBGM();
        }
        // SFX is re-enabled only if PauseGameSound turned it off, so SFX the player disabled stays
        // off.
        if (isTemPauseSound)
        {
            isTemPauseSound = false;
            SoundManager.Instance.ToggleSFX(true);
        }
    }

    public void PauseGameSound()
    {
        // Music is paused only when the player has it on, and SFX only when enabled;
        // isTemPauseSound records the SFX pause for ResumeGameSound.
        if (GameSave.MusicOn)
            SoundManager.Instance.PauseBGM();
        if (GameSave.SfxOn)
        {
            isTemPauseSound = true;
            SoundManager.Instance.ToggleSFX(false);
        }
    }

    public void NoVideoPopup() {
        // Replaces CachedVideoReward with a Fairy compensation reward, which the OK button then
        // grants.
        var reward = new VideoReward(VideoRewardType.Fairy, 7, "No_video_compensate_reward");
        CachedVideoReward = reward;
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        data[PopupProperty.Title] = "txt_oops";
        data[PopupProperty.Description] = string.Format(Language.Get("txt_no_video_reward", "Game"), 1, Language.Get("txt_gems", "Game"));
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", () =>
        {
            SceneInstance<ActionController>.Instance.GetVideoReward(CachedVideoReward, Vector3.zero);
        }, SpriteAlignment.BottomCenter, false, new Vector3(0, 100, 0));
        SceneInstance<PopupManager>.Instance.ShowPopup(data);
    }

    //Video Popup
    public void FinishVideoPopup() {
        // ActiveSkill rewards are granted at once with no popup. Other rewards get a fairy popup
        // whose icon comes from FairyDataDic by reward id, with a fixed icon as fallback.
        if (CachedVideoReward != null) {
            if(CachedVideoReward.RewardType != VideoRewardType.ActiveSkill) {
                Hashtable data = new Hashtable();
                data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.FairyPopup);
                data[PopupProperty.Title] = Language.Get(CachedVideoReward.RewardType == VideoRewardType.OfflineGold ? "txt_offline_gold_title" : "txt_fairy_popup_title", "Game");
                FairyEffectData effectData;
                if (DataCenter.FairyDataDic.TryGetValue(CachedVideoReward.Id, out effectData)) {
                    data[PopupProperty.Image] = FairyController.Sprites.GetSpriteByName(effectData.IconName);
                } else {
                    data[PopupProperty.Image] = FairyController.Sprites.GetSpriteByName("icon_store_18");
                }
                data["isReward"] = true;

                // The video placeholder text is removed from the description, and a
                // DoubleOfflineGold reward instead states double the saved offline bonus.
                var originalDesc = CachedVideoReward.Description.Replace(Language.Get("txt_fairy_effect_video_placeholder"), string.Empty);
                if (CachedVideoReward.Description.Contains("DoubleOfflineGold")) {
                    originalDesc = string.Format(Language.Get("txt_fairy_effect_1", "Fairy"), SystemExtensions.ToDecimalDisplay(Math.Round(GameSave.OfflineBonus * 2)));
                }
                // Currency names are swapped for inline sprite tags. Example: "Get 100 Gems", with
                // Gems as the premium name, becomes "Get 100 <sprite=1> ".
                originalDesc = originalDesc.Replace(Language.Get("txt_normal_currency_name", "Game"), "<sprite=0> ");
                originalDesc = originalDesc.Replace(Language.Get("txt_premium_currency_name", "Game"), "<sprite=1> ");

                data[PopupProperty.Description] = originalDesc;
                // Collecting grants the reward, then reports the popup as closed under the
                // FairyPopup type name to any OnPopupClosed listener.
                data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_collect_reward", () => {
                    SceneInstance<ActionController>.Instance.GetVideoReward(CachedVideoReward, Vector3.zero);
                    if (SceneInstance<PopupManager>.Instance.OnPopupClosed != null) {
                        SceneInstance<PopupManager>.Instance.OnPopupClosed(typeof(FairyPopup).ToString());
                    }
                }, SpriteAlignment.BottomCenter, true, new Vector3(0, 80, 0));
                SceneInstance<PopupManager>.Instance.ShowPopup(data);
            } else {
                SceneInstance<ActionController>.Instance.GetVideoReward(CachedVideoReward, Vector3.zero);
            }
        }
    }

    //Rating
    public void RatePopupHello()
    {
        // The first prompt, shown while RatingStatus is 0, uses a different description from later
        // prompts. Enjoying leads to RatePopupRate; not enjoying leads to RatePopupFeedback.
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.TutorialHints);
        data[PopupProperty.Image] = TutorialController.Sprites.GetSpriteByName("icon_rate_us");
        data[PopupProperty.Title] = "txt_whoa";
        if (GameSave.RatingStatus == 0)
        {
            data[PopupProperty.Description] = "txt_enjoying_game";
        }
        else
        {
            data[PopupProperty.Description] = "txt_enjoying_game_2";
        }
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_really_enjoyed", RatePopupRate, SpriteAlignment.BottomRight, false, new Vector3(-200, 90, 0));
        data[PopupProperty.DismissButton] = new ButtonFormat("txt_not_really_enjoyed", RatePopupFeedback, SpriteAlignment.BottomLeft, false, new Vector3(200, 90, 0));
        SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(data);
    }
    public void RatePopupFeedback()
    {
        // Both buttons end the rating cycle by setting RatingStatus to 2; only the confirm button
        // also opens customer support.
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.RatePopup);
        data[PopupProperty.Title] = "txt_feedback_title";
        data[PopupProperty.Description] = "txt_give_feedback";
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_sure", GiveFeedback, SpriteAlignment.BottomRight, false, new Vector3(-200, 50, 0));
        data[PopupProperty.DismissButton] = new ButtonFormat("txt_no_thanks", NoRate, SpriteAlignment.BottomLeft, false, new Vector3(200, 50, 0));
        SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(data);
    }
    public void RatePopupRate()
    {
        // Confirming goes through ShowRateApp, which also registers the 50-gem rate reward for
        // when the player returns.
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.RatePopup);
        data[PopupProperty.Title] = "txt_rating_title";
        data[PopupProperty.Description] = "txt_give_rating";
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_sure", ShowRateApp, SpriteAlignment.BottomRight, false, new Vector3(-200, 50, 0));
        data[PopupProperty.DismissButton] = new ButtonFormat("txt_no_thanks", NoRate, SpriteAlignment.BottomLeft, false, new Vector3(200, 50, 0));
        SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(data);
    }

    public void IAPFailPopup(string description = "")
    {
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        data[PopupProperty.Title] = "txt_purchase_failed";
        // The localized failure text comes first, then any detail, such as the result code, on the
        // next line.
        data[PopupProperty.Description] = Language.Get("txt_sorry_fail", "Game") + "\n" + description;
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0, 100, 0));
        SceneInstance<PopupManager>.Instance.ShowPopup(data);
    }

    public void GetSocialRewardPopup()
    {
        // Queued rather than shown at once, so it waits behind any popup already queued.
        Hashtable data = new Hashtable();
        data[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.TutorialHints);
        data[PopupProperty.Image] = TutorialController.Sprites.GetSpriteByName("tut_icon_9");
        data[PopupProperty.Title] = "txt_social_reward_title";
        data[PopupProperty.Description] = "txt_social_reward_desc";
        data[PopupProperty.ConfirmButton] = new ButtonFormat("txt_collect_reward", GetSocialReward, SpriteAlignment.BottomCenter, false, new Vector3(0, 90, 0));
        SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(data);
    }

    public void RateLater()
    {
        // RatingStatus 1 means ask again later. Clearing isRating lets CheckStageForRate schedule
        // another prompt.
        GameSave.RatingStatus = 1;
        isRating = false;
    }
    public void GameRated()
    {
        // RatingStatus 2 stops all further rating prompts and the rate reward.
        GameSave.RatingStatus = 2;
    }
    public void NoRate()
    {
        GameSave.RatingStatus = 2;
    }
    public void GiveFeedback()
    {
        GameSave.RatingStatus = 2;
        ShowCustomerSupport();
    }

    public void CheckStageForRate(EnemyType type)
    {
        // Counts every kill. A multiple of RateCounter raises isNoRemainder, which stays raised
        // until a prompt is actually scheduled. A RateCounter of 0 throws DivideByZeroException.
        GameSave.TotalMonstersDefeated++;
        if (GameSave.TotalMonstersDefeated % GameSetting.RateCounter == 0)
        {
            isNoRemainder = true;
        }

        // A prompt also needs JustExitLimbo, a RatingStatus of 0 or 1, and no prompt already
        // pending. Example: with RateCounter 100, kill 200 raises the flag, and the first kill
        // after JustExitLimbo is set schedules RateApp.
        if (isNoRemainder && JustExitLimbo == true)
        {
            if (GameSave.RatingStatus == 0 || GameSave.RatingStatus == 1)
            {
                if (!isRating)
                {
                    isRating = true;
                    isNoRemainder = false;
                    JustExitLimbo = false;
                    // Invoke looks the method up by name, so renaming RateApp breaks this delay
                    // without a compile error.
                    Invoke("RateApp", 10f);
                }
            }
        }
    }

    public void ShowNews()
    {
        // As in ShowTutorial, the chosen address appears only in the log on the editor or offline
        // path.
        string newsAddress = defaultNews;
        if (newsTable != null)
        {
            if (newsTable.ContainsKey(Localization.language))
                newsAddress = newsTable[Localization.language];
        }

        if (IsNetworkAvailable && !Application.isEditor)
        {
            isTakeoverEnd = false;
            SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(() => IsTakeoverEnd), TakeoverTimeout, 10f);
            PauseGameSound();
        }
        else
        {
            Debug.Log("Try to show: " + newsAddress);
        }
    }

    private void OnApplicationQuit()
    {
    }

    //Game Analytics
    public void LogPrestigeGameAnalytics()
    {
        // Prestige counts are padded to two digits so design events sort as text. Example: 7
        // becomes "07"; counts above 50 get no level event.
        int prestigeTimes = GameSave.PrestigeTimes;
        string prestigeTimesProgress = (prestigeTimes < 10) ? ("0" + prestigeTimes) : prestigeTimes.ToString();

        if (prestigeTimes <= 50)
        {
            GameAnalyticsManager.Instance.LogDesignEvent("Prestige:Level:" + prestigeTimesProgress);
        }

        int currentMaxRound = GameSave.TotalRound;

        // Rounds outside 1 to 3500, or a player who has not prestiged, get no progress event.
        if (currentMaxRound <= 0 || currentMaxRound > 3500 || prestigeTimes <= 0) return;

        // Buckets rounds by 50. Example: round 123 gives remainder 23, start 101 and end 150, so
        // the event reads "0101-0150".
        int remainder = (currentMaxRound - 1) % 50 + 1;
        int startRound = (currentMaxRound <= 50) ? 1 : currentMaxRound - remainder + 1;
        // An exact multiple of 50 has remainder 50 and so ends its own bucket. Example: round 100
        // gives start 51, end 100.
        int endRound = currentMaxRound + (50 - remainder);

        // startRound is at least 1 here, so Log10 is defined; the digit count drives the padding
        // below.
        int startRoundDigitCount = (int)(Math.Floor(Math.Log10(startRound)) + 1);
        int endRoundDigitCount = (int)(Math.Floor(Math.Log10(endRound)) + 1);

        string startRoundString = startRound.ToString();
        string endRoundString = endRound.ToString();

        // Left-pads to four digits so event names sort as text; 3500 is the largest value allowed
        // and the largest end, four digits.
        for (int i = 0; i < 4 - startRoundDigitCount; i++) startRoundString = "0" + startRoundString;
        for (int i = 0; i < 4 - endRoundDigitCount; i++) endRoundString = "0" + endRoundString;

        string roundProgress = startRoundString + "-" + endRoundString;

        // Only the first three prestiges get progress events, and the first also logs a
        // first-session event.
        if (prestigeTimes == 1)
        {
            GameAnalyticsManager.Instance.LogDesignEvent("Prestige:FirstTimeProgress:" + roundProgress);
            GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Prestige:FirstTime");
        }
        else if (prestigeTimes == 2)
        {
            GameAnalyticsManager.Instance.LogDesignEvent("Prestige:SecondTimeProgress:" + roundProgress);
        }
        else if (prestigeTimes == 3)
        {
            GameAnalyticsManager.Instance.LogDesignEvent("Prestige:ThirdTimeProgress:" + roundProgress);
        }
    }

    /// <summary>
    /// The signature that rewardVideoCallback expects; success reports whether the ad finished.
    /// </summary>
    public delegate void videoCallback(bool success);
}
