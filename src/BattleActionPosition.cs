/// <summary>
/// A fighter moves to another position of its side (parameter: the position), trading places
/// with whoever stands there.
/// </summary>
public class BattleActionPosition : BattleAction
{
    public BattleActionPosition(BattleCore battle, BattleRole source, BattleActionType type, params object[] prm)
        : base(battle, source, type, prm)
    {
    }

    public override void Do()
    {
        int to = m_param<int>(0, -1);
        int from = (int)Source.position;
        if (to < 0 || to >= BattleRoleManager.PositionCount || to == from)
        {
            return;
        }
        BattleRole other = Battle.RoleManager.Move(Source, to);
        Result = new BattleActionPositionResult { Source = Source, ExchageRole = other, FromPos = from, ToPos = to };
    }
}
