using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Display formats for numbers and times, and small helpers that the scripts call both as
/// extension methods and as plain statics.
/// </summary>
public static class SystemExtensions
{
    static readonly string[] units = { "", "K", "M", "B", "T" };

    /// <summary>
    /// Below 1000 the number itself with <paramref name="decimals"/> places (120 with 2 gives
    /// "120.00"); from 1000 on, two places and a unit per power of 1000: K, M, B, T, then aa, ab,
    /// ... az, ba, ... (1234567 gives "1.23M"). Rounds half away from zero, carrying to the next
    /// unit (999999 gives "1.00M").
    /// </summary>
    public static string ToDecimalDisplay(this double value, int decimals = 0)
    {
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
        string sign = value < 0 ? "-" : string.Empty;
        double abs = Math.Abs(value);
        double plain = Math.Round(abs, decimals, MidpointRounding.AwayFromZero);
        if (plain < 1000)
        {
            return sign + plain.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }
        // At least K: 999.6 shown with no places rounds up to 1000, which reads "1.00K".
        int unit = Math.Max(1, (int)Math.Floor(Math.Log10(abs) / 3));
        double mantissa = Math.Round(abs / Math.Pow(1000, unit), 2, MidpointRounding.AwayFromZero);
        // Also catches Log10 landing just below a power of 1000.
        if (mantissa >= 1000)
        {
            mantissa = Math.Round(mantissa / 1000, 2, MidpointRounding.AwayFromZero);
            unit++;
        }
        return sign + mantissa.ToString("F2", CultureInfo.InvariantCulture) + UnitName(unit);
    }

    public static string ToDecimalDisplay(this long value, int decimals = 0)
    {
        return ToDecimalDisplay((double)value, decimals);
    }

    public static string ToDecimalDisplay(this ObscuredDouble value)
    {
        return ToDecimalDisplay((double)value);
    }

    public static string ToDecimalDisplay(this ObscuredLong value)
    {
        return ToDecimalDisplay((long)value);
    }

    static string UnitName(int unit)
    {
        if (unit < units.Length)
        {
            return units[unit];
        }
        int index = unit - units.Length;
        return new string(new[] { (char)('a' + index / 26), (char)('a' + index % 26) });
    }

    /// <summary>A fraction as a percentage with up to two places: 0.125 gives "12.5%".</summary>
    public static string ToPercentage(this float value)
    {
        return Math.Round(value * 100.0, 2, MidpointRounding.AwayFromZero).ToString("0.##", CultureInfo.InvariantCulture) + "%";
    }

    public static float Round(this float value, int digits)
    {
        return (float)Math.Round(value, digits, MidpointRounding.AwayFromZero);
    }

    /// <summary>Seconds as "mm:ss", or "hh:mm:ss" from one hour on (hours are not wrapped into days).</summary>
    public static string ToTimeFormat(this int seconds)
    {
        seconds = Math.Max(0, seconds);
        int hours = seconds / 3600;
        if (hours > 0)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", hours, seconds % 3600 / 60, seconds % 60);
        }
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>Whole seconds are shown; the fraction is dropped.</summary>
    public static string ToTimeFormat(this float seconds)
    {
        return ToTimeFormat((int)seconds);
    }

    /// <summary>Seconds as "Dd hh:mm:ss", e.g. 90061 gives "1d 01:01:01".</summary>
    public static string ToCountdownCleanFormat(this int seconds)
    {
        seconds = Math.Max(0, seconds);
        return string.Format("{0}d {1:00}:{2:00}:{3:00}", seconds / 86400, seconds % 86400 / 3600, seconds % 3600 / 60, seconds % 60);
    }

    /// <summary>The two largest units: "2d 5h", "5h 3m" or "3m 7s".</summary>
    public static string ToCountdownSimpleFormat(this int seconds)
    {
        seconds = Math.Max(0, seconds);
        if (seconds >= 86400)
        {
            return string.Format("{0}d {1}h", seconds / 86400, seconds % 86400 / 3600);
        }
        if (seconds >= 3600)
        {
            return string.Format("{0}h {1}m", seconds / 3600, seconds % 3600 / 60);
        }
        return string.Format("{0}m {1}s", seconds / 60, seconds % 60);
    }

    /// <summary>Seconds as "hh:mm:ss" with days counted in the hours: 90061 gives "25:01:01".</summary>
    public static string ToCountdownWithoutDayFormat(this int seconds)
    {
        seconds = Math.Max(0, seconds);
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
    }

    public static int ToInt(this bool value)
    {
        return value ? 1 : 0;
    }

    /// <summary>
    /// Calls the delegate (every listener of an event) with the arguments when it is not null. An
    /// exception thrown by a listener comes out as itself.
    /// </summary>
    public static void SafeInvoke(this Delegate method, params object[] args)
    {
        if (method == null)
        {
            return;
        }
        try
        {
            method.DynamicInvoke(args);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    /// <summary>True when someone born on this date is at least <paramref name="age"/> years old today.</summary>
    public static bool ValidateDateByStandardCOPPA(this DateTime birthday, int age)
    {
        DateTime today = DateTime.Today;
        int years = today.Year - birthday.Year;
        if (birthday.Date > today.AddYears(-years))
        {
            years--;
        }
        return years >= age;
    }
}
