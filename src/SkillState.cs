/// <summary>
/// State of a player skill; the skills table names it.
/// </summary>
public enum SkillState
{
    Lock = 0,
    Idle = 1,
    Active = 2,
    CD = 3,
}
