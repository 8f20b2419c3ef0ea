// Stands in for the studio's game-services plug-in (Google Play Games sign-in, achievements,
// leaderboards): sign-in succeeds with this machine's local account id and fresh auth data; the
// signed-in state, achievements and best scores are kept in gameservices.json under
// Application.persistentDataPath, so a later run signs in silently as a device would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>Result of a game-services call. Success is the same value as SUCCESS.</summary>
public enum GSCode
{
	SUCCESS = 0,
	Success = SUCCESS,
	AUTH_DISABLED,
	NOT_LOGINED
}

/// <summary>What to do once signed in to game services.</summary>
public enum GSAction
{
	Login = 0,
	Leaderboard,
	Achievement,
	SaveGame,
	LoadSave
}

public class GameAgent
{
	class State
	{
		public bool signedIn;
		public Dictionary<string, double> achievements = new Dictionary<string, double>();
		public Dictionary<string, long> scores = new Dictionary<string, long>();
	}

	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100.0; } }
	}

	static GameAgent instance;

	/// <summary>The account id this machine signs in with.</summary>
	public static string LocalAccountId = "g" + (Math.Abs((long)(Environment.MachineName + Environment.UserName).Aggregate(17, (h, c) => h * 31 + c)) % 100000000000L).ToString("D11");

	readonly List<Action<GSCode>> extraLoginCallbacks = new List<Action<GSCode>>();
	State state;
	string statePath;
	bool loggedIn;

	public static GameAgent Instance { get { createInstanceIfNeed(); return instance; } }

	public static void createInstanceIfNeed()
	{
		if (instance == null) instance = new GameAgent();
	}

	State Kept
	{
		get
		{
			string path = Path.Combine(Application.persistentDataPath ?? ".", "gameservices.json");
			if (state == null || statePath != path)
			{
				state = File.Exists(path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(path)) : new State();
				statePath = path;
				loggedIn = false;
				extraLoginCallbacks.Clear();
			}
			return state;
		}
	}

	void Keep()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(statePath));
		File.WriteAllText(statePath, JsonConvert.SerializeObject(Kept));
	}

	public void addExtraLoginCallback(Action<GSCode> _callback)
	{
		if (Kept != null && !extraLoginCallbacks.Contains(_callback)) extraLoginCallbacks.Add(_callback);
	}

	/// <summary>Sets up the client; a device signed in before signs in again silently.</summary>
	public void setupClient()
	{
		if (Kept.signedIn && !loggedIn) SignedIn(null);
	}

	/// <summary>Signs in (the player accepts), then tells the caller and every extra callback.</summary>
	public void connect(Action<GSCode> _callback)
	{
		Kept.signedIn = true;
		Keep();
		SignedIn(_callback);
	}

	void SignedIn(Action<GSCode> _callback)
	{
		loggedIn = true;
		Debug.Log("[GameAgent] Signed in as " + LocalAccountId);
		if (_callback != null) _callback(GSCode.SUCCESS);
		foreach (Action<GSCode> cb in extraLoginCallbacks.ToList()) cb(GSCode.SUCCESS);
	}

	public bool isLogined() { return Kept != null && loggedIn; }

	public string getAccountId() { return isLogined() ? LocalAccountId : string.Empty; }

	public void getAuthData(Action<GSCode, string> _callback)
	{
		if (isLogined()) _callback(GSCode.SUCCESS, "auth-" + Guid.NewGuid().ToString("N"));
		else _callback(GSCode.NOT_LOGINED, string.Empty);
	}

	public void logout(Action<GSCode> _callback)
	{
		loggedIn = false;
		Kept.signedIn = false;
		Keep();
		if (_callback != null) _callback(GSCode.SUCCESS);
	}

	/// <summary>Reports progress (1.0 = done) of an achievement; progress never goes back.</summary>
	public void reportAchievement(string _id, double _progress, Action<GSCode, string> _callback)
	{
		if (!isLogined()) { _callback(GSCode.NOT_LOGINED, "Not signed in"); return; }
		double old;
		Kept.achievements.TryGetValue(_id, out old);
		Kept.achievements[_id] = Math.Max(old, Math.Min(_progress, 1.0) * 100.0);
		Keep();
		_callback(GSCode.SUCCESS, _id);
	}

	public void getAchievements(Action<IAchievement[]> _callback)
	{
		_callback(isLogined() ? Kept.achievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray() : new IAchievement[0]);
	}

	/// <summary>Posts a score; the board keeps the best one and answers with it.</summary>
	public void submitScore(string _leaderboardId, long _score, Action<GSCode, string, long> _callback)
	{
		if (!isLogined()) { _callback(GSCode.NOT_LOGINED, "Not signed in", _score); return; }
		long best;
		Kept.scores.TryGetValue(_leaderboardId, out best);
		Kept.scores[_leaderboardId] = Math.Max(best, _score);
		Keep();
		_callback(GSCode.SUCCESS, _leaderboardId, Kept.scores[_leaderboardId]);
	}

	public void showDefaultLeaderBoardUI()
	{
		Debug.Log("[GameAgent] Leaderboards: " + string.Join(", ", Kept.scores.Select(s => s.Key + "=" + s.Value)));
	}

	public void showAchievementUI()
	{
		Debug.Log("[GameAgent] Achievements: " + string.Join(", ", Kept.achievements.Select(a => a.Key + "=" + a.Value + "%")));
	}
}
