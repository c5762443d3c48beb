/// <summary>
/// Kind of battle action.
/// </summary>
public enum BattleActionType
{
    Attack = 0,
    CallImmortal,
    Position,
    Leave,
    Callback,
    Over,
    // the marker BattleCore ends a battle's last round with; UIBattle plays it as Over (closes)
    BattleEnd = Over,
}
