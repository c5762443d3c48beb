/// <summary>
/// A buff of Config/buff_configs as the player has it: started at UseTS, lasting KeepTime ms.
/// </summary>
public class BuffInfo
{
    public BuffConfig Config { get; private set; }
    public EffectAgent Effect;

    public BuffInfo(BuffConfig cfg)
    {
        Config = cfg;
        // The effect_id text is turned into EFFECTIDS once, here, with EFFECTIDS.NON as the
        // fallback; the other properties read Config on every call.
        EFFECTID = Utils.StrToEnum<EFFECTIDS>(cfg.Get<string>("effect_id"), EFFECTIDS.NON, true);
    }

    public long ID { get { return Config.ID; } }
    public string Name { get { return Config.Get<string>("name"); } }
    public string Desc { get { return Config.Get<string>("desc"); } }
    public string Icon { get { return Config.Get<string>("icon"); } }
    public EFFECTIDS EFFECTID { get; private set; }
    public long UseTS { get { return Config.Get<long>("use_ts"); } }
    public long KeepTime { get { return Config.Get<long>("effect_time"); } }

    public long LeftTime
    {
        // Example: UseTS 1000, KeepTime 500 and Now 1200 give 300 left; the value goes negative
        // once the buff has run out.
        get { return UseTS + KeepTime - DateTimeManager.Now; }
    }

    public bool IsActive
    {
        // A UseTS of 0 means the buff was never started, so it is inactive whatever LeftTime works
        // out to.
        get { return UseTS > 0 && LeftTime > 0; }
    }
}
