/// <summary>
/// Where a piece of equipment came from.
/// </summary>
public enum EquipFrom
{
    None = 0,
}
