/// <summary>
/// Makes the action of a type for a fighter, with the parameters its chooser gave.
/// </summary>
public static class BattleActionFactory
{
    public static BattleAction Create(BattleCore battle, BattleRole source, BattleActionType type, params object[] prm)
    {
        switch (type)
        {
            case BattleActionType.Attack:
                return new BattleActionAttack(battle, source, type, prm);
            case BattleActionType.CallImmortal:
                return new BattleActionCallImmortal(battle, source, type, prm);
            case BattleActionType.Position:
                return new BattleActionPosition(battle, source, type, prm);
            case BattleActionType.Leave:
                return new BattleActionLeave(battle, source, type, prm);
        }
        return new BattleAction(battle, source, type, prm);
    }
}
