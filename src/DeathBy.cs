/// <summary>
/// Why a role died; Max while it lives.
/// </summary>
public enum DeathBy
{
    Hunger = 0,
    Old = 1,
    Max = 2,
}
