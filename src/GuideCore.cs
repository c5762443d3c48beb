using System.Collections.Generic;

/// <summary>
/// 指引: the state of each guide (how far the player got), one row of Config/guide_config each.
/// </summary>
public class GuideCore : Singleton<GuideCore>, IArchive
{
    List<GuideConfig> m_configs = new List<GuideConfig>();
    int m_saveVersion = -1;

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Guide";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs.ToArray());
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs.ToArray()), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_configs = new List<GuideConfig>(Configs<GuideConfigs, GuideConfig>.Instance.CloneAll() ?? new GuideConfig[0]);
        CoreArchive.Load(m_configs.ToArray(), data);
        m_saveVersion = CoreArchive.Version(m_configs.ToArray());
        return true;
    }
    //------------------------------------------

    /// <summary>
    /// The row of a guide; a guide without a row gets a new one (state 0), so this is never null.
    /// </summary>
    public GuideConfig SafeGet(GuideType type)
    {
        long id = (long)type;
        GuideConfig cfg = m_configs.Find((c) => c.ID == id);
        if (cfg == null)
        {
            cfg = new GuideConfig();
            cfg.ID = id;
            m_configs.Add(cfg);
        }
        return cfg;
    }
}
