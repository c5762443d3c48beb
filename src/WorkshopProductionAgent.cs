/*
 * Tracks one production slot in a workshop building: the formula it runs, how many people work it
 * and how much it produces. Init reads the slot config and resolves the formula ID against the
 * workshop, DuanZao and LianJin formula tables in that order. AddPeople and SubPeople change
 * staffing in whole multiples of NeedPeople. Each change goes ahead only after the callback passed
 * to Init approves it; the new count is then written to cur_people in the config and
 * NowProductionCount is recomputed.
 */
using System;

public class WorkshopProductionAgent
{
    protected WorkshopProductionItemConfig m_config;
    /// <summary>
    /// Receives the change in people, positive to add and negative to return, and answers whether
    /// it is allowed; on false the agent changes nothing.
    /// </summary>
    public delegate bool CheckPeopleHandle(long c);
    private CheckPeopleHandle m_onSetPeople;
    public WorkshopProductionAgent()
    {

    }

    public long FormulaID
    {
        get;
        protected set;
    }
    public int BuildingID
    {
        get;
        protected set;
    }
    public ProductGoodsFormula Formula
    {
        get;
        protected set;
    }
    public int Index
    {
        get;
        protected set;
    }
    public int NeedPeople
    {
        get;
        protected set;
    }
    public int CurPeople
    {
        get;
        protected set;
    }
    public int UnlockLevel
    {
        get;
        protected set;
    }
    public int BaseProductionCount
    {
        get;
        protected set;
    }
    public int NowProductionCount
    {
        get;
        protected set;
    }
    public bool isWorking
    {
        get;
        protected set;
    }
    public bool isNoCost
    {
        get;
        protected set;
    }

    public bool Init(int sceneBuildingID, WorkshopProductionItemConfig cfg, CheckPeopleHandle setPeople)
    {
        if (cfg == null) return false;

        m_config = cfg;
        m_onSetPeople = setPeople;
        BuildingID = sceneBuildingID;
        FormulaID = cfg.ID;
        WorkshopFormulaConfig formulaC;
        // Tables are tried in order and the first match wins. IDs of zero or less skip the lookup,
        // and Init then returns false.
        if (FormulaID > 0)
        {
            formulaC = Configs<WorkshopFormulaConfigs, WorkshopFormulaConfig>.Instance.Get(FormulaID);
            if (formulaC != null)
            {
                Formula = new WorkshopFormula(formulaC);
            }

            if (Formula == null)
            {
                DuanZaoFormulaConfig duanzaoConfig = Configs<DuanZaoFormulaConfigs, DuanZaoFormulaConfig>.Instance.Get(FormulaID);
                if (duanzaoConfig != null)
                {
                    DuanZaoFormula duanZaoFormula = new DuanZaoFormula(DuanZaoCore.Instance, duanzaoConfig);
                    Formula = duanZaoFormula;
                }
            }

            if(Formula == null)
            {
                LianJinFormulaConfig ljCfg = Configs<LianJinFormulaConfigs, LianJinFormulaConfig>.Instance.Get(FormulaID);
                if (ljCfg != null)
                {
                    LianJinFormula lianJinFormula = new LianJinFormula(0, ljCfg);
                    Formula = lianJinFormula;
                }
            }
        }

        Index = m_config.Get<int>("index");
        // people, unlock and product default to 1 when absent; work_state defaults to 0.
        NeedPeople = m_config.Get<int>("people", 1);
        CurPeople = m_config.Get<int>("cur_people");
        UnlockLevel = m_config.Get<int>("unlock", 1);
        BaseProductionCount = m_config.Get<int>("product", 1);
        isWorking = m_config.Get<int>("work_state", 0) == 1;//默认是没在上班的状态

        // Integer division counts only full crews: product 2, people 3 and cur_people 7 give 2 × 2
        // = 4.
        NowProductionCount = BaseProductionCount * (CurPeople / NeedPeople);

        // The slot fields are filled even when no formula is found and false is returned.
        if(Formula == null)
        {
            return false;
        }

        return true;

    }

    //增加人手
    public bool AddPeople(int xcount)
    {
        // Staffing changes only while working, after Init, and for a positive xcount.
        if (!isWorking) return false;

        if (m_config == null) return false;

        if (xcount <= 0) return false;

        int add = NeedPeople * xcount;

        // Example: NeedPeople 3 and xcount 2 ask the callback for +6, and state changes only if it
        // agrees.
        if (m_onSetPeople == null || !m_onSetPeople(add))
        {
            return false;
        }

        int nextCount = CurPeople;
        nextCount += add;

        if (nextCount < 0)
        {
            nextCount = 0;
        }

        CurPeople = nextCount;

        m_config.Set<int>("cur_people", nextCount);

        NowProductionCount = BaseProductionCount * (CurPeople / NeedPeople);

        return true;
    }

    //人手减少，返回人员上缴
    public bool SubPeople(int xcount)
    {
        if (!isWorking) return false;

        if (m_config == null) return false;

        if (xcount <= 0) return false;

        int add = NeedPeople * xcount;

        int nextCount = CurPeople;

        // Checked before the callback, so the callback is never asked to take back more people
        // than the slot holds: 7 held with 2 crews of 3 gives -6 and leaves 1.
        if (nextCount < add) return false;

        add *= -1;

        if (m_onSetPeople == null || !m_onSetPeople(add))
        {
            return false;
        }

        nextCount += add;

        if (nextCount < 0)
        {
            return false;
        }

        CurPeople = nextCount;

        m_config.Set<int>("cur_people", nextCount);

        NowProductionCount = BaseProductionCount * (CurPeople / NeedPeople);

        return true;
    }

    /// <summary>
    /// Held in memory only; unlike work_state, it is not written to the config.
    /// </summary>
    public void setNoCost(bool bno)
    {
        isNoCost = bno;
    }

    public void setWorking(bool bwork)
    {

        isWorking = bwork;
        // Needs Init to have stored a config first.
        m_config.Set<int>("work_state", bwork ? 1 : 0);

    }
}
