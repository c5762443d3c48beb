using System;
using System.Collections.Generic;

/// <summary>
/// 心法: the skills of Config/skills. Learn, level up, activate and clear cooldowns; the main
/// scene shows each active skill through its PlayerSkillView.
/// </summary>
public class PlayerSkillCore : Singleton<PlayerSkillCore>, IArchive
{
    /// <summary>
    /// Goods id of the pill that clears a cooldown: 清心丹 (goods 100006, "神通冷却清除"); 900006 is the RMB goods.
    /// </summary>
    public const long ClearCDDanID = 100006;

    public Action<PlayerSkillInfo> OnStateChange;

    PlayerSkillConfig[] m_configs = new PlayerSkillConfig[0];
    List<PlayerSkillAgent> m_skills = new List<PlayerSkillAgent>();
    List<PlayerSkillView> m_views = new List<PlayerSkillView>();
    int m_saveVersion = -1;

    public PlayerSkillCore()
    {
        MessageCenter.Instance.RegisterMessage("Skill_Level_Up");
        MessageCenter.Instance.RegisterMessage("PlayerSkill_Idle");
        // A new realm level can unlock a skill.
        MessageCenter.Instance.AddListener("Level_Up", (msg) => m_skills.ForEach((s) => s.Calc()));
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "PlayerSkill";
    }

    public string getSaveString()
    {
        for (int i = 0; i < m_skills.Count; i++)
            m_skills[i].Save();
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        for (int i = 0; i < m_skills.Count; i++)
            m_skills[i].Save();
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        for (int i = 0; i < m_skills.Count; i++)
            m_skills[i].Skill.Reset();
        m_configs = Configs<PlayerSkillConfigs, PlayerSkillConfig>.Instance.CloneAll() ?? new PlayerSkillConfig[0];
        CoreArchive.Load(m_configs, data);
        m_skills.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            PlayerSkillAgent agent = new PlayerSkillAgent(m_configs[i]);
            agent.Skill.OnStateChange = () =>
            {
                agent.Calc();
                if (OnStateChange != null) OnStateChange(agent);
            };
            agent.Skill.OnSkillIdle = (info) => MessageCenter.Instance.SendMessage(agent, "PlayerSkill_Idle");
            m_skills.Add(agent);
        }
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    public PlayerSkillInfo[] GetAllSkillInfo()
    {
        return m_skills.ToArray();
    }

    public PlayerSkillInfo GetSkill(int id)
    {
        return m_skills.Find((s) => s.ID == id);
    }

    PlayerSkillAgent m_get(int id)
    {
        return m_skills.Find((s) => s.ID == id);
    }

    /// <summary>
    /// Binds every skill to its view in the (re)built main scene and brings each skill's state up
    /// to now: a skill still active shows again, one in cooldown runs its timer on.
    /// </summary>
    public void InitSkillPerform()
    {
        for (int i = 0; i < m_views.Count; i++)
            m_views[i].Clear();
        m_views.Clear();
        for (int i = 0; i < m_skills.Count; i++)
        {
            PlayerSkillView view = PlayerSkillView.GetSkillView(m_skills[i].ID);
            SkillBase skill = m_skills[i].Skill;
            skill.OnSkillStart = view.Start;
            skill.OnSkillDone = view.Done;
            skill.OnSkillEffectUpdate = view.Update;
            m_views.Add(view);
            if (m_skills[i].IsMainSkill)
            {
                if (m_skills[i].State == SkillState.Active) view.Start(m_skills[i]);
            }
            else
            {
                skill.CheckState();
            }
        }
    }

    void m_levelUp(PlayerSkillAgent s, Action cb)
    {
        MessageCenter.Instance.SendMessage(s, "Skill_Level_Up", s);
        if (OnStateChange != null) OnStateChange(s);
        if (cb != null) cb();
    }

    public void Unlock(int id, Action cb)
    {
        PlayerSkillAgent s = m_get(id);
        if (s == null || !s.CanUnlock || !Player.Current.CostDao(s.LevelUpCost, this, "skill_unlock"))
            return;
        s.Unlock();
        m_levelUp(s, cb);
    }

    public void LevelUp(int id, int add, Action cb)
    {
        PlayerSkillAgent s = m_get(id);
        // GameFormula's skill costs take the number of levels bought (LevelUp10Cost = GetCost(next, 10)).
        if (s == null || !s.CanLevelUp || add < 1 || !Player.Current.CostDao(s.GetCost(s.Level + 1, add), this, "skill_levelup"))
            return;
        s.LevelUp(add);
        m_levelUp(s, cb);
    }

    /// <summary>
    /// One level at a time over all learned skills, cheapest first, while the dao lasts.
    /// </summary>
    public void LevelUpAll(Action cb)
    {
        bool done = false;
        while (true)
        {
            PlayerSkillAgent best = null;
            for (int i = 0; i < m_skills.Count; i++)
            {
                PlayerSkillAgent s = m_skills[i];
                if (s.CanLevelUp && s.LevelUpCost <= Player.Current.CurDao && (best == null || s.LevelUpCost < best.LevelUpCost))
                    best = s;
            }
            if (best == null || !Player.Current.CostDao(best.LevelUpCost, this, "skill_levelup"))
                break;
            best.LevelUp(1);
            MessageCenter.Instance.SendMessage(best, "Skill_Level_Up", best);
            done = true;
        }
        if (done && cb != null) cb();
    }

    public void Active(int id, Action cb)
    {
        PlayerSkillAgent s = m_get(id);
        if (s == null || s.IsMainSkill || !s.Skill.Do())
            return;
        if (cb != null) cb();
    }

    //---------------------------------cooldown
    public GoodsItem ClearCDDan
    {
        get { return GoodsManager.Instance.Get(ClearCDDanID); }
    }

    /// <summary>
    /// One pill clears a cooldown.
    /// </summary>
    public XNumber getClearCDDanCost(int id)
    {
        return 1;
    }

    /// <summary>
    /// One gold a started minute of cooldown left.
    /// </summary>
    public int GetClearCDGoldCost(int id)
    {
        PlayerSkillAgent s = m_get(id);
        if (s == null || s.State != SkillState.CD)
            return 0;
        long left = s.CDTS + s.CD - DateTimeManager.Now;
        return (int)Math.Max(1, (left + 59999) / 60000);
    }

    /// <summary>
    /// pay 1: with pills, 0: with gold.
    /// </summary>
    public void ClearCD(int id, int pay, Action cb)
    {
        PlayerSkillAgent s = m_get(id);
        if (s == null || s.State != SkillState.CD)
            return;
        if (pay == 1)
        {
            if (!Player.Current.Warehouse.Del(ClearCDDanID, getClearCDDanCost(id)))
                return;
        }
        else if (!Player.Current.CostGold(GetClearCDGoldCost(id), this, "skill_clear_cd"))
        {
            return;
        }
        s.ClearCD();
        if (cb != null) cb();
    }
}
