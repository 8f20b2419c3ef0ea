/*
 * Wraps the Parse SDK's asynchronous calls so that their results reach game code on Unity's main
 * thread. Each call starts a Task and stores it in the pending list together with a continuation.
 * Update polls that list every frame, removes the finished entries and runs their continuations.
 * Most continuations turn the task's outcome into a PFCode through checkTaskComplete and then call
 * the caller's callback. Third-party sign-up and sign-in first query for a user whose authData id
 * matches, then either log in or answer with a built ParseException. The list belongs to a lazily
 * created singleton that persists across scenes, so callbacks fire only while that object is alive
 * and updating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

/// <summary>
/// The game's door to Parse: sign-up, sign-in, linked accounts, the user's data, the config and
/// cloud functions. Every call answers through its callback on the main thread, in the Update
/// after its task completes, with a PFCode, the Parse error code ((ErrorCode)(-1) when none) and a
/// message.
/// </summary>
public class ParseAgent : MonoBehaviour
{
	/// <summary>
	/// Only createInstanceIfNeed assigns this, so a ParseAgent added to a scene by other means is
	/// never stored here.
	/// </summary>
	static ParseAgent instance;

	/// <summary>
	/// Each entry's continuation runs once, in the first Update in which its task reports
	/// IsCompleted. Finished entries run in list order. Answer, Fail, WithLinkedUser,
	/// syncConfigFile and callCloudFunction add entries here.
	/// </summary>
	readonly List<KeyValuePair<Task, Action>> pending = new List<KeyValuePair<Task, Action>>();

	/// <summary>
	/// Null until the first successful syncConfigFile; a failed sync keeps the previous config.
	/// </summary>
	public ParseConfig currentParseConfig { get; private set; }

	public static ParseAgent Instance
	{
		get
		{
			// Reading Instance is enough to create the agent; no separate setup call is needed.
			createInstanceIfNeed();
			return instance;
		}
	}

	public static void createInstanceIfNeed()
	{
		// Unity's overloaded == treats a destroyed agent as null, so a new GameObject is made in
		// its place.
		if (instance == null)
		{
			GameObject go = new GameObject("ParseAgent");
			// Keeping the object across scene loads keeps Update running, so pending callbacks
			// still fire after a scene change.
			DontDestroyOnLoad(go);
			instance = go.AddComponent<ParseAgent>();
		}
	}

	void Update()
	{
		// Callbacks may start new calls, so the finished ones are taken out before running them.
		List<Action> ready = new List<Action>();
		// The loop collects the finished continuations first and runs them after it, so a callback
		// that adds an entry does not change the list while it is being walked.
		for (int i = 0; i < pending.Count; i++)
		{
			if (pending[i].Key.IsCompleted)
			{
				ready.Add(pending[i].Value);
				// Stepping i back makes the entry that shifted into slot i get checked too.
				// Example: with [A done, B done], A is removed at i=0 and i returns to 0 for B.
				pending.RemoveAt(i--);
			}
		}
		// An entry added by one of these callbacks, even a Fail entry whose task is already
		// complete, waits at least until the next frame's Update.
		foreach (Action a in ready) a();
	}

	#region State
	public bool IsConnectionReachable
	{
		// This only reports whether the device has a network; it says nothing about whether the
		// Parse server answers.
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	public bool IsCurrentUserAvailable
	{
		get { return ParseUser.CurrentUser != null; }
	}

	public bool IsUserDataAvailable
	{
		get { return ParseUser.CurrentUser != null && ParseUser.CurrentUser.IsDataAvailable; }
	}

	/// <summary>
	/// Turns a finished task into a PFCode with its Parse error code and message.
	/// </summary>
	public static PFCode checkTaskComplete(Task _task, out ParseException.ErrorCode _errorCode, out string _message)
	{
		// These defaults are what a successful or canceled task reports.
		_errorCode = ParseException.ErrorCode.OtherCause;
		_message = string.Empty;
		// Cancellation is checked before faults, so a canceled task always maps to CANCELED.
		if (_task.IsCanceled)
		{
			_message = "Task canceled";
			return PFCode.CANCELED;
		}
		if (_task.IsFaulted)
		{
			// Task.Exception is an AggregateException, so its inner exception is unwrapped to find
			// the SDK's ParseException. The aggregate itself is the fallback.
			Exception e = _task.Exception.InnerException ?? _task.Exception;
			_message = e.Message;
			ParseException pe = e as ParseException;
			if (pe == null) return PFCode.UNKNOWN_ERROR;
			_errorCode = pe.Code;
			// Example: a ParseException with ConnectionFailed gives NO_CONNECTION. Any other Parse
			// code gives PARSE_ERROR and is passed out in _errorCode.
			return pe.Code == ParseException.ErrorCode.ConnectionFailed ? PFCode.NO_CONNECTION : PFCode.PARSE_ERROR;
		}
		return PFCode.SUCCESS;
	}

	static string AuthType(ParseAccountType _type)
	{
		// These strings are the authData provider keys, used both for linking and in the lookup
		// query. The default branch covers XIAO_MI and any value not listed.
		switch (_type)
		{
			case ParseAccountType.ANONYMOUS: return "anonymous";
			case ParseAccountType.FACEBOOK: return "facebook";
			case ParseAccountType.GOOGLE_PLAY_GAMES: return "gpgames";
			case ParseAccountType.GAME_CENTER: return "gcenter";
			default: return "xiaomi";
		}
	}

	public bool isUserLinked(ParseAccountType _type)
	{
		return ParseUser.CurrentUser != null && ParseUser.CurrentUser.IsLinked(AuthType(_type));
	}

	public string getLinkedID(ParseAccountType _type)
	{
		if (!isUserLinked(_type)) return string.Empty;
		object id;
		// Returns empty when the provider's auth data has no "id" entry or that entry is null.
		return ParseUser.CurrentUser.AuthData[AuthType(_type)].TryGetValue("id", out id) && id != null ? id.ToString() : string.Empty;
	}
	#endregion

	#region Plumbing
	/// <summary>
	/// On success the callback gets _successMessage instead of the empty message from
	/// checkTaskComplete; on failure it gets the error text. A null callback is allowed.
	/// </summary>
	void Answer(Task _task, Action<PFCode, ParseException.ErrorCode, string> _callback, string _successMessage = "")
	{
		pending.Add(new KeyValuePair<Task, Action>(_task, () =>
		{
			ParseException.ErrorCode err;
			string msg;
			PFCode code = checkTaskComplete(_task, out err, out msg);
			if (_callback != null) _callback(code, err, code == PFCode.SUCCESS ? _successMessage : msg);
		}));
	}

	/// <summary>
	/// Answers in the next Update with a code that needs no server call.
	/// </summary>
	void Fail(PFCode _code, string _message, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		// An already completed task makes this answer arrive in the next Update, so failures found
		// before any request stay asynchronous like server answers.
		pending.Add(new KeyValuePair<Task, Action>(Task.CompletedTask, () =>
		{
			if (_callback != null) _callback(_code, ParseException.ErrorCode.OtherCause, _message);
		}));
	}

	/// <summary>
	/// Finds whether a user is linked with this account, then runs the next step with the answer.
	/// </summary>
	void WithLinkedUser(ParseAccountType _type, string _id, Action<PFCode, ParseException.ErrorCode, string> _callback, Action<bool> _next)
	{
		// Example: FACEBOOK with id "123" queries users whose "authData.facebook.id" equals "123".
		Task<IEnumerable<ParseUser>> find = new ParseQuery<ParseUser>().WhereEqualTo("authData." + AuthType(_type) + ".id", _id).FindAsync();
		pending.Add(new KeyValuePair<Task, Action>(find, () =>
		{
			ParseException.ErrorCode err;
			string msg;
			PFCode code = checkTaskComplete(find, out err, out msg);
			// On failure _next is never called; the caller's callback gets the query error
			// directly.
			if (code != PFCode.SUCCESS)
			{
				if (_callback != null) _callback(code, err, msg);
				return;
			}
			// The result is copied into a list only so that it can be counted; true when at least
			// one user matches.
			_next(new List<ParseUser>(find.Result).Count > 0);
		}));
	}

	void SignUpWith(ParseAccountType _type, Dictionary<string, object> _authData, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		// The existence check and the login are two separate requests, and the login only starts
		// after the check's callback runs in Update.
		WithLinkedUser(_type, _authData["id"] as string, _callback, exists =>
		{
			// A faulted task is built so that this outcome goes through the same checkTaskComplete
			// path, giving PARSE_ERROR with AccountAlreadyLinked.
			if (exists)
				Answer(Task.FromException(new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "An account is already linked to this id.")), _callback);
			else
				Answer(ParseUser.LogInWithAsync(AuthType(_type), _authData), _callback, "Signed up");
		});
	}

	void SignInWith(ParseAccountType _type, Dictionary<string, object> _authData, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		WithLinkedUser(_type, _authData["id"] as string, _callback, exists =>
		{
			// This is the mirror of SignUpWith: a login happens only when a user already holds
			// this id, otherwise the answer is PARSE_ERROR with ObjectNotFound.
			if (exists)
				Answer(ParseUser.LogInWithAsync(AuthType(_type), _authData), _callback, "Signed in");
			else
				Answer(Task.FromException(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No account is linked to this id.")), _callback);
		});
	}

	void LinkWith(ParseAccountType _type, Dictionary<string, object> _authData, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		// Without a signed-in user, the answer is USER_NO_LOGIN and no request is sent.
		if (ParseUser.CurrentUser == null)
			Fail(PFCode.USER_NO_LOGIN, "Please login first.", _callback);
		else
			Answer(ParseUser.CurrentUser.LinkWithAsync(AuthType(_type), _authData), _callback, "Linked");
	}

	void UnlinkFrom(ParseAccountType _type, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		if (ParseUser.CurrentUser == null)
			Fail(PFCode.USER_NO_LOGIN, "Please login first.", _callback);
		else
			Answer(ParseUser.CurrentUser.UnlinkFromAsync(AuthType(_type)), _callback, "Unlinked");
	}

	static Dictionary<string, object> Auth(string _id, string _tokenKey, string _token)
	{
		// Builds two-entry auth data; every caller here passes "access_token" as the token key.
		return new Dictionary<string, object> { { "id", _id }, { _tokenKey, _token } };
	}

	static Dictionary<string, object> GameCenterAuth(string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleId)
	{
		return new Dictionary<string, object> { { "id", _id }, { "public_key_url", _publicKeyUrl }, { "signature", _signature }, { "salt", _salt }, { "timestamp", _timeStamp }, { "bundle_id", _bundleId } };
	}

	static Dictionary<string, object> XiaoMiAuth(string _id, bool _debug, string _token)
	{
		// Unlike the other builders, debug is stored as a bool value rather than a string.
		return new Dictionary<string, object> { { "id", _id }, { "debug", _debug }, { "access_token", _token } };
	}
	#endregion

	#region Account
	/// <summary>
	/// PFCode.SUCCESS when no user is linked to this id, ACCOUNT_EXIST when one is.
	/// </summary>
	public void checkAccountIsNull(ParseAccountType _type, string _id, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		// The error code is always OtherCause here; success means the id is free, not that
		// anything was written.
		WithLinkedUser(_type, _id, _callback, exists =>
		{
			if (_callback != null) _callback(exists ? PFCode.ACCOUNT_EXIST : PFCode.SUCCESS, ParseException.ErrorCode.OtherCause, exists ? "Account exists" : "Account is null");
		});
	}

	public void signUp(string _username, string _password, string _email, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		ParseUser user = new ParseUser();
		user.Username = _username;
		user.Password = _password;
		// A null or empty email leaves the Email field unset.
		if (!string.IsNullOrEmpty(_email)) user.Email = _email;
		Answer(user.SignUpAsync(), _callback, "Signed up");
	}

	public void signUpAnonymous(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		// The generated id is not returned; afterwards it can be read back through
		// getLinkedID(ANONYMOUS) while that user is current.
		signUpAnonymous(Guid.NewGuid().ToString(), _callback);
	}

	public void signUpAnonymous(string _id, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		// Anonymous auth data carries only the id.
		SignUpWith(ParseAccountType.ANONYMOUS, new Dictionary<string, object> { { "id", _id } }, _callback);
	}

	public void signUpFacebook(string _id, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignUpWith(ParseAccountType.FACEBOOK, Auth(_id, "access_token", _token), _callback);
	}

	public void signUpGPGames(string _id, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignUpWith(ParseAccountType.GOOGLE_PLAY_GAMES, Auth(_id, "access_token", _token), _callback);
	}

	public void signUpGameCenter(string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleId, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignUpWith(ParseAccountType.GAME_CENTER, GameCenterAuth(_id, _publicKeyUrl, _signature, _salt, _timeStamp, _bundleId), _callback);
	}

	public void signUpXiaoMi(string _id, bool _debug, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignUpWith(ParseAccountType.XIAO_MI, XiaoMiAuth(_id, _debug, _token), _callback);
	}

	public void signIn(string _username, string _password, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		Answer(ParseUser.LogInAsync(_username, _password), _callback, "Signed in");
	}

	public void signInAnonymous(string _id, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignInWith(ParseAccountType.ANONYMOUS, new Dictionary<string, object> { { "id", _id } }, _callback);
	}

	public void signInFacebook(string _id, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignInWith(ParseAccountType.FACEBOOK, Auth(_id, "access_token", _token), _callback);
	}

	public void signInGPGames(string _id, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignInWith(ParseAccountType.GOOGLE_PLAY_GAMES, Auth(_id, "access_token", _token), _callback);
	}

	public void signInGameCenter(string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleId, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignInWith(ParseAccountType.GAME_CENTER, GameCenterAuth(_id, _publicKeyUrl, _signature, _salt, _timeStamp, _bundleId), _callback);
	}

	public void signInXiaoMi(string _id, bool _debug, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		SignInWith(ParseAccountType.XIAO_MI, XiaoMiAuth(_id, _debug, _token), _callback);
	}

	public void logoutCurrentUser(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		Answer(ParseUser.LogOutAsync(), _callback, "Logged out");
	}

	public void linkUserFacebook(string _id, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		LinkWith(ParseAccountType.FACEBOOK, Auth(_id, "access_token", _token), _callback);
	}

	public void linkUserGPGames(string _id, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		LinkWith(ParseAccountType.GOOGLE_PLAY_GAMES, Auth(_id, "access_token", _token), _callback);
	}

	public void linkUserGameCenter(string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleId, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		LinkWith(ParseAccountType.GAME_CENTER, GameCenterAuth(_id, _publicKeyUrl, _signature, _salt, _timeStamp, _bundleId), _callback);
	}

	public void linkUserXiaoMi(string _id, bool _debug, string _token, Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		LinkWith(ParseAccountType.XIAO_MI, XiaoMiAuth(_id, _debug, _token), _callback);
	}

	public void unlinkUserFacebook(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		UnlinkFrom(ParseAccountType.FACEBOOK, _callback);
	}

	public void unlinkUserGPGames(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		UnlinkFrom(ParseAccountType.GOOGLE_PLAY_GAMES, _callback);
	}

	public void unlinkUserGameCenter(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		UnlinkFrom(ParseAccountType.GAME_CENTER, _callback);
	}

	public void unlinkUserXiaoMi(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		UnlinkFrom(ParseAccountType.XIAO_MI, _callback);
	}

	/// <summary>
	/// Has the server check the current session again and keep it.
	/// </summary>
	public void extendSessionToken(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		if (ParseUser.CurrentUser == null)
			Fail(PFCode.USER_NO_LOGIN, "Please login first.", _callback);
		else
			Answer(ParseUser.BecomeAsync(ParseUser.CurrentUser.SessionToken), _callback, "Session extended");
	}
	#endregion

	#region Data
	public object getUserData(string _key)
	{
		object value;
		// Returns null both when no user is signed in and when the key is absent.
		return ParseUser.CurrentUser != null && ParseUser.CurrentUser.TryGetValue(_key, out value) ? value : null;
	}

	/// <summary>
	/// Sets a field on the current user; saveUserData sends it.
	/// </summary>
	public void setUserData<T>(string _key, T _value)
	{
		// This does nothing when no user is signed in, and the change stays local until
		// saveUserData sends it.
		if (ParseUser.CurrentUser != null) ParseUser.CurrentUser[_key] = _value;
	}

	public void saveUserData(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		if (ParseUser.CurrentUser == null)
			Fail(PFCode.USER_NO_LOGIN, "Please login first.", _callback);
		else
			Answer(ParseUser.CurrentUser.SaveAsync(), _callback, "Saved");
	}

	public void syncCurrentUser(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		if (ParseUser.CurrentUser == null)
			Fail(PFCode.USER_NO_LOGIN, "Please login first.", _callback);
		else
			Answer(ParseUser.CurrentUser.FetchAsync(), _callback, "Synced");
	}

	public void syncConfigFile(Action<PFCode, ParseException.ErrorCode, string> _callback)
	{
		Task<ParseConfig> get = ParseConfig.GetAsync();
		pending.Add(new KeyValuePair<Task, Action>(get, () =>
		{
			ParseException.ErrorCode err;
			string msg;
			PFCode code = checkTaskComplete(get, out err, out msg);
			// The config is stored only on success.
			if (code == PFCode.SUCCESS) currentParseConfig = get.Result;
			// Unlike Answer, a successful sync reports the empty message from checkTaskComplete.
			if (_callback != null) _callback(code, err, msg);
		}));
	}

	public void callCloudFunction<T>(string _name, Dictionary<string, object> _parameters, Action<PFCode, ParseException.ErrorCode, string, T> _callback)
	{
		Task<T> call = ParseCloud.CallFunctionAsync<T>(_name, _parameters);
		pending.Add(new KeyValuePair<Task, Action>(call, () =>
		{
			ParseException.ErrorCode err;
			string msg;
			PFCode code = checkTaskComplete(call, out err, out msg);
			// On any failure the result is default(T), for example null or 0.
			if (_callback != null) _callback(code, err, msg, code == PFCode.SUCCESS ? call.Result : default(T));
		}));
	}
	#endregion
}
