/// <summary>
/// The player's attack: after Start, tapping a living enemy makes it the target of this round.
/// </summary>
public class UIBattleBehaviourAttack : UIBattleBehaviour
{
    public UIBattleBehaviourAttack(UIBattle root, BattleCore battle, UIBattleRole self)
        : base(root, battle, self)
    {
    }

    protected override bool OnSetTarget(UIBattleRole target)
    {
        BattleRole t = target == null ? null : target.Role;
        if (Self == null || Self.Role == null || t == null || t.IsDead || t.side == Self.Role.side)
        {
            return false;
        }
        BattleRole self = Self.Role;
        Done();
        Battle.SelectAction(self.BID, BattleActionType.Attack, t.BID);
        return true;
    }
}
