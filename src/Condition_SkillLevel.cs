/// <summary>
/// Tracks whether one player skill reaches a target level. ParseParam reads the skill ID and level
/// from an "id|level" string or two values, caches the PlayerSkillInfo from PlayerSkillCore and
/// builds the description. Only Skill_Level_Up messages are heard; a matching one replaces the
/// cached skill and re-runs OnVerify, calling ListenOK when it passes.
/// </summary>
public class Condition_SkillLevel : ConditionBase
{
    public Condition_SkillLevel()
    {
        ID = 2;
    }

    private int m_skillID = 0;
    private PlayerSkillInfo m_skill;

    protected override void ParseParam(object[] param)
    {
        if (null == param || param.Length < 1)
        {
            return;
        }
        // Parameter counts other than one or two parse nothing, leaving the level at 0; a single
        // string without a '|' returns early.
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
        m_skill = PlayerSkillCore.Instance.GetSkill(m_skillID);
        if (null == m_skill)
        {
            return;
        }
        string skillName = m_skill.Name;

        this.MaxProcess = level;
        this.Desc = string.Format("心法{0}达到{1}级", skillName, level);
    }

    protected override bool OnVerify()
    {
        // While the skill is locked or unresolved, CurProcess keeps its previous value.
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
        PlayerSkillInfo info = msg.Param[0] as PlayerSkillInfo;
        if (null == info)
        {
            return;
        }
        // Only the configured skill ID is accepted.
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
        MessageCenter.Instance.AddListener("Skill_Level_Up", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Skill_Level_Up", m_listener);
    }
}
