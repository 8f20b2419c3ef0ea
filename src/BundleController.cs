/*
 * Persistent singleton that tracks promotional bundle offers. Restart rebuilds the sets from saved
 * data: unpurchased bundles with a running saved timer go to BundleInCountdown, and others that
 * pass CheckBundleCriteria go to ActiveBundle. On each game timer tick, active bundles whose
 * CheckBundleActive condition holds are shown after a delay and moved into the countdown set.
 * Countdown bundles past their saved end time are removed and BundleComplete is raised. Purchases
 * arriving through ActionController.OnStorePurchased save a time and leave the countdown set.
 * Initialize must run before any tick, since it builds the dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalviNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Evmevan;

public class BundleController : MonoBehaviour
{
    private static BundleController instance;
    /// <summary>
    /// Offers that are eligible but not yet shown, keyed by shop item id.
    /// </summary>
    public Dictionary<int, ShopItemData> ActiveBundle;
    /// <summary>
    /// Offers already presented and still running, keyed by id; its count drives the store notice
    /// badge.
    /// </summary>
    public Dictionary<int, ShopItemData> BundleInCountdown;
    /// <summary>
    /// Seconds remaining per id, decremented once per tick for the ids it holds and saved on pause
    /// or quit.
    /// </summary>
    private Dictionary<int, float> CountdownTimeDic;
    public MethodInt BundleComplete;
    ShopTableView shopTableView;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Initialize()
    {
        Restart();
        InGameTimer.TimeUpdateEvent += OnTimeUpdate;

        foreach (KeyValuePair<int, ShopItemData> entry in BundleInCountdown)
        {
            SceneInstance<MainUIController>.Instance.ShowBundleFloatingButton(entry.Key);
        }

        // The store notice is on exactly when at least one bundle is counting down.
        SceneInstance<NoticeController>.Instance.SetStatus(NoticeType.Store, BundleInCountdown.Count > 0);
    }

    public void Restart()
    {
        Debug.Log("Initialize bundle handler");
        ActiveBundle = new Dictionary<int, ShopItemData>();
        BundleInCountdown = new Dictionary<int, ShopItemData>();
        CountdownTimeDic = new Dictionary<int, float>();

        foreach (ShopItemData bundleData in DataCenter.BundleDic)
        {
            // Bundles bought at least once are skipped entirely.
            if (GameSave.GetPurchaseRecord(bundleData.Id) <= 0)
            {
                if (GameSave.GetBundleStart(bundleData.Id))
                {
                    DateTime endDate;
                    // A string that fails to parse leaves endDate at DateTime.MinValue, so the
                    // bundle counts as expired and is not added.
                    ParseDateTime(GameSave.GetBundleTime(bundleData.Id), out endDate);
                    if (InGameTimer.RealTime < endDate)
                    {
                        BundleInCountdown.Add(bundleData.Id, bundleData);
                    }
                }
                else
                {
                    CheckBundleCriteria(bundleData);
                }
            }
        }
    }

    void OnDestroy()
    {
        InGameTimer.TimeUpdateEvent -= OnTimeUpdate;
    }

    public ShopTableView ShopTableViewObject
    {
        get
        {
            if (shopTableView == null)
            {
                FindShopTableView();
            }
            return shopTableView;
        }
    }

    private void CheckBundleCriteria(ShopItemData data)
    {
        ShopItemData eligibleBundle = null;
        switch (data.Id)
        {
            case ShopItemData.Id_NakoruruB:
                // With no prestige and TotalRound 4, NakoruruB qualifies because its limit is 5,
                // but DPSPermanentUpgradePart3 does not because its limit is 3.
                if (GameSave.PrestigeTimes <= 0 && GameSave.TotalRound <= 5)
                {
                    eligibleBundle = data;
                }
                break;
            case ShopItemData.Id_DPSPermanentUpgradePart3:
                if (GameSave.PrestigeTimes <= 0 && GameSave.TotalRound <= 3)
                {
                    eligibleBundle = data;
                }
                break;
            case ShopItemData.Id_GoldPermanentUpgradePart3:
                if (GameSave.PrestigeTimes > 0 && GameSave.TotalRound <= 3)
                {
                    eligibleBundle = data;
                }
                break;
            // Odin and WeaponBoxSpecialOffer enter without conditions, and any id without a case
            // is never made active here.
            case (int)BundleName.Odin:
                eligibleBundle = data;
                break;
            case ShopItemData.Id_WeaponBoxSpecialOffer:
                eligibleBundle = data;
                break;
        }
        if (eligibleBundle != null)
        {
            ActiveBundle.Add(data.Id, data);
        }
    }

    public static BundleController Instance
    {
        get
        {
            return instance;
        }
    }

    void OnEnable()
    {
        ActionController.OnStorePurchased += OnBundlePurchased;
    }

    void OnDisable()
    {
        ActionController.OnStorePurchased -= OnBundlePurchased;
    }

    public void AddEvent(int id)
    {
        // Ignores ids that are already active or purchased; an id missing from ShopItemDic makes
        // the indexer throw KeyNotFoundException.
        if (!ActiveBundle.ContainsKey(id) && GameSave.GetPurchaseRecord(id) <= 0)
        {
            ShopItemData bundle = DataCenter.ShopItemDic[id];
            ActiveBundle.Add(bundle.Id, bundle);
        }
    }

    public bool CheckBundleEnd(int id)
    {
        string endTime = GameSave.GetBundleTime(id);
        DateTime endDate;
        ParseDateTime(endTime, out endDate);
        // Also returns true for an unparsable saved time, because endDate is then
        // DateTime.MinValue.
        if (InGameTimer.RealTime > endDate)
        {
            return true;
        }
        return false;
    }

    public void SetShopTableView(ShopTableView tableView)
    {
        shopTableView = tableView;
    }

    public void FindShopTableView()
    {
        if (shopTableView == null)
        {
            // FindObjectsOfTypeAll also returns inactive objects, and when several Effect views
            // exist the last one found is kept.
            ShopTableView[] tables = Resources.FindObjectsOfTypeAll<ShopTableView>();
            foreach (ShopTableView view in tables)
            {
                if (view.Type == ShopType.Effect)
                {
                    shopTableView = view;
                }
            }
        }
    }

    public void ShowShopBundleCell(int bundleId)
    {
        FindShopTableView();
        if (shopTableView != null)
        {
            shopTableView.ShowShopBundleCell(bundleId);
        }
    }

    public void HideShopBundleCell(int bundleId)
    {
        FindShopTableView();
        if (shopTableView != null)
        {
            shopTableView.HideShopBundleCell(bundleId);
        }
    }

    private void ParseDateTime(string dateTimeString, out DateTime dateTime)
    {
        DateTime.TryParse(dateTimeString, out dateTime);
    }

    private void SetCurrentBundleCountdownTime()
    {
        if (CountdownTimeDic != null)
        {
            Dictionary<int, float>.KeyCollection keys = CountdownTimeDic.Keys;
            foreach (int key in keys)
            {
                GameSave.SetBundleCountdown(key, CountdownTimeDic[key]);
            }
        }
    }

    private bool CheckBundleActive(int id)
    {
        bool activated = false;
        switch(id)
        {
            case ShopItemData.Id_NakoruruB:
                // Decides when an active offer appears. NakoruruB shows once TotalRound reaches 5,
                // so a player who became eligible at round 2 sees it three rounds later. Ids
                // without a case, Odin included, return false and can appear only through
                // CountdownTimeDic.
                if (GameSave.TotalRound >= 5)
                {
                    activated = true;
                }
                break;

            case ShopItemData.Id_DPSPermanentUpgradePart3:
                if (GameSave.PrestigeTimes <= 0 && GameSave.TotalRound >= 3)
                {
                    activated = true;
                }
                break;
            case ShopItemData.Id_GoldPermanentUpgradePart3:
                if (GameSave.PrestigeTimes > 0 && GameSave.TotalRound >= 3)
                {
                    activated = true;
                }
                break;

            case ShopItemData.Id_WeaponBoxSpecialOffer:
                if (GameSave.PrestigeTimes > 0 || GameSave.TotalRound >= 10)
                {
                    activated = true;
                }
                break;
        }
        return activated;
    }

    private void OnBundlePurchased(int id)
    {
        switch (id)
        {
            // Id 26 resets the effect item table and calls Prestige when
            // PluginWrapper.PrestigeClicked is set.
            case 26:
                DataCenter.ResetEffectItemDic();
                if (PluginWrapper.PrestigeClicked)
                {
                    SceneInstance<ActionController>.Instance.Prestige();
                }
                break;
        }
        // A purchase made during the countdown stores the current time as the bundle's saved time
        // and drops the bundle from the countdown set; ids not in the set are ignored.
        if (BundleInCountdown.ContainsKey(id))
        {
            //Start bundle timer
            GameSave.SetBundleTime(id, InGameTimer.RealTime.ToString());
            BundleInCountdown.Remove(id);
        }
    }

    private void OnTimeUpdate()
    {
        Dictionary<int, ShopItemData>.KeyCollection keys = ActiveBundle.Keys;
        // ShowBundle removes the key only after its delays, so this loop never changes
        // ActiveBundle while it runs. A condition that stays true starts a coroutine on every
        // tick, and the ContainsKey checks in ShowBundle stop the later ones once the key is gone.
        foreach (int key in keys)
        {
            bool activated = CheckBundleActive(key);

            if (activated)
            {
                StartCoroutine(ShowBundle(key));
            }
            else if (CountdownTimeDic.ContainsKey(key))
            {
                CountdownTimeDic[key]--;
                if (CountdownTimeDic[key] <= 0)
                {
                    StartCoroutine(ShowBundle(key));
                }
            }
        }

        // The keys are copied first because entries are removed inside the loop, which would break
        // enumeration of the live dictionary.
        List<int> keyList = new List<int>(BundleInCountdown.Keys);
        foreach (int key in keyList)
        {
            string endTime = GameSave.GetBundleTime(key);
            DateTime endDate;
            ParseDateTime(endTime, out endDate);
            if (InGameTimer.RealTime > endDate)
            {
                Debug.Log("Bundle " + key + " ended");
                BundleComplete.SafeInvoke(key);
                BundleInCountdown.Remove(key);
                SceneInstance<NoticeController>.Instance.SetStatus(NoticeType.Store, BundleInCountdown.Count > 0);
            }
        }
    }

    /// <summary>
    /// Writes the countdown values to the save when the app pauses or quits.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SetCurrentBundleCountdownTime();
        }
    }

    void OnApplicationQuit()
    {
        SetCurrentBundleCountdownTime();
    }

    private IEnumerator ShowBundle(int key)
    {
        // Waits 5 s, places the floating button, waits 0.5 s more, then sends the fairy to it. The
        // second check keeps a bundle that another coroutine already moved from being added twice.
        yield return new WaitForSeconds(5f);
        if (ActiveBundle.ContainsKey(key))
        {
            GameObject button = SceneInstance<MainUIController>.Instance.PlaceBundleFloatingButton(key);
            yield return new WaitForSeconds(0.5f);
            SceneInstance<FairyController>.Instance.SendFairy(button);
            if (ActiveBundle.ContainsKey(key) && !BundleInCountdown.ContainsKey(key))
            {
                BundleInCountdown.Add(key, ActiveBundle[key]);
            }
            ActiveBundle.Remove(key);
            SceneInstance<NoticeController>.Instance.SetStatus(NoticeType.Store, BundleInCountdown.Count > 0);
        }
    }
}
