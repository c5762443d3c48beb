using System;

/// <summary>
/// 轮回 (rebirth): from the samsara level on (or when dead of old age) the player starts a new
/// life at level 1, or 10 levels higher for each samsara pill (轮回丹) used. The dao, meridians,
/// skills and the body's level start over; what the old life reached is carried into the new one
/// as immortal points and the "pre_" attributes (base power, all power, body exp, thunder
/// defence), as GetInfo shows; the time the old life lasted becomes the new life's span.
/// </summary>
public class SamsaraCore : Singleton<SamsaraCore>
{
    /// <summary>
    /// Levels kept for each samsara pill.
    /// </summary>
    public const int DanLevel = 10;
    /// <summary>
    /// Gold for 10 more years of life (the dead player's way out besides rebirth).
    /// </summary>
    public const int BuyLifeGold = 100;
    public const int BuyLifeYears = 10;

    public SamsaraCore()
    {
        MessageCenter.Instance.RegisterMessage("Samsara");
    }

    public long SamsaraDanID
    {
        get { return 100007; }
    }

    public int NeedLevel
    {
        get { return Player.Current.GameConst.Get<int>("samsara_level", 100); }
    }

    public bool CanSamsara()
    {
        return Player.Current.IsDead || Player.Current.Level >= NeedLevel;
    }

    /// <summary>
    /// What a rebirth with dan pills gives: the level it starts at, and what the old life leaves.
    /// </summary>
    public SamsaraInfo GetInfo(int dan)
    {
        Player p = Player.Current;
        SamsaraInfo info = new SamsaraInfo();
        info.Level = Math.Max(1, Math.Min(p.Level, 1 + (long)dan * DanLevel));
        long lost = Math.Max(0, p.Level - info.Level);
        info.Dao = p.CurDao;
        info.BasePower = lost / 10;
        info.AllPowerInc = lost * 0.001f;
        info.LevelImmortalReward = (int)lost;
        bool hurt = false;
        int meridianLevel = 0;
        foreach (MeridianInfo m in MeridianCore.Instance.GetAllMeridianInfo())
        {
            meridianLevel += m.IsLock ? 0 : m.Level;
            hurt |= m.IsHurt;
        }
        info.MeridianImmortalReward = meridianLevel / 10;
        info.NoHurtImmortalInc = hurt ? 0 : 0.2f + (float)p.AttributeSet.Get("samsara_immortal_inc");
        PlayerBodyCore body = PlayerBodyCore.Instance;
        info.BodyLevel = body.Level;
        info.BodyExp = body.Level * 0.01f;
        info.Alive = p.Age.Value;
        info.BodyThunderDef = body.ThunderDefend;
        return info;
    }

    /// <summary>
    /// Gold for more life: the years a player dead of old age lacks, and BuyLifeYears beyond, so
    /// he lives again. False only without the gold.
    /// </summary>
    public bool BuyLife()
    {
        Player p = Player.Current;
        if (!p.CostGold(BuyLifeGold, this, "buy_life"))
            return false;
        long lack = Math.Max(0, p.Age.Value - p.Life.Value);
        m_add("life_add", (lack + BuyLifeYears * WorldClock.OneYear) / WorldClock.OneHour);
        p.CheckLife();
        return true;
    }

    void m_add(string attr, XNumber v)
    {
        Player.Current.SetAttributeValue(attr, Player.Current.AttributeValue(attr) + v);
    }

    public void Samsara(int dan, Action<SamsaraInfo> cb)
    {
        if (!CanSamsara())
            return;
        Player p = Player.Current;
        dan = (int)Math.Max(0, Math.Min(dan, (long)p.Warehouse.Count(SamsaraDanID)));
        SamsaraInfo info = GetInfo(dan);
        if (dan > 0)
            p.Warehouse.Del(SamsaraDanID, dan);

        // the old life's dao is lost
        p.DaoLost += info.Dao;
        p.CostDao(p.CurDao, this, "samsara");
        p.Level = info.Level;
        // meridians: their skills' effects end, then each starts over locked
        foreach (MeridianInfo m in MeridianCore.Instance.GetAllMeridianInfo())
        {
            MeridianAgent a = m as MeridianAgent;
            if (!a.IsLock)
                a.Hurt();
            a.Clear();
        }
        MeridianCore.Instance.loadSaveString(MeridianCore.Instance.getSaveString());
        // skills: the running effects end, then all are unlearned
        foreach (PlayerSkillInfo s in PlayerSkillCore.Instance.GetAllSkillInfo())
        {
            if (s.State == SkillState.Active)
                ((PlayerSkillAgent)s).Skill.SetValue(s.EffectID, 0);
        }
        PlayerSkillCore.Instance.loadSaveString(null);
        PlayerBodyCore.Instance.Samsara();

        // the time this life lasted (存活的时间) is the survival record (max_alive) if longer, and the
        // next life's own span (pre_life, which Role.Life reads)
        if (info.Alive > p.MaxAlive.Value)
            p.Config.Set<int>("max_alive", (int)info.Alive);
        p.Config.Set<long>("pre_life", info.Alive);
        // a new life: born 5 years ago, as a new game
        p.Config.Set<long>("birthday", WorldClock.Instance.Now.Value - WorldClock.OneYear * 5);
        p.CheckLife();

        m_add("pre_base_power_add", info.BasePower);
        m_add("pre_all_power_inc", info.AllPowerInc);
        m_add("pre_body_exp_inc", info.BodyExp);
        m_add("pre_td_fd_phase_all", info.BodyThunderDef);
        p.AddImmortalPoint(info.TotalImmortalReward, this, "samsara");
        p.SamsaraCount += 1;

        MainScene scene = SceneMgr.Instance.GetScene<MainScene>();
        if (scene != null && scene.Inited)
        {
            scene.ReloadLevel();
            scene.SceneView.Samsara(scene.LevelInfo);
        }
        MessageCenter.Instance.SendMessage(this, "Samsara", info);
        Archive.SaveAll(true);
        if (cb != null)
            cb(info);
    }
}
