/// <summary>
/// The Blacksmith building: what it does comes from its think agent and its owner.
/// </summary>
public class BuildingBlacksmith : Building
{
    public BuildingBlacksmith(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
    }
}
