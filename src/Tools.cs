using System;

public static class Tools
{
    static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>A Unix time (seconds since 1970-01-01 UTC) as a UTC date, like InGameTimer.RealTime.</summary>
    public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
    {
        return epoch.AddSeconds(unixTimeStamp);
    }
}
