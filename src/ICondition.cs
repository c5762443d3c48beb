/// <summary>
/// Maps condition identifiers to condition objects. ConditionType numbers each kind, and
/// ConditionFactory.Create turns either an enum name string or that number into a new instance of
/// the matching Condition_ class. Unknown input, including Non, yields null, so callers must check
/// the result.
/// </summary>
public enum ConditionType
{
	Non = 0,
	PlayerLevel = 1,//玩家等级
	SkillLevel = 2,//技能[技能ID]达到[level]级
	MeridianLevel = 3,//任意经脉达到[level]级
	MeridianCount = 4,//[m_Count]条经脉达到[m_Level]级
	LoginDays = 5,//[day]天登陆
	WorldCopy = 6,//降妖除魔[World],仙域达到[world]
	WeaponLevel = 7,//装备一个武器[Level]级
	WeaponCount = 8,//装备[count]个武器
	ImmortalLevel = 9,	//金身等级
	ImmortalCount = 10,	//金身数量
	SamsaraCount = 11,	//轮回达到几次
}

public class ConditionFactory
{
    public static ConditionBase Create(string id)
    {
        // A string that does not resolve falls back to Non and returns null. A resolved name goes
        // on to the int overload.
        ConditionType type = Utils.StrToEnum<ConditionType>(id, ConditionType.Non, true);
        if (type == ConditionType.Non)
        {
            return null;
        }
		return Create((int)type);
    }

	public static ConditionBase Create(int id)
	{
		// Every number from 1 to 11 returns a new instance of its class on each call. 0 or any
		// other value falls through to null.
		if (id == (int)ConditionType.ImmortalLevel)
		{
			return new Condition_ImmortalLevel();
		}
		else if (id == (int)ConditionType.ImmortalCount)
		{
			return new Condition_ImmortalCount();
		}
		else if (id == (int)ConditionType.LoginDays)
		{
			return new Condition_LoginDays();
		}
		else if (id == (int)ConditionType.MeridianCount)
		{
			return new Condition_MeridianCount();
		}
		else if (id == (int)ConditionType.MeridianLevel)
		{
			return new Condition_MeridianLevel();
		}
		else if (id == (int)ConditionType.PlayerLevel)
		{
			return new Condition_PlayerLevel();
		}
		else if (id == (int)ConditionType.SkillLevel)
		{
			return new Condition_SkillLevel();
		}
		else if (id == (int)ConditionType.WeaponLevel)
		{
			return new Condition_WeaponLevel();
		}
		else if (id == (int)ConditionType.WeaponCount)
		{
			return new Condition_WeaponCount();
		}
		else if (id == (int)ConditionType.WorldCopy)
		{
			return new Condition_WorldCopy();
		}
		else if (id == (int)ConditionType.SamsaraCount)
		{
			return new Condition_SamsaraCount();
		}
		return null;
	}
}
