/// <summary>
/// A config store that loads itself from its Lua file.
/// </summary>
public interface IConfigs
{
    void loadConfig();
}
