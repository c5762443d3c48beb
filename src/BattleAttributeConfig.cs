/// <summary>
/// Keeps battle attribute definitions under the config name attribute_configs, each holding an
/// effect id, a localized name and description, and a percent flag. Lookup by BattleAttributeIDS
/// returns null for None and otherwise uses the enum's numeric value. Name and desc are resolved
/// through LanguageConfigs when parsed, and IsPercent treats any positive is_percent as true.
/// </summary>
public class BattleAttributeConfigs : Configs<BattleAttributeConfigs, BattleAttributeConfig>
{
    public BattleAttributeConfigs()
    {

    }
    public override string GetConfigName()
    {
        return "attribute_configs";
    }

    public BattleAttributeConfig Get(BattleAttributeIDS aid)
    {
        if (aid == BattleAttributeIDS.None)
        {
            return null;
        }

        return this.Get((long)aid);
    }
}

public class BattleAttributeConfig : Config
{
    static ConfigValue.PerserValueHandle mNameParser = delegate(object v)
    {
        return LanguageConfigs.Instance.Text(v.ToString());
    };

    static ConfigValue.PerserValueHandle mDescParser = delegate(object v)
    {
        return LanguageConfigs.Instance.Text(v.ToString());
    };

    public BattleAttributeConfig()
    {
        this.Define<string>("effect_id");
        this.Define<string>("name", mNameParser);
        this.Define<string>("desc", mDescParser);
        this.Define<int>("is_percent");
    }

    public bool IsPercent
    {
        get
        {
            return this.Get<int>("is_percent") > 0;
        }
    }
}
