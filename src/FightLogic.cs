/*
 * Runs one battle between side A and side B: fighters are added per side, Start picks the current
 * fighter of each side, and Update then plays timed rounds in which each living fighter hits the
 * other with its dps. Taps and direct damage calls hit between rounds through the same damage
 * formula. After hits, the living fighters on each side are counted to set the result and raise
 * OnFightEnd, while the other callbacks let a view follow each hit and death. Clear ends skills
 * and empties fighters and rewards for reuse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FightLogic
{
    public System.Action<FightAgentInfo> OnNewFighter;
    public System.Action<FightAgentInfo, FightAgentInfo, XNumber> OnDPSAttack;
    public System.Action<FightAgentInfo, FightAgentInfo, XNumber> OnDamage;
    public System.Action<FightAgentInfo, FightAgentInfo, XNumber, bool> OnTapAttack;
    public System.Action<FightAgentInfo> OnRoleDead;
    public Action<int> OnFightEnd;
    /// <summary>
    /// Each instance takes the next number from a static counter as its FightID.
    /// </summary>
    public FightLogic() { FightID = s_finghtID++; }
    public int FightID { get; private set; }
    private static int s_finghtID = 0;

    private FightAgent m_fighterA;
    private FightAgent m_fighterB;
    public FightAgentInfo FighterA { get { return m_fighterA.Info; } }
    public FightAgentInfo FighterB { get { return m_fighterB.Info; } }
    private FightAgent m_defener;
    private FightAgent m_attacker;


    private FightAgent m_getMainTarget(FightAgent attacker)
    {
        if (attacker == m_fighterA)
        {
            return m_fighterB;
        }
        return m_fighterA;
    }


    private float m_runTime = 0;
    private float m_lastRoundTime = 0f;
    private bool m_running = false;
    private List<RewardConfigItem> m_reward = new List<RewardConfigItem>();
    private void m_fightStart()
    {
        // Higher dao acts first each round; ties go to side A.
        m_AIsFirst = m_fighterA.dao >= m_fighterB.dao;
    }

    //检测一方是否死亡，死亡则发送消息
    private bool m_checkFighterDead(FightAgent fighter)
    {
        if (fighter.IsDead && this.OnRoleDead != null)
        {
            this.OnRoleDead(fighter);
        }

        return fighter.IsDead;
    }


    private bool m_AIsFirst = true;
    private List<FightAgent> m_actionList = new List<FightAgent>();

    private void m_checkActionList()
    {
        // A round with either fighter dead gets an empty action list.
        m_actionList.Clear();
        if (m_fighterA.IsDead || m_fighterB.IsDead)
        {
            return;
        }

        if (m_AIsFirst)
        {
            m_actionList.Add(m_fighterA);
            m_actionList.Add(m_fighterB);
        }
        else
        {
            m_actionList.Add(m_fighterB);
            m_actionList.Add(m_fighterA);
        }
    }

    public void Clear()
    {
        for (var i = 0; i < m_allFighter.Count; ++i)
        {
            m_allFighter[i].EndFight();
        }
        m_reward.Clear();
        m_allFighter.Clear();
        m_allAFighter.Clear();
        m_allBFighter.Clear();
        m_actionList.Clear();

        m_resultFlag = -1;
    }

    private void m_doDPSAttack(FightAgent a, FightAgent d)
    {
        var damage = m_calcDamage(a, d, a.dps);
        d.Damage(damage);

        if (this.OnDPSAttack != null)
        {
            this.OnDPSAttack(a, d, damage);
        }
    }

    private int m_resultFlag = -1;//0:平局，1：B方全灭，2：A方全灭
    public int Result { get { return m_resultFlag; } }
    public bool bEnd { get { return m_resultFlag >= 0; } }
    private void m_checkFightEnd()
    {
        var alive_a = 0;
        var alive_b = 0;
        for (var i = 0; i < m_allAFighter.Count; ++i)
        {
            if (!m_allAFighter[i].IsDead)
            {
                ++alive_a;
            }
        }
        for (var i = 0; i < m_allBFighter.Count; ++i)
        {
            if (!m_allBFighter[i].IsDead)
            {
                ++alive_b;
            }
        }

        // Both sides dead at once counts as a draw.
        if (alive_a == 0 && alive_b == 0) m_resultFlag = 0;
        else if (alive_a == 0) m_resultFlag = 2;
        else if (alive_b == 0) m_resultFlag = 1;
        else m_resultFlag = -1;

        // OnFightEnd fires on every check that finds an end state.
        if (bEnd && this.OnFightEnd != null)
        {
            this.OnFightEnd(m_resultFlag);
        }
    }

    public void DoDamage(int sid, int tid, XNumber damage)
    {
        var s = m_getAgent(sid);
        var t = m_getAgent(tid);
        // Unknown IDs and dead targets are ignored; a positive damage value is used as is before
        // capping and crit in m_calcDamage.
        if (s == null || t == null || t.IsDead) return;
        var d = m_calcDamage(s, t, damage);
        t.Damage(d);

        if (this.OnDamage != null)
        {
            this.OnDamage(s, t, d);
        }

        if (m_checkFighterDead(t))
        {
            m_checkFightEnd();
        }
    }

    private List<FightAgent> m_allFighter = new List<FightAgent>();
    private List<FightAgent> m_allAFighter = new List<FightAgent>();
    private List<FightAgent> m_allBFighter = new List<FightAgent>();
    public bool m_initFighter()
    {
        if (m_allAFighter == null || m_allAFighter.Count == 0 || m_allBFighter == null || m_allBFighter.Count == 0)
        {
            return false;
        }

        // The last living fighter in each side's list becomes the current one.
        for (var i = 0; i < m_allAFighter.Count; ++i)
        {
            if (!m_allAFighter[i].IsDead)
            {
                m_fighterA = m_allAFighter[i];
            }
        }

        for (var i = 0; i < m_allBFighter.Count; ++i)
        {
            if (!m_allBFighter[i].IsDead)
            {
                m_fighterB = m_allBFighter[i];
            }
        }

        return m_fighterA != null && m_fighterB != null;
    }
    private void m_round()
    {
        m_checkActionList();

        for (var i = 0; i < m_actionList.Count; ++i)
        {
            m_attacker = m_actionList[i];
            // Re-checked because the first attacker of the round may already have killed the
            // second.
            if (m_attacker.IsDead) continue;
            m_defener = m_getMainTarget(m_attacker);
            if (m_defener.IsDead) continue;

            m_doDPSAttack(m_attacker, m_defener);

            m_checkFighterDead(m_defener);
        }

        m_checkFightEnd();
    }

    private FightAgent m_getAgent(int uid)
    {
        for (var i = 0; i < m_allFighter.Count; ++i)
        {
            if (m_allFighter[i].UID == uid)
            {
                return m_allFighter[i];
            }
        }
        return null;
    }

    public FightAgentInfo GetFighter(int uid)
    {
        var r = m_getAgent(uid);
        // The uid must belong to an added fighter; otherwise r is null here.
        return r.Info;
    }
    private XNumber m_calcDamage(FightAgent a, FightAgent d)
    {
        return m_calcDamage(a, d, 0);
    }
    private XNumber m_calcDamage(FightAgent a, FightAgent d, XNumber dmg)
    {
        var damage = dmg;
        // A zero or negative damage argument means "use attack minus defence", at least 10% of the
        // attack.
        if (dmg <= XNumber.Zero)
        {
            damage = a.at - d.def;
            // Example: attack 100 against defence 95 gives 5, raised to the floor of 10.
            if (damage < a.at * 0.1) damage = a.at * 0.1;
        }
        // Before crit, one hit is capped at max hp divided by 1.7, e.g. 100 against 170 max hp.
        var maxD = d.max_hp / 1.7;
        var minD = damage * 0.1;
        if (damage < minD) damage = minD;
        if (damage > maxD) damage = maxD;

        var p = UnityEngine.Random.value;
        if ((XNumber)p < a.crit_rate)
        {
            // A crit lands when a uniform roll is below crit_rate and multiplies by 1 plus
            // crit_damage, so 0.5 gives 1.5 times; it applies after the cap, so a crit can exceed
            // it.
            damage *= (1 + a.crit_damage);
        }

        return damage;
    }

    public void Tap(int uid)
    {
        // Taps count only after a successful Start and always hit the opponent of the tapping
        // fighter.
        if (!m_running) return;
        var attacker = m_getAgent(uid);
        if (attacker == null || attacker.IsDead) return;

        var defener = m_getMainTarget(attacker);
        if (defener == null || defener.IsDead) return;

        var isCrit = false;
        var damage = m_calcDamage(attacker, defener);
        defener.Damage(damage);
        m_checkFighterDead(defener);

        if (this.OnTapAttack != null)
        {
            this.OnTapAttack(attacker, defener, damage, isCrit);
        }

        m_checkFightEnd();
    }

    public void Update(float deltaTime)
    {
        if (!m_running) return;

        if (bEnd) return;
        // The first Update plays a round at once; after that a round runs whenever accumulated
        // time passes the next whole second, at most one per call. Example: deltas 0.4 then 0.7
        // give rounds at the first call and at time 1.1.
        if (m_runTime == 0f)
        {
            m_round();
        }
        m_runTime += deltaTime;
        if (m_runTime - m_lastRoundTime >= 1f)
        {
            m_round();
            // Advancing by exactly one second keeps rounds on a fixed schedule instead of drifting
            // with frame timing.
            m_lastRoundTime += 1f;
        }

        for (var i = 0; i < m_allFighter.Count; ++i)
        {
            m_allFighter[i].Update(m_runTime);
        }
    }

    public void Add(FightSide side, FightRoleData data)
    {
        var agent = new FightAgent(this, side, data);
        m_allFighter.Add(agent);
        if (side == FightSide.A)
        {
            m_allAFighter.Add(agent);
        }
        else
        {
            m_allBFighter.Add(agent);
        }
    }

    public void Start()
    {
        // running stays false unless both sides have a living fighter; the result is reset either
        // way.
        m_running = m_initFighter();
        if (m_running) m_fightStart();
        m_resultFlag = -1;
    }

    public void UseSkill(int userid, int skillid, int targetid, System.Action<FightSkill> callback)
    {
        var source = m_getAgent(userid);
        if (source == null)
            return;
        FightAgent t;
        // int.MaxValue as target means the source's current opponent; an unknown target ID passes
        // null to the skill.
        if (targetid == int.MaxValue)
        {
            t = m_getMainTarget(source);
        }
        else
        {
            t = m_getAgent(targetid);
        }
        source.UseSkill(skillid, t, callback);
    }

    public void AddReward(int id, XNumber count)
    {
        RewardConfigItem r;
        for (var i = 0; i < m_reward.Count;++i)
        {
            r = m_reward[i];
            if (r.id == id)
            {
                // Rewards with the same id are merged into one entry.
                r.count += count;
                return;
            }
        }
        r = new RewardConfigItem(id, count);
        m_reward.Add(r);
    }

    public List<RewardConfigItem> GetRewards()
    {
        // Returns the live list, which Clear empties.
        return m_reward;
    }
}
