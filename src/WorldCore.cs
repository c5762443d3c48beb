using System;
using System.Collections.Generic;

/// <summary>
/// 历练: the worlds of Config/world_level. Each WorldAgent keeps its progress, visit count and
/// last visit time in its config row, which is what is saved.
/// </summary>
public class WorldCore : Singleton<WorldCore>, IArchive
{
    WorldConfig[] m_configs = new WorldConfig[0];
    List<WorldAgent> m_agents = new List<WorldAgent>();
    int m_saveVersion = -1;

    public WorldCore()
    {
        MessageCenter.Instance.RegisterMessage("World_Process");
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "World";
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
        m_configs = Configs<WorldConfigs, WorldConfig>.Instance.CloneAll() ?? new WorldConfig[0];
        CoreArchive.Load(m_configs, data);
        m_agents.Clear();
        CurVisit = null;
        for (int i = 0; i < m_configs.Length; i++)
            m_agents.Add(new WorldAgent(m_configs[i]));
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    /// <summary>
    /// Player level at which 历练 opens.
    /// </summary>
    public int OpenLevel
    {
        get { return Player.Current.GameConst.Get<int>("feature_main_world_open_level"); }
    }

    /// <summary>
    /// Time (ms) between two fast visits of a cleared world: 8 hours, less the VIP reduction.
    /// </summary>
    public long FastVisitDeltaTime
    {
        get { return Math.Max(0, 8L * 3600000L + (long)Player.Current.AttributeSet.Get("world_visit_cd_add")); }
    }

    /// <summary>
    /// The world being visited.
    /// </summary>
    public WorldInfo CurVisit { get; private set; }

    public WorldInfo[] GetAllWorldInfo()
    {
        return m_agents.ToArray();
    }

    public WorldInfo GetInfo(int id)
    {
        return m_agents.Find((a) => a.ID == id);
    }

    /// <summary>
    /// Visits a world: a world still being opened up is fought for in the tap fight (FightScene),
    /// and a win moves it one step on (bProcess); a cleared one can be visited again once its
    /// cooldown is over, with no fight. The reward goes to the warehouse.
    /// </summary>
    public void Visit(int id, Action<bool, bool> cb)
    {
        WorldAgent a = m_agents.Find((w) => w.ID == id);
        if (a == null || Player.Current.Level + WorldAgent.MaxFastVisitLevelBiger < a.Level)
        {
            if (cb != null) cb(false, false);
            return;
        }
        CurVisit = a;
        if (a.Process >= a.Count)
        {
            m_visitDone(a, false, cb);
            return;
        }
        SceneMgr.Instance.Open<FightScene>((fs) =>
        {
            AttributeGroup attrs = Player.Current.AttributeSet;
            FightRoleData self = m_fighter(Player.Current.UID, Player.Current.Name, Player.Current.Level,
                Player.Current.CurDao, Player.Current.Mode, PlayerSkillCore.Instance.GetAllSkillInfo());
            // The player's own fight attributes (gear) and tap power come on top; a crit multiplies by crit_value.
            self.hp += attrs.Get("fight_attr_hp");
            self.at += attrs.Get("fight_attr_at") + attrs.Get("practice_power");
            self.def += attrs.Get("fight_attr_df");
            self.crit_rate = attrs.Get("crit_chance");
            self.crit_damage = attrs.Get("crit_value") - 1;
            fs.AddFighter(FightSide.A, self);
            fs.AddFighter(FightSide.B, m_fighter(-a.ID, a.Name, a.Level, 0, null, null));
            fs.OnFightEnd = (win) =>
            {
                fs.OnFightEnd = null;
                SceneMgr.Instance.Open<MainScene>();
                if (win)
                    m_visitDone(a, true, cb);
                else if (cb != null)
                    cb(false, false);
            };
            fs.StartFight();
        });
    }

    /// <summary>
    /// A fighter of the given level (no table gives the areas' fighters): 100 life, 10 attack,
    /// 2 defence and 5 damage a second a level; so of two fighters of one level, the one who taps wins.
    /// </summary>
    static FightRoleData m_fighter(int uid, string name, long level, XNumber dao, IModeView mode, PlayerSkillInfo[] skills)
    {
        return new FightRoleData
        {
            uid = uid, name = name, level = level, dao = dao, modeView = mode, skills = skills,
            hp = 100 * level, at = 10 * level, def = 2 * level, dps = 5 * level,
            crit_rate = 0.05, crit_damage = 1,
        };
    }

    void m_visitDone(WorldAgent a, bool bProcess, Action<bool, bool> cb)
    {
        RewardConfigItem reward = a.VisitSuccess();
        if (reward == null)
        {
            if (cb != null) cb(false, false);
            return;
        }
        Player.Current.Warehouse.Add(reward.id, reward.count, reward.param);
        if (bProcess)
            MessageCenter.Instance.SendMessage(a, "World_Process", a);
        if (cb != null) cb(true, bProcess);
    }

    public int GetFastVisitCount()
    {
        return m_agents.FindAll((a) => a.CanFastVisit).Count;
    }

    public void FastVisitAll()
    {
        List<WorldAgent> list = m_agents.FindAll((a) => a.CanFastVisit);
        for (int i = 0; i < list.Count; i++)
            Visit(list[i].ID, null);
    }

    //---------------------------------cooldown
    public long CDDanID
    {
        get { return PlayerSkillCore.ClearCDDanID; }
    }

    /// <summary>
    /// One pill clears a visit cooldown.
    /// </summary>
    public XNumber GetClearCDDanCost()
    {
        return 1;
    }

    /// <summary>
    /// One gold an hour of the cooldown.
    /// </summary>
    public int GetClearCDGoldCost()
    {
        return (int)Math.Max(1, FastVisitDeltaTime / 3600000L);
    }

    /// <summary>
    /// pay 1: with pills, 0: with gold.
    /// </summary>
    public void ClearVisitCD(int pay, int id, Action<bool> cb)
    {
        WorldAgent a = m_agents.Find((w) => w.ID == id);
        if (a == null)
            return;
        bool paid = pay == 1 ? Player.Current.Warehouse.Del(CDDanID, GetClearCDDanCost())
            : Player.Current.CostGold(GetClearCDGoldCost(), this, "world_clear_cd");
        if (paid)
            a.ClearVisitCD();
        if (cb != null) cb(paid);
    }
}
