/*
 * Looks up level-name rows by level. Each row covers an inclusive min_level to max_level range and
 * carries a translated name, title and bottleneck text. Several consecutive rows can share one
 * title, so the title helpers merge or skip rows by comparing the translated title strings.
 */
using System;
using UnityEngine;

public class LevelNameConfigs : Configs<LevelNameConfigs, LevelNameConfig>
{

    public override string GetConfigName()
    {
        return "level_name";
    }

    /// <summary>
    /// 获取对应当前等级的称号，称呼，阶级数据配置表
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public LevelNameConfig GetByLevel(long level)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            LevelNameConfig cfg = m_configs[i] as LevelNameConfig;
            long min = cfg.Get<long>("min_level");
            long max = cfg.Get<long>("max_level");
            if (min <= level && max >= level)
            {
                return cfg;
            }
        }
        return null;
    }

    /// <summary>
    /// 获取对应当前等级的下一个称号，称呼，阶级数据配置表
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public LevelNameConfig GetNextTitleByLevel(long level)
    {
        LevelNameConfig minCfg = GetByLevel(level);
        if (minCfg == null)
            return null;
        string curTitle = minCfg.Get<string>("title");
        minCfg = null;
        for (int i = 0; i < m_configs.Count; i++)
        {
            LevelNameConfig cfg = m_configs[i] as LevelNameConfig;
            int min = cfg.Get<int>("min_level");
            string title = cfg.Get<string>("title");
            if (min > level && !string.IsNullOrEmpty(title) && !title.Equals(curTitle))
            {
                if (minCfg == null)
                {
                    minCfg = cfg;
                }
                else
                {
                    int minLevel = minCfg.Get<int>("min_level");
                    if (minLevel > min)
                        minCfg = cfg;
                }
            }
        }
        return minCfg;
    }

    /// <summary>
    /// 获取相应称号对应等级
    /// </summary>
    /// <returns>(min,max)</returns>
    public Vector2 GetTitleLevelRange(string title)
    {
        if (string.IsNullOrEmpty(title))
            return Vector2.zero;
        long min = long.MaxValue;
        long max = long.MinValue;
        for (int i = 0; i < m_configs.Count; i++)
        {
            LevelNameConfig cfg = m_configs[i] as LevelNameConfig;
            string tmpTitle = cfg.Get<string>("title");
            if (title.Equals(tmpTitle))
            {          
                long tMin = cfg.Get<long>("min_level");
                long tMax = cfg.Get<long>("max_level");
                if (tMin < min)
                    min = tMin;
                if (max < tMax)
                    max = tMax;
            }
        }
        return new Vector2(min, max);
    }
}

/// <summary>
///称号配置（职位/成就）
/// </summary>
[Serializable]
public class LevelNameConfig : Config
{
    public LevelNameConfig()
    {
        //当前等级最小值
        Define<long>("min_level");
        //当前等级最大值
        Define<long>("max_level");
        //劫雷总数
        Define<int>("thunder_count");
        //对应值
        Define<XNumber>("phase_value");
        //名字
        Define<string>("name", LanguageValue, null);
        //称号
        Define<string>("title", LanguageValue, null);
        //渡劫瓶颈话
        Define<string>("choke_desc", LanguageValue, null);
    }

    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs,LanguageConfig>.Instance.Text(v.ToString());
    };
}
