using System;

/// <summary>
/// Converts between DateTime and JavaScript time: milliseconds since 1970-01-01 UTC.
/// </summary>
public static class JavaScriptDateConverter
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long Convert(DateTime time)
    {
        return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
    }

    /// <summary>
    /// The time in the device's time zone.
    /// </summary>
    public static DateTime Convert(long milliseconds)
    {
        return Epoch.AddMilliseconds(milliseconds).ToLocalTime();
    }
}
