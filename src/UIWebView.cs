/*
 * Hosts a web view object as a child and forwards its JavaScript messages, errors and load notices
 * to C# events. The view is visible only while this component is enabled. LoadUrlAsync sends URLs
 * containing "external" to CallExternalEvent and loads http URLs directly. Any other URL is
 * treated as a bundled file: it is copied from streaming assets to persistent data, and the copy
 * is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIWebView : MonoBehaviour
{
	public delegate void UIWebViewEvent(string msg);

	public event UIWebViewEvent CallFromJSEvent;
	public event UIWebViewEvent CallOnErrorEvent;
	public event UIWebViewEvent CallOnLoadedEvent;
	public event UIWebViewEvent CallExternalEvent;

	protected WebViewObject webViewObject;

	protected virtual void Awake()
	{
		var webviewgo = new GameObject("WebViewObject");
		webViewObject = webviewgo.AddComponent<WebViewObject>();
		webviewgo.transform.SetParent(transform);
		webViewObject.Init(
		msg =>
		{
			Debug.Log(string.Format("CallFromJS[{0}]", msg));
			if (CallFromJSEvent != null) CallFromJSEvent(msg);
			},
		false,
		"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
		err =>
		{
			Debug.Log(string.Format("CallOnError[{0}]", err));
			if (CallOnErrorEvent != null) CallOnErrorEvent(err);
			},
		msg =>
		{
			Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
			if (CallOnLoadedEvent != null) CallOnLoadedEvent(msg);
			},
		true);

		webViewObject.SetVisibility(true);
	}

	protected virtual void OnEnable()
	{
		if (webViewObject != null) webViewObject.SetVisibility(true);
	}

	protected virtual void OnDisable()
	{
		if (webViewObject != null) webViewObject.SetVisibility(false);
	}

	public void SetMargin(int left, int top, int right, int bottom)
	{
		webViewObject.SetMargins(left, top, right, bottom);
	}

	public void LoadUrlAsync(string url)
	{
		StartCoroutine(LoadUrl(url));
	}

	IEnumerator LoadUrl(string url)
	{
		Debug.Log("URL: " + url);

		if (url.Contains("external"))
		{
			Debug.Log("It is an external: " + url);
			if (CallExternalEvent != null) CallExternalEvent(url);
		}
		else if (url.StartsWith("http"))
		{
			Debug.Log("Starts with HTTP: " + url);
			// Spaces are encoded as %20 so the URL stays valid.
			webViewObject.LoadURL(url.Replace(" ", "%20"));
		}
		else
		{
			Debug.Log("URL else: " + url);
			var exts = new string[] {
						".jpg",
						".html"  // should be last
					};
			// Each pass turns "page.html" into "page.jpg" and then "page.html". The image must
			// come first, because the html pass loads the page and leaves the loop.
			foreach (var ext in exts)
			{
				var fileUrl = url.Replace(".html", ext);
				var src = Path.Combine(Application.streamingAssetsPath, fileUrl);
				var dst = Path.Combine(Application.persistentDataPath, fileUrl);
				byte[] result = null;
				// A path with a scheme, such as one inside an Android package, cannot be read with
				// File. It is fetched with WWW instead, which is why this method runs as a
				// coroutine.
				if (src.Contains("://"))
				{  // for Android
					var unityWebRequest = new WWW(src);
					yield return unityWebRequest;
					result = unityWebRequest.bytes;
				}
				else {
					result = File.ReadAllBytes(src);
				}
				File.WriteAllBytes(dst, result);
				if (ext == ".html")
				{
					// The page is opened from the persistent copy, which sits next to the image
					// copied on the earlier pass.
					webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
					break;
				}
			}
		}
	}
}
