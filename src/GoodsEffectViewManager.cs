/*
 * Maps an effect id to a new view object for goods-use effects, returning null for any other id.
 */
using UnityEngine;

public class GoodsEffectViewManager
{
	public static IGoodsEffectView GetGoodsView(EFFECTIDS effid)
	{
		if(effid == EFFECTIDS.EFFECT_GOODS_DAODAN)
		{
			return new View_DaoDan();
		}
		else if(effid == EFFECTIDS.EFFECT_GOODS_DAHUANDAN)
		{
			return new View_DaHuanDan();
		}
		else if(effid == EFFECTIDS.EFFECT_GOODS_GIFT)
		{
			return new View_Gift();
		}


		return null;
	}
}
