using System.Collections.Generic;

/// <summary>
/// A fighter's battle attributes, by name: the BattleAttributeIDS stats (hp_max, at_body, ...), the
/// bonuses that feed them (*_add flat, *_inc rate) and the battle state (hp, mp, body_damage,
/// soul_damage). The stats are computed from a body level (body stats), a soul level (soul stats and
/// the rest) and the growth factors.
/// </summary>
public class BattleAttributeSet
{
    Dictionary<string, XNumber> m_values = new Dictionary<string, XNumber>();
    protected long m_bodyLevel = 1;
    protected long m_soulLevel = 1;

    public BaseAttributeGrow GrowFactor { get; protected set; }

    public BattleAttributeSet()
    {
        GrowFactor = new BaseAttributeGrow { Values = new float[] { 1, 1, 1, 1, 1, 1 } };
    }

    public XNumber Get(string name)
    {
        XNumber v;
        return m_values.TryGetValue(name, out v) ? v : XNumber.Zero;
    }

    public XNumber Get(BattleAttributeIDS id)
    {
        return Get(id.ToString());
    }

    public void Set(string name, XNumber value)
    {
        m_values[name] = value;
    }

    public XNumber Hp { get { return Get("hp"); } set { Set("hp", value); } }
    public XNumber HpMax { get { return Get(BattleAttributeIDS.hp_max); } }
    public XNumber Mp { get { return Get("mp"); } set { Set("mp", value); } }
    public XNumber MpMax { get { return Get(BattleAttributeIDS.mp_max); } }

    /// <summary>
    /// A copy of the same kind whose values can change without touching this one.
    /// </summary>
    public BattleAttributeSet Clone
    {
        get
        {
            BattleAttributeSet c = (BattleAttributeSet)MemberwiseClone();
            c.m_values = new Dictionary<string, XNumber>(m_values);
            return c;
        }
    }

    /// <summary>
    /// Level curve of a stat: base at level 0, then step per level, the step growing by one tenth
    /// every ten levels (level 25 with 1000/100 gives 1000 + 100*25*3 = 8500).
    /// </summary>
    public static XNumber BaseGrowupFormula(long level, float baseValue, float step)
    {
        return (XNumber)baseValue + (XNumber)step * (XNumber)(level * (level / 10 + 1));
    }

    public void SetGrow(BaseAttributeGrow grow)
    {
        GrowFactor = grow;
        m_calc();
    }

    /// <summary>
    /// Recomputes the stats from the levels, the growth and the *_add/*_inc bonuses set on this set.
    /// </summary>
    protected void m_calc()
    {
        BaseAttributeGrow g = GrowFactor;
        XNumber hpInc = 1 + Get(BattleAttributeIDS.hp_inc);
        m_stat(BattleAttributeIDS.hp_body, BaseGrowupFormula(m_bodyLevel, 1000f, 100f) * g.BodyHP, hpInc);
        m_stat(BattleAttributeIDS.hp_soul, BaseGrowupFormula(m_soulLevel, 1000f, 100f) * g.SoulHP, hpInc);
        m_stat(BattleAttributeIDS.at_body, BaseGrowupFormula(m_bodyLevel, 300f, 30f) * g.BodyAT, 1 + Get(BattleAttributeIDS.at_body_inc));
        m_stat(BattleAttributeIDS.at_soul, BaseGrowupFormula(m_soulLevel, 300f, 30f) * g.SoulAT, 1 + Get(BattleAttributeIDS.at_soul_inc));
        m_stat(BattleAttributeIDS.df_body, BaseGrowupFormula(m_bodyLevel, 100f, 10f) * g.BodyDF, 1 + Get(BattleAttributeIDS.df_body_inc));
        m_stat(BattleAttributeIDS.df_soul, BaseGrowupFormula(m_soulLevel, 100f, 10f) * g.SoulDF, 1 + Get(BattleAttributeIDS.df_soul_inc));
        Set("hp_max", XNumber.Floor(Get(BattleAttributeIDS.hp_body) + Get(BattleAttributeIDS.hp_soul) + Get(BattleAttributeIDS.hp_add)));
        m_stat(BattleAttributeIDS.mp_max, BaseGrowupFormula(m_soulLevel, 100f, 15f), 1);
        m_stat(BattleAttributeIDS.act_speed, BaseGrowupFormula(m_bodyLevel, 30f, 1f), 1);
        // hit, doge, crit and crit_def are whole ratings on the curve EquipAttributeTemplate gives
        // their *_add bonuses; BattleActionAttack turns them into chances.
        m_stat(BattleAttributeIDS.hit, BaseGrowupFormula(m_soulLevel, 100f, 3f), 1);
        m_stat(BattleAttributeIDS.doge, BaseGrowupFormula(m_soulLevel, 100f, 3f), 1);
        m_stat(BattleAttributeIDS.crit, BaseGrowupFormula(m_soulLevel, 100f, 3f), 1);
        m_stat(BattleAttributeIDS.crit_def, BaseGrowupFormula(m_soulLevel, 100f, 3f), 1);
    }

    // stat = (base + its _add bonus) * rate, whole numbers
    void m_stat(BattleAttributeIDS id, XNumber baseValue, XNumber rate)
    {
        Set(id.ToString(), XNumber.Floor((baseValue + Get(id.ToString() + "_add")) * rate));
    }

    /// <summary>
    /// 战力: life counts a tenth, attack and defence fully, speed double; the hit, dodge, crit and
    /// crit defence ratings count by value.
    /// </summary>
    public XNumber GetPower()
    {
        XNumber p = Get(BattleAttributeIDS.hp_max) * 0.1f + Get(BattleAttributeIDS.at_body) + Get(BattleAttributeIDS.at_soul)
            + Get(BattleAttributeIDS.df_body) + Get(BattleAttributeIDS.df_soul) + Get(BattleAttributeIDS.act_speed) * 2
            + Get(BattleAttributeIDS.hit) + Get(BattleAttributeIDS.doge) + Get(BattleAttributeIDS.crit) + Get(BattleAttributeIDS.crit_def);
        return XNumber.Floor(p);
    }
}
