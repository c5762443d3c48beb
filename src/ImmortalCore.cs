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
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_configs = Configs<ImmortalConfigs, ImmortalConfig>.Instance.CloneAll() ?? new ImmortalConfig[0];
        CoreArchive.Load(m_configs, data);
        m_agents.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            ImmortalAgent a = new ImmortalAgent(m_configs[i]);
            // Locked ones too: their info window shows the growth they would have.
            a.InitAttr();
            m_agents.Add(a);
        }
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
    /// One draw, weighted by the immortals' weights. The draw made at a count of draws that is a
    /// multiple of 10 is among the immortals of colour 3 up, at a multiple of 100 (from 100) of colour 5.
    /// </summary>
    ImmortalAgent m_draw()
    {
        int c = GetXunFangCount();
        int min = c > 99 && c % 100 == 0 ? 5 : c % 10 == 0 ? 3 : 0;
        List<ImmortalAgent> pool = m_agents.FindAll((a) => a.Color >= min && a.Weight > 0);
        if (pool.Count == 0)
            pool = m_agents.FindAll((a) => a.Weight > 0);
        long total = 0;
        pool.ForEach((a) => total += a.Weight);
        if (total <= 0)
            return null;
        long r = (long)(UnityEngine.Random.value * total);
        ImmortalAgent got = pool[pool.Count - 1];
        for (int i = 0; i < pool.Count; i++)
        {
            r -= pool[i].Weight;
            if (r < 0) { got = pool[i]; break; }
        }
        if (got.IsLock)
            got.Live();
        else
        {
            got.AddSame();
            Player.Current.Warehouse.Add(got.ComposeGoodsID, got.ComposeGoodsCount);
        }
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

    //---------------------------------培养 / 升阶
    Dictionary<long, BaseAttributeGrow> m_growRolls = new Dictionary<long, BaseAttributeGrow>();

    ImmortalAgent m_owned(long id)
    {
        ImmortalAgent a = m_agents.Find((m) => m.ID == id);
        if (a == null || a.IsLock)
            return null;
        a.InitAttr();
        return a;
    }

    /// <summary>
    /// Rolls a change of -0.05..+0.10 for each of the six growth factors (never past the cap) for
    /// GrowUpGoddsCount growth goods; GrowOK keeps it. 0: rolled, 1: not owned or not enough goods,
    /// 2: every factor is at its cap.
    /// </summary>
    public int RandomGrowValue(long id, Action<BaseAttributeGrow> cb)
    {
        ImmortalAgent a = m_owned(id);
        if (a == null)
            return 1;
        float max = a.MaxGrowValue * 0.01f;
        float[] now = a.BattleAttr.GrowFactor.Values;
        if (Array.TrueForAll(now, (v) => v >= max))
            return 2;
        if (!Player.Current.Warehouse.Del(a.GrowUpGoodsID, a.GrowUpGoddsCount))
            return 1;
        float[] add = new float[now.Length];
        for (int i = 0; i < add.Length; i++)
            add[i] = Math.Min(((int)(UnityEngine.Random.value * 16) - 5) * 0.01f, Math.Max(0, max - now[i]));
        BaseAttributeGrow grow = new BaseAttributeGrow { Values = add };
        m_growRolls[id] = grow;
        XNumber power = a.NowPowerIncValue;
        a.GrowRandom();
        m_powerChanged(a, power);
        if (cb != null) cb(grow);
        return 0;
    }

    /// <summary>
    /// Keeps the last roll of RandomGrowValue. 0: kept, 1: no roll to keep.
    /// </summary>
    public int GrowOK(long id, Action cb)
    {
        BaseAttributeGrow grow;
        ImmortalAgent a = m_owned(id);
        if (a == null || !m_growRolls.TryGetValue(id, out grow))
            return 1;
        m_growRolls.Remove(id);
        a.GrowUp(grow);
        if (cb != null) cb();
        return 0;
    }

    /// <summary>
    /// One star more for StarUpCostNum compose goods. 0: done, 1: not enough goods, 2: not owned
    /// or at the top star.
    /// </summary>
    public int StarUp(long id, Action cb)
    {
        ImmortalAgent a = m_owned(id);
        if (a == null || !a.CanStarUp)
            return 2;
        if (!Player.Current.Warehouse.Del(a.ComposeGoodsID, a.StarUpCostNum))
            return 1;
        XNumber power = a.NowPowerIncValue;
        a.StarUp();
        m_powerChanged(a, power);
        if (cb != null) cb();
        return 0;
    }

    // GrowRandom and StarUp recompute the immortal's power bonus; the player's all power takes the
    // change now, as the agent's constructor takes the whole bonus at load, and the main scene's
    // power hears of it.
    static void m_powerChanged(ImmortalAgent a, XNumber before)
    {
        EffectAgent e = EffectManager.GetAgent(EFFECTIDS.EFFECT_ATTR_All_POWER);
        e.SetValue(a.NowPowerIncValue - before);
        e.Do();
        MessageCenter.Instance.SendMessage(a, "Immortal_GetNew", a);
    }

    //---------------------------------兑换
    // Row = colour. ToYu: five tokens (compose goods, the row's source) give the row's yu.
    // ToImm: five tokens give one token of an immortal of the next colour (its row's imm_lst, by weight).
    ImmortalExchageConfig m_exchageRow(int color)
    {
        return Configs<ImmortalExchageConfigs, ImmortalExchageConfig>.Instance.Get(color);
    }

    /// <summary>
    /// Five of the row's tokens as the warehouse holds them; null if it holds fewer.
    /// </summary>
    long[] m_fastSelect(ImmortalExchageConfig row)
    {
        if (row == null || row.Source == null)
            return null;
        List<long> sel = new List<long>();
        for (int i = 0; i < row.Source.Length && sel.Count < 5; i++)
            for (long n = (long)Player.Current.Warehouse.Count(row.Source[i]); n > 0 && sel.Count < 5; n--)
                sel.Add(row.Source[i]);
        return sel.Count < 5 ? null : sel.ToArray();
    }

    public long[] FastSelectToYu(int color)
    {
        ImmortalExchageConfig row = m_exchageRow(color);
        return row == null || row.Yu == null ? null : m_fastSelect(row);
    }

    public long[] FastSelectToImm(int color)
    {
        ImmortalExchageConfig next = m_exchageRow(color + 1);
        return next == null || next.ImmortalList == null ? null : m_fastSelect(m_exchageRow(color));
    }

    /// <summary>
    /// Takes the five tokens in ids (each one of the row's source) from the warehouse.
    /// </summary>
    bool m_pay(ImmortalExchageConfig row, long[] ids)
    {
        if (ids == null || ids.Length != 5)
            return false;
        Dictionary<long, int> need = new Dictionary<long, int>();
        foreach (long id in ids)
        {
            if (Array.IndexOf(row.Source, id) < 0)
                return false;
            need[id] = need.ContainsKey(id) ? need[id] + 1 : 1;
        }
        foreach (var kv in need)
            if (Player.Current.Warehouse.Count(kv.Key) < kv.Value)
                return false;
        foreach (var kv in need)
            Player.Current.Warehouse.Del(kv.Key, kv.Value);
        return true;
    }

    /// <summary>
    /// Pays ids, then (all) every further five of the row's tokens, adding got() for each five.
    /// </summary>
    void m_exchage(ImmortalExchageConfig row, bool all, long[] ids, Func<GoodsGroup> got, Action<RewardItem[]> cb)
    {
        List<RewardItem> rewards = new List<RewardItem>();
        while (row != null && m_pay(row, ids))
        {
            GoodsGroup g = got();
            Player.Current.Warehouse.Add(g.id, g.count);
            RewardItem r = rewards.Find((x) => x.item.ID == g.id);
            if (r == null)
                rewards.Add(r = new RewardItem { item = GoodsManager.Instance.Get(g.id), count = 0 });
            r.count += g.count;
            if (!all)
                break;
            ids = m_fastSelect(row);
        }
        if (rewards.Count > 0 && cb != null)
            cb(rewards.ToArray());
    }

    public void ExchageToYu(int color, bool all, long[] ids, Action<RewardItem[]> cb)
    {
        ImmortalExchageConfig row = m_exchageRow(color);
        if (row != null && row.Yu != null)
            m_exchage(row, all, ids, () => row.Yu, cb);
    }

    public void ExchageToImm(int color, bool all, long[] ids, Action<RewardItem[]> cb)
    {
        ImmortalExchageConfig next = m_exchageRow(color + 1);
        if (next == null || next.ImmortalList == null)
            return;
        m_exchage(m_exchageRow(color), all, ids, () =>
        {
            float total = 0;
            foreach (var v in next.ImmortalList) total += v.y;
            float r = UnityEngine.Random.value * total;
            UnityEngine.Vector2 got = next.ImmortalList[next.ImmortalList.Length - 1];
            foreach (var v in next.ImmortalList)
                if ((r -= v.y) < 0) { got = v; break; }
            ImmortalInfo imm = Get((long)got.x);
            return new GoodsGroup(imm.ComposeGoodsID, 1);
        }, cb);
    }
}
