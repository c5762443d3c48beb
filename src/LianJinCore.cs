using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 炼金 (alchemy): the alchemy level and exp and the learned formulas, kept in one LianJinConfig,
/// and the brew under way: its materials go in at the start, after the formula's Time it succeeds
/// by its rate (the product and its exp) or fails (the materials are lost).
/// </summary>
public class LianJinCore : Singleton<LianJinCore>, IArchive
{
    LianJinConfig m_config = new LianJinConfig();
    int m_saveVersion = -1;

    public string getSaveFileName()
    {
        return "LianJin";
    }

    public string getSaveString()
    {
        return m_config.ToString(ConfigValueFlag.CanSave);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, m_config.Version, ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_config = new LianJinConfig();
        // The brew under way is saved with the config: its formula id and end time.
        foreach (string k in new[] { "brew", "brew_end" })
            m_config.Add(new ConfigValue(k, typeof(long), (v) => ConfigValue.ConvertScriptValue<long>(v), null, ConfigValueFlag.CanSave));
        // The constructor stores the default formula text without parsing it; a new game parses
        // it, so that formula is known.
        if (!m_config.FromString(data))
            m_config.FromString("formula=\"" + m_config["formula"] + "\"");
        // The formula parser adds to the list the constructor already began.
        List<long> ids = new List<long>();
        m_config.FormulaID.ForEach((id) => { if (!ids.Contains(id)) ids.Add(id); });
        m_config.FormulaID = ids;
        if (Level < 1)
            m_config.Set<int>("level", 1);
        m_formulas = null;
        Brewing = System.Array.Find(Formulas, (f) => f.ID == m_config.Get<long>("brew"));
        BrewEndTS = m_config.Get<long>("brew_end");
        m_saveVersion = m_config.Version;
        return true;
    }

    public int Level
    {
        get { return m_config.Get<int>("level"); }
    }

    public long Exp
    {
        get { return m_config.Get<int>("exp"); }
    }

    /// <summary>
    /// Exp the current level needs to go up (LianJinLevelConfigs).
    /// </summary>
    public long MaxExp
    {
        get { return LianJinLevelConfigs.Instance.GetExp(Level); }
    }

    public void AddExp(long exp)
    {
        long cur = Exp + exp;
        int lv = Level;
        while (cur >= LianJinLevelConfigs.Instance.GetExp(lv))
        {
            cur -= LianJinLevelConfigs.Instance.GetExp(lv);
            lv++;
        }
        m_config.Set<int>("exp", (int)cur);
        m_config.Set<int>("level", lv);
    }

    LianJinFormula[] m_formulas;

    /// <summary>
    /// Learns the formula numbered id (what a recipe good teaches); false when there is no such
    /// formula or it is known already.
    /// </summary>
    public bool Learn(long id)
    {
        if (LianJinFormulaConfigs.Instance.Get(id) == null || m_config.FormulaID.Contains(id))
            return false;
        m_config.FormulaID.Add(id);
        // The set marks the config changed; the saved text is written from FormulaID.
        m_config.Set<string>("formula", id.ToString());
        m_formulas = null;
        return true;
    }
    /// <summary>
    /// The learned formulas (LianJinFormulaConfigs rows of the saved formula ids).
    /// </summary>
    public LianJinFormula[] Formulas
    {
        get
        {
            if (m_formulas == null)
            {
                List<LianJinFormula> list = new List<LianJinFormula>();
                m_config.FormulaID.ForEach((id) =>
                {
                    LianJinFormulaConfig cfg = LianJinFormulaConfigs.Instance.Get(id);
                    if (cfg != null) list.Add(new LianJinFormula(0, cfg));
                });
                m_formulas = list.ToArray();
            }
            return m_formulas;
        }
    }

    /// <summary>
    /// Chance of success in ‱: Rate, plus LevelRate for each alchemy level above the formula's,
    /// at most 10000.
    /// </summary>
    public int SuccessRate(LianJinFormula f)
    {
        return System.Math.Min(10000, f.Rate + f.LevelRate * System.Math.Max(0, Level - f.Level));
    }

    /// <summary>
    /// The formula brewing now (null when the pot is empty) and when it is done.
    /// </summary>
    public LianJinFormula Brewing { get; private set; }
    public long BrewEndTS { get; private set; }

    /// <summary>
    /// Puts the formula's materials in and starts brewing. 0 started, 1 already brewing, 2 alchemy
    /// level too low, 3 not enough materials.
    /// </summary>
    public int Brew(LianJinFormula f)
    {
        if (Brewing != null)
            return 1;
        if (f.Level > Level)
            return 2;
        Warehouse wh = Player.Current.Warehouse;
        if (!f.CheckSource(wh))
            return 3;
        foreach (GoodsGroup r in GoodsGroup.Abs(f.Source))
            wh.Del(r.id, r.count);
        Brewing = f;
        BrewEndTS = DateTimeManager.Now + f.Time;
        m_config.Set<long>("brew", f.ID);
        m_config.Set<long>("brew_end", BrewEndTS);
        return 0;
    }

    /// <summary>
    /// Ends the brew once its time is over: -1 nothing done yet, 0 failed, 1 the product is added
    /// and the formula's exp gained.
    /// </summary>
    public int Collect()
    {
        if (Brewing == null || DateTimeManager.Now < BrewEndTS)
            return -1;
        LianJinFormula f = Brewing;
        Brewing = null;
        m_config.Set<long>("brew", 0);
        if (Random.Range(0, 10000) >= SuccessRate(f))
            return 0;
        Player.Current.Warehouse.Add(f.Target.id, f.Target.count);
        AddExp(f.Exp);
        return 1;
    }
}
