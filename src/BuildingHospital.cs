/// <summary>
/// The Hospital building: what it does comes from its think agent and its owner.
/// </summary>
public class BuildingHospital : Building
{
    public BuildingHospital(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
    }
}
