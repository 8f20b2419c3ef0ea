/// <summary>
/// Result of a ParseAgent call. Success is the same value as SUCCESS (both spellings are used).
/// For checkAccountIsNull, SUCCESS means no account is linked to the id.
/// </summary>
public enum PFCode
{
	SUCCESS = 0,
	Success = SUCCESS,
	NO_CONNECTION,
	USER_NO_LOGIN,
	ACCOUNT_EXIST,
	PARSE_ERROR,
	CANCELED,
	UNKNOWN_ERROR
}

/// <summary>
/// Kinds of account a Parse user can be linked with.
/// </summary>
public enum ParseAccountType
{
	ANONYMOUS,
	FACEBOOK,
	GOOGLE_PLAY_GAMES,
	GAME_CENTER,
	XIAO_MI
}

/// <summary>
/// Sign-in methods of the Parse test console, in the order its dropdown lists them.
/// </summary>
public enum LoginMethod
{
	Normal,
	Anonymous,
	Facebook,
	GooglePlayGames,
	GameCenter,
	XiaoMi
}
