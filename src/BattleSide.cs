/// <summary>
/// Side in a turn battle: A is the player's.
/// </summary>
public enum BattleSide
{
    A = 0,
    B = 1,
}
