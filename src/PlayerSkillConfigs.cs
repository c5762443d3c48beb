/// <summary>
/// Loads the player skill table under the config name skills.
/// </summary>
public class PlayerSkillConfigs : Configs<PlayerSkillConfigs, PlayerSkillConfig>
{
    public override string GetConfigName()
    {
        return "skills";
    }
}
