using UnityEngine;

/// <summary>
/// A normal attack on one enemy: the attacker's race decides whether it strikes the body or the
/// soul; hit against dodge, attack against the matching defence, crit against crit defence, the
/// damage bonuses and the bonus against the target's race make the damage.
/// </summary>
public class BattleActionAttack : BattleAction
{
    public BattleActionAttack(BattleCore battle, BattleRole source, BattleActionType type, params object[] prm)
        : base(battle, source, type, prm)
    {
    }

    /// <summary>
    /// A race whose body growth (b_h+b_a+b_d in racetype_configs) is at least its soul growth
    /// strikes the body, the others the soul.
    /// </summary>
    public static DamageType GetRaceDamageType(RaceType race)
    {
        RaceTypeConfig cfg = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get((long)race);
        if (cfg == null)
        {
            return DamageType.Body;
        }
        BaseAttributeGrow g = cfg.Grow;
        return g.BodyHP + g.BodyAT + g.BodyDF >= g.SoulHP + g.SoulAT + g.SoulDF ? DamageType.Body : DamageType.Soul;
    }

    /// <summary>
    /// Keeps a chosen living enemy, else takes the living enemy at the front-most position.
    /// </summary>
    public override void Init()
    {
        BattleRole t = MainTarget;
        if (t != null && !t.IsDead && t.side != Source.side && Battle.RoleManager.IsRoleInBattle(t))
        {
            return;
        }
        MainTarget = null;
        foreach (BattleRole r in Battle.RoleManager.SideRoles(Source.side == BattleSide.A ? BattleSide.B : BattleSide.A))
        {
            if (r != null && !r.IsDead)
            {
                MainTarget = r;
                return;
            }
        }
    }

    public override void Do()
    {
        BattleActionAttackResult rt = new BattleActionAttackResult();
        Result = rt;
        BattleRole t = MainTarget;
        if (t == null)
        {
            return;
        }
        BattleAttributeSet sa = Source.FightAttr, ta = t.FightAttr;
        bool body = (rt.DamageType = GetRaceDamageType(Source.RoleInfo.RaceType)) == DamageType.Body;
        // Ratings against ratings: equal ones hit 95% and crit 5% of the time, and each changes in proportion.
        rt.bhit = Random.value < (float)(0.95f * sa.Get(BattleAttributeIDS.hit) / ta.Get(BattleAttributeIDS.doge));
        if (!rt.bhit)
        {
            return;
        }
        rt.ignore = body ? t.IgnoreBodyDamage : t.IgnoreSoulDamage;
        if (rt.ignore)
        {
            return;
        }
        XNumber at = sa.Get(body ? BattleAttributeIDS.at_body : BattleAttributeIDS.at_soul);
        XNumber dmg = at - ta.Get(body ? BattleAttributeIDS.df_body : BattleAttributeIDS.df_soul);
        // Defence takes at most nine tenths of the blow.
        if (dmg < at * 0.1f)
        {
            dmg = at * 0.1f;
        }
        rt.bcrit = Random.value < (float)(0.05f * sa.Get(BattleAttributeIDS.crit) / ta.Get(BattleAttributeIDS.crit_def));
        if (rt.bcrit)
        {
            dmg = dmg * (1.5f + sa.Get(BattleAttributeIDS.crit_value_add));
        }
        XNumber rate = 1 + sa.Get(BattleAttributeIDS.damage_plus_add) - ta.Get(BattleAttributeIDS.damage_sub_add);
        int race = (int)t.RoleInfo.RaceType;
        if (race >= 1 && race <= 6)
        {
            rate = rate + sa.Get("race_damage_add" + race);
        }
        if (rate < 0)
        {
            rate = 0;
        }
        dmg = XNumber.Floor(dmg * rate);
        rt.damage = t.OnDamage(dmg, Type);
        if (body)
        {
            bool alive = t.BodyDamage < t.BodyMaxHP;
            t.BodyDamage = t.BodyDamage + rt.damage;
            rt.BodyHPOver = alive && t.BodyDamage >= t.BodyMaxHP;
        }
        else
        {
            bool alive = t.SoulDamage < t.SoulMaxHP;
            t.SoulDamage = t.SoulDamage + rt.damage;
            rt.SoulHPOver = alive && t.SoulDamage >= t.SoulMaxHP;
        }
    }
}
