using System;
using System.Collections.Generic;

/// <summary>
/// 仙缘: the immortals of Config/immortals. Each ImmortalAgent keeps its level, duplicates, growth
/// and star in its config row, which is what is saved. New immortals are drawn (寻访) for gold or
/// free a few times a period; a drawn duplicate turns into its compose goods.
/// </summary>
public class ImmortalCore : Singleton<ImmortalCore>, IArchive
{
    ImmortalConfig[] m_configs = new ImmortalConfig[0];
    List<ImmortalAgent> m_agents = new List<ImmortalAgent>();
    int m_saveVersion = -1;

    public ImmortalCore()
    {
        MessageCenter.Instance.RegisterMessage("Immortal_GetNew");
        MessageCenter.Instance.RegisterMessage("Immortal_Level_Up");
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Immortal";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        int v = CoreArchive.Version(m_configs);
        if (m_saveVersion < v || noVersion)
        {
            m_saveVersion = v;
            return getSaveString();
        }
        return null;
    }

    public bool loadSaveString(string data)
    {
        m_configs = Configs<ImmortalConfigs, ImmortalConfig>.Instance.CloneAll() ?? new ImmortalConfig[0];
        CoreArchive.Load(m_configs, data);
        m_agents.Clear();
        for (int i = 0; i < m_configs.Length; i++)
            m_agents.Add(new ImmortalAgent(m_configs[i]));
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    GameConstConfig Const
    {
        get { return Player.Current.GameConst; }
    }

    public int OpenLevel
    {
        get { return Const.Get<int>("feature_main_Immortal_open_level"); }
    }

    public ImmortalInfo[] GetAllImmortalInfo()
    {
        return m_agents.ToArray();
    }

    public ImmortalInfo Get(long id)
    {
        return m_agents.Find((a) => a.ID == id);
    }

    public XNumber TotalImmortalPowerValue
    {
        get
        {
            XNumber total = 0;
            m_agents.ForEach((a) => { if (!a.IsLock) total += a.NowPowerIncValue; });
            return total;
        }
    }

    //---------------------------------寻访
    long FreePeriod
    {
        get { return Const.Get<int>("immortal_free_hour") * 3600000L; }
    }

    /// <summary>
    /// Free draws a period: one, plus the VIP's.
    /// </summary>
    public int FreeXunFangCount
    {
        get { return 1 + (int)Player.Current.AttributeSet.Get("free_xunfang_count_add"); }
    }

    /// <summary>
    /// Free draws used in this period; a new period starts them again.
    /// </summary>
    public int FreeCountUsed
    {
        get { return NextFreeGetTimeLeft() > 0 ? Player.Current.Config.Get<int>("free_xf_c") : 0; }
    }

    /// <summary>
    /// ms until the period of the last free draw is over.
    /// </summary>
    public long NextFreeGetTimeLeft()
    {
        return Math.Max(0, Player.Current.LastFreeImmortalTS + FreePeriod - DateTimeManager.Now);
    }

    public int GetXunFangCount()
    {
        return Player.Current.Config.Get<int>("xf_c");
    }

    int m_cost(string key)
    {
        float inc = (float)Player.Current.AttributeSet.Get("xunfang_cost_inc");
        return Math.Max(0, (int)(Const.Get<int>(key) * (1 + inc)));
    }

    public int GetNewCost()
    {
        return FreeCountUsed < FreeXunFangCount ? 0 : m_cost("immortal_get_cost");
    }

    public int GetNewCost10()
    {
        return m_cost("immortal_get_cost10");
    }

    public int GetNewCost100()
    {
        return m_cost("immortal_get_cost100");
    }

    /// <summary>
    /// One draw, weighted by the immortals' weights.
    /// </summary>
    ImmortalAgent m_draw()
    {
        long total = 0;
        m_agents.ForEach((a) => total += Math.Max(0, a.Weight));
        if (total <= 0)
            return null;
        long r = (long)(UnityEngine.Random.value * total);
        ImmortalAgent got = m_agents[m_agents.Count - 1];
        for (int i = 0; i < m_agents.Count; i++)
        {
            r -= Math.Max(0, m_agents[i].Weight);
            if (r < 0) { got = m_agents[i]; break; }
        }
        if (got.IsLock)
            got.Live();
        else
            Player.Current.Warehouse.Add(got.ComposeGoodsID, got.ComposeGoodsCount);
        Player.Current.Config.Set<int>("xf_c", GetXunFangCount() + 1);
        MessageCenter.Instance.SendMessage(got, "Immortal_GetNew", got);
        return got;
    }

    ImmortalInfo[] m_drawN(int n, int cost)
    {
        if (m_agents.Count == 0 || !Player.Current.CostGold(cost, this, "immortal_get"))
            return null;
        ImmortalInfo[] got = new ImmortalInfo[n];
        for (int i = 0; i < n; i++)
            got[i] = m_draw();
        return got;
    }

    public void GetNew(Action<ImmortalInfo> cb)
    {
        if (m_agents.Count == 0)
            return;
        int cost = GetNewCost();
        if (cost == 0)
        {
            if (NextFreeGetTimeLeft() <= 0)
            {
                Player.Current.LastFreeImmortalTS = DateTimeManager.Now;
                Player.Current.Config.Set<int>("free_xf_c", 0);
            }
            Player.Current.Config.Set<int>("free_xf_c", Player.Current.Config.Get<int>("free_xf_c") + 1);
        }
        else if (!Player.Current.CostGold(cost, this, "immortal_get"))
        {
            return;
        }
        ImmortalAgent got = m_draw();
        if (cb != null && got != null) cb(got);
    }

    public void GetNew10(Action<ImmortalInfo[]> cb)
    {
        ImmortalInfo[] got = m_drawN(10, GetNewCost10());
        if (cb != null && got != null) cb(got);
    }

    public void GetNew100(Action<ImmortalInfo[]> cb)
    {
        ImmortalInfo[] got = m_drawN(100, GetNewCost100());
        if (cb != null && got != null) cb(got);
    }

    //---------------------------------grow
    public void LevelUp(long id, int add, Action cb)
    {
        ImmortalAgent a = m_agents.Find((m) => m.ID == id);
        if (a == null || a.IsLock)
            return;
        bool done = false;
        for (int i = 0; i < add && !a.IsMax; i++)
        {
            if (!Player.Current.CostImmortal(a.LevelUpCost, this, "immortal_levelup"))
                break;
            a.LevelUp();
            done = true;
        }
        if (!done)
            return;
        MessageCenter.Instance.SendMessage(a, "Immortal_Level_Up", a);
        if (cb != null) cb();
    }

    /// <summary>
    /// Gains a locked immortal from its compose goods. 0: done, 1: not enough goods, 2: already had.
    /// </summary>
    public int Compose(long id, Action cb)
    {
        ImmortalAgent a = m_agents.Find((m) => m.ID == id);
        if (a == null || !a.IsLock)
            return 2;
        if (Player.Current.Warehouse.Count(a.ComposeGoodsID) < a.ComposeGoodsCount
            || !Player.Current.Warehouse.Del(a.ComposeGoodsID, a.ComposeGoodsCount))
            return 1;
        a.Live();
        MessageCenter.Instance.SendMessage(a, "Immortal_GetNew", a);
        if (cb != null) cb();
        return 0;
    }
}
