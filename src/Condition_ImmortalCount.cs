/*
 * Condition 10 completes once the number of unlocked immortals reaches a target read from the
 * first parameter. OnVerify recounts and stores progress. While listening, each new-immortal
 * message re-verifies the condition and calls ListenOK once it holds.
 */
using System;

public class Condition_ImmortalCount : ConditionBase
{
    public Condition_ImmortalCount () : base()
    {        
        ID = 10;
    }

    protected override void ParseParam (object[] param)
    {
        if (param == null) {
            return;
        }
        // Only the first element is read. If parsing fails, val stays 0, so the target is 0 and
        // OnVerify succeeds immediately.
        string str = param [0].ToString ();
        int val = 0;
        Int32.TryParse (str, out val);
        MaxProcess = val;

        Desc = string.Format("与{0}位仙家结缘", val);
    }

    // 验证代码应该在OnVerify中
    protected override bool OnVerify ()
    {
        // Counts entries whose IsLock is false. For example, 3 unlocked out of 5 against a target
        // of 4 sets progress to 3 and returns false.
        ImmortalInfo[] infos = ImmortalCore.Instance.GetAllImmortalInfo();
        int count = 0;
        for (int i = 0; i < infos.Length; ++i) {
            if (!infos[i].IsLock) count++;
        }
        CurProcess = count;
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
			MessageCenter.Instance.AddListener ("Immortal_GetNew",  m_listener);
    }

    protected override void OnCancelListen ()
    {
			MessageCenter.Instance.RemoveListener ("Immortal_GetNew", m_listener);
    }
}
