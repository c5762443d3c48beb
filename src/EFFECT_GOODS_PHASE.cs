/// <summary>
/// Phase pill (元神相性丹): adds to one of the five phases. Its effect_value is "phase;amount";
/// Result is the phase's new value.
/// </summary>
public class EFFECT_GOODS_PHASE : EffectAgent
{
    public EFFECT_GOODS_PHASE(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        string[] v = Args.Length > 0 && Args[0] != null ? Args[0].ToString().Split(';') : new string[0];
        int phase;
        XNumber amount;
        if (v.Length < 2 || !int.TryParse(v[0], out phase) || phase < 1 || phase > 5 || !XNumber.TryParse(v[1], out amount))
            return GoodsErrCode.Instance.NotUse;
        Value = amount;
        Result = Player.Current.AddPhase(phase, amount);
        return null;
    }
}
