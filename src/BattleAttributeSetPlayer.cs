/// <summary>
/// The player's attributes: body stats at the body level (PlayerBodyCore), soul stats at the
/// player's level; SetGrow (the race's growth) computes them.
/// </summary>
public class BattleAttributeSetPlayer : BattleAttributeSet
{
    public BattleAttributeSetPlayer()
    {
        m_bodyLevel = PlayerBodyCore.Instance.Level;
        m_soulLevel = Player.Current.Level;
        m_calc();
    }
}
