/// <summary>
/// Tracks whether one immortal's level has reached a configured target. ParseParam reads the
/// immortal ID and target level, looks the immortal up and builds the description. OnVerify copies
/// the cached immortal's level into CurProcess and compares it with MaxProcess. While listening,
/// level-up and new-immortal messages for the same ID replace the cached info and re-run the check,
/// calling ListenOK once it passes.
/// </summary>
public class Condition_ImmortalLevel : ConditionBase
{
    public Condition_ImmortalLevel()
    {
        ID = 9;
    }

    private int m_ID = 0;
    private ImmortalInfo m_info;

    protected override void ParseParam(object[] param)
    {
        if (null == param || param.Length < 1)
        {
            return;
        }
        // Accepts either one "id|level" string or two separate values; any other parameter count
        // parses nothing, so the level stays 0.
        long level = 0;
        if (param.Length == 1)
        {
            string strParam = param[0].ToString();
            string[] strArray = strParam.Split('|');
            if (strArray.Length < 2)
            {
                return;
            }
            int.TryParse(strArray[0], out m_ID);
            long.TryParse(strArray[1], out level);
        }
        else if (param.Length == 2)
        {
            int.TryParse(param[0].ToString(), out m_ID);
            long.TryParse(param[1].ToString(), out level);
        }
        // MaxProcess and Desc are set only when the ID resolves; an unknown ID leaves them
        // unchanged and m_info null.
        m_info = ImmortalCore.Instance.Get(m_ID);
        if (null == m_info)
        {
            return;
        }
        string name = m_info.Name;

        this.MaxProcess = level;
        this.Desc = string.Format("与{0}仙缘达到{1}级", name, level);
    }

    protected override bool OnVerify()
    {
        if (null != m_info)
        {
            this.CurProcess = m_info.Level;
        }
        return this.CurProcess >= MaxProcess;
    }

    private void m_listener(GameMessage msg)
    {
        if (null == msg || null == msg.Param)
        {
            return;
        }
        ImmortalInfo info = msg.Param[0] as ImmortalInfo;
        if (null == info)
        {
            return;
        }
        if (info.ID != m_ID)
        {
            return;
        }
        m_info = info;
        //检查是否达标
        if (this.OnVerify())
        {
            this.ListenOK();
        }
    }

    protected override void OnListen()
    {
        MessageCenter.Instance.AddListener("Immortal_Level_Up", m_listener);
        MessageCenter.Instance.AddListener("Immortal_GetNew", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Immortal_Level_Up", m_listener);
        MessageCenter.Instance.RemoveListener("Immortal_GetNew", m_listener);
    }
}
