namespace Evmevan.BRIDATEC
{
	/// <summary>
	/// Cross-promotion settings. The game id is the service's key for this game and is not in this
	/// repository, so it stays empty.
	/// </summary>
	public static class BRIDATECSetting
	{
		public static string GameId = string.Empty;
		public static bool isDebug = false;
		public static string[] InterstitialLocations = { "menu" };
		public static BRIDATECDefine.AnimationType MoreGameAnimationType = BRIDATECDefine.AnimationType.FromBottom;
		public static BRIDATECDefine.AnimationType InterstitialAnimationType = BRIDATECDefine.AnimationType.FromBottom;
		public static bool isAutoCachedInterstitial = true;
		public static bool isAutoCachedMoreGame = true;
	}
}
