/*
 * Wraps the GameAnalytics SDK behind one persistent object: the first instance survives scene
 * loads, and later copies destroy their GameObjects. Most methods forward straight to the matching
 * SDK call, while a few choose among overloads from optional arguments. GameSave.IsFirstSession
 * gates the first-session logs and is cleared when the application quits, so those events are sent
 * only until the first quit.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class GameAnalyticsManager : MonoBehaviour
{
    private static GameAnalyticsManager instance = null;

    public static GameAnalyticsManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Instance stays null until the first Awake runs, so callers reaching it earlier get null.
    /// </summary>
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
        GameAnalytics.Initialize();
    }

    /// <summary>
    /// The argument is passed straight to the SDK's enable flag.
    /// </summary>
    public void SetEnableManualSessionHandling(bool enable)
    {
        GameAnalytics.SetEnabledManualSessionHandling(enable);
    }

    public void SetSession(bool active)
    {
        if (active)
        {
            GameAnalytics.StartSession();
        }
        else
        {
            GameAnalytics.EndSession();
        }
    }

    public void LogBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature = "")
    {
        // Always reports a Google Play business event; signature defaults to an empty string.
        GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType, receipt, signature);
    }

    /// <summary>
    /// Picks the overload from which progression strings are non-empty, checked in order: an empty
    /// progression02 sends only progression01 even if progression03 is set, and both set sends all
    /// three. A negative score means no score is sent, so a score of 0 is still reported.
    /// </summary>
    public void LogProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score = -1)
    {
        if (string.IsNullOrEmpty(progression02) == true)
        {
            if (score >= 0)
            {
                GameAnalytics.NewProgressionEvent(status, progression01, score);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(status, progression01);
            }
        }
        else if (string.IsNullOrEmpty(progression02) == false && string.IsNullOrEmpty(progression03) == true)
        {
            if (score >= 0)
            {
                GameAnalytics.NewProgressionEvent(status, progression01, progression02, score);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(status, progression01, progression02);
            }
        }
        else
        {
            if (score >= 0)
            {
                GameAnalytics.NewProgressionEvent(status, progression01, progression02, progression03, score);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(status, progression01, progression02, progression03);
            }
        }
    }

    /// <summary>
    /// Values at or below -1 count as absent, so -1 itself is never sent as a value, while -0.5 is.
    /// </summary>
    public void LogDesignEvent(string eventName, float eventValue = -1f)
    {
        if (eventValue <= -1f)
        {
            GameAnalytics.NewDesignEvent(eventName);
        }
        else
        {
            GameAnalytics.NewDesignEvent(eventName, eventValue);
        }
    }

    public void LogResourceEvent(GAResourceFlowType type, string currency, float amount, string itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(type, currency, amount, itemType, itemId);
    }

    /// <summary>
    /// Only indexes 1 to 3 map to SDK dimensions; any other index is only written to the log.
    /// </summary>
    public void SetCustomDimension(int index, string customDimension)
    {
        switch (index)
        {
            case 1:
                GameAnalytics.SetCustomDimension01(customDimension);
                break;
            case 2:
                GameAnalytics.SetCustomDimension02(customDimension);
                break;
            case 3:
                GameAnalytics.SetCustomDimension03(customDimension);
                break;
            default:
                Debug.Log("GameAnalyticsManager: Invalid custom dimension " + index);
                break;
        }
    }

    public void SetFacebookId(string id)
    {
        GameAnalytics.SetFacebookId(id);
    }

    public void SetGender(GAGender gender)
    {
        GameAnalytics.SetGender(gender);
    }

    public void SetBirthYear(int year)
    {
        GameAnalytics.SetBirthYear(year);
    }

    public void LogFirstSession(string eventName)
    {
        if (GameSave.IsFirstSession)
        {
            LogDesignEvent(eventName);
        }
    }

    public void LogFirstSessionProgression(string progression01, string progression02)
    {
        if (GameSave.IsFirstSession)
        {
            // Sends a Complete progression with progression03 empty, so the two-part overload is
            // used when progression02 is set.
            LogProgressionEvent(GAProgressionStatus.Complete, progression01, progression02, string.Empty);
        }
    }

    void OnApplicationQuit()
    {
        // Cleared on quit, so the next launch no longer counts as a first session.
        GameSave.IsFirstSession = false;
    }
}
