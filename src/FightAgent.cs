/*
 * Holds a fighter's combat stats for one battle: the info base type exposes them publicly with
 * setters kept to subclasses, and the agent subclass fills them from role data, owns its skills,
 * and applies damage and attribute changes. Skills run through the agent, with the current source
 * and target set just before execution, and EndFight finishes each of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FightAgentInfo
{
    public IModeView modeView;
    public FightAgentInfo()
    {
    }
    public int UID { get; protected set; }
    public FightSide side { get; protected set; }
    public string name { get; protected set; }
    public long level { get; protected set; }
    public XNumber dao { get; protected set; }
    public XNumber hp { get; protected set; }
    public XNumber max_hp { get; protected set; }
    public XNumber at { get; protected set; }
    public XNumber def { get; protected set; }
    public XNumber dps { get; protected set; }
    public XNumber crit_rate { get; protected set; }
    public XNumber crit_damage { get; protected set; }
    public FightSkillInfo[] skillsInfo { get; protected set; }
}

public class FightAgent : FightAgentInfo
{
    private FightLogic m_fight;

    private List<FightSkill> m_skills = new List<FightSkill>();
    public FightAgent(FightLogic fight, FightSide s, FightRoleData data)
    {
        m_fight = fight;
        this.modeView = data.modeView;
        this.UID = data.uid;
        this.side = s;
        this.name = data.name;
        this.level = data.level;
        this.dao = data.dao;
        this.hp = data.hp;
        // max_hp is the starting hp, so every fighter begins at full health.
        this.max_hp = data.hp;
        this.at = data.at;
        this.def = data.def;
        this.dps = data.dps;
        this.crit_rate = data.crit_rate;
        this.crit_damage = data.crit_damage;
        m_intiSkill(data.skills);

        // skillsInfo is a snapshot array taken after skill setup.
        this.skillsInfo = m_skills.ToArray();
    }

    private void m_intiSkill(PlayerSkillInfo[] playerskills)
    {
        if (playerskills == null) return;
        for (var i = 0; i < playerskills.Length; ++i)
        {
            // Main skills are kept out of battle.
            if (playerskills[i].IsMainSkill)
            {
                continue;
            }

            var skill = new FightSkill(m_fight, playerskills[i]);
            if (!playerskills[i].IsLock)
            {
                skill.State = SkillState.CD;
                // Unlocked skills start cooling down, with CDTS set so that CDTS plus CD lands
                // 5000 time units after now.
                skill.CDTS = DateTimeManager.Now - skill.CD + 5000;
                skill.Base.CheckState();
            }
            m_skills.Add(skill);
        }
    }

    /// <summary>
    /// Returns the agent itself, typed as its info base.
    /// </summary>
    public FightAgentInfo Info { get { return this; } }

    public void SetAttr_AT(XNumber value)
    {
        at = value;
    }

    public void SetAttr_CRITRATE(XNumber value)
    {
        crit_rate = value;
    }

    public void AddAttr_CRITValue(XNumber value)
    {
        // Crit damage can be lowered by a negative value but never below zero.
        crit_damage += value;
        if (crit_damage < XNumber.Zero)
        {
            crit_damage = XNumber.Zero;
        }
    }

    public void SetAttr_DPS(XNumber value)
    {
        dps = value;
    }

    public bool IsDead { get { return hp <= XNumber.Zero; } }

    public void Update(float runTime)
    {
    }

    public void Damage(XNumber d)
    {
        // hp never goes below zero, so a kill leaves it at exactly zero.
        hp -= d;
        if (hp < XNumber.Zero)
        {
            hp = XNumber.Zero;
        }
    }

    public void UseSkill(int id, FightAgent t, Action<FightSkill> preusecallback)
    {
        for (var i = 0; i < m_skills.Count; ++i)
        {
            var skill = m_skills[i];
            if (skill.ID == id)
            {
                // Source and target are set before the callback so it sees the prepared skill; an
                // unknown skill ID does nothing.
                skill.CurSource = this;
                skill.CurTarget = t;
                if (preusecallback != null)
                {
                    preusecallback(skill);
                }
                skill.Execute();
                return;
            }
        }
    }

    public void EndFight()
    {
        for (var i = 0; i < m_skills.Count; ++i)
        {
            var skill = m_skills[i];
            skill.Base.Done();
        }
    }
}

public class FightSkillInfo : SkillBaseInfo
{
    public FightSkillInfo() { }
    public string Icon { get; protected set; }
}
