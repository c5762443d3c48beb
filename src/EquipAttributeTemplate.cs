/// <summary>
/// Maps equipment battle attribute IDs to level-based formulas and evaluates them on request. The
/// private constructor fills m_calcAttrs with one lambda per supported attribute, and the lazily
/// created Instance is the only way to reach that table. Callers pass an attribute ID and a level
/// to GetValue, which looks up the matching lambda and runs it, falling back to zero when none is
/// found. Contains lets a caller check whether an ID has a formula before asking for its value.
/// </summary>
public class EquipAttributeTemplate
{
    /// <summary>
    /// Pairs an attribute ID with the delegate that computes its value.
    /// </summary>
    private struct AttributeValueHandle
    {
        public BattleAttributeIDS AttrID;
        public CalcValueHandle ValueHandle;
    }
    /// <summary>
    /// Signature every formula lambda must match: it takes the equipment level and returns that
    /// attribute's value.
    /// </summary>
    private delegate XNumber CalcValueHandle(long level);
    /// <summary>
    /// Built on the first read of Instance and shared by every caller after that.
    /// </summary>
    private static EquipAttributeTemplate _instance;
    /// <summary>
    /// One formula per attribute ID; keys are added only in the constructor, so the set of
    /// supported IDs is fixed once the singleton exists.
    /// </summary>
    private XDictionary<BattleAttributeIDS, CalcValueHandle> m_calcAttrs = new XDictionary<BattleAttributeIDS, CalcValueHandle>();

    /// <summary>
    /// Each Add uses a distinct ID. The two numbers passed to BaseGrowupFormula after the level
    /// differ by attribute group: 1000 and 100 for the hp entries, 300 and 30 for attack, and 100
    /// and 10 for defense. Supporting a new attribute means adding another entry here.
    /// </summary>
    private EquipAttributeTemplate()
    {
        m_calcAttrs.Add(BattleAttributeIDS.hp_body_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 1000f, 100f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.hp_soul_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 1000f, 100f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.at_body_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 300f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.at_soul_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 300f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.df_body_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 10f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.df_soul_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 10f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.hit_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 3f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.doge_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 3f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.crit_value_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 50f, 3f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.crit_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 3f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.crit_def_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 3f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.mp_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 15f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.hp_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 1000f, 100f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.damage_plus_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 4f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.damage_sub_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 100f, 3f);
        });
        // Action speed uses the smallest arguments in the table, 30 and 1.
        m_calcAttrs.Add(BattleAttributeIDS.act_speed_add, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 30f, 1f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.race_damage_add1, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 200f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.race_damage_add2, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 200f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.race_damage_add3, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 200f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.race_damage_add4, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 200f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.race_damage_add5, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 200f, 30f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.race_damage_add6, (long level) =>
        {
            return BattleAttributeSet.BaseGrowupFormula(level, 200f, 30f);
        });
        // The five phase entries do not use BaseGrowupFormula; they take
        // GameFormula.Body_Thunder_Def for the level, scale it by 0.2 and floor it. For example,
        // if that returns 57, the value is floor(11.4) = 11.
        m_calcAttrs.Add(BattleAttributeIDS.phase1_add, (long level) =>
        {
            return XNumber.Floor(GameFormula.Body_Thunder_Def(level) * 0.2f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.phase2_add, (long level) =>
        {
            return XNumber.Floor(GameFormula.Body_Thunder_Def(level) * 0.2f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.phase3_add, (long level) =>
        {
            return XNumber.Floor(GameFormula.Body_Thunder_Def(level) * 0.2f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.phase4_add, (long level) =>
        {
            return XNumber.Floor(GameFormula.Body_Thunder_Def(level) * 0.2f);
        });
        m_calcAttrs.Add(BattleAttributeIDS.phase5_add, (long level) =>
        {
            return XNumber.Floor(GameFormula.Body_Thunder_Def(level) * 0.2f);
        });
    }
    public static EquipAttributeTemplate Instance
    {
        get
        {
            // The first access constructs the object and fills the table; later calls return that
            // same object.
            if (_instance == null)
            {
                _instance = new EquipAttributeTemplate();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the formula result for id at level, or XNumber.Zero when the lookup yields no
    /// calculator. An unsupported ID therefore looks the same as a real zero, which is why Contains
    /// exists.
    /// </summary>
    public XNumber GetValue(BattleAttributeIDS id, long level)
    {
        XNumber result = XNumber.Zero;
        CalcValueHandle calcValueHandle = this.m_calcAttrs.Get(id);
        if (calcValueHandle != null)
        {
            result = calcValueHandle(level);
        }
        return result;
    }

    /// <summary>
    /// True only for IDs registered in the constructor.
    /// </summary>
    public bool Contains(BattleAttributeIDS id)
    {
        return this.m_calcAttrs.ContainsKey(id);
    }
}
