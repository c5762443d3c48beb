/*
 * Read-only view of a weapon: identity, level range, upgrade goods and cost, lock state and effect
 * lists, all settable only by subclasses such as WeaponAgent, which fills and refreshes them.
 */
using UnityEngine;

public class WeaponInfo  {
	
	public WeaponInfo()
	{

	}

	public int ID
	{
		get;
		protected set;
	}
	public string Name
	{
		get;
		protected set;
	}
	public string Ani
	{
		get;
		protected set;
	}
	public EffectInfo[] Effects
	{
		get;
		protected set;
	}
	public EffectInfo[] EffectsGrow
	{
		get;
		protected set;
	}

	public int MaxLevel
	{
		get;
		protected set;
	}

	public int Level
	{
		get;
		protected set;
	}
	
	public IItem GradeGoods
	{
		get;
		protected set;
	}

	public int GradeCost
	{
		get;
		protected set;
	}


	public bool IsLock
	{
		get;
		protected set;
	}

	public ConditionBase LockCondition
	{
		get;
		protected set;
	}
}
