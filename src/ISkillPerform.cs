/// <summary>
/// The visuals of a skill: hooked to a SkillBase's start, effect update and end.
/// </summary>
public interface ISkillPerform
{
    void Start(SkillBaseInfo skill);
    void Done(SkillBaseInfo skill);
    void Update(SkillBaseInfo skill);
    void Clear();
}
