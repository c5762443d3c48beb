/// <summary>
/// Adds nothing to BattleRole, so NPC roles use all of its defaults.
/// </summary>
public class BattleNPC : BattleRole 
{

	public BattleNPC(IRole roleInfo , long bodyl , BattleAttributeSet attrs):base(roleInfo , bodyl , attrs)
	{

	}

}
