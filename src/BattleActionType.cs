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
    BattleEnd,
    Over,
}
