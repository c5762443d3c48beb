/*
 * Reads "racetype_configs" into RaceTypeConfig entries holding a translated name and desc, an icon
 * and six growth factors. Grow packs those factors into one BaseAttributeGrow, built on first
 * access and reused afterwards.
 */
using SLua;
using UnityEngine;

public class RaceTypeConfigs : Configs<RaceTypeConfigs, RaceTypeConfig>
{
    public override string GetConfigName()
    {
        return "racetype_configs";
    }
}


public class RaceTypeConfig : Config
{
    public RaceTypeConfig()
    {
        this.Define<string>("name", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("desc", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("icon");
        // The s_ fields feed SoulHP, SoulAT and SoulDF; the b_ fields feed BodyHP, BodyAT and
        // BodyDF.
        this.Define<float>("s_h", 1);
        this.Define<float>("s_a", 1);
        this.Define<float>("s_d", 1);
        this.Define<float>("b_h", 1);
        this.Define<float>("b_a", 1);
        this.Define<float>("b_d", 1);
        
    }

    public string Name
    {
        get { return this.Get<string>("name"); }
    }

    public string Desc
    {
        get { return this.Get<string>("desc"); }
    }

    public string Icon
    {
        get { return this.Get<string>("icon"); }
    }

    /// <summary>
    /// Becomes true once Grow has built m_grow.
    /// </summary>
    private bool binitGrow = false;

    private BaseAttributeGrow m_grow;
    
    public BaseAttributeGrow Grow
    {
        get
        {
            // The factors are read only here, once, so later changes to s_h through b_d do not
            // reach a Grow that is already built.
            if (!binitGrow)
            {
                binitGrow = true;
                m_grow = new BaseAttributeGrow()
                {
                    SoulHP = this.Get<float>("s_h"),
                    SoulAT = this.Get<float>("s_a"),
                    SoulDF = this.Get<float>("s_d"),
                    BodyHP = this.Get<float>("b_h"),
                    BodyAT = this.Get<float>("b_a"),
                    BodyDF = this.Get<float>("b_d"),
                };
            }
            return m_grow;
        }
    }
}
