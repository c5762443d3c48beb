/// <summary>
/// Marks what can take part in a battle.
/// </summary>
public interface IBattleEntity
{
}
