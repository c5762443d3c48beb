/// <summary>
/// Stores charge records under the config name charge_recode. Each record holds its insertion
/// index, gold and immortal amounts, a timestamp, the item id and the recoding_by tag, all filled
/// in by ArchiveSingletonConfig.AddChargeRecode.
/// </summary>
public class ChargeRecodeConfigs : Configs<ChargeRecodeConfigs, ChargeRecodeConfig>
{
    public ChargeRecodeConfigs()
    {

    }

    public override string GetConfigName()
    {
        return "charge_recode";
    }
}

public class ChargeRecodeConfig : Config
{
    public ChargeRecodeConfig()
    {
        this.Define<int>("index", 1);
        this.Define<long>("gold", 1);
        this.Define<long>("immortal", 1);
        this.Define<long>("ts", 1);
        this.Define<string>("item_id", 1);
        this.Define<string>("recoding_by", 1);
    }
}
