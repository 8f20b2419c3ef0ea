/*
 * Stands in for the cross-promotion client where the service is absent. connect answers at once
 * through OnInitFailed, and showConsentDialog answers at once through OnConsentReturned with the
 * stored consent. This class never raises OnInitDone, OnMoreGameClosed or OnInterstitialClosed.
 */
using System;

namespace Evmevan.BRIDATEC.Common
{
	/// <summary>
	/// The client for platforms without the cross-promotion service: nothing is ever cached or
	/// shown, there is no deep link, and only the consent answer is kept.
	/// </summary>
	public class NullBRIDATECClient : IAPCPClient
	{
		public event Action OnInitDone;
		public event Action<string> OnInitFailed;
		public event Action OnMoreGameClosed;
		public event Action OnInterstitialClosed;
		public event Action<bool> OnConsentReturned;

		/// <summary>
		/// False until setConsent stores an answer; isConsentGiven and showConsentDialog both
		/// report this value.
		/// </summary>
		bool consentGiven;

		public NullBRIDATECClient() { }

		public void initialize(string gameId, bool isDebug) { }
		public void connect()
		{
			// Raised on every connect, but only when a handler is attached, so connecting before
			// subscribing reports nothing.
			if (OnInitFailed != null) OnInitFailed("Cross-promotion is not supported on this platform");
		}
		public void setCustomUserId(string _userId) { }
		public void setCustomLanguage(string _langId) { }
		public void setMoreGameCacheOnStartOnly(bool _startOnly) { }
		public void setMoreGameAutoCache(bool _auto) { }
		public void setMoreGameAnimationType(BRIDATECDefine.AnimationType _type) { }
		public bool isMoreGameCached() { return false; }
		public void cacheMoreGames() { }
		public bool showMoreGames() { return false; }
		public void setInterstitialAutoCache(bool _auto) { }
		public void setInterstitialLocationList(string[] locations) { }
		public void setInterstitialAnimationType(BRIDATECDefine.AnimationType _type) { }
		public bool isInterstitialCached(string _location) { return false; }
		public void cacheInterstitial(string _location) { }
		public void cacheAllInterstitials() { }
		public bool showInterstitial(string _location) { return false; }
		public void removeDeepLinkData() { }
		public string getDeepLinkData() { return string.Empty; }
		public void setConsent(bool _consentGiven) { consentGiven = _consentGiven; }
		public bool isConsentGiven() { return consentGiven; }
		public void showConsentDialog(string _privacyPolicyUrl)
		{
			// Replays the stored answer at once instead of asking anything; with no subscriber
			// nothing happens.
			if (OnConsentReturned != null) OnConsentReturned(consentGiven);
		}
	}
}
