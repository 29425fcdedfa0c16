using System;
using System.Globalization;

/// <summary>
/// Times from the backend and countdown texts. Backend times are UTC strings; a time without a
/// zone is read as UTC. Remaining times are measured against the device clock in UTC.
/// </summary>
public static class TimeHelper
{
    /// <summary>
    /// The time in the device's time zone, or in UTC when keepUtc is set (to compare with the
    /// server time). Null, empty or unreadable text gives DateTime.MinValue.
    /// </summary>
    public static DateTime ParseStringToTime(string time, bool keepUtc = false)
    {
        DateTime parsed;
        if (string.IsNullOrEmpty(time) || !DateTime.TryParse(time, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out parsed))
        {
            return DateTime.MinValue;
        }
        return keepUtc ? parsed : parsed.ToLocalTime();
    }

    /// <summary>
    /// Whole seconds from now until target; negative once it has passed.
    /// </summary>
    public static int GetSecondsUntilTargetTime(DateTime target)
    {
        return (int)GetTimeUntil(target).TotalSeconds;
    }

    public static int GetSecondsUntilTargetTime(string target)
    {
        return GetSecondsUntilTargetTime(ParseStringToTime(target, true));
    }

    public static bool TimeIsInFuture(DateTime time)
    {
        return GetTimeUntil(time).Ticks > 0;
    }

    /// <summary>
    /// A countdown clock such as "1:02:03" or "02:03"; never negative.
    /// </summary>
    public static string GetFormattedTimeRemaining(DateTime target)
    {
        return GetFormattedTimeRemaining(GetTimeUntil(target));
    }

    public static string GetFormattedTimeRemaining(int secondsRemaining)
    {
        return GetFormattedTimeRemaining(TimeSpan.FromSeconds(secondsRemaining));
    }

    public static string GetFormattedTimeRemaining(TimeSpan remaining)
    {
        if (remaining < TimeSpan.Zero)
        {
            remaining = TimeSpan.Zero;
        }
        int hours = (int)remaining.TotalHours;
        return hours > 0
            ? string.Format("{0}:{1:00}:{2:00}", hours, remaining.Minutes, remaining.Seconds)
            : string.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
    }

    /// <summary>
    /// The two largest units left, such as "2d 5h", "3h 12m" or "45s"; never negative.
    /// </summary>
    public static string GetRemainingTimeString(DateTime target)
    {
        return FormatSpan(GetTimeUntil(target));
    }

    /// <summary>
    /// How long ago a backend time was, such as "3h 12m ago".
    /// </summary>
    public static string GetTimeAgoString(string time)
    {
        return FormatSpan(-GetTimeUntil(ParseStringToTime(time, true))) + " ago";
    }

    /// <summary>
    /// A Unix time stamp in milliseconds, as the backend's JavaScript writes it, in local time.
    /// </summary>
    public static DateTime GetTimeFromUnixTimeStamp(double milliseconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
    }

    private static TimeSpan GetTimeUntil(DateTime target)
    {
        // A DateTime without a kind counts as UTC, like the strings it comes from.
        DateTime utc = target.Kind == DateTimeKind.Local ? target.ToUniversalTime() : target;
        return utc - DateTime.UtcNow;
    }

    private static string FormatSpan(TimeSpan span)
    {
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }
        if (span.TotalDays >= 1)
        {
            return string.Format("{0}d {1}h", (int)span.TotalDays, span.Hours);
        }
        if (span.TotalHours >= 1)
        {
            return string.Format("{0}h {1}m", span.Hours, span.Minutes);
        }
        if (span.TotalMinutes >= 1)
        {
            return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
        }
        return string.Format("{0}s", span.Seconds);
    }
}
