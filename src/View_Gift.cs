/*
 * Opens the reward window with the effect's RewardItem array, then runs the callback; missing or
 * other params return without calling it.
 */
using System;
using UnityEngine;

public class View_Gift : IGoodsEffectView
{
	public View_Gift()
	{

	}

	public void Play(GoodsItem goods, EffectInfo eff, System.Action cb)
	{
		if (eff == null || eff.Params == null || eff.Params.Length <= 0)
			return;
		RewardItem[] rewardlst = eff.Params as RewardItem[];
		if (rewardlst == null)
			return;
		UIReward ui = WindowsRoot.Open<UIReward>(rewardlst);
		
		// 显示道具传入的奖励面板

		if (cb != null)
		{
			cb();
		}
	}
}
