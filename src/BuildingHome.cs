/// <summary>
/// 洞府 in the XueYu world: its warehouse is the player's, so mine output collected here is the
/// player's.
/// </summary>
public class BuildingHome : Building
{
    public BuildingHome(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
    }

    protected override void prepareWarehouse()
    {
        m_warehouse = Player.Current.Warehouse;
    }
}
