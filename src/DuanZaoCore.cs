using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 天工 (forging): the forging level and exp and the learned formulas, kept in one DuanZaoConfig
/// (a new game starts from row 1 of DuanZaoConfigs), and the graded hammer strikes of the forging
/// under way.
/// </summary>
public class DuanZaoCore : Singleton<DuanZaoCore>, IArchive
{
    /// <summary>
    /// Goods id of 精炼石, the stone that refining an equipment costs.
    /// </summary>
    public const long RefineStoneID = 900008;

    DuanZaoConfig m_config = new DuanZaoConfig();
    int m_saveVersion = -1;

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "DuanZao";
    }

    public string getSaveString()
    {
        return m_config.ToString(ConfigValueFlag.CanSave);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, System.Math.Max(m_config.Version, EquipFormulaConfigs.Instance.Version), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_config = new DuanZaoConfig();
        // The formulas' proficiency (cexp of their EquipFormulaConfigs rows) is saved with the config.
        m_config.Add(new ConfigValue("cexp", typeof(string), (v) => { CoreArchive.Load(EquipFormulaConfigs.Instance.GetAll(), v as SLua.LuaTable); return string.Empty; },
            (v) => EquipFormulaConfigs.Instance.ToString(ConfigValueFlag.CanSave), ConfigValueFlag.CanSave));
        if (!m_config.FromString(data) && DuanZaoConfigs.Instance.Data() != null)
            DuanZaoConfigs.Instance.Data().CloneTo(m_config);
        // The formula parser adds to the list the constructor already began.
        List<long> ids = new List<long>();
        m_config.FormulaID.ForEach((id) => { if (!ids.Contains(id)) ids.Add(id); });
        m_config.FormulaID = ids;
        m_config.Set<string>("cexp", string.Empty);
        m_saveVersion = m_config.Version;
        m_formulas = null;
        return true;
    }
    //------------------------------------------

    public int Level
    {
        get { return m_config.Get<int>("level"); }
    }

    public long RefineItemID
    {
        get { return RefineStoneID; }
    }

    public long Exp
    {
        get { return m_config.Get<long>("exp"); }
    }

    /// <summary>
    /// Exp the current level needs to go up (DuanZaoLevelConfigs).
    /// </summary>
    public long MaxExp
    {
        get { return DuanZaoLevelConfigs.Instance.GetExp(Level); }
    }

    /// <summary>
    /// Adds forging exp; each full MaxExp is spent on a level.
    /// </summary>
    public void AddExp(long exp)
    {
        long cur = Exp + exp;
        int lv = Level;
        while (cur >= DuanZaoLevelConfigs.Instance.GetExp(lv))
        {
            cur -= DuanZaoLevelConfigs.Instance.GetExp(lv);
            lv++;
        }
        m_config.Set<long>("exp", cur);
        if (lv != Level)
        {
            m_config.Set<int>("level", lv);
            // The formulas' quality chances grow with the forging level.
            m_formulas = null;
        }
    }

    EquipFormula[] m_formulas;

    /// <summary>
    /// Learns the formula numbered id (what a recipe good teaches); false when there is no such
    /// formula or it is known already.
    /// </summary>
    public bool Learn(long id)
    {
        if (EquipFormulaConfigs.Instance.Get(id) == null || m_config.FormulaID.Contains(id))
            return false;
        m_config.FormulaID.Add(id);
        // The set marks the config changed; the saved text is written from FormulaID.
        m_config.Set<string>("formula", id.ToString());
        m_formulas = null;
        return true;
    }
    /// <summary>
    /// The learned formulas (EquipFormulaConfigs rows of the saved formula ids).
    /// </summary>
    public EquipFormula[] Formulas
    {
        get
        {
            if (m_formulas == null)
            {
                List<EquipFormula> list = new List<EquipFormula>();
                m_config.FormulaID.ForEach((id) =>
                {
                    EquipFormulaConfig cfg = EquipFormulaConfigs.Instance.Get(id);
                    if (cfg != null) list.Add(new EquipFormula(this, cfg));
                });
                m_formulas = list.ToArray();
            }
            return m_formulas;
        }
    }

    /// <summary>
    /// Hammer strikes of the forging under way, by grade (普通, 优秀, 罕见, 传说); EquipFormula
    /// rolls the quality from them.
    /// </summary>
    public int NormalCount { get; set; }
    public int GoodCount { get; set; }
    public int GreatCount { get; set; }
    public int PerfectCount { get; set; }

    public int StrikeCount
    {
        get { return NormalCount + GoodCount + GreatCount + PerfectCount; }
    }

    /// <summary>
    /// Grades one strike by how near the swinging mark (0..1) stops to the middle: 1 普通, 2 优秀,
    /// 3 罕见, 4 传说.
    /// </summary>
    public int Strike(float mark)
    {
        float d = Mathf.Abs(mark - 0.5f);
        if (d < 0.05f) { PerfectCount++; return 4; }
        if (d < 0.15f) { GreatCount++; return 3; }
        if (d < 0.3f) { GoodCount++; return 2; }
        NormalCount++;
        return 1;
    }

    public void ClearStrikes()
    {
        NormalCount = GoodCount = GreatCount = PerfectCount = 0;
    }

    /// <summary>
    /// Forges one piece once the formula's Count strikes are made: its materials leave the
    /// warehouse, the quality is rolled, the formula's exp is gained. Null (nothing taken) without
    /// the strikes, the materials or the forging level.
    /// </summary>
    public EquipInfo Forge(EquipFormula f)
    {
        Warehouse wh = Player.Current.Warehouse;
        if (f == null || f.Level > Level || StrikeCount < f.Count || !f.CheckSource(wh))
            return null;
        EquipInfo ret = f.Product(wh) as EquipInfo;
        ClearStrikes();
        if (ret != null)
            AddExp(f.Exp);
        return ret;
    }
}
