// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: achievements reported here are
// only kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		internal static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		public static void ReportProgress(string achievementID, double value, Action<bool> callback) { progress[achievementID] = value; callback?.Invoke(true); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		bool completed { get; }
	}
}
