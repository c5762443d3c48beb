/*
 * Condition 11 completes once the player's SamsaraCount reaches a target read from the first
 * parameter. While listening, each Samsara message re-verifies the condition and calls ListenOK
 * when it holds.
 */
using System;


public class Condition_SamsaraCount : ConditionBase
{
    public Condition_SamsaraCount () : base()
    {        
        ID = 11;
    }

    protected override void ParseParam (object[] param)
    {
        if (param == null) {
            return;
        }
        // Only the first element is used. A value that fails to parse leaves the target at 0,
        // which is met at once.
        string str = param [0].ToString ();
        int val = 0;
        Int32.TryParse (str, out val);
        MaxProcess = val;

        Desc = string.Format("轮回{0}世", val);
    }

    // 验证代码应该在OnVerify中
    protected override bool OnVerify ()
    {
        CurProcess = Player.Current.SamsaraCount;
        return CurProcess >= MaxProcess;
    }

    private void m_listener(GameMessage msg){
        if (OnVerify ()) {
            ListenOK ();
        }
    }
    // 如果验证代码不成立，应该在监听OnListen中
    protected override void OnListen ()
    {
			MessageCenter.Instance.AddListener ("Samsara", m_listener);
    }

    protected override void OnCancelListen ()
    {
			MessageCenter.Instance.RemoveListener ("Samsara", m_listener);
    }
}
