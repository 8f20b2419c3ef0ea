// Stands in for the Facebook SDK (Facebook.Unity): log-in always succeeds as this machine's local
// Facebook user with the permissions asked for; graph calls answer from that local user (no
// friends here), and requests and shares are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAccessTokenRefreshResult : IResult { }

	class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IAccessTokenRefreshResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		/// <summary>
		/// This is always null here, while the SDK fills Texture when a graph call answers with an
		/// image, such as a profile picture.
		/// </summary>
		public Texture2D Texture { get { return null; } }
	}

	public class AccessToken
	{
		static AccessToken current;
		public static AccessToken CurrentAccessToken { get { FB.CheckDevice(); return current; } internal set { current = value; } }
		public string TokenString { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class FB
	{
		/// <summary>The local Facebook user this machine logs in as.</summary>
		public static string LocalUserId = "100000000000001";
		public static string LocalUserName = "Local Player";
		public static string LocalUserEmail = "local.player@example.com";
		static int lastScore;
		static bool initialized;
		static string device;

		/// <summary>A new save folder is a new device: not initialized, nobody logged in.</summary>
		internal static void CheckDevice()
		{
			// The SDK has no such rule: here a changed Application.persistentDataPath on its own
			// undoes Init and log-in and sets the kept score back to 0.
			if (device == Application.persistentDataPath) return;
			device = Application.persistentDataPath;
			initialized = false;
			AccessToken.CurrentAccessToken = null;
			lastScore = 0;
		}

		public static bool IsInitialized { get { CheckDevice(); return initialized; } private set { CheckDevice(); initialized = value; } }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("[FB] App activated"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			var had = IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions : Enumerable.Empty<string>();
			AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fb-" + Guid.NewGuid().ToString("N"), Permissions = had.Union(permissions ?? Enumerable.Empty<string>()).ToList() };
			Debug.Log("[FB] Logged in as " + LocalUserId);
			if (callback != null) callback(new Result { RawResult = new JObject { { "user_id", LocalUserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString } }.ToString() });
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			Debug.Log("[FB] Logged out");
		}

		static Result NotLoggedIn() { return new Result { Error = "Not logged in to Facebook" }; }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Result r;
			if (!IsLoggedIn) r = NotLoggedIn();
			else if (query.TrimStart('/').StartsWith("me/friends")) r = new Result { RawResult = new JObject { { "data", new JArray() } }.ToString() };
			else if (query.TrimStart('/').StartsWith("me/scores"))
			{
				if (method == HttpMethod.POST && formData != null && formData.ContainsKey("score")) int.TryParse(formData["score"], out lastScore);
				r = new Result { RawResult = method == HttpMethod.POST ? "{\"success\":true}" : Scores().ToString() };
			}
			else if (query.TrimStart('/').StartsWith("me/photos")) r = new Result { RawResult = new JObject { { "id", Guid.NewGuid().ToString("N") } }.ToString() };
			else if (query.TrimStart('/').StartsWith("me"))
				r = new Result { RawResult = Me(formData != null && formData.ContainsKey("fields") ? formData["fields"] : query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7) : "id,name").ToString() };
			else r = new Result { Error = "Unknown graph path: " + query };
			Debug.Log("[FB] " + method + " " + query + " -> " + (r.Error ?? r.RawResult));
			if (callback != null) callback(r);
		}

		/// <summary>
		/// The form is dropped and the call goes on with no form data, so a score posted with a
		/// WWWForm is not stored here, whereas the SDK sends the form's fields with the request.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			API(query, method, callback, (IDictionary<string, string>)null);
		}

		/// <summary>The local user's profile, only the fields asked for (as "picture.width(128)" or "scores{score}"), as the graph answers.</summary>
		static JObject Me(string fields)
		{
			var profile = new JObject { { "id", LocalUserId }, { "name", LocalUserName }, { "first_name", LocalUserName.Split(' ')[0] }, { "gender", "female" }, { "email", LocalUserEmail }, { "scores", Scores() } };
			var me = new JObject();
			foreach (string field in fields.Split(',').Select(f => f.Split('.', '{')[0]))
				if (profile[field] != null) me[field] = profile[field];
			return me;
		}

		static JObject Scores() { return new JObject { { "data", new JArray { new JObject { { "score", lastScore } } } } }; }

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Result r = IsLoggedIn ? new Result { RawResult = new JObject { { "request", Guid.NewGuid().ToString("N") }, { "to", new JArray((to ?? Enumerable.Empty<string>()).ToArray()) } }.ToString() } : NotLoggedIn();
			Debug.Log("[FB] App request \"" + title + "\": " + message + " -> " + (r.Error ?? r.RawResult));
			if (callback != null) callback(r);
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("[FB] Share link " + contentURL + " \"" + contentTitle + "\": " + contentDescription);
			if (callback != null) callback(new Result { RawResult = new JObject { { "postId", Guid.NewGuid().ToString("N") } }.ToString() });
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
			{
				Result r = IsLoggedIn ? new Result { RawResult = "{\"refreshed\":true}" } : NotLoggedIn();
				if (callback != null) callback(r);
			}
		}
	}
}
