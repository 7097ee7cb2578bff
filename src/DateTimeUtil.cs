using System;

/// <summary>
/// The saved "offline" moment: milliseconds since 1970-01-01 in local time, as GameManager converts it.
/// </summary>
public static class DateTimeUtil
{
    public static string GetTimeStamp()
    {
        return GameManager.Instance.ConvertDateTimeToInt(DateTime.Now).ToString();
    }

    public static DateTime GetTime(string timeStamp)
    {
        return GameManager.Instance.ConvertStringToDateTime(timeStamp);
    }

    /// <summary>
    /// Seconds as "hh:mm:ss"; type 0 is the only form the callers ask for.
    /// </summary>
    public static string ParseTimeSeconds(int seconds, int type)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
