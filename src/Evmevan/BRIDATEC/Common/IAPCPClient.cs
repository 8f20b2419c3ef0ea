/*
 * Describes the platform side of cross-promotion that BRIDATECAgent drives: the agent hooks all
 * five events, then calls initialize and the setters, and turns each event into the caller's
 * stored callback.
 */
using System;

namespace Evmevan.BRIDATEC.Common
{
	/// <summary>
	/// A platform client of the cross-promotion service (more games, interstitials, deep link,
	/// consent). Results of the asynchronous calls arrive through the events.
	/// </summary>
	public interface IAPCPClient
	{
		/// <summary>
		/// Either init event answers a pending connect with true or false.
		/// </summary>
		event Action OnInitDone;
		event Action<string> OnInitFailed;
		event Action OnMoreGameClosed;
		event Action OnInterstitialClosed;
		event Action<bool> OnConsentReturned;

		void initialize(string gameId, bool isDebug);
		void connect();
		void setCustomUserId(string _userId);
		void setCustomLanguage(string _langId);
		void setMoreGameCacheOnStartOnly(bool _startOnly);
		void setMoreGameAutoCache(bool _auto);
		void setMoreGameAnimationType(BRIDATECDefine.AnimationType _type);
		bool isMoreGameCached();
		void cacheMoreGames();
		bool showMoreGames();
		void setInterstitialAutoCache(bool _auto);
		void setInterstitialLocationList(string[] locations);
		void setInterstitialAnimationType(BRIDATECDefine.AnimationType _type);
		bool isInterstitialCached(string _location);
		void cacheInterstitial(string _location);
		void cacheAllInterstitials();
		/// <summary>
		/// False means nothing opened; the agent then clears its stored close callback.
		/// </summary>
		bool showInterstitial(string _location);
		void removeDeepLinkData();
		/// <summary>
		/// The agent turns a null result into an empty string.
		/// </summary>
		string getDeepLinkData();
		void setConsent(bool _consentGiven);
		bool isConsentGiven();
		void showConsentDialog(string _privacyPolicyUrl);
	}
}
