/// <summary>
/// The Pub building: what it does comes from its think agent and its owner.
/// </summary>
public class BuildingPub : Building
{
    public BuildingPub(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
    }
}
