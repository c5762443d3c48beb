/// <summary>
/// What one attack did to its main target.
/// </summary>
public class BattleActionAttackResult
{
    public DamageType DamageType;
    public XNumber damage;
    public bool bhit;
    public bool bcrit;
    /// <summary>
    /// The target's body (or soul) damage passed its body (soul) life with this hit.
    /// </summary>
    public bool BodyHPOver;
    public bool SoulHPOver;
    /// <summary>
    /// The target shrugged the damage off (IgnoreBodyDamage/IgnoreSoulDamage).
    /// </summary>
    public bool ignore;
}
