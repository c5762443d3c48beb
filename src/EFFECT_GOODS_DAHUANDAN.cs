/// <summary>
/// Great recovery pill: heals every hurt meridian. Result is how many it healed; refused when
/// none is hurt.
/// </summary>
public class EFFECT_GOODS_DAHUANDAN : EffectAgent
{
    public EFFECT_GOODS_DAHUANDAN(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        int n = 0;
        foreach (MeridianInfo m in MeridianCore.Instance.GetAllMeridianInfo())
        {
            MeridianAgent a = m as MeridianAgent;
            if (a != null && a.IsHurt)
            {
                a.Recover();
                n++;
            }
        }
        Result = n;
        return n > 0 ? null : GoodsErrCode.Instance.ConditinFalse;
    }
}
