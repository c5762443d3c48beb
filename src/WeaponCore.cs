using System;
using System.Collections.Generic;

/// <summary>
/// 法宝: the weapons of Config/weapon. Each WeaponAgent keeps its state (forged) and level in its
/// config row, which is what is saved. Upgrading costs the weapon's grade goods.
/// </summary>
public class WeaponCore : Singleton<WeaponCore>, IArchive
{
    WeaponConfig[] m_configs = new WeaponConfig[0];
    List<WeaponAgent> m_agents = new List<WeaponAgent>();
    int m_saveVersion = -1;

    public WeaponCore()
    {
        MessageCenter.Instance.RegisterMessage("Weapon_Unlock");
        MessageCenter.Instance.RegisterMessage("Weapon_Level_Up");
        MessageCenter.Instance.AddListener("GameLogic_Playing", m_onPlaying);
    }

    // A condition on an immortal's, meridian's or skill's level finds its target only in its core,
    // loaded after this one: the conditions are parsed again once every core is loaded.
    void m_onPlaying(GameMessage msg)
    {
        for (int i = 0; i < m_agents.Count; i++)
        {
            if (m_agents[i].LockCondition != null)
                m_agents[i].LockCondition.Verify(m_configs[i].Get<string>("condition_param"));
        }
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Weapon";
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
        m_configs = Configs<WeaponConfigs, WeaponConfig>.Instance.CloneAll() ?? new WeaponConfig[0];
        CoreArchive.Load(m_configs, data);
        m_agents.ForEach((a) => { if (a.LockCondition != null) a.LockCondition.CancelListen(); });
        m_agents.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            WeaponAgent a = new WeaponAgent(m_configs[i]);
            m_agents.Add(a);
            // An unmet condition listens for the message of the core that owns it (Level_Up ...).
            if (a.IsLock && a.LockCondition != null && !a.LockCondition.Value)
                a.LockCondition.Listen(() => { });
        }
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    public WeaponInfo[] GetAllWeaponInfo()
    {
        m_agents.ForEach(m_verify);
        return m_agents.ToArray();
    }

    /// <summary>
    /// A locked weapon's condition is checked again, so its progress and whether it can be forged
    /// are those of now.
    /// </summary>
    static void m_verify(WeaponAgent a)
    {
        if (a.IsLock && a.LockCondition != null)
            a.LockCondition.Verify((object[])null);
    }

    public WeaponInfo Get(int id)
    {
        return m_agents.Find((a) => a.ID == id);
    }

    /// <summary>
    /// Forges a weapon whose condition is met.
    /// </summary>
    public void Unlock(int id, Action cb)
    {
        WeaponAgent a = m_agents.Find((w) => w.ID == id);
        if (a != null)
            m_verify(a);
        if (a == null || !a.Unlock())
            return;
        MessageCenter.Instance.SendMessage(a, "Weapon_Unlock", a);
        if (cb != null) cb();
    }

    public void LevelUp(int id, Action cb)
    {
        WeaponAgent a = m_agents.Find((w) => w.ID == id);
        GoodsItem g = a == null ? null : a.GradeGoods as GoodsItem;
        if (g == null || a.IsLock || a.Level >= a.MaxLevel || !Player.Current.Warehouse.Del(g.ID, a.GradeCost))
            return;
        a.LevelUp(1);
        MessageCenter.Instance.SendMessage(a, "Weapon_Level_Up", a);
        if (cb != null) cb();
    }

    /// <summary>
    /// As many levels as the grade goods in the warehouse pay for.
    /// </summary>
    public void LevelUpAll(int id, Action cb)
    {
        WeaponAgent a = m_agents.Find((w) => w.ID == id);
        GoodsItem g = a == null ? null : a.GradeGoods as GoodsItem;
        if (g == null || a.IsLock || a.Level >= a.MaxLevel)
            return;
        XNumber cost;
        int n = a.GetLevelCanUpByCost(Player.Current.Warehouse.Count(g.ID), out cost);
        if (n < 1 || !Player.Current.Warehouse.Del(g.ID, cost))
            return;
        a.LevelUp(n);
        MessageCenter.Instance.SendMessage(a, "Weapon_Level_Up", a);
        if (cb != null) cb();
    }
}
