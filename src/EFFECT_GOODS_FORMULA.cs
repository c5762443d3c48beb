/// <summary>
/// Recipe good: teaches the formula numbered Value (the goods' effect_value), a 图谱
/// (GoodsType.Formula) to forging, a 丹方 (GoodsType.Formula_Dan) to alchemy. GoodsFormula gives
/// the good itself first. Refused when the formula is unknown or learned already.
/// </summary>
public class EFFECT_GOODS_FORMULA : EffectAgent
{
    public EFFECT_GOODS_FORMULA(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        GoodsItem goods = Args.Length > 0 ? Args[0] as GoodsItem : null;
        if (goods == null)
            return GoodsErrCode.Instance.NotUse;
        bool learned = goods.Type == GoodsType.Formula_Dan ? LianJinCore.Instance.Learn((long)Value)
                                                          : DuanZaoCore.Instance.Learn((long)Value);
        if (!learned)
            return GoodsErrCode.Instance.ConditinFalse;
        Result = Value;
        return null;
    }
}
