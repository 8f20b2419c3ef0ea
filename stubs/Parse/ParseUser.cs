// Stands in for the Parse SDK's ParseUser: sign-up, log-in (by name and password or by a linked
// account), linking, the user's fields and the current user of this device, kept by ParseServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		static ParseUser current;
		static bool currentLoaded;

		public string Username { get; set; }
		public string Password { get; set; }
		public string Email { get; set; }
		public string SessionToken { get; private set; }

		/// <summary>Linked accounts by type ("facebook", "gpgames", ...), each with its "id".</summary>
		public IDictionary<string, IDictionary<string, object>> AuthData { get; private set; } = new Dictionary<string, IDictionary<string, object>>();

		/// <summary>The user signed in on this device, read back from the store by a later run.</summary>
		public static ParseUser CurrentUser
		{
			get
			{
				string id = ParseServer.CurrentUserId;
				if (!currentLoaded)
				{
					currentLoaded = true;
					var rec = ParseServer.User(id);
					current = rec != null ? From(rec) : null;
				}
				return current;
			}
		}

		internal static void ForgetCurrent() { currentLoaded = false; current = null; }

		static ParseUser From(ParseServer.UserRecord rec)
		{
			var u = new ParseUser();
			u.Load(rec);
			return u;
		}

		void Load(ParseServer.UserRecord rec)
		{
			ObjectId = rec.objectId;
			Username = rec.username;
			Email = rec.email;
			SessionToken = rec.sessionToken;
			fields = new Dictionary<string, object>(rec.fields);
			AuthData = rec.authData.ToDictionary(a => a.Key, a => (IDictionary<string, object>)new Dictionary<string, object>(a.Value));
			IsDataAvailable = true;
		}

		static Task<T> Run<T>(Func<T> body)
		{
			// Being offline is decided only by Unity's reachability setting, and the body runs at
			// once, so the task comes back already finished, where the real SDK sends an HTTP
			// request and completes later.
			try { ParseServer.CheckConnection(); return Task.FromResult(body()); }
			catch (Exception e) { return Task.FromException<T>(e); }
		}

		static ParseUser Become(ParseServer.UserRecord rec)
		{
			current = From(ParseServer.StartSession(rec));
			currentLoaded = true;
			return current;
		}

		/// <summary>
		/// Every call that goes through here demands this object's own session token, so fetching a
		/// user other than the signed-in one fails, where the real server lets users be read by
		/// default.
		/// </summary>
		ParseServer.UserRecord Record()
		{
			var rec = ParseServer.User(ObjectId);
			if (rec == null || rec.sessionToken != SessionToken)
				throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token");
			return rec;
		}

		public Task SignUpAsync()
		{
			return Run(() =>
			{
				if (string.IsNullOrEmpty(Username)) throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
				if (string.IsNullOrEmpty(Password)) throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
				if (ParseServer.Users.Any(u => u.username == Username)) throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
				var rec = ParseServer.CreateUser();
				rec.username = Username;
				rec.password = Password;
				rec.email = Email;
				foreach (var f in fields) rec.fields[f.Key] = f.Value;
				ParseServer.StartSession(rec);
				Load(rec);
				current = this;
				currentLoaded = true;
				return true;
			});
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return Run(() =>
			{
				var rec = ParseServer.Users.FirstOrDefault(u => u.username == username && !string.IsNullOrEmpty(username) && u.password == password);
				if (rec == null) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
				return Become(rec);
			});
		}

		/// <summary>Logs in the user linked to this account, making a new user when none is.</summary>
		public static Task<ParseUser> LogInWithAsync(string authType, IDictionary<string, object> data)
		{
			return Run(() =>
			{
				string id = data != null && data.ContainsKey("id") ? System.Convert.ToString(data["id"]) : null;
				if (string.IsNullOrEmpty(id)) throw new ParseException(ParseException.ErrorCode.LinkedIdMissing, "A linked account needs an id.");
				var rec = ParseServer.FindLinked(authType, id);
				if (rec == null)
				{
					rec = ParseServer.CreateUser();
					rec.username = NewName();
				}
				rec.authData[authType] = new Dictionary<string, object>(data);
				return Become(rec);
			});
		}

		static string NewName() { return Guid.NewGuid().ToString("N").Substring(0, 25); }

		/// <summary>Checks a session token and makes its user current again.</summary>
		public static Task<ParseUser> BecomeAsync(string sessionToken)
		{
			return Run(() =>
			{
				var rec = ParseServer.Users.FirstOrDefault(u => u.sessionToken == sessionToken && sessionToken != null);
				if (rec == null) throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token");
				ParseServer.CurrentUserId = rec.objectId;
				current = From(rec);
				currentLoaded = true;
				return current;
			});
		}

		public static Task LogOutAsync()
		{
			return Run(() =>
			{
				var rec = CurrentUser != null ? ParseServer.User(CurrentUser.ObjectId) : null;
				if (rec != null && rec.sessionToken == CurrentUser.SessionToken) rec.sessionToken = null;
				ParseServer.CurrentUserId = null;
				current = null;
				return true;
			});
		}

		public bool IsLinked(string authType) { return AuthData.ContainsKey(authType); }

		public Task LinkWithAsync(string authType, IDictionary<string, object> data)
		{
			return Run(() =>
			{
				var rec = Record();
				string id = data != null && data.ContainsKey("id") ? System.Convert.ToString(data["id"]) : null;
				if (string.IsNullOrEmpty(id)) throw new ParseException(ParseException.ErrorCode.LinkedIdMissing, "A linked account needs an id.");
				var other = ParseServer.FindLinked(authType, id);
				if (other != null && other != rec) throw new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "This " + authType + " account is already linked to another user.");
				rec.authData[authType] = new Dictionary<string, object>(data);
				rec.updatedAt = DateTime.UtcNow;
				ParseServer.Save();
				Load(rec);
				return true;
			});
		}

		public Task UnlinkFromAsync(string authType)
		{
			return Run(() =>
			{
				var rec = Record();
				rec.authData.Remove(authType);
				rec.updatedAt = DateTime.UtcNow;
				ParseServer.Save();
				Load(rec);
				return true;
			});
		}

		/// <summary>Writes the user's fields to the store.</summary>
		public Task SaveAsync()
		{
			return Run(() =>
			{
				var rec = Record();
				// Every field held locally is written, not only the changed ones, so a value set
				// on the store since the last fetch is overwritten; the real SDK sends only
				// changed keys.
				foreach (var f in fields) rec.fields[f.Key] = f.Value;
				rec.updatedAt = DateTime.UtcNow;
				ParseServer.Save();
				Load(rec);
				return true;
			});
		}

		/// <summary>Reads the user back from the store.</summary>
		public Task<ParseUser> FetchAsync()
		{
			return Run(() =>
			{
				Load(Record());
				return this;
			});
		}

		internal static ParseUser Of(ParseServer.UserRecord rec) { return From(rec); }
	}
}
