using System;
using Evmevan.BRIDATEC.Common;
using Evmevan.BRIDATEC.Platforms;
using UnityEngine;

namespace Evmevan.BRIDATEC
{
	/// <summary>
	/// The game's door to the cross-promotion service, over the platform client that
	/// BRIDATECClientFactory builds. connect answers with the client's init result when the client
	/// gives it at once; otherwise it does not wait for the native init and answers whether the
	/// device is online, since ads report their own readiness (isMoreGameReady, isInterstitialReady).
	/// </summary>
	public class BRIDATECAgent
	{
		private static BRIDATECAgent instance;

		private IAPCPClient client;
		private Action<bool> connectCallback;
		private Action moreGameCallback;
		private Action interstitialCallback;
		private Action<bool> consentCallback;

		public static BRIDATECAgent Instance
		{
			get
			{
				createInstanceIfNeeded();
				return instance;
			}
		}

		public static void createInstanceIfNeeded()
		{
			if (instance == null) instance = new BRIDATECAgent();
		}

		private IAPCPClient Client
		{
			get
			{
				if (client == null) initClient();
				return client;
			}
		}

		/// <summary>
		/// Builds and initializes the platform client once, with the settings of BRIDATECSetting.
		/// </summary>
		public void initClient()
		{
			if (client != null) return;
			client = BRIDATECClientFactory.buildBRIDATECClient();
			client.OnInitDone += () => AnswerConnect(true);
			client.OnInitFailed += (message) => { Debug.Log("BRIDATEC init failed: " + message); AnswerConnect(false); };
			client.OnMoreGameClosed += () => { if (moreGameCallback != null) moreGameCallback(); moreGameCallback = null; };
			client.OnInterstitialClosed += () => { if (interstitialCallback != null) interstitialCallback(); interstitialCallback = null; };
			client.OnConsentReturned += (consent) => { if (consentCallback != null) consentCallback(consent); consentCallback = null; };
			client.initialize(BRIDATECSetting.GameId, BRIDATECSetting.isDebug);
			client.setInterstitialLocationList(BRIDATECSetting.InterstitialLocations);
			client.setMoreGameAnimationType(BRIDATECSetting.MoreGameAnimationType);
			client.setInterstitialAnimationType(BRIDATECSetting.InterstitialAnimationType);
			client.setMoreGameAutoCache(BRIDATECSetting.isAutoCachedMoreGame);
			client.setInterstitialAutoCache(BRIDATECSetting.isAutoCachedInterstitial);
		}

		private void AnswerConnect(bool _connected)
		{
			Action<bool> callback = connectCallback;
			connectCallback = null;
			if (callback != null) callback(_connected);
		}

		public void connect(Action<bool> _callback)
		{
			connectCallback = _callback;
			Client.connect();
			if (connectCallback != null)
			{
				AnswerConnect(Application.internetReachability != NetworkReachability.NotReachable);
			}
		}

		public bool isConsentGiven() { return Client.isConsentGiven(); }

		public void setConsent(bool _consent) { Client.setConsent(_consent); }

		public void showConsent(string _privacyPolicyUrl, Action<bool> _callback)
		{
			consentCallback = _callback;
			Client.showConsentDialog(_privacyPolicyUrl);
		}

		public void setCustomUserId(string _userId) { Client.setCustomUserId(_userId); }

		public void setCustomLanguage(string _language) { Client.setCustomLanguage(_language); }

		public bool isMoreGameReady() { return Client.isMoreGameCached(); }

		public void cacheMoreGame() { Client.cacheMoreGames(); }

		/// <summary>
		/// True when the screen opened; the callback runs when it closes.
		/// </summary>
		public bool showMoreGame(Action _onClosed)
		{
			moreGameCallback = _onClosed;
			bool shown = Client.showMoreGames();
			if (!shown) moreGameCallback = null;
			return shown;
		}

		public void setMoreGameAnimationType(BRIDATECDefine.AnimationType _type)
		{
			BRIDATECSetting.MoreGameAnimationType = _type;
			Client.setMoreGameAnimationType(_type);
		}

		public void setInterstitialAnimationType(BRIDATECDefine.AnimationType _type)
		{
			BRIDATECSetting.InterstitialAnimationType = _type;
			Client.setInterstitialAnimationType(_type);
		}

		public bool isInterstitialReady(string _location) { return Client.isInterstitialCached(_location); }

		public void cacheInterstitial(string _location) { Client.cacheInterstitial(_location); }

		public void cacheAllInterstitials() { Client.cacheAllInterstitials(); }

		/// <summary>
		/// True when the interstitial opened; the callback runs when it closes.
		/// </summary>
		public bool showInterstitial(string _location, Action _onClosed)
		{
			interstitialCallback = _onClosed;
			bool shown = Client.showInterstitial(_location);
			if (!shown) { interstitialCallback = null; Debug.Log("BRIDATEC interstitial not ready: " + _location); }
			return shown;
		}

		public string getDeepLinkData() { return Client.getDeepLinkData() ?? string.Empty; }

		public void removeDeepLinkData() { Client.removeDeepLinkData(); }

		public void setAutoCacheInterstitial(bool _auto)
		{
			BRIDATECSetting.isAutoCachedInterstitial = _auto;
			Client.setInterstitialAutoCache(_auto);
		}

		public void setAutoCacheMoreGame(bool _auto)
		{
			BRIDATECSetting.isAutoCachedMoreGame = _auto;
			Client.setMoreGameAutoCache(_auto);
		}
	}
}
