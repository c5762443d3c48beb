/// <summary>
/// Display name of a DamageType.
/// </summary>
public static class DamageTypeName
{
    public static string Name(DamageType t)
    {
        return t == DamageType.Soul ? "元神" : "肉身";
    }
}
