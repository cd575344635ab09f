using System;
using System.Diagnostics;

/// <summary>
/// Clock helpers: a monotonic system tick counter and the local time as text for logs.
/// </summary>
public static class Utils
{
    private static readonly Stopwatch s_clock = Stopwatch.StartNew();

    /// <summary>
    /// Milliseconds since the program started (monotonic).
    /// </summary>
    public static int GetSystemTicksMS()
    {
        return (int)s_clock.ElapsedMilliseconds;
    }

    /// <summary>
    /// Whole seconds since the program started (monotonic).
    /// </summary>
    public static int GetSystemTicksSec()
    {
        return (int)(s_clock.ElapsedMilliseconds / 1000);
    }

    /// <summary>
    /// The local time as "yyyy-MM-dd HH:mm:ss.fff".
    /// </summary>
    public static string GetFormatedLocalTime()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }
}
