/// <summary>
/// Side in a tap fight: A is the player's.
/// </summary>
public enum FightSide
{
    A = 0,
    B = 1,
}
