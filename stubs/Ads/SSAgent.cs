// Stands in for the studio's ads plug-in: the player's consent is kept, and no video ad is ever
// available, so a request to show one fails at once.
using System;
using UnityEngine;

public class SSAgent
{
	static SSAgent instance;

	public static SSAgent Instance { get { createInstanceIfNeeded(); return instance; } }

	bool consent;

	public static void createInstanceIfNeeded()
	{
		if (instance == null) instance = new SSAgent();
	}

	public void setConsent(bool _consent) { consent = _consent; }

	public bool isVideoAdsAvailable() { return false; }

	public void showVideoAds(string _placement, Action<bool> _callback)
	{
		Debug.Log("[Ads] No video available for " + (_placement ?? "default") + " (consent " + consent + ")");
		if (_callback != null) _callback(false);
	}
}
