/// <summary>
/// Counts unlocked meridians and compares the count with a target parsed from the first parameter.
/// OnVerify recounts from MeridianCore on each call, and the listener triggers that recount on
/// every unlock message without reading its contents.
/// </summary>
public class Condition_MeridianCount : ConditionBase
{
    public Condition_MeridianCount()
    {
        ID = 4;
    }

    protected override void ParseParam(object[] param)
    {
        if (null == param)
        {
            return;
        }
        int meridianCount = 0;
        string t1 = param[0].ToString();
        int.TryParse(t1, out meridianCount);
        this.MaxProcess = meridianCount;
        this.Desc = string.Format("修炼{0}条经脉", meridianCount);
    }

    protected override bool OnVerify()
    {
        // Entries with IsLock set are skipped, so five meridians with two locked give a count of
        // 3.
        MeridianInfo[] arrInfo = MeridianCore.Instance.GetAllMeridianInfo();
        int count = 0;
        for (int i = 0; i < arrInfo.Length; i++)
        {
            if (arrInfo[i].IsLock)
            {
                continue;
            }
            count++;
        }
        this.CurProcess = count;
        return count >= MaxProcess;
    }

    private void m_listener(GameMessage msg)
    {
        if (this.OnVerify())
        {
            this.ListenOK();
        }
    }

    protected override void OnListen()
    {
        MessageCenter.Instance.AddListener("Meridian_Unlock", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Meridian_Unlock", m_listener);
    }
}
