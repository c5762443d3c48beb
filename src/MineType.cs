/// <summary>
/// Kind of mine (its Mine* class); named in the configs.
/// </summary>
public enum MineType
{
    Water = 0,
    Herb,
    Iron,
    Solid,
    Wood,
    Max,
}
