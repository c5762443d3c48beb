/// <summary>
/// Kind of building (its Building* class); named in the configs.
/// </summary>
public enum BuildingType
{
    Home = 0,
    Blacksmith,
    Workshop,
    Hospital,
    Post,
    Pub,
    Shop,
    Max,
}
