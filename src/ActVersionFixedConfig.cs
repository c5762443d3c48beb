/// <summary>
/// The version-update gift (Config/act_versionfixed): its name (a text key), the version it is for
/// and two goods with their counts (the first may carry a param).
/// </summary>
public class ActVersionFixedConfig : LuaConfig<ActVersionFixedConfig>
{
    public ActVersionFixedConfig()
    {
        Define<string>("name");
        Define<long>("cur_version");
        Define<long>("goods1");
        Define<long>("count1");
        Define<string>("param1");
        Define<long>("goods2");
        Define<long>("count2");
    }

    public override string GetConfigName() { return "act_versionfixed"; }

    public string Name { get { return LanguageConfigs.Instance.Text(Get<string>("name")); } }
    public long CurVersion { get { return Get<long>("cur_version"); } }
    public long Godds1 { get { return Get<long>("goods1"); } }
    public long Count1 { get { return Get<long>("count1"); } }
    public string param1 { get { return Get<string>("param1"); } }
    public long Godds2 { get { return Get<long>("goods2"); } }
    public long Count2 { get { return Get<long>("count2"); } }
}
