/*
 * Persistent singleton that drives an ad and promotion agent. Awake initializes the agent client,
 * Start connects it with consent set, and a successful connection advances the loading bar and
 * starts Parse. Initialize must run before interstitials are offered: it records a start time,
 * hooks the game timer and popup-closed events, and passes the user id and language. An
 * interstitial is attempted whenever a popup closes while canShow is set. A successful show clears
 * canShow, and OnTimeUpdate sets it again once interval minutes have passed since the last show.
 */
using System;
using Evmevan;
using Evmevan.BRIDATEC;
using CalviNor;
using UnityEngine;
using Parse;
using TMPro;
using UnityEngine.UI;

public class BRIDATECController : MonoBehaviour
{
    private static BRIDATECController instance = null;
    [SerializeField]
    private float interval = 10f;
    private DateTime lastShownTime;
    private bool canShow;
    private bool isMoreGameShown;
    public static MethodBool MoreGameCallback;
    private string privacyPolicyLink = "http://studio.example/index.php/contact-us/privacy-policy";

    public static BRIDATECController Instance
    {
        get
        {
            return instance;
        }
    }

    public bool CanShowInterstitial
    {
        get
        {
            return canShow;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps the first instance across scene loads; later copies destroy their own
            // GameObject, while the client init call below still runs for them.
            DontDestroyOnLoad(this);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        BRIDATECAgent.Instance.initClient();
    }

    private void Start()
    {
        CheckConsent();
    }

    public void Initialize()
    {
        lastShownTime = DateTime.UtcNow;
        InGameTimer.TimeUpdateEvent += OnTimeUpdate;
        SceneInstance<PopupManager>.Instance.OnPopupClosed += OnPopupClosed;
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            BRIDATECAgent.Instance.setCustomUserId(ParseUser.CurrentUser.ObjectId);
        }
        BRIDATECAgent.Instance.setCustomLanguage(GameSave.GameLanguage);
        // Allows a first interstitial right after initialization without waiting a full interval.
        canShow = true;
    }

    private void OnDestroy()
    {
        InGameTimer.TimeUpdateEvent -= OnTimeUpdate;
        if(SceneInstance<PopupManager>.Instance != null)
        {
            SceneInstance<PopupManager>.Instance.OnPopupClosed -= OnPopupClosed;
        }
        Destroy(this.gameObject);
    }

    private void CheckConsent()
    {
        // Both branches connect; the first also records consent when none was given yet.
        if (!BRIDATECAgent.Instance.isConsentGiven())
        {
            BRIDATECAgent.Instance.setConsent(true);
            BRIDATECAgent.Instance.connect(OnConnect);
        }
        else
        {
            BRIDATECAgent.Instance.connect(OnConnect);
        }
    }

    private void OnConsentShown(bool _consent)
    {
        BRIDATECAgent.Instance.setConsent(true);
        BRIDATECAgent.Instance.connect(OnConnect);
    }

    private void OnConnect(bool _connect)
    {
        if (_connect)
        {
            if(SceneInstance<InitGame>.Instance != null)
            {
                SceneInstance<InitGame>.Instance.SetLoadingBar(10f);
            }
            SceneInstance<ParseController>.Instance.InitParse();
        }
        else
        {
            Debug.Log("Unable to connect to BRIDATEC");
        }
    }

    private void OnTimeUpdate()
    {
        var diff = lastShownTime.AddMinutes(interval) - DateTime.UtcNow;
        // interval is in minutes. With the default of 10, canShow turns true on the first tick
        // more than ten minutes after lastShownTime.
        if (DateTime.UtcNow > lastShownTime.AddMinutes(interval))
        {
            canShow = true;
        }
    }

    public void ShowMoreGame()
    {
        if (BRIDATECAgent.Instance.isMoreGameReady())
        {
            BRIDATECAgent.Instance.showMoreGame(OnMoreGameClosed);
        }
        else
        {
            // When the content is not ready, it is cached and the show request is still made right
            // after.
            BRIDATECAgent.Instance.cacheMoreGame();
            BRIDATECAgent.Instance.showMoreGame(OnMoreGameClosed);
        }
    }

    public void ShowInterstitial()
    {
        // The agent reports whether the ad was shown, and only then does the cooldown restart.
        if (BRIDATECAgent.Instance.showInterstitial("menu", OnInterstitialShown))
        {
            lastShownTime = DateTime.UtcNow;
            canShow = false;
        }
    }

    public void ShowInterstitial(string _placementName)
    {
        if (BRIDATECAgent.Instance.showInterstitial(_placementName, OnInterstitialShown))
        {
            lastShownTime = DateTime.UtcNow;
            canShow = false;
        }
    }

    private void OnMoreGameClosed()
    {
        MoreGameCallback.SafeInvoke(true);
    }

    private void OnPopupClosed(string type)
    {
        if(canShow)
        {
            ShowInterstitial();
        }
    }

    private void OnInterstitialShown()
    {
        Debug.Log("Interstitial Shown at " + lastShownTime);
    }
}
