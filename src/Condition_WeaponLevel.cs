/// <summary>
/// Tracks whether one weapon reaches a target level. ParseParam reads the weapon ID and level from
/// an "id|level" string or two values, both as int, caches the WeaponInfo and builds the
/// description. Level-up and unlock messages for the same ID replace the cached info and re-run
/// OnVerify, which calls ListenOK on success.
/// </summary>
public class Condition_WeaponLevel : ConditionBase
{
    public Condition_WeaponLevel()
    {
        ID = 7;
    }

    private int m_ID = 0;
    private WeaponInfo m_info;

    protected override void ParseParam(object[] param)
    {
        if (null == param || param.Length < 1)
        {
            return;
        }
        int level = 0;
        if (param.Length == 1)
        {
            string strParam = param[0].ToString();
            string[] strArray = strParam.Split('|');
            if (strArray.Length < 2)
            {
                return;
            }
            int.TryParse(strArray[0], out m_ID);
            int.TryParse(strArray[1], out level);
        }
        else if (param.Length == 2)
        {
            int.TryParse(param[0].ToString(), out m_ID);
            int.TryParse(param[1].ToString(), out level);
        }
        // An unknown ID returns before MaxProcess and Desc are set and leaves m_info null.
        m_info = WeaponCore.Instance.Get(m_ID);
        if (null == m_info)
        {
            return;
        }
        string weaponName = m_info.Name;

        this.MaxProcess = level;
        this.Desc = string.Format("法宝{0}达到{1}级", weaponName, level);
    }

    protected override bool OnVerify()
    {
        // Unlike the meridian and skill checks, IsLock is not consulted here; the cached level is
        // copied whenever info exists.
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
        WeaponInfo info = msg.Param[0] as WeaponInfo;
        if (null == info)
        {
            return;
        }
        // Weapons other than the configured one are ignored.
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
        MessageCenter.Instance.AddListener("Weapon_Level_Up", m_listener);
        MessageCenter.Instance.AddListener("Weapon_Unlock", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Weapon_Level_Up", m_listener);
        MessageCenter.Instance.RemoveListener("Weapon_Unlock", m_listener);
    }
}
