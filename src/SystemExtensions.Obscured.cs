using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>The number format for the obscured balances DataCenter keeps.</summary>
public static partial class SystemExtensions
{
    public static string ToDecimalDisplay(this ObscuredDouble value)
    {
        return ToDecimalDisplay((double)value);
    }

    public static string ToDecimalDisplay(this ObscuredLong value)
    {
        return ToDecimalDisplay((long)value);
    }
}
