/*
 * Keeps one persistent GameAgent login wrapper and hands each login outcome on to ParseController.
 * InitGameService sets up the client, registers OnLogin and starts a 12-second countdown. If no
 * login has happened by then, the countdown passes Credentials to ParseController.InitiateLogin. A
 * successful login stops that countdown, stores the account id and requests auth data.
 * OnGetAuthData stores the token, then either queues InitiateLogin (the startup path, when
 * isInitialization is true) or calls LoginGPGS (the menu path); other outcomes start the game
 * directly. Menu requests go through LoginInWithAction, which caches the action index and shows a
 * loading popup polled against IsRequestEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalviNor;

public class GSController : SceneInstance<GSController>
{
    public const string GameSaveName = "Thor:WarOfTapnarok";
	public string AUTHDATA;
    /// <summary>
    /// Set to the token on a successful auth-data result and emptied when auth is reported
    /// disabled.
    /// </summary>
    string authData = string.Empty;
    const float COUNTDOWN_TIME = 12f;

    /// <summary>
    /// Only "id" and "token" are written in this class; the other keys stay empty here.
    /// GetCredentials returns this same instance, so callers see later writes and can change the
    /// values.
    /// </summary>
    Dictionary<string, string> Credentials = new Dictionary<string, string>()
    {
        { "id", string.Empty },
        { "token", string.Empty },
        { "pKeyUrl", string.Empty },
        { "sig", string.Empty },
        { "salt", string.Empty },
        { "timeStamp", string.Empty },
        { "bid", string.Empty }
    };
    /// <summary>
    /// Holds a GSAction as an int between LoginInWithAction and OnLoginWithAction. It is reset to 0
    /// after every callback.
    /// </summary>
    int cachedActionIndex = 0;
    /// <summary>
    /// Static condition for the loading popup. It is cleared when a request starts and set true on
    /// failure or when the achievement UI opens.
    /// </summary>
    public static bool IsRequestEnd = false;
    /// <summary>
    /// Lets LoginInWithAction skip setupClient once InitGameService has already run it.
    /// </summary>
    bool isClientSetup = false;
    IEnumerator startGameIEnumerator = null;
    /// <summary>
    /// Chooses the branch in OnGetAuthData: true after InitGameService, false as soon as any
    /// LoginInWithAction call is made.
    /// </summary>
    bool isInitialization = false;
	
	[HideInInspector]
	public bool showDownloadDataPopup;
    int timer = 8;

    Texture2D savedImage;

    void Awake()
    {
        // Uses the instance field of the SceneInstance base: the first copy survives scene loads
        // and any later copy destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
            Destroy(this.gameObject);
    }

    void Start ()
    {
    }

    public void InitGameService()
    {
        isInitialization = true;
        GameAgent.createInstanceIfNeed();
        // Registers OnLogin as an extra login callback, separate from the callback passed to
        // connect.
        GameAgent.Instance.addExtraLoginCallback(OnLogin);
        GameAgent.Instance.setupClient();
        isClientSetup = true;
        ParseController.Instance.debugMode = false;
        // Started by name because OnLogin stops it with the same string, and string-based
        // StopCoroutine only matches coroutines started by name.
        StartCoroutine("CountdownStartGameWithoutSignin");
    }

    /// <summary>
    /// Check if logged to GS
    /// </summary>
    public bool Authenticated
    {
        get { return GameAgent.Instance.isLogined(); }
    }

    /// <summary>
    /// Try Login without UI
    /// </summary>
    public void LoginSilently()
    {
        if (!GameAgent.Instance.isLogined())
        {
            // Nothing happens when already logged in, so OnLogin is not called again in that case.
            GameAgent.Instance.connect(OnLogin);
        }
    }

    /// <summary>
    /// A Generic Callback for Login
    /// </summary>
    /// <param name="_success">Status returned by the GS SDK</param>
    void OnLogin(GSCode _success)
	{
        if (_success == GSCode.SUCCESS)
        {
            // Clear WaitForSecond Coroutine
            StopCoroutine("CountdownStartGameWithoutSignin");
            Log("Logged in Game Services");
            GameSave.GameServiceActive = true;
            Credentials["id"] = GameAgent.Instance.getAccountId();
            if (InitGame.Instance != null)  InitGame.Instance.SetLoadingBar(0.5f);

            // Kept so that OnGetAuthData can stop this ParseController countdown once auth data
            // arrives. It runs on this MonoBehaviour, not on ParseController.
            startGameIEnumerator = ParseController.Instance.CountdownStartGameWithoutSignin();
            StartCoroutine(startGameIEnumerator);

            // The login flow continues in OnGetAuthData, which decides how ParseController starts.
            GameAgent.Instance.getAuthData(OnGetAuthData);
	    }
    }

    /// <summary>
    /// Callback for the menu Login action. Success goes on to auth data as in OnLogin, but without
    /// touching the countdowns.
    /// </summary>
    void OnLoginFromMenu(GSCode _success)
    {
        if (_success == GSCode.SUCCESS)
        {
            GameSave.GameServiceActive = true;
            Credentials["id"] = GameAgent.Instance.getAccountId();
            GameAgent.Instance.getAuthData(OnGetAuthData);
        }
        else
        {
            PopupManager.Instance.ShowMessagePopup("Error", "Failed to retrieve data");
            // Failure satisfies the loading popup's condition so its wait ends.
            IsRequestEnd = true;
        }
    }

    void OnLoginWithAction(GSCode _success)
    {
        if (_success == GSCode.SUCCESS)
        {
            ExecuteAction((GSAction)cachedActionIndex);
            Log("OnLoginWithAction : " + cachedActionIndex.ToString());
        }
        else
        {
            GSAction action = (GSAction)cachedActionIndex;
            // Login and SaveGame failures are reported through the cloud-save manager; every other
            // action gets the generic error popup.
            if (action == GSAction.Login || action == GSAction.SaveGame)
            {
                // Show Popup
                Singleton<PGCloudSavedGameManager>.Instance.PlayerNotAuthenticated("Failed to Login Social");
                Log("CloudSave: Failed to login Social");
            }
            else
            {
                PopupManager.Instance.ShowMessagePopup("Error", "Failed to retrieve data");
            }
            IsRequestEnd = true;
            Log("Failed to Login Social");
        }
        // Runs on both outcomes, so a later connect never sees a stale action.
        cachedActionIndex = 0;
    }
    void OnLogout(GSCode _success)
    {
        if (_success == GSCode.SUCCESS)
	    {
            Log("Successfully Logged Out.");
        }
    }

    public void LoginInWithAction(GSAction action)
    {
        LoginInWithAction((int)action);
    }

    /// <summary>
    /// When already authenticated, the action runs at once with no popup and no connect.
    /// </summary>
    public void LoginInWithAction(int index)
    {
        isInitialization = false;
        if (!Authenticated)
        {
            cachedActionIndex = index;
            IsRequestEnd = false;
            PopupManager.Instance.ShowAdvanceLoadingPopup(new ConditionResult(() =>
            {
                return IsRequestEnd;
            }), COUNTDOWN_TIME);

            // Covers menu logins made before InitGameService has set up the client.
            if (!isClientSetup)
            {
                GameAgent.createInstanceIfNeed();
                GameAgent.Instance.setupClient();
            }
            // The Login action goes through OnLoginFromMenu, which fetches auth data. Every other
            // action waits for OnLoginWithAction, which runs it after connecting.
            if (index == (int)GSAction.Login)
            {
				showDownloadDataPopup = true;
                GameAgent.Instance.connect(OnLoginFromMenu);
            }
            else
            {
                GameAgent.Instance.connect(OnLoginWithAction);
            }
        }
        else
        {
            ExecuteAction((GSAction)index);
        }
    }

    /// <summary>
    /// Only Achievement sets IsRequestEnd here. SaveGame only logs, and LoadSave and unknown values
    /// do nothing.
    /// </summary>
    void ExecuteAction(GSAction action)
    {
        switch (action)
        {
            // Connects again even when already authenticated, going through the same
            // OnLoginFromMenu path.
            case GSAction.Login:
				showDownloadDataPopup = true;
				GameAgent.Instance.connect(OnLoginFromMenu);
				Debug.Log ("Re-login");
                break;
            case GSAction.Leaderboard:
                GameAgent.Instance.showDefaultLeaderBoardUI();
                Debug.Log("Showing Leaderboard");
                break;
            case GSAction.Achievement:
                IsRequestEnd = true;
                GameAgent.Instance.showAchievementUI();
                Debug.Log("Showing Achievement");
                break;
            case GSAction.SaveGame:
                Debug.Log("Saving to cloud");
                break;
            case GSAction.LoadSave:
                break;
            default: break;
        }
    }

    /// <summary>
    /// Logout
    /// </summary>
    public void LogoutGameService()
    {
        Log("Signing out from Game Service");
        GameAgent.Instance.logout(OnLogout);
    }
    
	void OnGetAuthData(GSCode _success, string _data)
    {
        // Stops the ParseController countdown started in OnLogin first, so it cannot also start
        // the game after this result has been handled.
        if (startGameIEnumerator != null)   StopCoroutine(startGameIEnumerator);
        if (_success == GSCode.SUCCESS)
        {
            authData = _data;
            Credentials["token"] = _data;

            Log("ID : " + Credentials["id"]);
            
			// debugMode is set false in InitGameService, so this branch is taken unless something
			// else turns it on.
			if (!ParseController.Instance.debugMode)
            {
				if (isInitialization)
				{
					// Queued through Dispatcher instead of being called directly inside the
					// GameAgent callback.
					Dispatcher.Instance.Enqueue ( delegate {
						ParseController.Instance.InitiateLogin ( Credentials );
					});
				}
				else
				{
					ParseController.Instance.LoginGPGS ( Credentials["id"], Credentials["token"] );
				}
            }
            else
                ParseController.Instance.StartGameDirectly();
        }
        else if (_success == GSCode.AUTH_DISABLED)
        {
            authData = string.Empty;
            ParseController.Instance.StartGameDirectly();
        }
        else
        {
            ParseController.Instance.StartGameDirectly();
        }
    }

    void GetGCAuthData(string data)
    {
    }
    /// <summary>
    /// After COUNTDOWN_TIME (12 s), if still not logged in, ParseController gets whatever
    /// Credentials hold; this lets the game go on without sign-in.
    /// </summary>
    IEnumerator CountdownStartGameWithoutSignin()
    {
        yield return new WaitForSeconds(COUNTDOWN_TIME);
        if(!Authenticated)
        {
            Debug.Log("Pass to ParseController");
            ParseController.Instance.InitiateLogin(Credentials);
        }
    }
    void Log(string msg) { Debug.Log(msg); }

    // Credentials handling

    public Dictionary<string, string> GetCredentials() { return Credentials; }

    // Cloud handler
    public void CaptureScreenshot()
    {
        // ReadPixels copies from the active render target, so what is captured depends on when in
        // the frame this is called. Apply uploads the pixels. The previous capture is released.
        if (savedImage != null) Destroy(savedImage);
        savedImage = new Texture2D(Screen.width, Screen.height);
        savedImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        savedImage.Apply();
        Debug.Log("#Cloud: Captured screen: " + savedImage);
    }

    /// <summary>
    /// Sets IsRequestEnd, which ends the loading popup's wait.
    /// </summary>
    void OnActionEnd(bool _success)
    {
        IsRequestEnd = true;
    }
}
