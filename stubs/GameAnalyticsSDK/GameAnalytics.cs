// Stands in for the GameAnalytics SDK: every event and setting is recorded in memory (Events) and
// printed instead of being sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus { Undefined, Start, Complete, Fail }
	public enum GAResourceFlowType { Undefined, Source, Sink }
	public enum GAGender { Undefined, male, female }

	public static class GameAnalytics
	{
		/// <summary>The events recorded so far, oldest first, as "Kind:field:field...".</summary>
		public static readonly List<string> Events = new List<string>();

		static void Record(string line)
		{
			Events.Add(line);
			Debug.Log("[GameAnalytics] " + line);
		}

		public static void Initialize()
		{
			Record("Initialize");
		}

		public static void SetEnabledManualSessionHandling(bool enabled) { Record("ManualSessionHandling:" + enabled); }

		public static void StartSession() { Record("StartSession"); }

		public static void EndSession() { Record("EndSession"); }

		/// <summary>
		/// The receipt and signature are left out of the record and nothing checks them, while the
		/// SDK sends them along so the purchase can be validated.
		/// </summary>
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Record(string.Join(":", "Business", currency, amount, itemType, itemId, cartType));
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01) { Progression(status, null, progression01); }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) { Progression(status, score, progression01); }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02) { Progression(status, null, progression01, progression02); }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score) { Progression(status, score, progression01, progression02); }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03) { Progression(status, null, progression01, progression02, progression03); }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score) { Progression(status, score, progression01, progression02, progression03); }

		static void Progression(GAProgressionStatus status, int? score, params string[] levels)
		{
			Record("Progression:" + status + ":" + string.Join(":", levels) + (score.HasValue ? "=" + score : string.Empty));
		}

		public static void NewDesignEvent(string eventName) { Record("Design:" + eventName); }

		public static void NewDesignEvent(string eventName, float eventValue) { Record("Design:" + eventName + "=" + eventValue); }

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record(string.Join(":", "Resource", flowType, currency, amount, itemType, itemId));
		}

		public static void SetCustomDimension01(string dimension) { Record("Dimension01:" + dimension); }
		public static void SetCustomDimension02(string dimension) { Record("Dimension02:" + dimension); }
		public static void SetCustomDimension03(string dimension) { Record("Dimension03:" + dimension); }
		public static void SetFacebookId(string facebookId) { Record("FacebookId:" + facebookId); }
		public static void SetGender(GAGender gender) { Record("Gender:" + gender); }
		public static void SetBirthYear(int birthYear) { Record("BirthYear:" + birthYear); }
	}
}
