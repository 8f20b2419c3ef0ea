
/*
 * Wraps the Facebook SDK for the game: initialization, login with read or publish permissions,
 * token refresh, friend invites, screenshot sharing, score publishing, and loading the player's
 * and friends' profile data and pictures. SocialMenu is a scene-persistent singleton. Most public
 * actions first refresh the access token, then log in for the permissions they need, and only then
 * run a stored callback. GetFacebookData fires two Graph requests plus one picture download per
 * eligible friend. It counts their completions in shared fields that the MissionListener coroutine
 * polls, and when all are done it runs the caller's callback or logs out.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Facebook.Unity;
using SimpleJSON;
using CalviNor;

/// <summary>
/// Immutable friend or self entry built from Graph data. IsSelf defaults to false, and the struct
/// exposes only getters.
/// </summary>
public struct Player
{
    private string id;
    private string name;
    private int score;
    private bool isSelf;

    public Player(string id, string name, int score, bool isSelf=false)
    {
        this.id = id;
        this.name = name;
        this.score = score;
        this.isSelf = isSelf;
    }

    public string Id
    {
        get {
            return this.id;
        }
    }

    public string Name
    {
        get {
            return this.name;
        }
    }

    public int Score
    {
        get {
            return this.score;
        }
    }

    public bool IsSelf
    {
        get {
            return this.isSelf;
        }
    }
}

public class SocialMenu : MonoBehaviour
{
    /// <summary>
    /// Permissions requested on read login and checked one by one in IsReadPermissionGranted. Every
    /// entry must be granted for that check to pass.
    /// </summary>
    private List<string> readPermission = new List<string>() { "public_profile", "email"};
    private List<string> publishPermission = new List<string>() { "publish_actions" };

    /// <summary>
    /// The two login fields hold the action passed to FBLoginWithPublishPermission or
    /// FBLoginWithReadPermission until the SDK reports the login result. Each login call overwrites
    /// or clears its slot.
    /// </summary>
    private MethodVoid LoginWithPublishPermissionCallbackAction;
    private MethodVoid LoginWithReadPermissionCallbackAction;
    private MethodVoid GetPlayerInfoCallbackAction;
    private CalviNor.SimplePopup leaderboardPopup;
    public static SocialMenu Instance;
    public Dictionary<string, string> UserInfo;
    public IResult FacebookResult;
    public Player GamePlayer;
    /// <summary>
    /// Requested picture size. It matches the width(128).height(128) in the Graph field lists and
    /// the rect that DownLoadPicture cuts the sprite from.
    /// </summary>
    private int picWidth = 128;
    private int picHeight = 128;

    /// <summary>
    /// Completion bookkeeping for GetFacebookData, reset on each call. totalMission is the expected
    /// number of completions and finishedMission the count so far. isStartCountMission marks that
    /// the friend count has been added, and abortMission makes the listener log out instead of
    /// calling back.
    /// </summary>
    private int totalMission = 0;
    private int finishedMission = 0;
    private bool isStartCountMission = false;
    private bool isFinishMission = false;
    private bool abortMission = false;
    private IEnumerator fbListener;
    /// <summary>
    /// Seconds between MissionListener checks.
    /// </summary>
    private float updateMissionTime = 0.5f;

    /// <summary>
    /// Rebuilt by every successful friends response; it stays null until the first one arrives.
    /// </summary>
    private List<Player> playerList;
    /// <summary>
    /// Ids whose picture download was started. GetPicture picks from this list, so an id can be
    /// present here before its sprite is in playerPic.
    /// </summary>
    private List<string> playerPicList = new List<string>();
    /// <summary>
    /// Sprite cache keyed by Facebook id. Only DownLoadPicture fills it, and GetDataCallback
    /// consults it to avoid downloading a picture twice.
    /// </summary>
    public Dictionary<string, Sprite> playerPic = new Dictionary<string, Sprite>();

    void Awake()
    {
        // Keeps the first instance alive across scene loads and destroys any later copy's
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
            if (!FB.IsInitialized)
            {
                this.Init();
            }
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

    }

    void Start()
    {

    }

    /// <summary>
    /// If the SDK is already up, runs the post-init logic at once and signals app activation.
    /// Otherwise it starts FB.Init, whose completion also lands in OnInitComplete.
    /// </summary>
    public void Init()
    {
        if (FB.IsInitialized)
        {
            // Already initialized, signal an app activation App Event
            Debug.Log("FB already initialized");
            this.OnInitComplete();
            FB.ActivateApp();
        }
        else
        {
            this.CallFBInit();
        }
    }

    #region FB.Login, FB.Logout

    /// <summary>
    /// Stores the callback, or clears it when null, and starts the read-permission login. The
    /// callback runs only if the login has no error and every read permission is granted.
    /// </summary>
    public void FBLoginWithReadPermission(MethodVoid callback = null)
    {
        if (callback != null)
        {
            this.LoginWithReadPermissionCallbackAction = callback;
        }
        else
        {
            this.LoginWithReadPermissionCallbackAction = null;
        }
        FB.LogInWithReadPermissions(this.readPermission, this.LoginWithReadPermissionCallback);
    }

    /// <summary>
    /// Same pattern for the publish permission. The stored action runs from
    /// LoginWithPublishPermissionCallback only when every publish permission is granted.
    /// </summary>
    public void FBLoginWithPublishPermission(MethodVoid callback=null)
    {
        if (callback != null)
        {
            // Set a callback after login with permission
            this.LoginWithPublishPermissionCallbackAction = callback;
        }
        else
        {
            this.LoginWithPublishPermissionCallbackAction = null;
        }
        FB.LogInWithPublishPermissions(this.publishPermission, this.LoginWithPublishPermissionCallback);
    }

    /// <summary>
    /// On error, sets PluginWrapper.IsRequestEnd. It then starts the game directly while
    /// ParseController is still initializing; otherwise it shows an alert with the localized
    /// failure text plus the SDK error.
    /// </summary>
    private void LoginWithReadPermissionCallback(ILoginResult result)
    {
        if (result.Error != null)
        {
            Debug.Log("Error Response:\n" + result.Error);
            PluginWrapper.IsRequestEnd = true;
            if (SceneInstance<ParseController>.Instance.IsInitialization == true)
            {
                SceneInstance<ParseController>.Instance.StartGameDirectly();
            }
            else
            {
                SceneInstance<ParseController>.Instance.ShowAlertPopup("txt_parse_error", Evmevan.Language.Get("txt_parse_facebook_data_fail", "Game") + result.Error);
            }
        }

        // If we got read permission, proceed to getting some readonly data
        else if (this.IsReadPermissionGranted() && this.LoginWithReadPermissionCallbackAction != null)
        {
            this.LoginWithReadPermissionCallbackAction();
        }
    }

    /// <summary>
    /// Errors are only logged here; no callback runs and no alert is shown.
    /// </summary>
    private void LoginWithPublishPermissionCallback(ILoginResult result)
    {
        if (result.Error != null)
        {
            Debug.Log("Error Response:\n" + result.Error);
        }

        // If we got publish permission, run the pending action
        else if (this.IsPublishPermissionGranted())
        {
            Debug.Log("PublishPermissionGranted");
            if (this.LoginWithPublishPermissionCallbackAction != null)
            {
                Debug.Log("Callbackaction");
                this.LoginWithPublishPermissionCallbackAction();
            }
            Debug.Log("null reported");
        }
    }

    public bool IsFBLoggedIn {
        get {
            return FB.IsLoggedIn;
        }
    }

    /// <summary>
    /// Returns false when the user is not logged in or when any entry of readPermission is missing
    /// from the current token. Outside initialization, each failure also sets
    /// PluginWrapper.IsRequestEnd and shows an alert, so callers such as GetPicture can raise a
    /// popup just by checking.
    /// </summary>
    public bool IsReadPermissionGranted()
    {
        if (!FB.IsLoggedIn)
        {
            Debug.Log("[IsReadPermissionGranted]have not logged into Facebook");
            if (SceneInstance<ParseController>.Instance.IsInitialization == false)
            {
                PluginWrapper.IsRequestEnd = true;
                SceneInstance<ParseController>.Instance.ShowAlertPopup("txt_parse_error", "txt_parse_facebook_not_login");
            }
            return false;
        }
        foreach(string permission in this.readPermission)
        {
            if (!Enumerable.Contains(AccessToken.CurrentAccessToken.Permissions, permission) )
            {
                Debug.Log("[IsReadPermissionGranted]does not have permission:" + permission);
                if (SceneInstance<ParseController>.Instance.IsInitialization == false)
                {
                    PluginWrapper.IsRequestEnd = true;
                    SceneInstance<ParseController>.Instance.ShowAlertPopup("txt_parse_error", "txt_parse_facebook_read_permission_fail");
                }
                return false;
            }
        }
        Debug.Log("[IsReadPermissionGranted]have all read permissions");
        return true;
    }

    /// <summary>
    /// Same check for publishPermission, but it only logs and never shows an alert.
    /// </summary>
    public bool IsPublishPermissionGranted()
    {
        if (!FB.IsLoggedIn)
        {
            Debug.Log("[IsPublishPermissionGranted]have not logged into Facebook");
            return false;
        }

        foreach (string permission in this.publishPermission)
        {
            if (!Enumerable.Contains(AccessToken.CurrentAccessToken.Permissions, permission))
            {
                Debug.Log("[IsPublishPermissionGranted]does not have permission:" + permission);
                return false;
            }
        }
        Debug.Log("[IsPublishPermissionGranted]have all publish permissions");
        return true;
    }

    // Use this if there are more facebook related features
    // then just FB.Logout()
    public void UpdateFacebookAccessToken(MethodVoid successCallback=null, MethodVoid failureCallback=null, MethodVoid postUpdateCallback=null)
    {
        // Asks the mobile SDK to refresh the current token. When the result arrives,
        // failureCallback or successCallback runs depending on result.Error, and
        // postUpdateCallback always follows. Any of the three may be null.
        FB.Mobile.RefreshCurrentAccessToken(result =>
        {
            Debug.Log("[UpdateFacebookAccessToken]" + (result.Error ?? "refreshed"));
            if (result.Error != null)
            {
                if (failureCallback != null)
                {
                    failureCallback();
                }
            }
            else
            {
                if (successCallback != null)
                {
                    successCallback();
                }
            }

            // Runs regardless of success or failure.
            if (postUpdateCallback != null)
            {
                postUpdateCallback();
            }
        });
    }


    /// <summary>
    /// Acts as a toggle: when logged out it logs in for read permission with no callback; otherwise
    /// it logs out.
    /// </summary>
    public void OnLoginButtonClick()
    {
        if (!FB.IsLoggedIn)
        {
            this.FBLoginWithReadPermission();
        }
        else
        {
            this.OnLogoutButtonClicked();
        }
    }

    public void OnLogoutButtonClicked()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }

    #endregion

    #region FB.AppRequest

    /// <summary>
    /// Refreshes the token, logging out if that fails, then always goes through read-permission
    /// login. The request dialog opens only once read access is confirmed.
    /// </summary>
    public void InviteFriends()
    {
        this.UpdateFacebookAccessToken(
            failureCallback:FB.LogOut,
            postUpdateCallback:()=>{
            this.FBLoginWithReadPermission(() => {
                if (this.IsReadPermissionGranted())
                {
                    var title = "Play Together.";
                    var filters = new List<object> { "app_non_users" };
                    // The first argument is sent as the request message and "Invite Friends" as
                    // the dialog title. The app_non_users filter limits the picker to friends who
                    // don't use the app, with at most 15 recipients.
                    FB.AppRequest(
                        title,
                        null,
                        filters,
                        null,
                        15,
                        string.Empty,
                        "Invite Friends",
                        InviteCallback
                    );
                }
            });
        }
        );
    }

    private void InviteCallback(IAppRequestResult result)
    {
        Debug.Log(result.RawResult);
    }

    #endregion

    #region FB.API

    /// <summary>
    /// Sharing needs an initialized SDK and a reachable network. Without the network, a no-internet
    /// popup shows and nothing else happens.
    /// </summary>
    public void PublishScreenshot()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        if (!AppDataManager.IsNetworkReachable)
        {
            SceneInstance<PopupManager>.Instance.NoInternetPopup();
            return;
        }

        // After the token refresh (a failure forces a logout), afterLogin re-checks the publish
        // permission and pops the selfie frame. It starts the capture from the frame's dissolve
        // callback, while the frame is shown.
        this.UpdateFacebookAccessToken(
            failureCallback:FB.LogOut,
            postUpdateCallback:() => {
   
            MethodVoid afterLogin = () => {
                if (this.IsPublishPermissionGranted())
                {
                    ShareSelfieContainer.Instance.Controller.PopFrame(delegate()
                        {
                        StartCoroutine(this.TakeScreenshot());
                        });
                    
                }
            };

            // Login to request publish permissions.
            if (FB.IsLoggedIn && this.IsPublishPermissionGranted())
            {
                // If the permission is already held, the login dialog is skipped; otherwise
                // afterLogin runs as the login callback.
                afterLogin();
            }
            else
            {
                this.FBLoginWithPublishPermission(afterLogin);
            }
        }
        );
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels copies the fully rendered screen. The texture
    /// is destroyed once the PNG bytes exist, and the flash effect starts only after the capture,
    /// so it is not in the image. The PNG is posted to me/photos as the multipart field "image"
    /// with an empty message.
    /// </summary>
    private IEnumerator TakeScreenshot()
    {
        yield return new WaitForEndOfFrame();

        Debug.Log("Taking Screenie");
        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        byte[] screenshot = tex.EncodeToPNG();
        Destroy(tex);
        ShareSelfieContainer.Instance.Controller.TakeScreenShotEffect();

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "Vellafen.png");
        wwwForm.AddField("message", string.Empty);
        FB.API("me/photos", HttpMethod.POST, this.ScreenShotCallback, wwwForm);

    }

    /// <summary>
    /// Hides the frame before inspecting the result, so the selfie UI is torn down on both success
    /// and failure. A non-empty raw result or a texture counts as success and shows the share
    /// popup.
    /// </summary>
    private void ScreenShotCallback(IGraphResult result)
    {
        ShareSelfieContainer.Instance.Controller.HideFrame();

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("[ScreenShotCallback]Error Response:\n" + result.Error);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("[ScreenShotCallback]Success Response:\n" + result.RawResult);
            this.ShareSuccessPopup();
        }
        else if (result.Texture != null)
        {
            Debug.Log("[ScreenShotCallback]Success Response: texture\n");
            this.ShareSuccessPopup();
        }
        else
        {
            Debug.Log("[ScreenShotCallback]Empty Response\n");
        }
    }

    #endregion


    #region FB.GetLeaderboard
    /// <summary>
    /// Posts the score as a string form field to /me/scores; the outcome is only logged.
    /// </summary>
    public void PublishScore(int score)
    {
        var scoreData = new Dictionary<string, string>() {
            { "score", score.ToString() }
        };

        FB.API("/me/scores", HttpMethod.POST, delegate(IGraphResult result)
        {
            if (result.Error != null)
            {
                Debug.Log("Error Response:\n" + result.Error);
            }
            else
            {
                Debug.Log("Publish Success!");
            }
        }, scoreData);
    }

    /// <summary>
    /// Resets the counters before firing the two requests. totalMission starts at 1 for the self
    /// request, and the friends response adds one per friend.
    /// </summary>
    public void GetFacebookData(MethodVoid callback)
    {
        this.totalMission = 1;
        this.finishedMission = 0;
        this.isStartCountMission = false;
        this.isFinishMission = false;
        this.abortMission = false;
        GetSelfFacebookData();
        GetFriendsFacebookData();
        this.fbListener = MissionListener(callback);
        StartCoroutine(this.fbListener);
    }

    /// <summary>
    /// Polls every updateMissionTime seconds. isStartCountMission stops it from finishing when only
    /// the self response has counted (1/1) before the friends total is known. Example: with 3
    /// friends, 2 of them with real photos, the total becomes 4, and finished reaches 4 from the
    /// self response, one silhouette and two downloads. If any part set abortMission, it logs out
    /// instead of calling back.
    /// </summary>
    private IEnumerator MissionListener(MethodVoid callback)
    {
        while(!this.isFinishMission)
        {
            yield return new WaitForSeconds(this.updateMissionTime);
            Debug.Log("Listen for download fb data: " + this.finishedMission + "/" + this.totalMission);
            // A friends error counts one completion without raising the total, so finished can
            // exceed total; the second condition still ends the wait.
            if(((this.totalMission == this.finishedMission && this.isStartCountMission) || (this.totalMission < this.finishedMission)))
            {
                this.isFinishMission = true;
                if (!this.abortMission)
                {
                    callback();
                }
                else
                {
                    FB.LogOut();
                }
                this.abortMission = false;
                this.isStartCountMission = false;
				StopCoroutine(fbListener);
            }
        }

    }

    /// <summary>
    /// Requests friends with name, id, a 128x128 picture and scores; GetDataCallback handles the
    /// result.
    /// </summary>
    private void GetFriendsFacebookData()
    {
        var param = new Dictionary<string, string>() {
            { "fields", "name,id,picture.width(128).height(128),scores{score}"}
        };
        FB.API("/me/friends", HttpMethod.GET, GetDataCallback, param);
    }

    private void GetSelfFacebookData()
    {
        var param = new Dictionary<string, string>() {
            { "fields", "name,id,gender,email,first_name,picture.width(128).height(128),scores{score}"}
        };
        FB.API("/me", HttpMethod.GET, GetSelfDataCallback, param);
    }

    public List<Player> PlayerList {
        get {
            return this.playerList;
        }
    }

    /// <summary>
    /// Returns a random cached friend sprite. It returns null when read permission is missing, when
    /// no download was started, or when the chosen id has no sprite yet, because the catch turns
    /// that lookup miss into null.
    /// </summary>
    public Sprite GetPicture()
    {
        if (this.IsReadPermissionGranted() && this.playerPicList.Count > 0)
        {
            try
            {
                return this.playerPic[this.playerPicList[UnityEngine.Random.Range(0, this.playerPicList.Count)]];
            }
            catch(Exception)
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// On error, marks counting as started, requests an abort and counts one completion. On
    /// success, it adds the friend count to the total once and rebuilds playerList. For each friend
    /// it either starts a picture download, counted when it finishes, or counts the friend at once
    /// when the picture is a silhouette or already cached.
    /// </summary>
    void GetDataCallback(IResult result)
    {
        if (result.Error != null)
        {
            Debug.Log("[GetDataCallback]Error Response:\n" + result.Error);
            this.isStartCountMission = true;
            this.abortMission = true;
            this.finishedMission++;
        }
        else
        {
            JSONNode data = JSON.Parse(result.RawResult);
            JSONArray info = data["data"].AsArray;

            if (!this.isStartCountMission)
            {
                this.totalMission += info.Count;
                this.isStartCountMission = true;
            }

            this.playerList = new List<Player>();
            for (int i=0; i<info.Count; ++i)
            {
                string id = info[i]["id"];
                Debug.Log(String.Format("ID:{0}, Name:{1}, Score:{2}", id, info[i]["name"], info[i]["scores"]["data"][0]["score"].AsInt));
                this.playerList.Add(new Player(id, info[i]["name"], info[i]["scores"]["data"][0]["score"].AsInt));
                if (info[i]["picture"]["data"]["is_silhouette"].AsBool == false && !this.playerPic.ContainsKey(id))
                {
                    playerPicList.Add(id);
                    StartCoroutine(this.DownLoadPicture(id, info[i]["picture"]["data"]["url"]));
                }
                else
                {
                    this.finishedMission += 1;
                }
            }

        }
    }


    /// <summary>
    /// On error, routes to ParseController like a failed login, leaves UserInfo empty, and makes
    /// GetFacebookData log out at the end. On success, UserInfo holds provider, email, id, token,
    /// name and gender, with the token taken from the current access token. Either path counts one
    /// completion.
    /// </summary>
    void GetSelfDataCallback(IResult result)
    {
        if (result.Error != null)
        {
            Debug.Log("[GetSelfDataCallback]Error Response:\n" + result.Error);
            if (SceneInstance<ParseController>.Instance.IsInitialization == true)
            {
                SceneInstance<ParseController>.Instance.StartGameDirectly();
            }
            else
            {
                SceneInstance<ParseController>.Instance.ShowAlertPopup("txt_parse_error", Evmevan.Language.Get("txt_parse_facebook_data_fail", "Game") + result.Error);
            }
            this.UserInfo = new Dictionary<string, string>();
            this.abortMission = true;
            this.finishedMission += 1;
        }
        else
        {
            JSONNode data = JSON.Parse(result.RawResult);

            string id = data["id"];
            string name = data["name"];
            string gender =  data["gender"];
            string email = data["email"];
            string firstname = data["first_name"];
            string token = AccessToken.CurrentAccessToken.TokenString;
            Debug.Log(String.Format("ID:{0}, Name:{1}, Gender:{2}, Email:{3}, FirstName:{4} Score:{5}", id, name, gender, email, firstname, data["scores"]["data"][0]["score"].AsInt));
            var param = new Dictionary<string, string>() {
                {"provider", "facebook" },
                { "email", email },
                { "id", id },
                { "token", token },
                { "name",name },
                { "gender",gender }
            };

            this.UserInfo = new Dictionary<string, string>();
            this.UserInfo = param;
            finishedMission++;
        }
    }

    /// <summary>
    /// Downloads one friend picture and caches it as a sprite cut from a fixed picWidth by
    /// picHeight rect with a centred pivot. A failed sprite creation is only logged, and the
    /// completion is counted either way so MissionListener can finish.
    /// </summary>
    IEnumerator DownLoadPicture(string id, string url)
    {
        WWW request = new WWW(url);
        yield return request;
        Texture2D texture = request.texture;
        try
        {
            this.playerPic.Add(id, Sprite.Create(texture, new Rect(0, 0, picWidth, picHeight), new Vector2(0.5f, 0.5f)));
        }
        catch (Exception)
        {
            Debug.Log("Problem in create sprite");
        }
        finishedMission++;
    }

    #endregion

    /// <summary>
    /// Starts FB.Init only when needed. OnInitComplete runs when it finishes, and OnHideUnity
    /// receives whether the game is shown.
    /// </summary>
    private void CallFBInit()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            Debug.Log("Initializing FB");
            FB.Init(this.OnInitComplete, this.OnHideUnity);
        }
    }

    /// <summary>
    /// For a user who is already logged in, refreshes the token, then loads Facebook data if read
    /// permission holds; a failed refresh logs out. If the user is not logged in, nothing happens
    /// here.
    /// </summary>
    private void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {

            this.UpdateFacebookAccessToken(
                successCallback: () => {
                    if (this.IsReadPermissionGranted())
                    {
                        this.GetFacebookData(() => {
                            Debug.Log("successfully get Facebook data in init state");
                        });
                    }
                }, 
                failureCallback: FB.LogOut
            );
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    #region Popup

    /// <summary>
    /// Builds popup arguments keyed by PopupProperty, with a title, a description and a single
    /// confirm button, and hands them to PopupManager.
    /// </summary>
    public void ShareSuccessPopup(){
        Hashtable args = new Hashtable();
        args[PopupProperty.Prefab] = SceneInstance<CalviNor.PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        args[PopupProperty.Title] = "txt_success";
        args[PopupProperty.Description] = "txt_shared";
        args[PopupProperty.ConfirmButton] = new CalviNor.ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0f, 100f, 0f));
        SceneInstance<CalviNor.PopupManager>.Instance.ShowPopup(args);
    }

    /// <summary>
    /// Closes the active popup first, so the share popup replaces it.
    /// </summary>
    public void ShowFacebookSharePopup()
    {
        SceneInstance<CalviNor.PopupManager>.Instance.ActivePopup.Close();

        Hashtable args = new Hashtable();
        args[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.FacebookSharePopup);
        SceneInstance<CalviNor.PopupManager>.Instance.ShowPopup(args);
        SoundManager.Instance.Play("UIButtonClick");
    }
    #endregion
}
