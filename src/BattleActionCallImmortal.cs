/// <summary>
/// Summons one of the player's immortals into an empty (or fallen) place of a side. Parameters:
/// the immortal's id, the position, the side. Each immortal comes once a battle and spends
/// GetCallTigerCost of its 仙力.
/// </summary>
public class BattleActionCallImmortal : BattleAction
{
    public BattleActionCallImmortal(BattleCore battle, BattleRole source, BattleActionType type, params object[] prm)
        : base(battle, source, type, prm)
    {
    }

    public static int GetCallTigerCost()
    {
        return 20;
    }

    /// <summary>
    /// 0 can be summoned, 1 already summoned in this battle, 2 not enough 仙力, 3 not obtained.
    /// </summary>
    public static int CheckImmortal(BattleCore battle, ImmortalInfo info)
    {
        if (info == null || info.IsLock)
        {
            return 3;
        }
        if (battle.IsCalledImmortal(info.ID) || m_inBattle(battle, info))
        {
            return 1;
        }
        return info.Tiger < GetCallTigerCost() ? 2 : 0;
    }

    static bool m_inBattle(BattleCore battle, ImmortalInfo info)
    {
        foreach (BattleRole r in battle.RoleManager.SideRoles(BattleSide.A))
        {
            if (r != null && r.RoleInfo == info) return true;
        }
        return false;
    }

    public override void Do()
    {
        ImmortalInfo info = ImmortalCore.Instance.Get(m_param<long>(0, 0));
        int pos = m_param<int>(1, -1);
        BattleSide side = m_param<BattleSide>(2, Source.side);
        BattleRole old = Battle.RoleManager.GetAt(side, pos);
        if (pos < 0 || pos >= BattleRoleManager.PositionCount || (old != null && !old.IsDead) || CheckImmortal(Battle, info) != 0)
        {
            return;
        }
        BattleRole role = info.GetBattleRole();
        if (role == null || role.CheckBattleStart() != BattleRole.BattleStartCheckSuccess || !Battle.RoleManager.Add(role, side, pos))
        {
            return;
        }
        if (old != null)
        {
            old.BattleEnd();
        }
        Battle.AddCalledImmortal(info.ID);
        Result = new BattleActionCallImmortalResult { Role = role, Side = side, Pos = role.position };
    }
}
