/// <summary>
/// What a fighter brings into a tap fight (FightAgent copies it).
/// </summary>
public class FightRoleData
{
    public IModeView modeView;
    public int uid;
    public string name;
    public long level;
    public XNumber dao;
    public XNumber hp;
    public XNumber at;
    public XNumber def;
    public XNumber dps;
    public XNumber crit_rate;
    public XNumber crit_damage;
    public PlayerSkillInfo[] skills;
}
