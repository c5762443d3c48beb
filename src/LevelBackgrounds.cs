using System;
using System.Collections.Generic;

public class LevelBackgrounds : Configs<LevelBackgrounds, LevelBackground>
{
    public override string GetConfigName()
    {
        return "level_backgrounds";
    }

    /// <summary>
    /// Collects icon names of every row of type t whose level range covers level, where a bound of
    /// 0 means unbounded. Example: min 10 and max 0 excludes level 5 but includes level 50. In boss
    /// mode, an empty boss_icon falls back to icon, and rows whose resulting name is empty are left
    /// out.
    /// </summary>
    public string[] GetBGNames(int t,int level=0,bool isBoss=false)
    {
        List<string> names = new List<string>();
        for (int i = 0; i < m_configs.Count; i++)
        {
            LevelBackground cfg = m_configs[i] as LevelBackground;
            int type = cfg.Get<int>("type");
            if(t != type)
                continue;
            int minLv = cfg.Get<int>("min_level");
            if(minLv!=0 && level <minLv)
                continue;
            int maxLv = cfg.Get<int>("max_level");
            if(maxLv!=0 && level >maxLv)
                continue;
            // find it
            string str = string.Empty;
            if (isBoss)
            {
                str = cfg.Get<string>("boss_icon");
                if(string.IsNullOrEmpty(str))
                    str=cfg.Get<string>("icon");
            }
            else
            {
                str = cfg.Get<string>("icon");
            }

            if (!string.IsNullOrEmpty(str))
            {
                names.Add(str);
            }
        }
        return names.ToArray();
    }
}

/// <summary>
///界面背景配置
/// </summary>
[Serializable]
public class LevelBackground : Config
{
    public LevelBackground()
    {
        //背景图
        Define<string>("icon");
        //boss场景背景图
        Define<string>("boss_icon");
        //背景类型
        Define<int>("type");
        //区间的最小值
        Define<int>("min_level");
        //区间最大值
        Define<int>("max_level");
    }
}
