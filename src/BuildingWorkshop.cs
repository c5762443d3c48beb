using System.Collections.Generic;

/// <summary>
/// 工坊: once repaired, its workshop_list row (same id) unlocks and its productions can be staffed
/// through WorkshopManager.
/// </summary>
public class BuildingWorkshop : Building
{
    public BuildingWorkshop(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
        CommandCell info = Commands.Clone(Singleton<GameCommands>.Instance._WorkshopInfo);
        if (info != null)
        {
            info.SetParam(this);
            baseFunction(info);
        }
    }

    public bool BUnlock
    {
        get
        {
            WorkshopProductionConfig cfg = WorkshopManager.Instance.Get(ConfigId);
            return cfg != null && cfg.BUnlock;
        }
    }

    public IEnumerable<WorkshopProductionAgent> AllProdctionItem
    {
        get { return WorkshopManager.Instance.GetProductions(ConfigId); }
    }

    protected override bool OnPrepair()
    {
        if (!base.OnPrepair())
            return false;
        WorkshopProductionConfig cfg = WorkshopManager.Instance.Get(ConfigId);
        if (cfg != null)
            cfg.BUnlock = true;
        m_work();
        return true;
    }

    protected override bool setLevel(long lv)
    {
        bool ret = base.setLevel(lv);
        m_work();
        return ret;
    }

    /// <summary>
    /// An unlocked workshop works the productions its level opens (their unlock level).
    /// </summary>
    void m_work()
    {
        if (!BUnlock)
            return;
        foreach (WorkshopProductionAgent a in AllProdctionItem)
        {
            if (!a.isWorking && a.UnlockLevel <= Level)
                a.setWorking(true);
        }
    }
}
