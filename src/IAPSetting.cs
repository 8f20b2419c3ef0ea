/// <summary>
/// IAP settings. The encrypted Google Play public key, the cipher key and the server URLs are
/// secrets that are not in this repository: they stay empty (never plain text), so the store setup
/// and server verification take their failure paths.
/// </summary>
public static class IAPSetting
{
	public static readonly string GPublicKey = string.Empty;
	public static readonly string RKey = string.Empty;
	public static readonly string CheckUrl = string.Empty;
	public static readonly string ServerUrl = string.Empty;

	public static bool isLogging = false;
	public static bool isUseVerification = true;
	public static bool isFakeStoreMode = false;
}
