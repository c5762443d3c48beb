using System.Collections.Generic;

/// <summary>
/// 炼金 (alchemy): the alchemy level and exp and the learned formulas, kept in one LianJinConfig.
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
        if (m_saveVersion < m_config.Version || noVersion)
        {
            m_saveVersion = m_config.Version;
            return getSaveString();
        }
        return null;
    }

    public bool loadSaveString(string data)
    {
        m_config = new LianJinConfig();
        m_config.FromString(data);
        // The formula parser adds to the list the constructor already began.
        List<long> ids = new List<long>();
        m_config.FormulaID.ForEach((id) => { if (!ids.Contains(id)) ids.Add(id); });
        m_config.FormulaID = ids;
        m_saveVersion = m_config.Version;
        return true;
    }
}
