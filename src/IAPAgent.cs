using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's door to in-app purchases. It keeps the platform's IAPBase component (IAPAndroid on
/// Android) on its own GameObject and passes every call to it.
/// </summary>
public class IAPAgent
{
	private static IAPAgent instance;
	private IAPBase m_iap;

	public static IAPAgent Instance
	{
		get
		{
			if (instance == null || instance.m_iap == null)
			{
				instance = new IAPAgent();
			}
			return instance;
		}
	}

	private IAPAgent()
	{
		GameObject go = new GameObject("IAPAgent");
#if UNITY_ANDROID
		m_iap = go.AddComponent<IAPAndroid>();
#else
		m_iap = go.AddComponent<IAPBase>();
#endif
	}

	public bool isShopInit { get { return m_iap.m_isInit; } }

	public bool isShopLoaded { get { return m_iap.m_isShopLoaded; } }

	public void init(Action<IAPCode, string> _callback) { m_iap.init(_callback); }

	public void setUserId(string _userId) { m_iap.setUserId(_userId); }

	public void requestIAPProduct(Action<IAPCode, string, List<IAPProduct>, List<IAPVerifiedProduct>> _callback) { m_iap.requestIAPProduct(_callback); }

	public void purchaseItem(string _identifier, Action<IAPCode, string, IAPVerifiedProduct> _callback) { m_iap.purchaseItem(_identifier, _callback); }

	public void restorePurchases(Action<IAPCode, string, List<IAPVerifiedProduct>> _callback) { m_iap.restorePurchases(_callback); }

	public void confirmPurchase(string _identifier) { m_iap.confirmPendingTransaction(_identifier); }

	public void confirmPurchases(string[] _identifiers) { m_iap.confirmPendingTransactions(_identifiers); }
}
