/*
 * Bridges the cross-promo API to Android by calling static methods of a Java class through JNI.
 * The object is also a Java listener proxy: initialize passes it to Java, and Java callbacks
 * arrive in the lowercase methods below, which forward to the C# events. Events can therefore fire
 * only after initialize has run. Callbacks for cache-ready and cache-error are only logged and
 * raise no event.
 */
using System;
using UnityEngine;
using Evmevan.BRIDATEC.Common;

namespace Evmevan.BRIDATEC.Android
{
	public class BRIDATECClient : AndroidJavaProxy, IAPCPClient 
	{
		/// <summary>
		/// Set by initialize, this flag gates every Debug.Log in the callback methods.
		/// </summary>
		bool isDebugLog;

		/// <summary>
		/// Every call goes through CallStatic, so this instance serves only as a handle to the Java
		/// class.
		/// </summary>
		AndroidJavaObject bridatecObject;

		public event Action OnInitDone;
		public event Action<string> OnInitFailed;
		public event Action OnMoreGameClosed;
		public event Action OnInterstitialClosed;
		public event Action<bool> OnConsentReturned;

		/// <summary>
		/// The base constructor names the Java listener interface that this proxy implements, and
		/// Java resolves its callbacks by method name against the methods below.
		/// </summary>
		public BRIDATECClient() : base("com.evmevan.bridatec.IAPCPromoListener") {
			bridatecObject = new AndroidJavaObject("com.evmevan.bridatec.APCPromo");
			isDebugLog = false;
		}

		public void initialize(string gameId, bool isDebug)
		{
			isDebugLog = isDebug;
			// The current activity is read from UnityPlayer's static field and becomes the first
			// argument to the Java initialize.
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");		
			// Portrait is reported as allowed if either portrait autorotate flag is on, and
			// landscape if either landscape flag is on. For example, enabling only LandscapeLeft
			// sends (false, true). This call runs before initialize.
			bridatecObject.CallStatic("setScreenOrientation", Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown, Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight);
			// Passing this registers the proxy as the Java listener.
			bridatecObject.CallStatic("initialize", new object[]{activityObject, gameId, this, isDebug});
		}

		public void connect()
		{
			bridatecObject.CallStatic("connect");
		}

		public void setCustomUserId(string _userId)
		{
			bridatecObject.CallStatic("setCustomId", new object[]{_userId});
		}

		public void setCustomLanguage(string _langId)
		{
			bridatecObject.CallStatic("setCustomLang", new object[]{_langId});
		}

		public void setMoreGameCacheOnStartOnly(bool _startOnly)
		{
			bridatecObject.CallStatic("setAutoCacheMoreGameOnStartOnly", new object[]{_startOnly});
		}

		public void setMoreGameAutoCache(bool _auto)
		{
			bridatecObject.CallStatic("setAutoCacheMoreGame", new object[]{_auto});
		}

		public void setMoreGameAnimationType(BRIDATECDefine.AnimationType _type)
		{
			// The enum is sent as an int, so Java receives a value from 0 to 3.
			bridatecObject.CallStatic("setMoreGameAnimationType", new object[]{(int)_type});
		}

		public bool isMoreGameCached()
		{
			return bridatecObject.CallStatic<bool>("isMoreGameReady");
		}

		public void cacheMoreGames()
		{
			bridatecObject.CallStatic("cacheMoreGames");
		}

		public bool showMoreGames()
		{
			return bridatecObject.CallStatic<bool>("showMoreGames");
		}

		public void setInterstitialAutoCache(bool _auto)
		{
			bridatecObject.CallStatic("setAutoCacheInterstitial", new object[]{_auto});
		}

		public void setInterstitialLocationList(string[] locations)
		{
			// An empty array is reported to the error log, but execution continues and the call
			// below still runs.
			if (locations.Length == 0) {
				Debug.LogError("Please set at least 1 location for the interstitials");
			}
			// The C# array is converted to a Java String[] by javaArrayFromCS before the call.
			bridatecObject.CallStatic("setInterstitialLocationList", new object[] {javaArrayFromCS(locations)});
		}

		public void setInterstitialAnimationType(BRIDATECDefine.AnimationType _type)
		{
			bridatecObject.CallStatic("setInterstitialAnimationType", new object[]{(int)_type});
		}

		public bool isInterstitialCached(string _location)
		{
			return bridatecObject.CallStatic<bool>("isInterstitialReady", new object[]{_location});           
		}

		public void cacheInterstitial(string _location)
		{
			bridatecObject.CallStatic("cacheInterstitial", new object[]{_location});
		}

		public void cacheAllInterstitials()
		{
			bridatecObject.CallStatic("cacheAllInterstitials");
		}

		public bool showInterstitial(string _location)
		{
			return bridatecObject.CallStatic<bool>("showInterstitial", new object[]{_location});
		}

		public void removeDeepLinkData()
		{
			bridatecObject.CallStatic("removeDeepLinkData");
		}

		public string getDeepLinkData()
		{
			return bridatecObject.CallStatic<string>("getDeepLinkData");
		}

		public void setConsent(bool _consentGiven)
		{
			bridatecObject.CallStatic("setConsent", _consentGiven);
		}

		public bool isConsentGiven()
		{
			return bridatecObject.CallStatic<bool>("isConsentGiven");
		}

		public void showConsentDialog(string _privacyPolicyUrl)
		{
			bridatecObject.CallStatic("showConsentDialog", _privacyPolicyUrl);
		}

		/// <summary>
		/// The event is null-checked because no C# code may have subscribed when Java fires the
		/// callback.
		/// </summary>
		public void onInitDone()
		{
			if (isDebugLog) {
				Debug.Log("OnInitDone");
			}

			if (OnInitDone != null) {
				OnInitDone();
			}
		}

		private void onInitFailed(string message)
		{
			if (isDebugLog) {
				Debug.Log("onInitFailed: " + message);
			}

			if (OnInitFailed != null) {
				OnInitFailed(message);
			}
		}

		private void onMoreGamesClosed()
		{
			if (isDebugLog) {
				Debug.Log("onMoreGamesClosed");
			}

			if (OnMoreGameClosed != null) {
				OnMoreGameClosed();
			}
		}

		/// <summary>
		/// This callback only logs and does not notify any C# subscriber.
		/// </summary>
		private void onMoreGamesCachedReady()
		{
			if (isDebugLog) {
				Debug.Log("onMoreGamesCachedReady");
			}
		}

		private void onMoreGamesCachedError(string message)
		{
			if (isDebugLog) {
				Debug.Log("onMoreGamesCachedError: " + message);
			}
		}

		/// <summary>
		/// The location is logged but not forwarded, because OnInterstitialClosed takes no
		/// arguments.
		/// </summary>
		private void onInterstitialClosed(string _location)
		{
			if (isDebugLog) {
				Debug.Log("onInterstitialClosed: " + _location);
			}

			if (OnInterstitialClosed != null) {
				OnInterstitialClosed();
			}
		}

		private void onInterstitialCachedReady(string _location)
		{
			if (isDebugLog) {
				Debug.Log("onInterstitialCachedReady: " + _location);
			}
		}

		private void onInterstitialCachedError(string _location, string message)
		{
			if (isDebugLog) {
				Debug.Log("onInterstitialCachedError=> Location: " + _location + ", message: " + message);
			}
		}

		private void onConsentDialogResult(bool consentGiven)
		{
			if (isDebugLog) {
				Debug.Log("onConsentDialogResult=> consentGiven: " + consentGiven);
			}

			// This forwards the dialog's result to subscribers, which the agent can route to the
			// callback passed to showConsent.
			if (OnConsentReturned != null) {
				OnConsentReturned(consentGiven);
			}
		}

		/// <summary>
		/// Builds a Java String[] through java.lang.reflect.Array by calling newInstance with the
		/// element class and length, then setting each slot. For example, {"a","b"} becomes
		/// newInstance(String, 2), set(0,"a"), set(1,"b"). An empty input yields a zero-length
		/// array.
		/// </summary>
		private AndroidJavaObject javaArrayFromCS(string[] values)
		{
			AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
			AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.String"), values.Length);   
			for (int i=0; i<values.Length; ++i) {
				arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.String", values[i]));
			}
			return arrayObject;
		}
	}	
}
