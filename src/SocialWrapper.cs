/*
 * Prepares a message and, optionally, a screenshot for sharing on Facebook, then posts them. Awake
 * publishes the component as a static Instance. There are two preparation paths: text, which is
 * ready at once, and screenshot, which captures the frame in a coroutine before becoming ready.
 * OnClickFacebookShare is guarded by sharingInProgress, gets publish permission through SocialMenu
 * (logging in if needed) and then calls PostOnFacebook. PostOnFacebook uploads the photo when
 * bytes are present and otherwise shares a link. Only the photo path and the not-ready case show a
 * result popup.
 */
using System;
using UnityEngine;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using CalviNor;

public class SocialWrapper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last awakened instance wins and Instance stays null before any Awake.
    /// </summary>
    public static SocialWrapper Instance = null;

    private const string debugLogPrefix = "[SocialWrapper]";

    private string message = string.Empty;
    public string Message
    {
        get
        {
            return message;
        }
    }

    public string PopupDescription = string.Empty;	// Tip message when sharing screenshot.

    /// <summary>
    /// Stays false while a screenshot capture is pending, so a share attempted then ends in the
    /// failure popup.
    /// </summary>
    public bool ReadyToShare = false;       // Screenshot and message ready to share
    /// <summary>
    /// Set by OnClickFacebookShare and cleared by the share callbacks, the not-ready and
    /// permission-denied paths, and both prepare methods.
    /// </summary>
    private bool sharingInProgress = false; // When sharing in progress, lock another request

    void Awake()
    {
        SocialWrapper.Instance = this;
    }

    // Use this for initialization
    void Start()
    {
    }

    public static MethodBool socialNetworkLoginCallback = null;

    /// <summary>
    /// Clears the cached screenshot, so a share started afterwards from OnClickFacebookShare takes
    /// the link branch instead of the photo upload.
    /// </summary>
    public void PrepareTextForSharing(string text, string popupDescription)
    {
        message = text;
        PopupDescription = popupDescription;
        screenshotForSharing = null;
        ReadyToShare = true;
        sharingInProgress = false;
    }

    public void PostOnFacebook(string status, byte[] image = null)
    {
        // Sharing before preparation has finished reports failure and releases the lock so the
        // player can try again.
        if (!ReadyToShare)
        {
            ShareResultPopup (false);
            sharingInProgress = false;
            return;
        }

        {
            // 1) Share by posting image first if any
            if (null != image)
            {
                // The cached screenshot bytes are sent as the multipart field "image" in a POST to
                // the me/photos Graph endpoint.
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", screenshotForSharing, "Vellafen.png");

                FB.API("me/photos", HttpMethod.POST, (IGraphResult result) =>
                {
                    // The lock is released before the popup, so a retry is possible as soon as a
                    // result arrives. A non-empty Error string means failure.
                    sharingInProgress = false;
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        Debug.Log("FB share screenshot failed!");
                        ShareResultPopup(false);
                    }
                    else
                    {
                        Debug.Log("FB share screenshot success!");
                        ShareResultPopup(true);
                    }
                }, wwwForm);
            }
            else
            {
                // 2) Otherwise share a link.
                FB.ShareLink(
                    contentURL: new Uri("https://link.example/m/share"),
                    contentTitle: "He-Man: Tappers of the Universe",
                    contentDescription: status,
                    photoURL: new Uri("http://cdn.example/images/share_750X500.jpg"),
                    callback: (IShareResult result) =>
                    {
                        // The link path only logs the result and shows no popup.
                        sharingInProgress = false;
                        if (string.IsNullOrEmpty(result.Error))
                        {
                            Debug.Log("FB share text success!");
                        }
                        else
                        {
                            Debug.Log("FB share text failed!");
                        }
                    }
                );
            }
        }
    }

    public void PrepareScreenShotForSharing(string description, string popupDescription)
    {
        // ReadyToShare drops to false until the new capture finishes, so a share requested in
        // between reports failure instead of sending stale data.
        ReadyToShare = false;
        sharingInProgress = false;

        PopupDescription = popupDescription;

        // Stopping the previous capture ensures that only the latest request sets the message and
        // ReadyToShare.
        if (screenShotCoroutine != null)
        {
            StopCoroutine(screenShotCoroutine);
        }
        // The completion delegate runs only after the PNG bytes are stored, so message and
        // ReadyToShare change together with the screenshot.
        screenShotCoroutine = TakeScreenshotForSharing ( delegate ()
		{
			message = description;
			ReadyToShare = true;
			
		});
		StartCoroutine (screenShotCoroutine);

    }
    private IEnumerator screenShotCoroutine = null;

    private byte[] screenshotForSharing = null;

    private IEnumerator TakeScreenshotForSharing(MethodVoid OnComplete = null)
    {
        // ReadPixels must wait until rendering of the frame is complete, otherwise it would
        // capture a partly drawn screen.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        // The texture is full-screen RGB24 with no alpha and no mipmaps. On a 1920x1080 screen it
        // reads all 1920x1080 pixels from the origin.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        screenshotForSharing = tex.EncodeToPNG();
        // Only the encoded PNG bytes are kept, so the texture is destroyed right away to release
        // it.
        Destroy(tex);

        if (null != OnComplete)
            OnComplete();
    }

    // Called when the share button is clicked
    public void OnClickFacebookShare()
    {
        // Ignores repeated clicks while a share or login is still running.
        if (sharingInProgress) return;

        sharingInProgress = true;
        if (SocialMenu.Instance.IsPublishPermissionGranted())
        {
            PostOnFacebook(message, screenshotForSharing);
        }
        else
        {
            // After login, permission is checked again. If it is still missing, the lock is
            // released without a popup.
            SocialMenu.Instance.FBLoginWithPublishPermission(() =>
                {
                    if (SocialMenu.Instance.IsPublishPermissionGranted())
                    {
                        PostOnFacebook(message, screenshotForSharing);
                    }
                    else
                    {
                        sharingInProgress = false;
                    }
                });
        }
    }

    /// <summary>
    /// Uses Android-only Java interop: it walks the PackageManager's installed package list and
    /// returns true at the first name equal to the given one. The scan is linear in the number of
    /// installed packages.
    /// </summary>
    private bool checkPackageAppIsPresent(string package)
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int size = appList.Call<int>("size");
        for (int i = 0; i < size; i++)
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
            String packageName = appInfo.Get<String>("packageName");
            if (packageName.CompareTo(package) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public void RedirectPlayerToFacebookPage()
    {
        // The page URI is opened only when the package is installed; otherwise the call does
        // nothing.
        if (checkPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL ("fb://page/000000000000000/");
        }
    }

    // if "sucess" is true, give an icon of "sucessed". otherwise, "failed"
    public void ShareResultPopup(bool success)
    {
        // Queues a simple popup with an OK button at bottom centre, offset 100 units upward. The
        // description key is chosen by success.
        System.Collections.Hashtable args = new System.Collections.Hashtable();
        args[PopupProperty.Prefab] = SceneInstance<CalviNor.PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        args[PopupProperty.Title] = "txt_share";
        args[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0f, 100f, 0f));
        if(success) {
            args[PopupProperty.Description] = "txt_shared";
        } else {
            args[PopupProperty.Description] = "txt_sorry_fail";
        }
        SceneInstance<CalviNor.PopupManager>.Instance.AddPopupToQueueAndShow(args);
    }



}
