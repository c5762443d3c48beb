/*
 * 战斗成员接口-------根据参与战斗的玩家具体分类
 * 
 * 目前包括的类为 玩家，仙子，怪物（即战斗中的NPC）
 * 玩家仙子通过玩家自己的操作来输入战斗行为，怪物团则由AI操作
 */
public class BattlePlayer : BattleRole
{


	/// <summary>
	/// Only forwards to the base, so each turn waits for SelectAction or the timeout.
	/// </summary>
	public BattlePlayer (IRole roleInfo , long bodyl , BattleAttributeSet attrs):base(roleInfo , bodyl , attrs)
	{
		
	}
}
