/// <summary>
/// The holiday (双旦) gift (Config/act_holiday): its name (a text key), start and end (Unix ms)
/// and four goods with their counts.
/// </summary>
public class ActHolidayConfig : LuaConfig<ActHolidayConfig>
{
    public ActHolidayConfig()
    {
        Define<string>("name");
        Define<long>("start_ts");
        Define<long>("end_ts");
        // Defines the keys in the order goods1, count1, then goods2, count2, through goods4,
        // count4. The GoddsN and CountN getters below read these same keys, so N runs only from 1
        // to 4.
        for (int i = 1; i <= 4; ++i)
        {
            Define<long>("goods" + i);
            Define<long>("count" + i);
        }
    }

    public override string GetConfigName() { return "act_holiday"; }

    /// <summary>
    /// The stored value is a text key. Each read passes it through LanguageConfigs.Instance.Text
    /// instead of returning the key itself.
    /// </summary>
    public string Name { get { return LanguageConfigs.Instance.Text(Get<string>("name")); } }
    public long StartTs { get { return Get<long>("start_ts"); } }
    public long EndTs { get { return Get<long>("end_ts"); } }
    public long Godds1 { get { return Get<long>("goods1"); } }
    public long Godds2 { get { return Get<long>("goods2"); } }
    public long Godds3 { get { return Get<long>("goods3"); } }
    public long Godds4 { get { return Get<long>("goods4"); } }
    public long Count1 { get { return Get<long>("count1"); } }
    public long Count2 { get { return Get<long>("count2"); } }
    public long Count3 { get { return Get<long>("count3"); } }
    public long Count4 { get { return Get<long>("count4"); } }
}
