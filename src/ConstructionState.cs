/// <summary>
/// State of a building or mine; saved as its number.
/// </summary>
public enum ConstructionState
{
    NONE = 0,
    Normal,
    Damage,
    Destroy,
    Idle,
    Invasion,
    Max,
}
