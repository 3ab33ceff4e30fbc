/*
 * "Time ago" texts for history rows.
 */
using System;

public static class DateTimeConverter
{
    /// <summary>
    /// How long ago a Unix time in milliseconds was, e.g. "5 phút trước".
    /// </summary>
    public static string ToNow(long time)
    {
        DateTimeOffset then = DateTimeOffset.FromUnixTimeMilliseconds(time);
        TimeSpan span = DateTimeOffset.UtcNow - then;
        if (span.TotalSeconds < 60)
        {
            return "Vừa xong";
        }
        if (span.TotalMinutes < 60)
        {
            return (int)span.TotalMinutes + " phút trước";
        }
        if (span.TotalHours < 24)
        {
            return (int)span.TotalHours + " giờ trước";
        }
        if (span.TotalDays < 30)
        {
            return (int)span.TotalDays + " ngày trước";
        }
        return then.ToLocalTime().ToString("dd/MM/yyyy");
    }
}
