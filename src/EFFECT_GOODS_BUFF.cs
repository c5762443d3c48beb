/// <summary>
/// Buff pill: starts the buff_configs buff numbered Value (the goods' effect_value) through
/// BuffCore; refused while a buff of the same effect runs.
/// </summary>
public class EFFECT_GOODS_BUFF : EffectAgent
{
    public EFFECT_GOODS_BUFF(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        Result = Value;
        return BuffCore.Instance.Start((long)Value);
    }
}
