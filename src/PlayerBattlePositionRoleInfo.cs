/// <summary>
/// Who stands at a position of the player's battle line-up: the role's type and id.
/// </summary>
public class PlayerBattlePositionRoleInfo
{
    public int pos;
    public long id;
    public BattlePositionRoleType type;
}
