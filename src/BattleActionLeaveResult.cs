/// <summary>
/// Why a fighter left the battle: the code its start check gave (BattleRole.BattleStartCheck*).
/// </summary>
public class BattleActionLeaveResult
{
    public int Type;
}
