/// <summary>
/// Building kinds of the XueYu world, read by name from building_class's "type".
/// </summary>
public enum BuildingType
{
    Blacksmith,
    Home,
    Hospital,
    Post,
    Pub,
    Shop,
    Workshop,
    Max,
}
