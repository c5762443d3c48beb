/// <summary>
/// Holds used gift codes under the config name cdkey. ExistCDKey returns false for a null or empty
/// code or when no entry with ID 1 exists, and otherwise asks that entry.
/// </summary>
public class CDKeyConfigs : Configs<CDKeyConfigs, GiftCodeUsedConfig>
{
    public CDKeyConfigs()
    {

    }
    public override string GetConfigName()
    {
        return "cdkey";
    }

    public bool ExistCDKey(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return false;
        }
        
        GiftCodeUsedConfig used = this.Get(1);
        if (used != null)
        {
            return used.Exist(code);
        }
        
        return false;
    }    
}
