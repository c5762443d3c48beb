/// <summary>
/// Loads the player avatar table: image, unlock condition and its parameter, type, mode, translated
/// caption, a GetOnly lock field and two effect and value pairs.
/// </summary>
public class PlayerIconConfigs : Configs<PlayerIconConfigs, PlayerIconConfig>
{
    public override string GetConfigName()
    {
        return "player_icon";
    }
}

/// <summary>
///玩家头像配置
/// </summary>
public class PlayerIconConfig : Config
{
    public PlayerIconConfig()
    {
        Define<string>("image");
        Define<string>("condition");
        Define<string>("condition_param");
        Define<int>("type");
        Define<int>("mode");
        // Parsed through the language table, so it holds display text, or the raw key when no row
        // exists.
        Define<string>("word", LanguageValue, null);
        Define<int>("lock", GetOnly);
        Define<string>("effect1");
        Define<string>("eff1_value");
        Define<string>("effect2");
        Define<string>("eff2_value");
    }

    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
    };
}
