// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: a local user who is not signed in;
// achievements reported here are only kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();
		internal static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		public static void ReportProgress(string achievementID, double value, Action<bool> callback) { progress[achievementID] = value; callback?.Invoke(true); }

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public string id { get { return authenticated ? "local" : "0"; } }
			public string userName { get { return authenticated ? "Player" : ""; } }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
		void ReportProgress(Action<bool> callback);
	}
}
