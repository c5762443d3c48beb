using System;

/// <summary>
/// Small helpers: enums from text or numbers, time spans as text, joining strings.
/// </summary>
public static class Utils
{
    /// <summary>
    /// The enum value named str (or given as its number); def when str names no value of T.
    /// </summary>
    public static T StrToEnum<T>(string str, T def, bool ignoreCase = false) where T : struct
    {
        T value;
        if (string.IsNullOrEmpty(str) || !Enum.TryParse<T>(str.Trim(), ignoreCase, out value) || !Enum.IsDefined(typeof(T), value))
        {
            return def;
        }
        return value;
    }

    /// <summary>
    /// The enum value with the number num; def when T has no such value.
    /// </summary>
    public static T NumToEnum<T, TNum>(TNum num, T def) where T : struct
    {
        object value = Enum.ToObject(typeof(T), Convert.ToInt64(num));
        return Enum.IsDefined(typeof(T), value) ? (T)value : def;
    }

    /// <summary>
    /// A script value (name or number) as T; def when it does not convert.
    /// </summary>
    public static T ToEnum<T>(object value, T def)
    {
        T result;
        return ValueConvert.Convert<T>(value, out result) ? result : def;
    }

    /// <summary>
    /// A span of milliseconds as "hh:mm:ss", with the days in front when there are any
    /// ("2天 03:04:05"); negative spans count as 0.
    /// </summary>
    public static string DataTime(this long ms)
    {
        var span = TimeSpan.FromMilliseconds(Math.Max(0, ms));
        string hms = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        return span.Days > 0 ? string.Format("{0}天 {1}", span.Days, hms) : hms;
    }

    public static string ConcatArray(string[] items, string separator)
    {
        return string.Join(separator, items);
    }
}
