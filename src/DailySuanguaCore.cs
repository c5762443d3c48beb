/// <summary>
/// 每日签到与卜卦: the daily gift and fortune-draw state of DailySuanguaConfig (its CanSave
/// fields), and the luck of today's draw.
/// </summary>
public class DailySuanguaCore : Singleton<DailySuanguaCore>, IArchive
{
    int m_saveVersion = -1;

    DailySuanguaConfig Config
    {
        get { return DailySuanguaConfig.Instance; }
    }

    public string getSaveFileName()
    {
        return "DailySuangua";
    }

    public string getSaveString()
    {
        return Config.ToString(ConfigValueFlag.CanSave);
    }

    public object getSaveData(bool noVersion = false)
    {
        if (m_saveVersion < Config.Version || noVersion)
        {
            m_saveVersion = Config.Version;
            return getSaveString();
        }
        return null;
    }

    /// <summary>
    /// Reloads the table first, so a new game (no save) starts from its defaults.
    /// </summary>
    public bool loadSaveString(string data)
    {
        Config.Clear();
        Config.FromString(data);
        m_saveVersion = Config.Version;
        return true;
    }

    /// <summary>
    /// Luck of the draw made today; 0 before today's draw.
    /// </summary>
    public float LuckDayValue
    {
        get { return DateTimeManager.ATToday(Config.LastSuanGuaTS) == 0 ? Config.LuckValue : 0; }
    }
}
