/*
 * Loads the phase table, where each row names the phase it counters (kezhi) and the phase it feeds
 * (sheng). The lookups return 0 when nothing matches.
 */
using SLua;
using System;


public class PhaseConfigs : Configs<PhaseConfigs, PhaseConfig>
{
    public override string GetConfigName()
    {
        return "phase_configs";
    }

    /// <summary>
    /// 通过相克关系获取对应的逆相克id
    /// </summary>
    /// <param name="phase"></param>
    /// <returns></returns>
    public int GetBeiKezhi(int phase)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            PhaseConfig cfg = m_configs[i] as PhaseConfig;
            if (cfg == null)
                continue;
            int tmp = cfg.Get<int>("kezhi");
            if (tmp == phase)
                return (int)cfg.ID;
        }
        return 0;
    }

    /// <summary>
    /// 获取相克
    /// </summary>
    /// <param name="phase"></param>
    /// <returns></returns>
    public int GetKezhi(int phase)
    {
        PhaseConfig cfg = Get(phase);
        if (cfg == null)
            return 0;
        return cfg.Get<int>("kezhi");
    }

    /// <summary>
    /// 相生
    /// </summary>
    /// <param name="phase"></param>
    /// <returns></returns>
    public int GetSheng(int phase)
    {
        PhaseConfig cfg = Get(phase);
        if (cfg == null)
            return 0;
        return cfg.Get<int>("sheng");
    }


}

[Serializable]
public class PhaseConfig : Config
{
    public PhaseConfig()
    {
        Define<string>("name", LanguageValue, null);
        Define<string>("desc", LanguageValue, null);
        Define<int>("kezhi");
        Define<int>("sheng");
    }

    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
    };

}
