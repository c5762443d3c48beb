/*
 * Wraps a player's skill data for use in a fight. The constructor copies the skill fields, builds
 * a SkillBase over this object, sets the state to Lock or Idle from IsLock, and gives every effect
 * ID the same NowEffValue. Execute passes the fight and the current source and target to the
 * SkillBase before running it, so CurSource and CurTarget need to be set first.
 */
using System;

public class FightSkill : FightSkillInfo
{
	private FightLogic m_fight;

	public FightSkill(FightLogic fight, PlayerSkillInfo info)
	{
		this.ID = info.ID;
		this.State = info.State;
		this.Level = info.Level;
		this.ActiveTime = info.ActiveTime;
		this.CD = info.CD;
		this.EffectIDs = info.EffectIDs;
		this.Icon = info.Icon;
		this.Base = new SkillBase(this, true);
		m_fight = fight;

		if (info.IsLock == true)
		{
			this.State = SkillState.Lock;
		}
		else
		{
			this.State = SkillState.Idle;
		}

		for (Int32 i = 0; i < info.EffectInfos.Length; i++)
		{
			EffectInfo effInfo = info.EffectInfos[i];
			Base.SetValue(effInfo.ID, info.NowEffValue);
		}
	}

	public SkillBase Base { get; private set; }
	public FightAgent CurSource { get; set; }
	public FightAgent CurTarget { get; set; }

	public void Execute()
	{
		Base.SetParams(m_fight, CurSource, CurTarget);
		Base.Do();
	}
}
