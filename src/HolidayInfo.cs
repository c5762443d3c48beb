/// <summary>
/// A holiday event: its name, start and end (timestamps) and its rewards.
/// </summary>
public class HolidayInfo
{
    public string Name;
    public long StartTs;
    public long EndTs;
    public RewardConfigItem[] Rewards;
}
