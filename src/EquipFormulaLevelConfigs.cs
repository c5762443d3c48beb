/// <summary>
/// Keeps the equipment formula levels in row order, each with an exp threshold and c2 to c5 values,
/// and maps an exp amount or a level index to a row.
/// </summary>
public class EquipFormulaLevelConfigs : Configs<EquipFormulaLevelConfigs, EquipFormulaLevelConfig>
{
    public override string GetConfigName()
    {
        return "equip_formula_level";
    }


    /// <summary>
    /// Scans in row order and returns the first row whose Exp is above exp: with thresholds 100,
    /// 300 and 600, exp 250 gives the 300 row, while exp 600 gives null, as does a row of another
    /// type.
    /// </summary>
    public EquipFormulaLevelConfig GetConfigByExp(int exp)
    {
        EquipFormulaLevelConfig tgt = null;
        for (int i = 0; i < m_configs.Count; i++)
        {
            EquipFormulaLevelConfig cfg = m_configs[i] as EquipFormulaLevelConfig;
            if (cfg == null)
            {
                return null;

            }
            if (exp < cfg.Exp)
            {
                tgt = cfg;
                break;
            }
        }
        return tgt;

    }

    public int MaxLevel
    {
        get { return m_configs.Count; }
    }

    /// <summary>
    /// Treats curlevel as a zero-based row index: with 3 rows, level 1 returns row 2, and level 2,
    /// the last, returns null.
    /// </summary>
    public EquipFormulaLevelConfig GetNextLevel(int curlevel)
    {
        if (curlevel >= m_configs.Count - 1)
        {
            return null; //当前最大等级
        }
        return m_configs[curlevel + 1] as EquipFormulaLevelConfig;
    }
}

public class EquipFormulaLevelConfig : Config
{
    public EquipFormulaLevelConfig()
    {
        this.Define<int>("exp");
        this.Define<int>("c2");
        this.Define<int>("c3");
        this.Define<int>("c4");
        this.Define<int>("c5");
    }

    public int Exp
    {
        get{return this.Get<int>("exp");}
    }

    public int C2Rate
    {
        get { return this.Get<int>("c2"); }
    }
    public int C3Rate
    {
        get { return this.Get<int>("c3"); }
    }
    public int C4Rate
    {
        get { return this.Get<int>("c4"); }
    }
    public int C5Rate
    {
        get { return this.Get<int>("c5"); }
    }
}
