/// <summary>
/// Kind of attack damage: against the body or against the soul (the b_ and s_ stats of a race).
/// </summary>
public enum DamageType
{
    Body = 0,
    Soul = 1,
}
