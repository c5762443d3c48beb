/// <summary>
/// Holds the state of one level and its current round, readable by all and set only through
/// protected setters by the controller subclass. m_flag packs three exclusive states, 0 running, 1
/// finished and 2 failed, read through IsFinished and IsFaild. MaxProcess is 10 until a subclass
/// sets it.
/// </summary>
public class LevelInfo
{
    private long m_level;
    private XNumber m_baseExp;
    private XNumber m_curExp;
    private int m_process;
    private int m_processType;
    private string m_name;
    private float m_time;
    private float m_usedTime;
    private XNumber m_daoReward;
    /// <summary>
    /// Each flag setter only moves between 0 and its own value: setting IsFaild while finished, or
    /// IsFinished while failed, is ignored, as is clearing a flag that is not set.
    /// </summary>
    private int m_flag;
    private int m_maxProcess = 10;
    private bool m_bBoss;

    public LevelInfo()
    {
    }

    public long Level
    {
        get
        {
            return m_level;
        }
        protected set
        {
            m_level = value;
        }
    }
    public XNumber Exp
    {
        get
        {
            return m_baseExp;
        }
        protected set
        {
            m_baseExp = value;
        }
    }
    public XNumber CurExp
    {
        get
        {
            return m_curExp;
        }
        protected set
        {
            m_curExp = value;
        }
    }
    public XNumber Dao
    {
        get
        {
            return m_daoReward;
        }
        protected set
        {
            m_daoReward = value;
        }
    }
    public int MaxProcess
    {
        get
        {
            return m_maxProcess;
        }
        protected set
        {
            m_maxProcess = value;
        }
    }
    public int CurProcess
    {
        get
        {
            return m_process;
        }
        protected set
        {
            m_process = value;
        }
    }
    public string Name
    {
        get
        {
            return m_name;
        }
        protected set
        {
            m_name = value;
        }
    }
    public int Phase
    {
        get
        {
            return m_processType;
        }
        protected set
        {
            m_processType = value;
        }
    }
    public float LimitTime
    {
        get
        {
            return m_time;
        }
        protected set
        {
            m_time = value;
        }
    }
    public float UsedTime
    {
        get
        {
            return m_usedTime;
        }
        protected set
        {
            m_usedTime = value;
        }
    }

    public bool IsFaild 
    {
        get
        {
            return this.m_flag == 2;
        }
        protected set
        {
            if (value && m_flag == 0)
            {
                m_flag = 2;
            }
            else if (!value && m_flag == 2)
            {
                m_flag = 0;
            }
        }
    }
    protected bool IsFinished 
    {
        get
        {
            return this.m_flag == 1;
        }
        set
        {
            if (value && m_flag == 0)
            {
                m_flag = 1;
            }
            else if (!value && m_flag == 1)
            {
                m_flag = 0;
            }
        }
    }
    public bool IsBoss
    {
        get
        {
            return this.m_bBoss;
        }
        protected set
        {
            m_bBoss = value;
        }
    }

    /// <summary>
    /// True only for boss rounds carrying at least one scheduled thunder.
    /// </summary>
    public bool IsTianJie
    {
        get
        {
            return IsBoss && Thunders != null && Thunders.Length > 0;
        }
    }

    public ThunderInfo[] Thunders { get; protected set; }
}

/// <summary>
/// Settlement for a beaten level: dao is the level's Dao, immortal and gold are counts, and phase
/// holds five entries indexed by phase minus one.
/// </summary>
public class LevelReward//每关结算奖励
{
    public XNumber dao;
    public long immortal;
    public long gold;
    public long[] phase;
}
