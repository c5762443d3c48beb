/// <summary>
/// Counts unlocked weapons and compares that count with a target taken from the first parameter.
/// Each Weapon_Unlock message triggers a full recount through OnVerify; the message contents are
/// not read.
/// </summary>
public class Condition_WeaponCount : ConditionBase
{
    public Condition_WeaponCount()
    {
        ID = 8;
    }

    protected override void ParseParam(object[] param)
    {
        if (null == param)
        {
            return;
        }
        string t1 = param[0].ToString();
        int count = 0;
        int.TryParse(t1, out count);
        this.MaxProcess = count;
        this.Desc = string.Format("获得{0}个法宝", count);
    }

    protected override bool OnVerify()
    {
        WeaponInfo[] arrInfo = WeaponCore.Instance.GetAllWeaponInfo();
        int count = 0;
        // Locked entries are skipped: with four weapons of which one is locked, CurProcess becomes
        // 3 and a target of 3 passes.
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
        MessageCenter.Instance.AddListener("Weapon_Unlock", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Weapon_Unlock", m_listener);
    }
}
