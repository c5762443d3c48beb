/// <summary>
/// Tracks whether one meridian reaches a target level. ParseParam takes the meridian ID and level,
/// either as one "id|level" string or as two values, caches the MeridianInfo and writes the
/// description. OnVerify reads the cached meridian's level, and the listener swaps in fresh info
/// from level-up or unlock messages for the same ID before checking again.
/// </summary>
public class Condition_MeridianLevel : ConditionBase
{
    public Condition_MeridianLevel()
    {
        ID = 3;
    }

    private int m_skillID = 0;
    private MeridianInfo m_skill;

    protected override void ParseParam(object[] param)
    {
        if (null == param || param.Length < 1)
        {
            return;
        }
        long level = 0;
        if (param.Length == 1)
        {
            string strParam = param[0].ToString();
            string[] strArray = strParam.Split('|');
            if (strArray.Length < 2)
            {
                return;
            }
            int.TryParse(strArray[0], out m_skillID);
            long.TryParse(strArray[1], out level);
        }
        else if (param.Length == 2)
        {
            int.TryParse(param[0].ToString(), out m_skillID);
            long.TryParse(param[1].ToString(), out level);
        }
        // If the ID is unknown, MaxProcess and Desc keep their previous values and m_skill stays
        // null, so OnVerify does not update CurProcess until a matching message arrives.
        m_skill = MeridianCore.Instance.Get(m_skillID);
        if (null == m_skill)
        {
            return;
        }
        string skillName = m_skill.Name;

        this.MaxProcess = level;
        this.Desc = string.Format("经脉{0}达到{1}级", skillName, level);
    }

    protected override bool OnVerify()
    {
        // A locked meridian leaves CurProcess at its last value rather than reporting its level.
        if (null != m_skill && !m_skill.IsLock)
        {
            this.CurProcess = m_skill.Level;
        }
        return this.CurProcess >= MaxProcess;
    }

    private void m_listener(GameMessage msg)
    {
        if (null == msg || null == msg.Param)
        {
            return;
        }
        MeridianInfo info = msg.Param[0] as MeridianInfo;
        if (null == info)
        {
            return;
        }
        // Messages about other meridians are dropped so they cannot overwrite the cached info.
        if (info.ID != m_skillID)
        {
            return;
        }
        m_skill = info;
        //检查是否达标
        if (this.OnVerify())
        {
            this.ListenOK();
        }
    }

    protected override void OnListen()
    {
        MessageCenter.Instance.AddListener("Meridian_Level_Up", m_listener);
        MessageCenter.Instance.AddListener("Meridian_Unlock", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Meridian_Level_Up", m_listener);
        MessageCenter.Instance.RemoveListener("Meridian_Unlock", m_listener);
    }
}
