/// <summary>
/// A change of position: Source went from FromPos to ToPos, ExchageRole (null for an empty
/// place) from ToPos to FromPos.
/// </summary>
public class BattleActionPositionResult
{
    public BattleRole Source;
    public BattleRole ExchageRole;
    public int FromPos;
    public int ToPos;
}
