using System;
using System.Collections.Generic;
using SLua;

/// <summary>
/// 工坊: the workshops of Config/workshop_list. Workers (仆役) are sent to the productions of the
/// unlocked workshops; every production interval each working production makes its goods from
/// its formula into the warehouse. Saved: the workers, the time of the last production and each
/// production's workers and working state.
/// </summary>
public class WorkshopManager : Singleton<WorkshopManager>, IArchive
{
    WorkshopProductionConfig[] m_configs = new WorkshopProductionConfig[0];
    List<WorkshopProductionAgent> m_agents = new List<WorkshopProductionAgent>();
    long m_people = 0;
    long m_ts = 0;
    int m_version = 0;
    int m_saveVersion = -1;

    public Action OnProducting;

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Workshop";
    }

    List<WorkshopProductionItemConfig> m_items()
    {
        List<WorkshopProductionItemConfig> items = new List<WorkshopProductionItemConfig>();
        for (int i = 0; i < m_configs.Length; i++)
            items.AddRange(m_configs[i].AllProduction ?? new WorkshopProductionItemConfig[0]);
        return items;
    }

    /// <summary>
    /// {people=N;ts=T;items={{id=..;cur_people=..;work_state=..},...};unlocked={workshop ids}}
    /// </summary>
    public string getSaveString()
    {
        string unlocked = string.Join(",", Array.ConvertAll(Array.FindAll(m_configs, (c) => c.BUnlock), (c) => c.ID.ToString()));
        return string.Format("{{people={0};ts={1};items={2};unlocked={{{3}}}}}", m_people, m_ts, CoreArchive.ToString(m_items().ToArray()), unlocked);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, Math.Max(Math.Max(m_version, CoreArchive.Version(m_items().ToArray())), CoreArchive.Version(m_configs)), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_configs = Configs<WorkshopProductionConfigs, WorkshopProductionConfig>.Instance.CloneAll() ?? new WorkshopProductionConfig[0];
        LuaTable tb = Config.IsEmptyStringTable(data) ? null : Singleton<Lua>.Instance.DoString("return " + data) as LuaTable;
        m_people = tb != null && tb["people"] != null ? Convert.ToInt64(tb["people"]) : 0;
        m_ts = tb != null && tb["ts"] != null ? Convert.ToInt64(tb["ts"]) : DateTimeManager.Now;
        if (tb != null)
            CoreArchive.Load(m_items().ToArray(), tb["items"] as LuaTable);
        LuaTable unlocked = tb != null ? tb["unlocked"] as LuaTable : null;
        if (unlocked != null)
        {
            foreach (LuaTable.TablePair kv in unlocked)
            {
                WorkshopProductionConfig c = Get(Convert.ToInt64(kv.value));
                if (c != null) c.BUnlock = true;
            }
        }
        m_agents.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            WorkshopProductionItemConfig[] items = m_configs[i].AllProduction ?? new WorkshopProductionItemConfig[0];
            for (int j = 0; j < items.Length; j++)
            {
                WorkshopProductionAgent a = new WorkshopProductionAgent();
                if (a.Init((int)m_configs[i].ID, items[j], m_setPeople))
                    m_agents.Add(a);
            }
        }
        m_version = 0;
        m_saveVersion = Math.Max(CoreArchive.Version(m_items().ToArray()), CoreArchive.Version(m_configs));
        return true;
    }
    //------------------------------------------

    /// <summary>
    /// An agent asks for (add > 0) or gives back (add < 0) workers.
    /// </summary>
    bool m_setPeople(long add)
    {
        return add <= PeopleIdleCount;
    }

    public void AddNewPeople(int count)
    {
        if (count <= 0)
            return;
        m_people += count;
        m_version = ConfigValue.LastVersion;
    }

    public long PeopleIdleCount
    {
        get
        {
            long busy = 0;
            m_agents.ForEach((a) => busy += a.CurPeople);
            return m_people - busy;
        }
    }

    /// <summary>
    /// Workshops unlocked (their building repaired, BuildingWorkshop).
    /// </summary>
    public int UnlockCount
    {
        get { return Array.FindAll(m_configs, (c) => c.BUnlock).Length; }
    }

    public WorkshopProductionConfig[] GetAll()
    {
        return m_configs;
    }

    public WorkshopProductionConfig Get(long id)
    {
        return Array.Find(m_configs, (c) => c.ID == id);
    }

    /// <summary>
    /// The productions of the workshop building with this config id.
    /// </summary>
    public WorkshopProductionAgent[] GetProductions(long buildingId)
    {
        return m_agents.FindAll((a) => a.BuildingID == buildingId).ToArray();
    }

    /// <summary>
    /// Seconds between two productions (UIWorkshop shows the time left as "00:ss").
    /// </summary>
    public long ProductionDeltaTime
    {
        get { return 60L; }
    }

    /// <summary>
    /// Seconds to the next production.
    /// </summary>
    public long ProductingTimeLeft
    {
        get { return Math.Max(0, (m_ts + ProductionDeltaTime * 1000 - DateTimeManager.Now) / 1000); }
    }

    List<GoodsGroup> m_produce()
    {
        List<GoodsGroup> got = new List<GoodsGroup>();
        for (int i = 0; i < m_agents.Count; i++)
        {
            WorkshopProductionAgent a = m_agents[i];
            for (int n = 0; a.isWorking && n < a.NowProductionCount; n++)
            {
                if (a.Formula.Product(Player.Current.Warehouse) == null)
                    break;
                got.Add(new GoodsGroup(a.Formula.Target.id, a.Formula.Target.count));
            }
        }
        m_ts += ProductionDeltaTime * 1000;
        m_version = ConfigValue.LastVersion;
        return got;
    }

    /// <summary>
    /// Runs the production that is due.
    /// </summary>
    public void Update()
    {
        if (DateTimeManager.Now < m_ts + ProductionDeltaTime * 1000)
            return;
        m_produce();
        if (OnProducting != null) OnProducting();
    }

    /// <summary>
    /// Runs every production missed while away and hands over what was made.
    /// </summary>
    public void GetProductionOffline(Action<GoodsGroup[]> cb)
    {
        List<GoodsGroup> got = new List<GoodsGroup>();
        while (DateTimeManager.Now >= m_ts + ProductionDeltaTime * 1000)
            got.AddRange(m_produce());
        if (cb != null) cb(GoodsGroup.Abs(got.ToArray()));
    }
}
