/// <summary>
/// Phase of a turn battle.
/// </summary>
public enum BattleState
{
    Invalide = 0,
    Inited,
    Start,
    Round,
    RoundEnd,
    End,
}
