// Stands in for the studio's device plug-in (local notifications, share dialog, toast): scheduled
// notifications are kept in memory, and share and toast are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PluginAgent
{
	/// <summary>A local notification waiting for its time.</summary>
	public class Notification
	{
		public string title, body, actionKey, icon;
		public DateTime time;
		public int actionId;
	}

	static PluginAgent instance;

	public static PluginAgent Instance { get { createInstanceIfNeed(); return instance; } }

	/// <summary>The notifications scheduled and not cleared.</summary>
	public readonly List<Notification> Scheduled = new List<Notification>();

	bool logEnabled;

	public static void createInstanceIfNeed()
	{
		if (instance == null) instance = new PluginAgent();
	}

	public void registerNotification(bool _remote) { }

	public void setLogEnable(bool _enable) { logEnabled = _enable; }

	public void clearNotification(bool _remote)
	{
		if (_remote || Scheduled.Count == 0) return;
		Debug.Log("[PluginAgent] " + Scheduled.Count + " notifications cleared");
		Scheduled.Clear();
	}

	/// <summary>Whether the app was opened from a notification with this action; none here.</summary>
	public bool hasNotificationAction(string _actionKey) { return false; }

	public void setNotification(string _title, string _body, DateTime _time, string _actionKey, int _actionId, string _icon)
	{
		Scheduled.Add(new Notification { title = _title, body = _body, time = _time, actionKey = _actionKey, actionId = _actionId, icon = _icon });
		if (logEnabled) Debug.Log("[PluginAgent] Notification at " + _time + ": " + _title);
	}

	public void callShareDialog(string _title, string _body, string _chooserTitle)
	{
		Debug.Log("[Share] " + _chooserTitle + ": " + _title + " - " + _body);
	}

	public void callToast(string _message)
	{
		Debug.Log("[Toast] " + _message);
	}
}
