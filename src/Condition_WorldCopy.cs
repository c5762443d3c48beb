/// <summary>
/// Checks whether a given world has been completed. ParseParam stores the world's ID as MaxProcess,
/// so progress is expressed in world IDs. OnVerify sets CurProcess to MaxProcess once the target
/// world's Process reaches its Count, or to MaxProcess - 1 while it is partway.
/// </summary>
public class Condition_WorldCopy : ConditionBase
{
    public Condition_WorldCopy()
    {
        ID = 6;
    }

    private WorldInfo m_info;

    protected override void ParseParam(object[] param)
    {
        if (null == param)
        {
            return;
        }
        string t1 = param[0].ToString();
        int id = 0;
        int.TryParse(t1, out id);

        m_info = WorldCore.Instance.GetInfo(id);
        if (null == m_info)
        {
            return;
        }
        string name = m_info.Name;
        this.MaxProcess = id;
        this.CurProcess = 0;
        this.Desc = string.Format("完成历练{0}", name);
    }

    protected override bool OnVerify()
    {
        // Without progress on the target world, CurProcess becomes the ID of the last world before
        // the first one with Process 0; e.g. worlds 1, 2, 3 with Process 5, 2, 0 give 2, short of
        // a target of 3.
        if (null != m_info && 0 < m_info.Process)
        {
            if (m_info.Process < m_info.Count)
            {
                CurProcess = MaxProcess - 1;
            }
            else
            {
                this.CurProcess = MaxProcess;
            }
        }
        else
        {
            WorldInfo[] arrInfo = WorldCore.Instance.GetAllWorldInfo();
            for (int i = 0; i < arrInfo.Length; i++)
            {
                if (0 == arrInfo[i].Process)
                {
                    break;
                }
                this.CurProcess = arrInfo[i].ID;
            }
        }
        
        return CurProcess >= MaxProcess;
    }

    private void m_listener(GameMessage msg)
    {
        if (null == msg || null == msg.Param)
        {
            return;
        }

        WorldInfo info = msg.Param[0] as WorldInfo;
        if (null == info)
        {
            return;
        }

        // MaxProcess holds the target world's ID, so only messages about that world are used.
        if (info.ID != MaxProcess)
        {
            return;
        }

        m_info = info;

        if (this.OnVerify())
        {
            this.ListenOK();
        }
    }

    protected override void OnListen()
    {
        MessageCenter.Instance.AddListener("World_Process", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("World_Process", m_listener);
    }
}
