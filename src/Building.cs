/// <summary>
/// A building of the XueYu world (building_class); its level rows come from building_upgrade
/// ("id_level") and are merged into its config, as a mine does with its level rows.
/// </summary>
public abstract class Building : ConstructionEntity
{
    public Building(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
    }

    public override EntityType Type
    {
        get { return EntityType.Building; }
    }

    public BuildingType BuildingType
    {
        get { return m_config.Get<BuildingType>("type", BuildingType.Max); }
    }

    protected override bool setLevel(long lv)
    {
        if (lv > MaxLevel)
            lv = MaxLevel;
        BuildingLevelConfig cfg = Configs<BuildingLevelConfigs, BuildingLevelConfig>.Instance.Get(ConfigId, lv);
        if (cfg != null)
            m_config.FromString(cfg.ToString());
        return base.setLevel(lv);
    }
}
