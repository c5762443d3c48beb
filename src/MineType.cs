/// <summary>
/// Mine kinds of the XueYu world, read from the mine table's "type".
/// </summary>
public enum MineType
{
    Water,
    Herb,
    Iron,
    Wood,
    Solid,
    Max,
}
