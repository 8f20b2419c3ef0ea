using UnityEngine;
using CalviNor;
using Parse;
using Evmevan;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Facebook.Unity;

#if UNITY_ANDROID
#endif

public class ParseController :  SceneInstance<ParseController>{
    private Dictionary<string, string> Credentials;
    private const string SAVE_FILE_VERSION = "1.0";
    private const string ID_KEY = "id", TOKEN_KEY = "token";
    private const int PROCESS_TIMEOUT_DURATION = 5;
    private System.Action<PFCode, string> callback;
    private ParseAccountType Account_Type;
    private System.Version Local_Version, Version;
	private ParseConfig ConfigFile;
    private bool canStartGame = false;
    private bool gameStarting = false;
    private bool isNewSignUp = false;
    private bool isSwitchAccount = false;
    private bool userConsent = false;
    private bool isSameAccount = true;
    private bool isMerge = false;
    private bool isInOtherProcess = false;
    private bool backupGameData = false;
    private bool isInitialization;
    private bool needCheckFB = true;
    private bool loginInitialized = false;
    private bool isInitialized = false;
    private bool isRequestEnd = true;
    private System.Action ErrorCallback;

    private const float PARSE_TIMEOUT = 10;

    private Dictionary<string, string> fbData;

    private Dictionary<string, bool> ErrorList = new Dictionary<string, bool>
    {
        {"GAME_VERSION", true},
        {"SIGN_IN", true},
        {"FETCH_DATA", true},
        {"INITIALIZATION", true}
    };

    [HideInInspector]
    public string UserData = string.Empty;

    public bool debugMode = false;
    public bool debugLog = false;

    public delegate void ParseEvent (PFCode code);

    public static ParseEvent OnLoginOrLink;

    public bool CanStartGame { get { return CheckCanStartGame(); } }
    public bool IsCurrentUserAvailable { get { return ParseAgent.Instance.IsCurrentUserAvailable; } }

	public bool IsSameAccount {get{return isSameAccount;}}
	public bool IsMerge { get { return isMerge; } set { isMerge = value; } }
	public bool IsSwitchAccount { get { return isSwitchAccount; } }
	public bool UserConsent { get { return userConsent; } set { userConsent = value; } }

    public bool IsInitialization { get { return isInitialization; } }
    public bool IsInitialized { get { return isInitialized; } }

    public bool IsRequestEnd { get { return isRequestEnd; } set { isRequestEnd = value; } }

    private string FBRawData = string.Empty;

    void Awake(){
        if(instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else if(instance != this) {
            Destroy(gameObject);
        }
    }

    void Start(){
        debugMode = false;
        if(!ParseAgent.Instance.IsConnectionReachable)
        {
            StartGameDirectly();
        }
    }

    void Update () {
        if (debugMode)
        {
#if UNITY_ANDROID || UNITY_WEBGL
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Logout();
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                BackupData();
            }
#endif
            if (Input.GetKeyDown(KeyCode.F12)) {
                SceneManager.LoadSceneAsync("ResetGame");
            }
        }
    }

    void FixedUpdate()
    {
        if (Facebook.Unity.FB.IsInitialized && loginInitialized)
        {
            loginInitialized = false;
            InternalInitiateLogin();
        }
        if (gameStarting && CheckCanStartGame() && InitGame.Instance != null) {
            InitGame.Instance.EnterGame();
            gameStarting = false;
            isInitialization = false;
        }
        if (isInOtherProcess) {
            StartCoroutine(Timeout());
        }
    }

    public void InitParse()
    {
		Credentials = new Dictionary<string, string>();
        GameSave.SaveFileVersion = SAVE_FILE_VERSION;

        ParseAgent.createInstanceIfNeed();
        FB.Init(() =>
        {
            FB.ActivateApp();
        });
        ShowObjectIdAtStartScreen();

        SyncConfigFile();
    }

    IEnumerator Timeout()
    {
        yield return new WaitForSeconds(PROCESS_TIMEOUT_DURATION);
        isInOtherProcess = false;
    }

    public void StartGameDirectly()
    {
        StopCoroutine("CountdownStartGameWithoutSignin");
        List<string> keys = new List<string>(ErrorList.Keys);
        foreach(string key in keys) {
            ErrorList[key] = false;
        }
    }

	public void SendData(Dictionary<string, string> data)
	{
		Credentials = data;
	}

    public void InitiateLogin(Dictionary<string, string> data)
    {
		Credentials = new Dictionary<string, string> ();
		Credentials = data;
        loginInitialized = true;
    }

    private void InternalInitiateLogin()
    {
		isInitialization = true;
        StartCoroutine("CountdownStartGameWithoutSignin");
        Account_Type = ParseAccountType.GOOGLE_PLAY_GAMES;
        if (IsCurrentUserAvailable)
        {
            needCheckFB = true;
            if (GameAgent.Instance.isLogined())
            {
                if (ParseAgent.Instance.isUserLinked(ParseAccountType.GOOGLE_PLAY_GAMES))
                {
                    object mergeTo = ParseAgent.Instance.getUserData("mergeTo");
                    if (mergeTo != null && !string.IsNullOrEmpty(mergeTo.ToString()))
                    {
                        Debug.Log("These credentials had been merged to another account. Logging out current account.");
                        callback = OnCheckAccountExist;
                        Logout();
                    }
                    else
                    {
                        LoginGPGS(Credentials[ID_KEY], Credentials[TOKEN_KEY]);
                    }
                }
                else
                {
                    ParseAgent.Instance.linkUserGPGames(Credentials[ID_KEY], Credentials[TOKEN_KEY], OnLink);
                }
            }
            else
            {
                LoginSuccessForPopup();
            }
        }
        else if (GameAgent.Instance.isLogined())
        {
            Debug.Log("LOGIN " + Credentials[ID_KEY]);
            Login(Credentials);
        }
        else
        {
            StartGameDirectly();
        }
    }

    public IEnumerator CountdownStartGameWithoutSignin() {
        yield return new WaitForSeconds(PARSE_TIMEOUT);
        Debug.Log("Parse Timeout. Starting Game!");
        StartGameDirectly();
    }

	public void Login(Dictionary<string, string> data)
    {
#if UNITY_ANDROID
        LoginGPGS(Credentials[ID_KEY], Credentials[TOKEN_KEY]);
#elif UNITY_IOS
        LoginGC(Credentials[ID_KEY], Credentials["publicKeyUrl"], Credentials["signature"], Credentials["salt"], Credentials["timestamp"], Credentials["bundleIdentifier"]);
#endif
    }

    public void LoginGPGS(string _id, string _token, System.Action<PFCode, string> _callback = null) {
        if (!isInOtherProcess) {
            Debug.Log(Log("Logging In Parse Server -> ID: " + _id));
            callback = _callback;
            Credentials[ID_KEY] = _id;
            Credentials[TOKEN_KEY] = _token;
            Account_Type = ParseAccountType.GOOGLE_PLAY_GAMES;
            if (IsCurrentUserAvailable) {
                if (ParseAgent.Instance.isUserLinked(Account_Type)) {
                    if (_id == ParseAgent.Instance.getLinkedID(Account_Type)) {
                        isSameAccount = true;
                        Debug.Log(Log("ALREADY SIGNED IN"));
                        OnLogin(PFCode.SUCCESS, (Parse.ParseException.ErrorCode) (-1), "Account already signed in.");
                    } else {
                        isSameAccount = false;
                        callback = OnCheckAccountExist;
                        isSwitchAccount = true;
                        SaveGameDataAndLogout(JsonConvert.SerializeObject(PGCloudSavedGameManager.Instance.GetGameSaveInDictionary()));
                    }
                } else {
                    isInOtherProcess = true;
                    CheckAccountExist(_id);
                }
            } else {
                isInOtherProcess = true;
                CheckAccountExist(_id);
            }
        }
        else {
            Debug.Log(Log("Currently busy!"));
        }
    }

    public void LoginGC(string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleIdentifier, System.Action<PFCode, string> _callback = null){
    }

    public void LoginFacebook(string _fbId, string _token, System.Action<PFCode, string> _callback = null) {
        if (!isInOtherProcess) {
            callback = _callback;
            Credentials["fbId"] = _fbId;
            Credentials["fbToken"] = _token;
            Account_Type = ParseAccountType.FACEBOOK;
            if (IsCurrentUserAvailable) {
                if (ParseAgent.Instance.isUserLinked(Account_Type)) {
                    if (_fbId == ParseAgent.Instance.getLinkedID(Account_Type)) {
                        isSameAccount = true;
                        Debug.Log(Log("SUDAH SIGN IN"));
                        OnLogin(PFCode.SUCCESS, (Parse.ParseException.ErrorCode) (-1), "Account already signed in.");
                    } else {
                        isSameAccount = false;
                        callback = OnCheckAccountExist;
                        isSwitchAccount = true;
                        SaveGameDataAndLogout(JsonConvert.SerializeObject(PGCloudSavedGameManager.Instance.GetGameSaveInDictionary()));
                    }
                } else {
                    isInOtherProcess = true;
                    CheckAccountExist(_fbId);
                }
            } else {
                isInOtherProcess = true;
                CheckAccountExist(_fbId);
            }
        } else {
            Debug.Log(Log("Currently busy!"));
        }
    }

    public void Logout(System.Action<PFCode, string> _callback = null){
        if (!isInOtherProcess) {
            Debug.Log(Log("LOGGING OUT"));
            callback = _callback;
            ParseAgent.Instance.logoutCurrentUser(OnLogout);
        } else {
            Debug.Log(Log("Currently busy!"));
        }
    }

    public void Logout(){
        if (!isInOtherProcess) {
            Debug.Log(Log("LOGGING OUT"));
            ParseAgent.Instance.logoutCurrentUser(OnLogout);
        } else {
            Debug.Log(Log("Currently busy!"));
        }
    }

    public void SignUp(string _id, string _token){
        isNewSignUp = true;
        Debug.Log(Log("Signing Up Account for " + Account_Type.ToString()));
        switch (Account_Type)
        {
            case ParseAccountType.GOOGLE_PLAY_GAMES:
                ParseAgent.Instance.signUpGPGames(_id, _token, OnSignUp);
                break;
            case ParseAccountType.FACEBOOK:
                ParseAgent.Instance.signUpFacebook(_id, _token, OnSignUp);
                break;
        }
    }

    public void SignUp(string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleIdentifier)
    {
    }

    public void OnCheckAccountExist(PFCode _code, string data) {
        if (_code == PFCode.SUCCESS) {
            Dispatcher.Instance.Enqueue(CheckAccountExistIE(data));
        }
    }

    public void CheckAccountExist(string _id){
        switch(Account_Type){
            case ParseAccountType.GOOGLE_PLAY_GAMES:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GOOGLE_PLAY_GAMES, _id, OnCheckAccountIsNull);
		        break;
            case ParseAccountType.GAME_CENTER:
                break;
            case ParseAccountType.FACEBOOK:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.FACEBOOK, _id, OnCheckAccountIsNull);
                break;
        }
    }

    IEnumerator CheckAccountExistIE(string _id)
    {
        CheckAccountExist(_id);
       
        yield return null;
    }

    public void BackupData()
    {
        if (!isInOtherProcess) {
            userConsent = false;
            GameSave.Save();
            SaveGameData(JsonConvert.SerializeObject(PGCloudSavedGameManager.Instance.GetGameSaveInDictionary()));
        }
        else {
            Debug.Log(Log("Currently busy!"));
        }
    }

    void CheckLogin(){
        if (IsCurrentUserAvailable)
        {
            if (callback != null)
            {
                callback(PFCode.SUCCESS, "Already Logged In, please proceed.");
            }
        }
        else if (GameAgent.Instance.isLogined())
        {
            Debug.Log(Log("GS ONLINE"));
            LoginGPGS(GameAgent.Instance.getAccountId(), Credentials[TOKEN_KEY]);
        }
        else
        {
            Debug.Log(Log("GS OFFLINE"));
            GSController.Instance.LoginSilently();
        }
    }

    void CheckFB()
    {
        Account_Type = ParseAccountType.FACEBOOK;
        needCheckFB = false;
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            if (FB.IsLoggedIn)
            {
                if (Credentials.ContainsKey("fbId") && ParseAgent.Instance.getLinkedID(ParseAccountType.FACEBOOK) == Credentials["fbId"])
                {
                    OnLogin(PFCode.SUCCESS, (Parse.ParseException.ErrorCode)(-1), "Account already signed in.");
                }
                else
                {
                    FB.LogOut();
                    if (ParseAgent.Instance.isUserLinked(ParseAccountType.FACEBOOK))
                    {
                        if (!isInitialization) {
                            ShowAlertPopup("txt_parse_error", "txt_parse_facebook_mismatch", LoginSuccessForPopup);
                        }
                    }
                    else
                    {
                        OnLogin(PFCode.SUCCESS, (Parse.ParseException.ErrorCode)(-1), "Account already signed in.");
                    }
                }
            }
            else
            {
                OnLogin(PFCode.SUCCESS, (Parse.ParseException.ErrorCode)(-1), "Account already signed in.");
            }
        }
        else
        {
            if (FB.IsLoggedIn)
            {
                if (Credentials.ContainsKey("fbId"))
                {
                    Credentials["fbToken"] = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                    LoginFacebook(Credentials["fbId"], Credentials["fbToken"]);
                }
                else
                {
                    Debug.Log("Failed to link facebook to Parse Account due to failed to retrieve FB user data");
                    ShowAlertPopup("txt_parse_error", "txt_parse_facebook_data_fail", StartGameDirectly);
                }
            }
            else
            {
                if (!isInitialization)
                {
                    ShowAlertPopup("txt_parse_gs_game_not_linked", "txt_parse_gs_no_account_linked", StartGameDirectly);
                }
                else
                {
                    StartGameDirectly();
                }
            }
        }
    }

    void GetFBData()
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log(Log("Get FACEBOOK DATA"));
            fbData = SocialMenu.Instance.UserInfo;
            if (fbData != null && fbData.ContainsKey(ID_KEY))
            {
                Credentials["fbId"] = fbData[ID_KEY];
                Credentials["fbToken"] = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                CheckFB();
            }
            else
            {
                Credentials["fbId"] = string.Empty;
                Credentials["fbToken"] = string.Empty;
                ShowAlertPopup("txt_parse_error", "txt_parse_facebook_data_fail", StartGameDirectly);
            }
        }
    }

    void OnFBLogin()
    {
        if (FB.IsLoggedIn)
        {
            SocialMenu.Instance.GetFacebookData(() =>
            {
                GetFBData();
            });
        }
        else
        {
            StartGameDirectly();
        }
    }

    public void FetchDataForPopup() {
        FetchData();
    }

    public void FetchData(bool _consent = false){
        userConsent = _consent;
        if (IsCurrentUserAvailable)
        {
            if (ParseAgent.Instance.IsUserDataAvailable)
            {
                Debug.Log(Log("SYNC USER."));
                ParseAgent.Instance.syncCurrentUser(OnSyncUser);
            }
            else
            {
                UserData = string.Empty;
                Debug.Log(Log("Data is unavailable."));
                PGCloudSavedGameManager.Instance.FetchSavedGamesDidFail("Failed to load data. Data is unavailable.");
            }
        }
        else
        {
            UserData = string.Empty;
            Debug.Log(Log("Please login before fetching data."));
            GSController.Instance.LoginSilently();
        }

    }

    public void OnUpdateGameClicked(){
        Debug.Log(Log("Update Game Page"));
		Application.OpenURL(PluginWrapper.Instance.AppstoreLink);
    }

	public void StartGame () {
		gameStarting = true;
	}
		
    bool CheckCanStartGame()
    {
        canStartGame = true;
        string err = string.Empty;
        foreach(KeyValuePair<string, bool> pair in ErrorList)
        {
            if(pair.Value){
                canStartGame = false;
                err += pair.Key + " || ";
            }
        }
        return canStartGame;
    }

	void SyncConfigFile(){
		ParseAgent.Instance.syncConfigFile (OnSyncConfig);
	}

	void CheckGameVersion(){
		if (ConfigFile != null) {
			string ver = string.Empty;
			bool exists = false;
			exists = ConfigFile.TryGetValue<string>("ANDROID_VERSION", out ver);
			if (exists) {
				Version = new System.Version (ver);
			}
			Local_Version = new System.Version (UnityEngine.Application.version);

			if (Version != null && Local_Version >= Version) {
				ErrorList ["GAME_VERSION"] = false;
                if(InitGame.Instance != null) {
                    InitGame.Instance.SetLoadingBar(20);
                }
                isInitialized = true;
                Dispatcher.Instance.Enqueue(() => {
                    PluginWrapper.Instance.Initialize();
                });
            } else {
                Dispatcher.Instance.Enqueue(ShowUpdateGamePopup());
			}
		}
	}

    IEnumerator ShowUpdateGamePopup() {
        yield return new WaitForSeconds(0f);
        Hashtable popupKeys = new Hashtable();
        popupKeys[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.UpdateGamePopup);
        PopupManager.Instance.AddPopupToQueueAndShow(popupKeys);
    }

	void CheckBundleActive(){
		if (ConfigFile != null) {
			bool bActive = false;
			ConfigFile.TryGetValue<bool>("BUNDLE_ACTIVE", out bActive);
			PluginWrapper.Instance.ActiveBundles = bActive;
		}
	}

	void CheckHolidayActive(){
		if (ConfigFile != null) {
			bool isActive = false;
			ConfigFile.TryGetValue<bool> ("HOLIDAY_ACTIVE", out isActive);

			PluginWrapper.Instance.HolidayActive = isActive;

			DateTime endDate = new DateTime ();
			ConfigFile.TryGetValue<DateTime> ("PROMOTION_END_DATE", out endDate);
			if (endDate > DateTime.Now) {
				PluginWrapper.Instance.PromotionEndDate = endDate;
			} else {
				Debug.Log ("Failed to retrieve promotion end date");
			}

			DateTime skinPromotionEndDate = new DateTime ();
			ConfigFile.TryGetValue<DateTime> ("SKIN_PROMOTION_END_DATE", out skinPromotionEndDate);
			if (skinPromotionEndDate > DateTime.Now) {
				PluginWrapper.Instance.skinPromotionEndDate = skinPromotionEndDate;
			} else {
				Debug.Log ("Failed to retrieve skin promotion end date");
			}
		}
	}

	void GetKeys(){
		if (ConfigFile != null) {
			string storeLink = string.Empty;
			bool isKeyAvailable = false;
			isKeyAvailable = ConfigFile.TryGetValue<string> ("GOOGLE_PLAY_STORE_LINK", out storeLink);
			PluginWrapper.Instance.AppstoreLink = (isKeyAvailable)? storeLink : PluginWrapper.Instance.DefaultStoreLink;
			
            int ver = -1;
            if (ConfigFile.TryGetValue<int>("NEWS_VERSION", out ver))
            {
                PluginWrapper.Instance.NewsVersionNum = ver;
            }
        }
	}

    public void UnlinkAccount(ParseAccountType type){
        Account_Type = type;
        switch(type){
            case ParseAccountType.FACEBOOK:
                ParseAgent.Instance.unlinkUserFacebook(OnUnlinkAccount);
                break;
        }
    }

    public void SaveGameData(string saveData) {
        ParseAgent.Instance.setUserData<string>("data", saveData);
        ParseAgent.Instance.saveUserData(OnSaveUserData);
    }

    public void SaveAndLogout(){
        SaveGameDataAndLogout(JsonConvert.SerializeObject(PGCloudSavedGameManager.Instance.GetGameSaveInDictionary()));
    }

    public void SaveGameDataAndLogout(string saveData) {
        ParseAgent.Instance.setUserData<string>("data", saveData);
        ParseAgent.Instance.saveUserData(OnSaveUserDataAndLogout);
    }

    public void LoadGameData(){
        FetchData(true);
    }

    //PARSE DELEGATES//

    void OnSyncConfig(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content){
        if (_code == PFCode.SUCCESS) {
			Debug.Log ("Check Parse Config.");
			ConfigFile = ParseAgent.Instance.currentParseConfig;

            Dispatcher.Instance.Enqueue(CheckConfig());
        } else {
			ErrorList ["GAME_VERSION"] = false;
            HandleError(_parseErrCode);
		}
    }

    void HandleError(Parse.ParseException.ErrorCode _error){
        switch(_error){
            case (Parse.ParseException.ErrorCode.InvalidSessionToken):

                ParseAgent.Instance.logoutCurrentUser(OnHandleError);
                break;
            default: StartGameDirectly();
            break;
        }
    }

    void OnHandleError(PFCode _code, Parse.ParseException.ErrorCode _errorCode, string _content) {
        if (_code == PFCode.SUCCESS)
        {
            if (ErrorCallback != null)
            {
                ErrorCallback();
                ErrorCallback = null;
            }
        }
        else
        {
            ErrorCallback = null;
            ShowAlertPopup(Language.Get("txt_parse_error"), _code + ":" + _errorCode + "\n" + _content, null);
        }
        
    }

    IEnumerator CheckConfig(){
        CheckHolidayActive ();
        CheckGameVersion ();
        GetKeys ();
        yield return null;
    }

    void OnCheckAccountIsNull(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content) {
        if (Parse.ParseUser.CurrentUser != null) {
            Debug.Log(Log("CURRENT USER -> " + Parse.ParseUser.CurrentUser.ObjectId));
        }
        if (_code == PFCode.SUCCESS) {
            switch (Account_Type) {
                case ParseAccountType.GOOGLE_PLAY_GAMES:
                    if (!IsCurrentUserAvailable) {
                        string id = Credentials[ID_KEY];
                        string token = Credentials[TOKEN_KEY];
                        Debug.Log(Log("Sign UP\nID : " + id));
                        SignUp(id, token);
                    } else {
                        if (!isInitialization) {
                            ParseAgent.Instance.linkUserGPGames(Credentials[ID_KEY], Credentials[TOKEN_KEY], OnLink);
                        }
                    }
                    break;
                case ParseAccountType.GAME_CENTER:
                    break;
                case ParseAccountType.FACEBOOK:
                    if (!IsCurrentUserAvailable)
                    {
                        if (isInitialization)
                        {
                            StartGameDirectly();
                        }
                        else
                        {
                            string id = Credentials["fbId"];
                            string token = Credentials["fbToken"];
                            SignUp(id, token);
                        }
                    }
                    else
                    {
                        if (isInitialization)
                        {
                            LoginSuccessForPopup();
                        }
                        else
                        {
                            if (ParseAgent.Instance.isUserLinked(ParseAccountType.FACEBOOK))
                            {
                                ShowAlertPopup("txt_parse_error", "txt_parse_facebook_already_linked", null);
                            }
                            else
                            {
                                string id = Credentials["fbId"];
                                string token = Credentials["fbToken"];
                                Debug.Log(Log("LINK FB"));
                                ParseAgent.Instance.linkUserFacebook(id, token, OnLink);
                            }
                        }
                    }
                    break;

            }
        } else {
            switch (Account_Type)
            {
                case ParseAccountType.GOOGLE_PLAY_GAMES:
                    if (ParseAgent.Instance.isUserLinked(ParseAccountType.GOOGLE_PLAY_GAMES))
                    {
                        if (!isInitialization && IsCurrentUserAvailable) {

							Debug.Log (Log("ALREADY LINKED TO GAME SERVICE"));
							ShowAlertPopup ("txt_parse_error", "txt_parse_gs_already_linked", null);

							GSController.IsRequestEnd = true;
                        }
                    }
                    else
                    {
                        if (!isInitialization && IsCurrentUserAvailable) {
							Debug.Log (Log("THIS GAME SERVICE ACCOUNT ALREADY LINKED TO ANOTHER ACCOUNT"));

							ShowAlertPopup ("txt_parse_error", "txt_parse_gs_account_already_linked", delegate {
								GSController.Instance.LogoutGameService ();
							});

							GSController.IsRequestEnd = true;
                            Debug.Log("Checking merge account condition.");
                            CheckUserLinkedCloud(ParseAccountType.FACEBOOK, Credentials[ID_KEY], Credentials[TOKEN_KEY]);
                        }
                    }
                    if (!IsCurrentUserAvailable) {
                        Debug.Log(Log("SIGNIN GPGS"));
                        string id = Credentials[ID_KEY];
                        string token = Credentials[TOKEN_KEY];
                        ParseAgent.Instance.signInGPGames(id, token, OnLogin);
                    }
                    break;
                case ParseAccountType.GAME_CENTER:
                    break;
                case ParseAccountType.FACEBOOK:
                    if (ParseAgent.Instance.isUserLinked(ParseAccountType.FACEBOOK))
                    {
                        if (!isInitialization && IsCurrentUserAvailable)
                        {
                            Debug.Log(Log("ALREADY LINKED TO FACEBOOK ACCOUNT"));
                            ShowAlertPopup("txt_parse_error", "txt_parse_facebook_already_linked", null);
                            PluginWrapper.IsRequestEnd = true;
                            if (FB.IsLoggedIn) { FB.LogOut(); }
                        }
                    }
                    else
                    {
                        Debug.Log(Log(_code.ToString()));
                        if (!isInitialization && IsCurrentUserAvailable)
                        {
                            Debug.Log(Log("THIS FACEBOOK ACCOUNT ALREADY LINKED TO ANOTHER ACCOUNT"));
                            Debug.Log("Checking merge account condition.");

                            Dispatcher.Instance.Enqueue(() =>
                            {
                                CheckUserMergeCloud(Credentials["fbId"], Credentials["fbToken"]);
                            });
                        }
                    }
                    if (!IsCurrentUserAvailable)
                    {
                        string id = Credentials["fbId"];
                        string token = Credentials["fbToken"];
                        needCheckFB = false;
                        ParseAgent.Instance.signInFacebook(id, token, OnLogin);
                    }
                    break;
            }
        }
        isInOtherProcess = false;
    }

    void OnLogin(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content) {
        if (_code == PFCode.SUCCESS) {
            if (!FB.IsLoggedIn) {
                Dispatcher.Instance.Enqueue(OnLoginIE(_code, _parseErrCode, _content));
            }
            else {
                if (needCheckFB)
                {
                    CheckFB();
                }
                else
                {
                    if (ParseAgent.Instance.isUserLinked(ParseAccountType.GOOGLE_PLAY_GAMES) && GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES))
                    {
                        GameAgent.Instance.logout(OnGSLogout);
                        if (!isInitialization)
                        {
                            ShowAlertPopup("txt_parse_error", "txt_parse_gs_mismatch_logout", null);
                        }
                    }
                    Dispatcher.Instance.Enqueue(OnLoginIE(_code, _parseErrCode, _content));
                }
            }
        } else {
            ErrorList ["SIGN_IN"] = false;
            ErrorList["FETCH_DATA"] = false;
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            if (Account_Type == ParseAccountType.GOOGLE_PLAY_GAMES && GameAgent.Instance.isLogined())
            {
                GameAgent.Instance.logout(OnGSLogout);
            }
            else if (Account_Type == ParseAccountType.GAME_CENTER && GameAgent.Instance.isLogined())
            {
                GameSave.GameServiceActive = false;
            }
            isRequestEnd = true;
            GSController.IsRequestEnd = true;
            PluginWrapper.IsRequestEnd = true;

            ShowAlertPopup("txt_login_fail", _code + "\n"+ _parseErrCode, null);
        }
    }

    public void ShowObjectIdAtStartScreen()
    {
        GameObject objectIdLabel = GameObject.Find("ParseObjectID");
        if (objectIdLabel != null)
        {
            objectIdLabel.GetComponent<Text>().text = (ParseAgent.Instance.IsCurrentUserAvailable) ? Parse.ParseUser.CurrentUser.ObjectId : string.Empty; 
        }
    }

    IEnumerator OnLoginIE(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content){
        Debug.Log(Log("Successfully Logged In -> ID: " + Parse.ParseUser.CurrentUser.ObjectId));
        StopCoroutine("CountdownStartGameWithoutSignin");
        IAPController.Instance.SetAccountId(Parse.ParseUser.CurrentUser.ObjectId);

        PluginWrapper.IsRequestEnd = true;
        isRequestEnd = true;
        isSwitchAccount = false;
        if (isInitialization) {
            ShowObjectIdAtStartScreen();
        }
        ErrorList["SIGN_IN"] = false;
        if (InitGame.Instance != null) {
            InitGame.Instance.SetLoadingBar(70);
        }
        if (!isNewSignUp) {
            FetchData();
        }
        else {
            ErrorList["FETCH_DATA"] = false;
            if (isSameAccount)
            {
                BackupData();
            }
            else
            {
                SceneManager.LoadSceneAsync("ResetGame");
            }
        }
        isNewSignUp = false;

        if (OnLoginOrLink != null) {
            OnLoginOrLink(_code);
        }
        yield return null;
    }

    void OnLogout(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content){
        isInOtherProcess = false;
        if (_code == PFCode.SUCCESS) {
            Debug.Log(Log("Successfully Logged Out"));
            if (callback != null) {
                callback(PFCode.SUCCESS, Account_Type == ParseAccountType.FACEBOOK ? Credentials["fbId"] : Credentials[ID_KEY]);
                callback = null;
            }
        }
        else {
            Debug.Log(Log("Failed to Log Out: " + _code.ToString()));
            if (callback != null) {
                callback(_code, _content);
                callback = null;
            }
        }
    }

    void OnSignUp(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content){
        isInOtherProcess = false;
        if (_code == PFCode.SUCCESS) {
            Debug.Log(Log("Successfully Signed Up " + _content));
            switch(Account_Type){
                case ParseAccountType.GOOGLE_PLAY_GAMES:
                    string id = Credentials[ID_KEY];
                    string token = Credentials[TOKEN_KEY];
                    LoginGPGS(id, token);
                    break;
                case ParseAccountType.GAME_CENTER:
                    break;
                case ParseAccountType.FACEBOOK:
                    LoginFacebook(Credentials["fbId"], Credentials["fbToken"]);
                    break;
            }
        }
        else {
            Debug.Log(Log(_code.ToString()));
			ErrorList["SIGN_IN"] = false;
			ErrorList["FETCH_DATA"] = false;
        }
    }

    public void OnLink(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content) {
        if (_code == PFCode.SUCCESS) {
            Debug.Log(Log("Successfully Link Account " + _content));
            switch (Account_Type)
            {
                case ParseAccountType.GOOGLE_PLAY_GAMES:
                    if (isInitialization)
                    {
                        CheckFB();
                    }
                    else
                    {
                        ShowAlertPopup("txt_parse_success", "txt_parse_gs_gpgs_linked", null);
                    }
                    break;
                case ParseAccountType.GAME_CENTER:
                    if (isInitialization)
                    {
                        CheckFB();
                    } else {
						ShowAlertPopup ("txt_parse_success", "txt_parse_gs_gc_linked", null);
					}
                    break;
                case ParseAccountType.FACEBOOK:
                    if (!isInitialization)
                    {
                        ShowAlertPopup("txt_parse_success", "txt_parse_facebook_linked", null);
                        callback = null;
                        isRequestEnd = true;
                        PluginWrapper.IsRequestEnd = true;
                    }
                    break;
            }
        }
        else {
            Debug.Log(Log("Failed to Link Account-> " + _code + "-" + _content));
            switch (Account_Type)
            {
                case ParseAccountType.GOOGLE_PLAY_GAMES:
                    if (_code == PFCode.NO_CONNECTION)
                    {
                        if (isInitialization)
                        {
                            StartGameDirectly();
                        }
                        else
                        {
                            ShowAlertPopup("txt_parse_fail", "txt_parse_no_internet", null);
                        }
                    }
                    else
                    {
                        if (isInitialization)
                        {
                            if (IsCurrentUserAvailable)
                            {
                                LoginSuccessForPopup();
                            }
                            else
                            {
                                StartGameDirectly();
                            }
                        }
                        else
                        {
                            ShowAlertPopup("txt_parse_error", _code + "\n" + _content, null);
                        }
                    }
                    break;
                case ParseAccountType.GAME_CENTER:
                    if (_code == PFCode.NO_CONNECTION)
                    {
                        if (isInitialization)
                        {
                            StartGameDirectly();
                        }
                        else
                        {
                            ShowAlertPopup("txt_parse_fail", "txt_parse_no_internet", null);
                        }
                    }
                    else
                    {
                        if (isInitialization)
                        {
                            if (IsCurrentUserAvailable)
                            {
                                LoginSuccessForPopup();
                            }
                            else
                            {
                                StartGameDirectly();
                            }
                        }
                        else
                        {
                            ShowAlertPopup("txt_parse_error", _code + "\n" + _content, null);
                        }
                    }
                    break;
                case ParseAccountType.FACEBOOK:
                    if (!isInitialization)
                    {
                        ShowAlertPopup("txt_parse_error", _code + "\n" + _content, null);
                        CheckUserMergeCloud(Credentials["fbId"], Credentials["fbToken"]);
                    }
                    break;
            }
        }
        if (callback != null) {
            callback(_code, _content);
            callback = null;
        }
        if (OnLoginOrLink != null) {
            OnLoginOrLink(_code);
        }
    }

    void CheckUserLinkedCloud(ParseAccountType type, string id, string token)
    {
        string accountType = string.Empty;
        string primaryAccount = string.Empty;
        switch(type)
        {
            case ParseAccountType.GOOGLE_PLAY_GAMES:
                accountType = "gpgames";
                primaryAccount = "facebook";
                break;
            case ParseAccountType.GAME_CENTER:
                accountType = "gcenter";
                primaryAccount = "facebook";
                break;
            case ParseAccountType.FACEBOOK:
                accountType = "facebook";
                primaryAccount = "gpgames";
                break;
        }
        Dictionary<string, object> cloudRequest = new Dictionary<string, object>
        {
            { "find_account_type", accountType },
            { "current_account_type", primaryAccount},
            { ID_KEY, id },
        };
        Debug.Log("CALL CLOUD CODE");
        ParseAgent.Instance.callCloudFunction<string>("CheckAccountLinkage", cloudRequest, OnCheckUserLinkedCloud);
    }

    void OnCheckUserLinkedCloud(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _error, string _content)
    {
        if (_code == PFCode.SUCCESS)
        {
            JSONNode res = JSON.Parse(_content);
            bool exist = res["exist"].AsBool;
            if (exist)
            {
                Debug.Log(_content);
            }
            else
            {
                Debug.Log(_content);
            }
        }
        else
        {
            Debug.Log("OnCheckUserLinkedCloud Failed. " + _parseErrCode + " || " + _error + " || " + _content);
        }
    }

    public void CheckUserMergeCloud(string id, string token)
    {
        string accountType = string.Empty;
        if (Account_Type != ParseAccountType.FACEBOOK)
        {
            Debug.Log("Unable to merge, only linking FACEBOOK account can check for merging.");
            return;
        }
        else
        {
            accountType = "gpgames";
            isMerge = false;
        }
        Dictionary<string, object> cloudRequest = new Dictionary<string, object>
        {
            { "objectId", ParseUser.CurrentUser.ObjectId },
            { "account_type", accountType},
            { ID_KEY, id },
            { TOKEN_KEY, token }
        };
        ParseAgent.Instance.callCloudFunction<string>("CheckAccountMerge", cloudRequest, OnCloudCheckAccountMerge);
    }

    void OnCloudCheckAccountMerge(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _error, string _content) {
        if (_code == PFCode.SUCCESS) {
            if (debugLog) {
                Debug.Log("OnCloudCheckAccountMerge: " + _content);
            }
            JSONNode res = JSON.Parse(_content);
            bool canMerge = res["canMerge"].AsBool;

            if (canMerge) {
                Credentials["merge"] = "1";
                Credentials["merge_primary_objectId"] = res["primaryId"];
                Credentials["merge_secondary_objectId"] = res["secondaryId"];
                Credentials["merge_primary_data"] = res["primaryData"];
                Credentials["merge_secondary_data"] = res["secondaryData"];
            }

            switch (Account_Type) {
                case ParseAccountType.GOOGLE_PLAY_GAMES:
                    if (!canMerge) {
                        ShowAlertPopup("txt_parse_error", "txt_parse_merge_fail", null);
                        GameAgent.Instance.logout(OnGSLogout);
                        isRequestEnd = true;
                    } else {
                        ShowSelectionPopupActions("txt_parse_warning", "txt_parse_merge_ask", MergeAccount, CancelMergeAccount);
                    }
                    break;
                case ParseAccountType.GAME_CENTER:
                    if (!canMerge) {
                        ShowAlertPopup("txt_parse_error", "txt_parse_merge_fail", null);
                        GameSave.GameServiceActive = false;
                        isRequestEnd = true;
                    } 
                    else {
                        ShowSelectionPopupActions("txt_parse_warning", "txt_parse_merge_ask", MergeAccount, CancelMergeAccount);
                    }
                    break;
                case ParseAccountType.FACEBOOK:
                    if (!canMerge) {
                        ShowAlertPopup("txt_parse_error", "txt_parse_merge_fail", null);
                        FB.LogOut();
                        isRequestEnd = true;
                        PluginWrapper.IsRequestEnd = true;
                    } 
                    else {
                        ShowSelectionPopupActions("txt_parse_warning", "txt_parse_merge_ask", MergeAccount, CancelMergeAccount);
                    }
                    break;
            }
        } 
        else {
            Debug.Log("OnCheckUserMergeCloud Failed. " + _parseErrCode + " || " + _error + " || " + _content);
            ShowAlertPopup("Error", _error, null);
            isRequestEnd = true;
        }
        PluginWrapper.IsRequestEnd = true;
    }

    void CancelMergeAccount()
    {
        Credentials["merge"] = "0";
        Credentials["merge_primary_objectId"] = string.Empty;
        Credentials["merge_secondary_objectId"] = string.Empty;
        Credentials["merge_primary_data"] = string.Empty;
        Credentials["merge_secondary_data"] = string.Empty;
        isRequestEnd = true;
    }

    void MergeAccount()
    {
        if (Credentials.ContainsKey("merge") && Credentials["merge"] == "1")
        {
            isMerge = true;
            if (!string.IsNullOrEmpty(Credentials["merge_primary_data"]) && !string.IsNullOrEmpty(Credentials["merge_secondary_data"]))
            {
                Dictionary<string, string> primaryDataDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Credentials["merge_primary_data"]);
                Dictionary<string, string> secondaryDataDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Credentials["merge_secondary_data"]);

                int primaryPrestigeTimes;
                if (!primaryDataDic.ContainsKey("PRESTIGE_TIMES") || !int.TryParse(primaryDataDic["PRESTIGE_TIMES"], out primaryPrestigeTimes))
                {
                    primaryPrestigeTimes = 0;
                }
                int secondaryPrestigeTimes;
                if (!secondaryDataDic.ContainsKey("PRESTIGE_TIMES") || !int.TryParse(secondaryDataDic["PRESTIGE_TIMES"], out secondaryPrestigeTimes))
                {
                    secondaryPrestigeTimes = 0;
                }
                int primaryTotalRound;
                if (primaryDataDic.ContainsKey("TOTAL_ROUND") && int.TryParse(primaryDataDic["TOTAL_ROUND"], out primaryTotalRound))
                {
                    primaryTotalRound += 1;
                }
                else
                {
                    primaryTotalRound = 1;
                }
                int secondaryTotalRound;
                if (secondaryDataDic.ContainsKey("TOTAL_ROUND") && int.TryParse(secondaryDataDic["TOTAL_ROUND"], out secondaryTotalRound))
                {
                    secondaryTotalRound += 1;
                }
                else
                {
                    secondaryTotalRound = 1;
                }
                if (primaryPrestigeTimes > secondaryPrestigeTimes)
                {
                    Credentials["merge_data"] = Credentials["merge_primary_data"];
                }
                else if(secondaryPrestigeTimes > primaryPrestigeTimes)
                {
                    Credentials["merge_data"] = Credentials["merge_secondary_data"];
                }
                else
                {
                    if (primaryTotalRound >= secondaryTotalRound)
                    {
                        Credentials["merge_data"] = Credentials["merge_primary_data"];
                    }
                    else if (secondaryTotalRound > primaryTotalRound)
                    {
                        Credentials["merge_data"] = Credentials["merge_secondary_data"];
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Credentials["merge_primary_data"]))
            {
                Credentials["merge_data"] = Credentials["merge_primary_data"];
            }
            else if (!string.IsNullOrEmpty(Credentials["merge_secondary_data"]))
            {
                Credentials["merge_data"] = Credentials["merge_secondary_data"];
            } 
            else
            {
                ShowAlertPopup("txt_parse_error", "txt_parse_merge_data_fail", null);
                return;
            }

            string finalMergePrimaryId = Credentials["merge_primary_objectId"];
            Credentials["merge_primary_objectId"] = Credentials["merge_secondary_objectId"];
            Credentials["merge_secondary_objectId"] = finalMergePrimaryId;
            Dictionary<string, object> cloudRequest = new Dictionary<string, object>
            {
                { "primaryId", Credentials["merge_primary_objectId"] },
                { "secondaryId", Credentials["merge_secondary_objectId"]},
                { "data", Credentials["merge_data"] },
            };
            if (debugLog) {
                Debug.Log("Calling Cloud Merge: " + cloudRequest["primaryId"] + " : " + cloudRequest["secondaryId"] + " || " + cloudRequest["data"]);
            }
            ParseAgent.Instance.callCloudFunction<string>("MergeAccount", cloudRequest, OnCloudMergeAccount);
            CancelMergeAccount();
        }
        else
        {
            ShowAlertPopup("txt_parse_error", "txt_parse_merge_permission_fail", null);
        }
    }

    void OnCloudMergeAccount(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _error, string _content) {
        if (_code == PFCode.SUCCESS) {
            callback = OnCheckAccountExist;
            ShowAlertPopup("txt_parse_success", "txt_parse_merge_success", Logout);
        }
        else {
            ShowAlertPopup("txt_parse_fail", Language.Get("txt_parse_merge_fail", "Game") + _error, CancelMergeAccount);
        }
    }

    void OnGSLogout(GSCode _success)
    {
    }

    void OnSyncUser(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content) {
        Debug.Log(Log("ON SYNC USER."));
        if (_code == PFCode.SUCCESS) {
            OnFetchUserData(_code);
        } else {
            Debug.Log(Log("Failed to Sync User : " + _code + " || ErrorCode : " + _parseErrCode + " || Content : " + _content));
            CalviNor.Singleton<PGCloudSavedGameManager>.Instance.FetchSavedGamesDidFail("Failed to load data. ERROR: " + _code.ToString());
            StartGameDirectly();
        }
    }

    void OnFetchUserData(PFCode _code){
        isInOtherProcess = false;
        if (_code == PFCode.SUCCESS) {
            Dispatcher.Instance.Enqueue(OnFetchUserDataIE());
        } else {
            Debug.Log(Log("Failed to Fetch User Data -> " + _code));
            ErrorList["FETCH_DATA"] = false;
            CalviNor.Singleton<PGCloudSavedGameManager>.Instance.FetchSavedGamesDidFail("Failed to load data. ERROR: " + _code.ToString());
        }
        if (backupGameData) {
            BackupData();
        }
        if (callback != null) {
            callback(_code, string.Empty);
            callback = null;
        }
        if (OnLoginOrLink != null) {
            OnLoginOrLink(_code);
        }
    }

    IEnumerator OnFetchUserDataIE() {
        var data = ParseAgent.Instance.getUserData("data");
        if (data != null) {
            UserData = data.ToString();
            if (!string.IsNullOrEmpty(UserData)) {
                CalviNor.Singleton<PGCloudSavedGameManager>.Instance.FetchSavedGamesDidSuccess(UserData);
                Debug.Log(Log("Fetched user data"));
            }
            else {
                Debug.Log(Log("DATA EMPTY"));
                userConsent = false;
                BackupData();
                CalviNor.Singleton<PGCloudSavedGameManager>.Instance.FetchSavedGamesDidFail("Failed to load data. Data is empty.");
                UserData = JsonConvert.SerializeObject(PGCloudSavedGameManager.Instance.GetGameSaveInDictionary());
            }
        }
        else {
            Debug.Log(Log("DATA NULL"));
            CalviNor.Singleton<PGCloudSavedGameManager>.Instance.FetchSavedGamesDidFail("Failed to load data. Data does not exists.");
        }

        ErrorList ["FETCH_DATA"] = false;
        if (IsInitialization && InitGame.Instance != null) {
            InitGame.Instance.SetLoadingBar (90f);
            ErrorList["INITIALIZATION"] = false;
		}

        isRequestEnd = true;
        yield return null;
    }

    void OnSaveUserData(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content){
        isInOtherProcess = false;
        string msg = string.Empty;
        if (_code == PFCode.SUCCESS) {
            CalviNor.Singleton<PGCloudSavedGameManager>.Instance.SaveGameDataDidSuccess("onsyncSuccessfully save data to cloud.");
            msg = "Successfully save data to cloud.";
            Debug.Log(Log(msg));
            backupGameData = false;
        }
        else if (_code == PFCode.USER_NO_LOGIN) {
            msg = "Failed to Save Data : " + _code + " || ErrorCode : " + _parseErrCode + " || Content : " + _content;
            CalviNor.Singleton<PGCloudSavedGameManager>.Instance.SaveGameDataDidFail(msg);
            Debug.Log(Log(msg));
            backupGameData = true;
        }
        else {
            msg = "Failed to Save Data : " + _code + " || ErrorCode : " + _parseErrCode + " || Content : " + _content;
            CalviNor.Singleton<PGCloudSavedGameManager>.Instance.SaveGameDataDidFail(msg);
            Debug.Log(Log(msg));
            backupGameData = false;
        }
        if (callback != null) {
            callback(_code, string.Empty);
            callback = null;
        }
    }

    void OnSaveUserDataAndLogout(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content) {
        if (_code == PFCode.SUCCESS) {
            Debug.Log(Log("Successfully save data to cloud. Logging Out."));
        }
        else {
            Debug.Log(Log("Failed to save data to cloud. Logging Out."));
        }
        Logout();
    }

    void OnBackupData(PFCode _code, string data){
        if (_code == PFCode.SUCCESS) {
            Debug.Log(Log("BACKUP SUCCESS"));
        }
        else {
            Debug.Log(Log("BACKUP FAILED : " + _code.ToString()));
        }
    }

    void OnUnlinkAccount(PFCode _code, Parse.ParseException.ErrorCode _parseErrCode, string _content) {
        if (_code == PFCode.SUCCESS) {
            Debug.Log(Log("Successfully unlinked account " + Account_Type.ToString()));
        }
        else {
           Debug.Log(Log("Failed to unlink account : " + Account_Type.ToString() +  " - " + _code + " || ErrorCode : " + _parseErrCode + " || Content : " + _content));
        }
    }

    string Log(string msg) {
        return "<color=red>"+msg+"</color>";
    }

    void LoginForPopup()
    {
        Login(Credentials);
    }

    void LoginSuccessForPopup()
    {
        OnLogin(PFCode.SUCCESS, (Parse.ParseException.ErrorCode)(-1), "Account already signed in.");
    }

    void LoginFacebookForPopup()
    {
        LoginFacebook(Credentials["fbId"], Credentials["fbToken"]);
    }

    void ShowGameServiceLinkedPopup()
    {
        ShowSelectionPopup("txt_parse_fail", "This Game Service ID has been linked to another account. Do you want to switch to another account?", LoginForPopup);
    }

    void ShowFacebookLinkedPopup()
    {
        needCheckFB = false;
        ShowSelectionPopup("txt_parse_fail", "This facebook ID has been linked to another account. Do you want to switch to another account?", LoginFacebookForPopup);
    }

    public void ShowAlertPopup(string title, string description, System.Action action = null)
    {
        Hashtable popupHash = new Hashtable();
        popupHash[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        popupHash[PopupProperty.Title] = title;
        popupHash[PopupProperty.Description] = description;
        popupHash[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", action, SpriteAlignment.BottomCenter, false, new Vector3(0, 100));
        PopupManager.Instance.ShowPopup(popupHash);
    }

    void ShowSelectionPopup(string title, string description, System.Action action)
    {
        Hashtable popupHash = new Hashtable();
        popupHash[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        popupHash[PopupProperty.Title] = title;
        popupHash[PopupProperty.Description] = description;
        popupHash[PopupProperty.ConfirmButton] = new ButtonFormat("txt_yes", action, SpriteAlignment.BottomLeft, false, new Vector3(150, 100));
        popupHash[PopupProperty.DismissButton] = new ButtonFormat("txt_cancel", null, SpriteAlignment.BottomRight, false, new Vector3(-150, 100));
        PopupManager.Instance.ShowPopup(popupHash);
    }

    void ShowSelectionPopupActions(string title, string description, System.Action confirmAction, System.Action denyAction)
    {
        Hashtable popupHash = new Hashtable();
        popupHash[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        popupHash[PopupProperty.Title] = title;
        popupHash[PopupProperty.Description] = description;
        popupHash[PopupProperty.ConfirmButton] = new ButtonFormat("txt_yes", confirmAction, SpriteAlignment.BottomLeft, false, new Vector3(150, 100));
        popupHash[PopupProperty.DismissButton] = new ButtonFormat("txt_cancel", denyAction, SpriteAlignment.BottomRight, false, new Vector3(-150, 100));
        PopupManager.Instance.ShowPopup(popupHash);
    }
}
