/// <summary>
/// Dao pill: takes the offline dao waiting to be claimed at Value times (the pill's effect_value)
/// instead of the normal rate. Result is the dao given; refused when none is waiting.
/// </summary>
public class EFFECT_GOODS_DAODAN : EffectAgent
{
    public EFFECT_GOODS_DAODAN(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        OffLineSys sys = OffLineSys.Instance;
        if (sys.OffLineDao <= 0)
            return GoodsErrCode.Instance.ConditinFalse;
        XNumber before = Player.Current.CurDao;
        XNumber extra = sys.OffLineDao * (Value - sys.DefFactor);
        sys.GetDao(null);
        if (extra > 0)
            Player.Current.AddDao(extra, this, "DAODAN");
        Result = Player.Current.CurDao - before;
        return null;
    }
}
