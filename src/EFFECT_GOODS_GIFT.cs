/// <summary>
/// Gift pack: opens the gift_reward pack numbered Value (the goods' effect_value) into the
/// warehouse; Params then holds the RewardItem[] given and Result their count.
/// </summary>
public class EFFECT_GOODS_GIFT : EffectAgent
{
    public EFFECT_GOODS_GIFT(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        GiftConfig gift = Configs<GiftConfigs, GiftConfig>.Instance.Get((long)Value);
        RewardItem[] rwd = gift == null ? null : gift.Open();
        if (rwd == null)
            return GoodsErrCode.Instance.NotUse;
        Params = rwd;
        Result = rwd.Length;
        return null;
    }
}
