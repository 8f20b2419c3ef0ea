// Stands in for the Parse server: the users (their fields and linked accounts), the config and the
// cloud functions the game calls, kept in parse.json under Application.persistentDataPath on this
// machine, so what one run saves a later run reads back. Server time is this machine's clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
	/// <summary>The server side of the stand-in; tests may read and set its config.</summary>
	public static class ParseServer
	{
		internal class UserRecord
		{
			public string objectId, username, password, email, sessionToken;
			public DateTime createdAt, updatedAt;
			public Dictionary<string, Dictionary<string, object>> authData = new Dictionary<string, Dictionary<string, object>>();
			public Dictionary<string, object> fields = new Dictionary<string, object>();
		}

		class StoreData
		{
			public Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
			public Dictionary<string, object> config = new Dictionary<string, object> { { "ANDROID_VERSION", "1.0.0" } };
			public string currentUser;
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, Formatting = Formatting.Indented };
		static StoreData store;
		static string loadedFrom;
		static readonly Random random = new Random();

		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath ?? ".", "parse.json"); } }

		static StoreData Store
		{
			get
			{
				string path = FilePath;
				if (store == null || loadedFrom != path)
				{
					store = File.Exists(path) ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(path), settings) : new StoreData();
					loadedFrom = path;
					ParseUser.ForgetCurrent();
				}
				return store;
			}
		}

		/// <summary>The config the server hands out (ParseConfig.GetAsync); call Save after a change.</summary>
		public static Dictionary<string, object> Config { get { return Store.config; } }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Store, settings));
		}

		internal static void CheckConnection()
		{
			if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
				throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "The server cannot be reached.");
		}

		internal static UserRecord User(string objectId)
		{
			UserRecord u;
			return objectId != null && Store.users.TryGetValue(objectId, out u) ? u : null;
		}

		internal static IEnumerable<UserRecord> Users { get { return Store.users.Values; } }

		internal static UserRecord FindLinked(string authType, string id)
		{
			return Store.users.Values.FirstOrDefault(u => u.authData.ContainsKey(authType) && Convert.ToString(u.authData[authType]["id"]) == id);
		}

		internal static UserRecord CreateUser()
		{
			var u = new UserRecord { objectId = NewId(10), createdAt = DateTime.UtcNow, updatedAt = DateTime.UtcNow };
			Store.users[u.objectId] = u;
			return u;
		}

		/// <summary>Starts a session for the user and makes it this device's current user.</summary>
		internal static UserRecord StartSession(UserRecord u)
		{
			u.sessionToken = "r:" + NewId(24);
			Store.currentUser = u.objectId;
			Save();
			return u;
		}

		internal static string CurrentUserId { get { return Store.currentUser; } set { Store.currentUser = value; Save(); } }

		static string NewId(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			lock (random) return new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
		}

		static string Param(IDictionary<string, object> p, string key)
		{
			object v;
			return p != null && p.TryGetValue(key, out v) && v != null ? v.ToString() : string.Empty;
		}

		static string Data(UserRecord u)
		{
			object v;
			return u != null && u.fields.TryGetValue("data", out v) && v != null ? v.ToString() : string.Empty;
		}

		/// <summary>The game's cloud functions, answered from the store and this machine's clock.</summary>
		internal static object Run(string name, IDictionary<string, object> p)
		{
			CheckConnection();
			switch (name)
			{
				case "getServerTime":
					return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
				case "getRandomUserId":
				{
					var others = Store.users.Keys.Where(k => k != Store.currentUser).ToList();
					if (others.Count == 0) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No other user.");
					lock (random) return others[random.Next(others.Count)];
				}
				case "CheckAccountLinkage":
					return new JObject { { "exist", FindLinked(Param(p, "find_account_type"), Param(p, "id")) != null } }.ToString(Formatting.None);
				case "CheckAccountMerge":
				{
					// The signed-in account (primary) may take over the account that owns the given
					// link when neither already holds the other's kind of link.
					UserRecord primary = User(Param(p, "objectId"));
					string accountType = Param(p, "account_type");
					UserRecord secondary = FindLinked(accountType == "gpgames" ? "facebook" : "gpgames", Param(p, "id"));
					bool canMerge = primary != null && secondary != null && primary != secondary
						&& !secondary.authData.ContainsKey(accountType) && primary.authData.ContainsKey(accountType)
						&& !primary.authData.Keys.Any(k => k != accountType && k != "anonymous" && secondary.authData.ContainsKey(k));
					var res = new JObject { { "canMerge", canMerge } };
					if (canMerge)
					{
						res["primaryId"] = primary.objectId;
						res["secondaryId"] = secondary.objectId;
						res["primaryData"] = Data(primary);
						res["secondaryData"] = Data(secondary);
					}
					return res.ToString(Formatting.None);
				}
				case "MergeAccount":
				{
					// The primary keeps the given data and gains the secondary's links; the secondary
					// is left pointing at the primary through "mergeTo".
					UserRecord primary = User(Param(p, "primaryId")), secondary = User(Param(p, "secondaryId"));
					if (primary == null || secondary == null || primary == secondary)
						throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Accounts cannot be merged.");
					foreach (var link in secondary.authData.Where(l => l.Key != "anonymous" && !primary.authData.ContainsKey(l.Key)).ToList())
					{
						primary.authData[link.Key] = link.Value;
						secondary.authData.Remove(link.Key);
					}
					primary.fields["data"] = Param(p, "data");
					secondary.fields["mergeTo"] = primary.objectId;
					primary.updatedAt = secondary.updatedAt = DateTime.UtcNow;
					Save();
					return new JObject { { "success", true }, { "objectId", primary.objectId } }.ToString(Formatting.None);
				}
				default:
					throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
			}
		}
	}
}
