/// <summary>
/// 為server-side所設計的版本查詢工具
/// </summary>
public static class CurrentBundleVersion
{
    //更新version number
    public static readonly string version = "1.1.3";

    //更新build number
    public static readonly string buildNumber = "49";
}
