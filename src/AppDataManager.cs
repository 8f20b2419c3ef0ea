using UnityEngine;

public static class AppDataManager
{
    /// <summary>True unless the device reports no network at all.</summary>
    public static bool IsNetworkReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
