/// <summary>
/// The two sides of a tap fight.
/// </summary>
public enum FightSide
{
    A,
    B,
}
