/// <summary>
/// What can be put into a battle: it gives its BattleRole.
/// </summary>
public interface IBattleRole
{
    BattleRole GetBattleRole();
}
