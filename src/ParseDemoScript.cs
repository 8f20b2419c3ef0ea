/*
 * A Unity demo panel that drives sign-up, sign-in, linking, user data, queries, cloud functions
 * and config through the ParseAgent singleton, and a game-service login through GameAgent. Buttons
 * call the public On...Clicked handlers, which pass the matching input fields to ParseAgent along
 * with a private completion callback. Each callback writes a result line into msg and may raise
 * m_needUpdateLogin or m_needFetchData. FixedUpdate acts on those two flags and clears them, and
 * Update copies msg into m_message every frame, so no callback touches the UI widgets directly.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityEngine.UI;

public class ParseDemoScript : MonoBehaviour
{
    /// <summary>
    /// Shows msg. Update overwrites it every frame, so text set on it anywhere else lasts at most
    /// one frame.
    /// </summary>
    public Text m_message;
    public InputField m_objectIdField;
    public InputField m_userIdField;
    /// <summary>
    /// Its option indices are cast straight to LoginMethod in OnLoginMethodChanged.
    /// </summary>
    public Dropdown m_loginMethodDropDown;
    public GameObject m_normalLoginObj;
    public InputField m_usernameField;
    public InputField m_passwordField;
    public GameObject m_anonymousObj;
    public InputField m_anonymousIDField;
    public GameObject m_facebookObj;
    public InputField m_fbIdField;
    public InputField m_fbAccessTokenField;

    public GameObject m_gpgamesObj;
    public InputField m_gpgamesIdField;
    public InputField m_gpgamesAccessTokenField;

    public GameObject m_gcenterObj;
    public InputField m_gcenterIdField;
    public InputField m_gcenterPKUrlField;
    public InputField m_gcenterSigField;
    public InputField m_gcenterSaltField;
    public InputField m_gcenterTimeStampField;
    public InputField m_gcenterBundleIDField;

    public GameObject m_xiaomiObj;
    public InputField m_xiaomiIdField;
    public InputField m_xiaomiLoginTokenField;
    public Toggle m_xiaomiDebug;

    public InputField m_dataField;
    public InputField m_queryField;
    
    /// <summary>
    /// Picks which credential panel is shown and which ParseAgent call each button makes. Every
    /// switch below branches on it.
    /// </summary>
    protected LoginMethod m_loginMethod = LoginMethod.Normal;
    /// <summary>
    /// Set by Start and by the sign-up, login, logout, link and unlink callbacks. FixedUpdate
    /// consumes it by calling UpdateLoginMethod once and clearing it.
    /// </summary>
    protected bool m_needUpdateLogin = false;
    /// <summary>
    /// Set by Start (only when a user is already available) and by the sign-up, login, logout and
    /// successful-sync callbacks. While it is true, OnFetchDataClicked appends to msg instead of
    /// replacing it.
    /// </summary>
    protected bool m_needFetchData = false;

    /// <summary>
    /// The single status text. Callbacks, the find-query continuation and the click handlers write
    /// it, and only Update reads it.
    /// </summary>
    private string msg = string.Empty;
    
    // Start is called before the first frame update
    void Start()
    {
        // The ParseAgent singleton must exist before ParseAgent.Instance is read two lines below,
        // and before any button handler uses it.
        ParseAgent.createInstanceIfNeed();
        var methodNames = Enum.GetNames(typeof(LoginMethod));
        // AddOptions appends after any options the dropdown already has. Index n maps to the nth
        // enum name only if the dropdown starts empty and the LoginMethod values run 0, 1, 2 and
        // so on in declaration order.
        m_loginMethodDropDown.AddOptions(new List<string>(methodNames));
        m_loginMethodDropDown.onValueChanged.AddListener(OnLoginMethodChanged);

        m_loginMethod = LoginMethod.Normal;
        // Deferred to the first FixedUpdate, which shows the Normal panel and fills the ID fields.
        m_needUpdateLogin = true;
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            m_needFetchData = true;
        }

        GameAgent.createInstanceIfNeed();
        GameAgent.Instance.setupClient();
        // OnLogin also runs for game-service logins started outside OnLoginGSClicked, so the
        // auth-data chain starts after those too.
        GameAgent.Instance.addExtraLoginCallback(OnLogin);
    }

    void FixedUpdate()
    {
        // The login panel is updated before the data is fetched. The flag is cleared only after
        // OnFetchDataClicked returns, because that method reads m_needFetchData to decide whether
        // to append to msg.
        if (m_needUpdateLogin)
        {
            UpdateLoginMethod();
            m_needUpdateLogin = false;
        }

        if (m_needFetchData)
        {
            OnFetchDataClicked();
            m_needFetchData = false;
        }
    }

    private void onSignUpDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Sign Up Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        // A new or changed current user alters both the object ID shown and the user data, so both
        // refreshes are queued.
        m_needUpdateLogin = true;
        m_needFetchData = true;
    }
    
    private void onLoginDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Login Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        m_needUpdateLogin = true;
        m_needFetchData = true;
    }

    private void onLogoutDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Logout Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        m_needUpdateLogin = true;
        m_needFetchData = true;
    }
    
    /// <summary>
    /// A sync changes only the user's data, so only the fetch is requested and the login panel is
    /// left alone. A failed sync requests nothing, or the fetch would start it again.
    /// </summary>
    private void onSyncUserDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("SyncUser Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        if (_result == PFCode.Success)
        {
            m_needFetchData = true;
        }
    }

    private void onSaveDataDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Save Data Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
    }

    private void onLinkedDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Linked Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        // Linking changes only the linked IDs UpdateLoginMethod shows, so no data fetch is queued.
        m_needUpdateLogin = true;
    }

    private void onUnlinkedDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Unlink Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        m_needUpdateLogin = true;
    }

    private void onCheckAccountNullReturned(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        // On this call, Success means no account exists for the given ID. That is why it is shown
        // as "Account is Null" rather than the code.
        msg = string.Format("Check Account Null Result: {0}, Parse Err Code: {1}, Message: {2}",
            _result == PFCode.Success ? "Account is Null" : _result.ToString(), _parseErrorCode, _msg);
    }

    private void onServerDateDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg, string _date)
    {
        // Convert.ToDateTime parses with the current culture. A null _date gives
        // DateTime.MinValue, and a string it cannot parse throws FormatException before msg is
        // set.
        DateTime date = Convert.ToDateTime(_date);
        msg = string.Format("Server Date Result: {0}, Parse Err Code: {1}, message: {2}, date: {3}", _result, _parseErrorCode, _msg, date);
    }
    
    private void onServerUserIdDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg, string _id)
    {
        msg = string.Format("Server Date Result: {0}, Parse Err Code: {1}, message: {2}, id: {3}", _result, _parseErrorCode, _msg, _id);
    }

    private void onCreateAnnoymousDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Create Annoymous Result: {0}, Parse Err Code: {1}, message: {2}", _result.ToString(), _parseErrorCode.ToString(), _msg);
    }

    private void onExtendSessionBack(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = string.Format("Extend Session Token Result: {0}, Parse Err Code: {1}, message: {2}", _result.ToString(), _parseErrorCode.ToString(), _msg);
    }

    private void UpdateLoginMethod()
    {
        // Each of the six LoginMethod values enables exactly its own panel and disables the other
        // five.
        m_normalLoginObj.SetActive(m_loginMethod == LoginMethod.Normal);
        m_anonymousObj.SetActive(m_loginMethod == LoginMethod.Anonymous);
        m_facebookObj.SetActive(m_loginMethod == LoginMethod.Facebook);
        m_gpgamesObj.SetActive(m_loginMethod == LoginMethod.GooglePlayGames);
        m_gcenterObj.SetActive(m_loginMethod == LoginMethod.GameCenter);
        m_xiaomiObj.SetActive(m_loginMethod == LoginMethod.XiaoMi);

        // The object ID is read only when ParseAgent reports a current user. Otherwise the field
        // is blanked.
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            m_objectIdField.text = ParseUser.CurrentUser.ObjectId;
        }
        else
        {
            m_objectIdField.text = string.Empty;
        }
        
        switch(m_loginMethod)
        {
            // Normal login has no linked account type, so the user ID field is cleared.
            case LoginMethod.Normal:
                m_userIdField.text = string.Empty;
                break;
            case LoginMethod.Anonymous:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.ANONYMOUS);
                break;
            case LoginMethod.Facebook:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.FACEBOOK);
                break;
            case LoginMethod.GooglePlayGames:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES);
                break;
            case LoginMethod.GameCenter:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.GAME_CENTER);
                break;
            case LoginMethod.XiaoMi:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.XIAO_MI);
                break;
            
        }
    }

    /// <summary>
    /// Appends the two config values to whatever msg already holds. On a failed sync, msg is left
    /// unchanged.
    /// </summary>
    void OnConfigReturned(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        if (_result == PFCode.Success)
        {
            ParseConfig config = ParseAgent.Instance.currentParseConfig;
            string version = "CONFIG : ";
            // TryGetValue always assigns its out argument, so each lookup replaces version's
            // previous value.
            config.TryGetValue("ANDROID_VERSION", out version);

            msg += "ANDROID : " + version;
            config.TryGetValue("IOS_VERSION", out version);
            msg += "\nIOS : " + version;
        }
    }
    
    public void OnLoginMethodChanged(int newOption)
    {
        // Updates the panels right away instead of through the FixedUpdate flag, because this runs
        // on the UI event.
        m_loginMethod = (LoginMethod)newOption;
        UpdateLoginMethod();
    }

    public void OnLoginGSClicked()
    {
        // Starts the chain OnLogin, OnAuthData, OnCheckAccountIsNull, then sign-up or sign-in for
        // Google Play Games, which ends in onLoginDone.
        GameAgent.Instance.connect(OnLogin);
    }

    private void OnLogin(GSCode _success)
    {
        if (_success == GSCode.Success)
        {
            msg = "Login GS Success. Getting Auth Data... " + GameAgent.Instance.getAccountId();
            // GameAgent's account ID is only shown in msg. The Parse calls that follow use the Id
            // field.
            GameAgent.Instance.getAuthData(OnAuthData);
        }
        else
        {
            msg = "Login GS Failed." + _success.ToString();
        }
    }

    /// <summary>
    /// Id is never reassigned in this class, so every check, sign-up and sign-in in the
    /// game-service chain uses this initial value. authData is replaced by each successful
    /// OnAuthData.
    /// </summary>
    private string Id = "GOOGLE_ID";
    private string authData = "AUTH_DATA";
    
    private void OnAuthData(GSCode _success, string data)
    {
        if (_success == GSCode.Success)
        {
            msg = "Get Auth Data success. " + data + "\nChecking Account is null.";
            // Saved so that OnCheckAccountIsNull and OnSignUp can pass it on after the
            // asynchronous account check.
            authData = data;
            ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GOOGLE_PLAY_GAMES, Id, OnCheckAccountIsNull);

        }
        else
        {
            msg = "Get Auth Data Failed." + _success.ToString();
        }
    }

    private void OnCheckAccountIsNull(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        // Success here means no account exists, so a new one is created. Any other result,
        // including an error, falls through to signing in with the same Id and authData.
        if (_result == PFCode.Success)
        {
            msg = "Account not exist, signing up account..";
            ParseAgent.Instance.signUpGPGames(Id, authData, OnSignUp);
        }
        else
        {
            msg = "Account exist, signing in account..";
            ParseAgent.Instance.signInGPGames(Id, authData, onLoginDone);
        }
    }

    private void OnSignUp(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        if (_result == PFCode.Success)
        {
            msg = "Sign Up Done, signing in account..";
            // Signing in after a successful sign-up ends in onLoginDone, which queues the
            // login-panel and data refreshes.
            ParseAgent.Instance.signInGPGames(Id, authData, onLoginDone);
        }
        else
        {
            msg = string.Format("Sign Up Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        }
    }
    
    public void OnSignUpClicked()
    {
        switch (m_loginMethod)
        {
            case LoginMethod.Normal:
                ParseAgent.Instance.signUp(m_usernameField.text, m_passwordField.text, string.Empty, onSignUpDone);
                break;
            case LoginMethod.Anonymous:
                // An empty anonymous ID selects the overload with no ID. Otherwise the typed ID is
                // sent as the account's ID.
                if (string.IsNullOrEmpty(m_anonymousIDField.text))
                {
                    ParseAgent.Instance.signUpAnonymous(onSignUpDone);
                }
                else
                {
                    ParseAgent.Instance.signUpAnonymous(m_anonymousIDField.text, onSignUpDone);
                }
                break;
            case LoginMethod.Facebook:
                ParseAgent.Instance.signUpFacebook(m_fbIdField.text, m_fbAccessTokenField.text, onSignUpDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.signUpGPGames(m_gpgamesIdField.text, m_gpgamesAccessTokenField.text, onSignUpDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.signUpGameCenter(m_gcenterIdField.text, m_gcenterPKUrlField.text, m_gcenterSigField.text, m_gcenterSaltField.text, m_gcenterTimeStampField.text, m_gcenterBundleIDField.text, onSignUpDone);
                break;
            case LoginMethod.XiaoMi:
                // The Xiaomi calls here and below also pass the debug toggle's current state.
                ParseAgent.Instance.signUpXiaoMi(m_xiaomiIdField.text, m_xiaomiDebug.isOn, m_xiaomiLoginTokenField.text, onSignUpDone);
                break;
        }
    }

    public void OnLoginClicked()
    {
        switch (m_loginMethod)
        {
            case LoginMethod.Normal:
                ParseAgent.Instance.signIn(m_usernameField.text, m_passwordField.text, onLoginDone);
                break;
            case LoginMethod.Anonymous:
                // Unlike sign-up, an empty anonymous ID is passed through as-is.
                ParseAgent.Instance.signInAnonymous(m_anonymousIDField.text, onLoginDone);
                break;
            case LoginMethod.Facebook:
                ParseAgent.Instance.signInFacebook(m_fbIdField.text, m_fbAccessTokenField.text, onLoginDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.signInGPGames(m_gpgamesIdField.text, m_gpgamesAccessTokenField.text, onLoginDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.signInGameCenter(m_gcenterIdField.text, m_gcenterPKUrlField.text, m_gcenterSigField.text, m_gcenterSaltField.text, m_gcenterTimeStampField.text, m_gcenterBundleIDField.text, onLoginDone);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.signInXiaoMi(m_xiaomiIdField.text, m_xiaomiDebug.isOn, m_xiaomiLoginTokenField.text, onLoginDone);
                break;
        }
    }

    public void OnLogoutClicked()
    {
        ParseAgent.Instance.logoutCurrentUser(onLogoutDone);
    }

    public void OnIsLinkedClicked()
    {
        ParseAccountType type;
        switch (m_loginMethod)
        {
            case LoginMethod.Facebook:
                type = ParseAccountType.FACEBOOK;
                break;
            case LoginMethod.GooglePlayGames:
                type = ParseAccountType.GOOGLE_PLAY_GAMES;
                break;
            case LoginMethod.GameCenter:
                type = ParseAccountType.GAME_CENTER;
                break;
            case LoginMethod.Anonymous:
                type = ParseAccountType.ANONYMOUS;
                break;
            case LoginMethod.XiaoMi:
                type = ParseAccountType.XIAO_MI;
                break;
            // Normal login has no linked account type, so it is reported as unsupported and
            // nothing is checked. isUserLinked answers synchronously, without a callback.
            default:
                msg = "Not Supported!";
                return;
        }
        msg = string.Format("Check if Account is Linked With {0} : {1}", m_loginMethod, ParseAgent.Instance.isUserLinked(type));
    }

    public void OnLinkedClicked()
    {
        switch (m_loginMethod)
        {
            case LoginMethod.Facebook:
                ParseAgent.Instance.linkUserFacebook(m_fbIdField.text, m_fbAccessTokenField.text, onLinkedDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.linkUserGPGames(m_gpgamesIdField.text, m_gpgamesAccessTokenField.text, onLinkedDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.linkUserGameCenter(m_gcenterIdField.text, m_gcenterPKUrlField.text, m_gcenterSigField.text, m_gcenterSaltField.text, m_gcenterTimeStampField.text, m_gcenterBundleIDField.text, onLinkedDone);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.linkUserXiaoMi(m_xiaomiIdField.text, m_xiaomiDebug.isOn, m_xiaomiLoginTokenField.text, onLinkedDone);
                break;
            // Normal and Anonymous reach this branch, so only the four external services can be
            // linked from the demo.
            default:
                msg = "Not Supported!";
                break;
        }
    }
    
    public void OnUnlinkedClicked()
    {
        switch (m_loginMethod)
        {
            case LoginMethod.Facebook:
                ParseAgent.Instance.unlinkUserFacebook(onUnlinkedDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.unlinkUserGPGames(onUnlinkedDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.unlinkUserGameCenter(onUnlinkedDone);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.unlinkUserXiaoMi(onUnlinkedDone);
                break;
            // Anonymous and Normal cannot be unlinked here.
            default:
                msg = "Not Supported!";
                break;
        }
    }

    /// <summary>
    /// Runs the same account-existence check as the game-service chain, with the ID typed for the
    /// selected service. Only the result is reported, and no sign-up follows.
    /// </summary>
    public void OnCheckAccountAvailableClicked()
    {
        switch (m_loginMethod)
        {
            case LoginMethod.Anonymous:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.ANONYMOUS, m_anonymousIDField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.Facebook:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.FACEBOOK, m_fbIdField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GOOGLE_PLAY_GAMES, m_gpgamesIdField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GAME_CENTER, m_gcenterIdField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.XIAO_MI, m_xiaomiIdField.text, onCheckAccountNullReturned);
                break;
            default:
                msg = "Not Supported!";
                break;
        }
    }

    public void OnGetUserIdClicked()
    {
        ParseAccountType type;
        switch (m_loginMethod)
        {
            case LoginMethod.Anonymous:
                type = ParseAccountType.ANONYMOUS;
                break;
            case LoginMethod.Facebook:
                type = ParseAccountType.FACEBOOK;
                break;
            case LoginMethod.GooglePlayGames:
                type = ParseAccountType.GOOGLE_PLAY_GAMES;
                break;
            case LoginMethod.GameCenter:
                type = ParseAccountType.GAME_CENTER;
                break;
            case LoginMethod.XiaoMi:
                type = ParseAccountType.XIAO_MI;
                break;
            default:
                msg = "Not Supported!";
                return;
        }
        // getLinkedID is called twice, once for the empty test and once for the text. A null or
        // empty ID gives the not-linked message.
        msg = "Your Linked Id: " + (string.IsNullOrEmpty(ParseAgent.Instance.getLinkedID(type)) ? "You are not linked to current Service Yet!" : ParseAgent.Instance.getLinkedID(type));
    }

    public void OnExtendSessionClicked()
    {
        // The result is only reported, and no refresh flag is raised.
        ParseAgent.Instance.extendSessionToken(onExtendSessionBack);
    }

    public void OnFetchDataClicked()
    {
        string tempMsg = "\n";
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            // Cached user data is read directly. Otherwise a sync is started, and onSyncUserDone
            // requests this fetch again once the sync succeeds.
            if (ParseAgent.Instance.IsUserDataAvailable)
            {
                // Only the "data" key is read. A missing value blanks the field instead of leaving
                // the previous text.
                System.Object data = ParseAgent.Instance.getUserData("data");
                if (data != null)
                {
                    m_dataField.text = data.ToString();
                }
                else
                {
                    m_dataField.text = string.Empty;
                }
                tempMsg = "Get Data Directly: " + m_dataField.text;
            }
            else
            {
                ParseAgent.Instance.syncCurrentUser(onSyncUserDone);
                tempMsg = "Sync User Before Get Data";
            }
        }
        else
        {
            m_dataField.text = string.Empty;
            tempMsg = "Please Login Before Fetch Data";
        }

        // This is true only when FixedUpdate calls the method after a callback, so the fetch line
        // is appended to that callback's message. For example, "Login Result: Success, ..."
        // becomes "Login Result: Success, ...Get Data Directly: 42". A button click sees the flag
        // cleared and replaces msg.
        if (m_needFetchData)
        {
            msg += tempMsg;
        }
        else
        {
            msg = tempMsg;
        }
    }

    public void OnSaveDataClicked()
    {
        // The value is set before the save is started, so the save includes the field text as a
        // string under "data".
        ParseAgent.Instance.setUserData("data", m_dataField.text);
        ParseAgent.Instance.saveUserData(onSaveDataDone);
    }

    public void OnFindObjectClicked()
    {
        ParseQuery<ParseUser> query = new ParseQuery<ParseUser>();
        // Finds users whose "data" equals the query field text exactly. The continuation changes
        // only msg, and Update later shows it.
        query.WhereEqualTo("data", m_queryField.text).FindAsync().ContinueWith(task =>
        {
            ParseException.ErrorCode tempErrCode;
            string errMsg;
            // checkTaskComplete turns the finished task into a PFCode plus an error code and
            // message, which are written to msg before any results are read.
            PFCode result = ParseAgent.checkTaskComplete(task, out tempErrCode, out errMsg);
            msg = string.Format("Find Object Result: {0}, Parse Err Code: {1}, message: {2}", result, tempErrCode, errMsg);

            // task.Result is read only on success, because reading it on a faulted task throws.
            // With no matches, msg holds only the header line.
            if (result == PFCode.Success)
            {
                List<ParseUser> results = new List<ParseUser>(task.Result);
                foreach (ParseUser user in results)
                {
                    msg += "Result: " + user.ObjectId + "\n";
                }
            }
        });
    }

    public void OnGetServerDateClicked()
    {
        // Both cloud calls send an empty parameter dictionary and expect a string result, which is
        // passed to the callback as its last argument.
        ParseAgent.Instance.callCloudFunction<string>("getServerTime", new Dictionary<string, object>(), onServerDateDone);
    }

    public void OnGetRandomUserIdClicked()
    {
        Debug.Log("ONRandomUserIdClicked");
        ParseAgent.Instance.callCloudFunction<string>("getRandomUserId", new Dictionary<string, object>(), onServerUserIdDone);
    }

    public void OnGetConfigClicked()
    {
        // On success, OnConfigReturned appends the config values to msg.
        ParseAgent.Instance.syncConfigFile(OnConfigReturned);
    }
    
    public void OnQuitClicked()
    {
        // Unity ignores Application.Quit inside the Editor, so this ends only a built player.
        Application.Quit();
    }

    // Update is called once per frame
    void Update()
    {
        // Copied every frame, so any write to msg, whether from a click handler, a callback or the
        // query continuation, shows on the next frame.
        m_message.text = msg;
    }
}
