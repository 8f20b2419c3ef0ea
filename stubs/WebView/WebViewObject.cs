// Stands in for unity-webview's WebViewObject: there is no web view on this machine, so a page
// asked for is never shown and the error callback given to Init says so.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onError;
    bool visible;

    public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
    {
        onError = err;
    }

    public void SetVisibility(bool v) { visible = v; }

    public void SetMargins(int left, int top, int right, int bottom) { }

    public void LoadURL(string url)
    {
        if (onError != null) onError("no web view here: " + url);
    }
}
