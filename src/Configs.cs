/// <summary>
/// Short access to the language table: Configs.Instance.Text(key).
/// </summary>
public static class Configs
{
    public static LanguageConfigs Instance
    {
        get { return LanguageConfigs.Instance; }
    }
}
