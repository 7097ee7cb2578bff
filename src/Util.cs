using System;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Util
{
    static readonly string[] units = { "", "K", "M", "B", "T", "aa", "bb", "cc", "dd" };

    /// <summary>
    /// True when the device language is Chinese; false shows the English texts.
    /// </summary>
    public static bool SystemLanguage()
    {
        return Application.systemLanguage == UnityEngine.SystemLanguage.Chinese
            || Application.systemLanguage == UnityEngine.SystemLanguage.ChineseSimplified
            || Application.systemLanguage == UnityEngine.SystemLanguage.ChineseTraditional;
    }

    /// <summary>
    /// Turns \uXXXX escapes into their characters.
    /// </summary>
    public static string UnicodeToString(string str)
    {
        return Regex.Replace(str, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }

    /// <summary>
    /// 升到下一级需要的金币：500 × level³
    /// </summary>
    public static float PlayerNextLevelNeedCoin(int level)
    {
        return 500 * Mathf.Pow(level, 3);
    }

    /// <summary>
    /// A coin amount as display text: up to two decimals (none when integer), and past 1000 a
    /// unit per thousand, e.g. 1234567 shows "1.23M".
    /// </summary>
    public static string Decimal2String(decimal value, bool integer = false)
    {
        if (integer)
        {
            value = Math.Floor(value);
        }
        int i = 0;
        while (Math.Abs(value) >= 1000 && i < units.Length - 1)
        {
            value /= 1000;
            i++;
        }
        return (Math.Floor(value * 100) / 100).ToString("0.##") + units[i];
    }
}
