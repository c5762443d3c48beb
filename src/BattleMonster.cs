/*
 * Turns an IRole into a battle role that picks the default attack every turn. As rewards it gives
 * a Monster's normal drops plus body experience, dao and silver. Create builds a monster attribute
 * set from quality, level and race before constructing; the quality used for reward scaling is
 * read back from the color attribute.
 */
using System.Collections.Generic;

public class BattleMonster : BattleRole 
{
	private Monster m_monster;
	private GoodsQuality m_quality = GoodsQuality.White;
	public BattleMonster(IRole roleInfo , long blevel , BattleAttributeSet attrs):base(roleInfo , blevel , attrs)
	{
        m_monster = roleInfo as Monster;
		m_quality = (GoodsQuality)(int)attrs.Get(BattleAttributeIDS.color);
	}

	public static BattleMonster Create(IRole roleInfo , GoodsQuality q , long level , RaceType rtype)
	{
		BattleAttributeSetMonster attrs = new BattleAttributeSetMonster();
		attrs.CalcAttrByLevel(q , level , rtype);
		return new BattleMonster(roleInfo , level , attrs);
	}

    protected override void OnTurnAction()
    {
        SelectDefAction();
    }

	public override RewardConfigItem[] GetRewards()
	{
		List<RewardConfigItem> rewards = new List<RewardConfigItem>();
		XNumber bodyExp;
		if(m_monster != null)
		{
			bodyExp = m_monster.BodyExp;
			RewardConfigItem[] drops = m_monster.NormalDrop;
			if(drops != null && drops.Length > 0)
			{
				rewards.AddRange(drops);
			}
		}
		else
		{
			// Used when roleInfo is not a Monster and the cast left m_monster null, so experience
			// comes from body level and quality alone.
			bodyExp = Monster.GetMonsterBodyExpReward(BodyLevel , m_quality);
		}
		XNumber daoReward = Monster.GetMonsterBodyDaoReward(BodyLevel , m_quality);
		RewardConfigItem expItem = new RewardConfigItem(GoodsManager.Instance.BodyExpID , bodyExp);
		rewards.Add(expItem);
		RewardConfigItem daoItem = new RewardConfigItem(GoodsManager.Instance.DaoID , daoReward);
		rewards.Add(daoItem);
		XNumber silverReward = Monster.GetMonsterSliverReward(BodyLevel , m_quality);
		RewardConfigItem silverItem = new RewardConfigItem(GoodsManager.Instance.SilverID , silverReward);
		rewards.Add(silverItem);
		return rewards.ToArray();
	}

}
