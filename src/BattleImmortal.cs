/// <summary>
/// Battle role backed by an ImmortalAgent. It chooses the default attack each turn and leaves the
/// start check to the agent, failing with BattleStartCheckRoleValueInvalidate when there is none.
/// </summary>
public class BattleImmortal : BattleRole {
    private ImmortalAgent m_agent;
    public BattleImmortal(ImmortalAgent  imm , long blevel , BattleAttributeSet attrs):base(imm , blevel , attrs)
    {
        m_agent = imm;
    }

    protected override void OnTurnAction()
    {
        SelectDefAction();
    }

    protected override int OnBattleStart()
    {
        if(m_agent == null)
        {
            return BattleStartCheckRoleValueInvalidate;
        }
        return m_agent.OnBattelStart();
    }
}
