/// <summary>
/// A building's or mine's state, saved as its number ("state"); NONE is a ruin never repaired.
/// </summary>
public enum ConstructionState
{
    NONE,
    Normal,
    Damage,
    Destroy,
    Idle,
    Invasion,
    Max,
}
