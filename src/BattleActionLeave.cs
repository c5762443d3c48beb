/// <summary>
/// A fighter that cannot fight (its start check failed; the code is the parameter) leaves its place.
/// </summary>
public class BattleActionLeave : BattleAction
{
    public BattleActionLeave(BattleCore battle, BattleRole source, BattleActionType type, params object[] prm)
        : base(battle, source, type, prm)
    {
    }

    public override void Do()
    {
        Battle.RoleManager.Remove(Source);
        Source.BattleEnd();
        Result = new BattleActionLeaveResult { Type = m_param<int>(0, 0) };
    }
}
