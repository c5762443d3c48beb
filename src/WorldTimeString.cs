/// <summary>
/// World time as text: a length ("1年2月3天4时辰", zero parts left out) or a date
/// ("1年1月1日 子时", the hour named by sys_time_name).
/// </summary>
public static class WorldTimeString
{
    public static string String(WorldTime t, bool duration)
    {
        if (t == null)
            return string.Empty;
        if (!duration)
        {
            string[] names = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_time_name").Split('|');
            return string.Format("{0}年{1}月{2}日 {3}", t.YearCount + 1, t.Month, t.Day, names[(t.Hour - 1) % names.Length]);
        }
        long v = t.Value;
        string s = string.Empty;
        long[] units = { WorldClock.OneYear, WorldClock.OneMonth, WorldClock.OneDay, WorldClock.OneHour };
        string[] unitNames = { "年", "月", "天", "时辰" };
        for (int i = 0; i < units.Length; i++)
        {
            long n = v / units[i];
            v %= units[i];
            if (n > 0)
                s += n + unitNames[i];
        }
        return s.Length > 0 ? s : "0时辰";
    }
}
