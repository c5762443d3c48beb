/// <summary>
/// The immortal a summon brought in and where it stands.
/// </summary>
public class BattleActionCallImmortalResult
{
    public BattleRole Role;
    public BattleSide Side;
    public BattleRoleManager.Position Pos;
}
