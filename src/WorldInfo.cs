
/// <summary>
/// Holds values that outside code can read but only this class or a subclass can set, since every
/// setter is protected; RewardRates is protected as a whole, so outside callers cannot read it
/// either.
/// </summary>
public class WorldInfo
{
    public int ID { get; protected set; }
    public string Name { get; protected set; }
    public string BG { get; protected set; }
    public int Level { get; protected set; }
    public int Count { get; protected set; }
    public int Process { get; protected set; }
    public float PowerInc { get; protected set; }
    public RewardConfigItem[] Rewards { get; protected set; }
    protected int[] RewardRates { get; set; }
    public int LeftVisitCount { get; protected set; }
    public RewardConfigItem FinishReward { get; protected set; }
    public long LastVisitTime { get; protected set; }
}
