using System.Collections.Generic;

/// <summary>
/// 天工 (forging): the forging level and exp and the learned formulas, kept in one DuanZaoConfig,
/// and the materials laid in for the next forging.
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
        if (m_saveVersion < m_config.Version || noVersion)
        {
            m_saveVersion = m_config.Version;
            return getSaveString();
        }
        return null;
    }

    public bool loadSaveString(string data)
    {
        m_config = new DuanZaoConfig();
        m_config.FromString(data);
        // The formula parser adds to the list the constructor already began.
        List<long> ids = new List<long>();
        m_config.FormulaID.ForEach((id) => { if (!ids.Contains(id)) ids.Add(id); });
        m_config.FormulaID = ids;
        m_saveVersion = m_config.Version;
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

    /// <summary>
    /// Materials of each quality laid in for the next forging (普通, 优秀, 罕见, 传说).
    /// </summary>
    public int NormalCount { get; set; }
    public int GoodCount { get; set; }
    public int GreatCount { get; set; }
    public int PerfectCount { get; set; }
}
