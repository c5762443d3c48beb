/// <summary>
/// Who stands on a battle position; the number is the "type" of a position entry.
/// </summary>
public enum BattlePositionRoleType
{
    Non = 0,
    Player = 1,
    Immortal = 2,
}
