using System.Collections.Generic;

/// <summary>
/// 头像/形象: the player's portraits of Config/player_icon, each with its role mode. A portrait is
/// unlocked by its condition or for gold; its lock state is kept in its config row, which is what
/// is saved.
/// </summary>
public class PlayerModeCore : Singleton<PlayerModeCore>, IArchive
{
    /// <summary>
    /// Gold for unlocking a portrait, and for ending the wait between two changes.
    /// </summary>
    public const int UnlockGold = 100;
    public const int ClearCDGold = 50;

    PlayerIconConfig[] m_configs = new PlayerIconConfig[0];
    List<PlayerModeAgent> m_modes = new List<PlayerModeAgent>();
    int m_saveVersion = -1;

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "PlayerMode";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_configs = Configs<PlayerIconConfigs, PlayerIconConfig>.Instance.CloneAll() ?? new PlayerIconConfig[0];
        CoreArchive.Load(m_configs, data);
        m_modes.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            RoleModeConfig mode = Configs<RoleModeConfigs, RoleModeConfig>.Instance.Get(m_configs[i].Get<int>("mode"));
            if (mode != null)
                m_modes.Add(new PlayerModeAgent(m_configs[i], mode));
        }
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    public PlayerModeInfo[] GetAllModeInfo()
    {
        return m_modes.ToArray();
    }

    public int GoldUnlockCost
    {
        get { return UnlockGold; }
    }

    public int ClearCDCost
    {
        get { return ClearCDGold; }
    }

    /// <summary>
    /// Unlocks a locked portrait for gold.
    /// </summary>
    public bool Unlock(int id)
    {
        PlayerModeAgent m = m_modes.Find((a) => a.id == id);
        if (m == null || m.unLock || !Player.Current.CostGold(GoldUnlockCost, this, "mode_unlock"))
            return false;
        m.Unlock();
        return true;
    }

    /// <summary>
    /// Ends the wait before the portrait or name may be changed again, for gold.
    /// </summary>
    public bool ClearCD()
    {
        if (!Player.Current.CostGold(ClearCDCost, this, "mode_clear_cd"))
            return false;
        Player.Current.LastSetIconTS = 0;
        return true;
    }
}
