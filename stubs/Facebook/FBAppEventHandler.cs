// Stands in for the studio's Facebook app-events plug-in: each event is recorded in memory and
// printed instead of being sent.
using System.Collections.Generic;
using UnityEngine;

public class FBAppEventHandler
{
	static FBAppEventHandler instance;

	public static FBAppEventHandler Instance { get { return instance ?? (instance = new FBAppEventHandler()); } }

	/// <summary>The events logged so far, oldest first.</summary>
	public readonly List<string> Events = new List<string>();

	void Log(string line)
	{
		Events.Add(line);
		Debug.Log("[FBAppEvent] " + line);
	}

	public void LogPurchaseEvent(float price, string productId, string currency) { Log("Purchase " + productId + " " + price + " " + currency); }

	public void LogSpentCreditsEvent(string contentType, long amount) { Log("SpentCredits " + contentType + " " + amount); }

	public void LogUnlockedAchievementEvent(string description) { Log("UnlockedAchievement " + description); }

	public void LogAchievedLevelEvent(int level, int step) { Log("AchievedLevel " + level + " " + step); }
}
