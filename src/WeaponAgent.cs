/*
 * Builds a weapon from its WeaponConfig and keeps its level, lock state and effect values in step
 * with that config. The constructor reads the fields and resolves up to four effects, plus a
 * second set of growth effects. It then calls m_calcInfo, which derives GradeCost and each effect
 * value from Level. Unlock and LevelUp change the state, write it back into the config and call
 * m_calcInfo again. GetLevelCanUpByCost only predicts how far a cost would go and changes nothing.
 */
using UnityEngine;

public class WeaponAgent:WeaponInfo
{
    WeaponConfig m_config;

    EffectAgent[] m_effAgent;

    int m_baseGradeCost = 100;

    float m_baseValueFactor = 1f;

    /// <summary>
    /// Base effect values indexed by config slot, effect_id_1 to effect_id_4; slots without an
    /// effect stay 0.
    /// </summary>
    double[] m_baseEffectValue = new double[4];

    public WeaponAgent(WeaponConfig cfg)
    {
        m_config = cfg;

        ID = m_config.Get<int>("id");
        Name = m_config.Get<string>("name");
        Ani = m_config.Get<string>("ani");
        int init_state = m_config.Get<int>("state");
        Level = m_config.Get<int>("level");
        MaxLevel = m_config.Get<int>("max_level");

        // Level is at least 1, so the Level-1 terms in m_calcInfo never go negative.
        if (Level < 1) Level = 1;

        int gradeGoods = m_config.Get<int>("grade_goods");

        GradeGoods = GoodsManager.Instance.Get(gradeGoods);

        m_baseGradeCost = m_config.Get<int>("grade_cost");

        // Config state 0 means locked; any other value means unlocked.
        IsLock = (init_state == 0);

        if(IsLock)
        {
            string condition = m_config.Get<string>("condition");
            string param = m_config.Get<string>("condition_param");
            LockCondition = ConditionFactory.Create(condition);
            // Verify runs only on locked weapons; unlocked ones keep a null LockCondition. An
            // unknown condition leaves it null too, and Unlock refuses.
            if (LockCondition != null)
                LockCondition.Verify(param);
        }

        System.Collections.Generic.List<EffectAgent> lst = new System.Collections.Generic.List<EffectAgent>();
        System.Collections.Generic.List<EffectAgent> lstGrow = new System.Collections.Generic.List<EffectAgent>();

        for (int i = 0; i < 4; ++i)
        {
            string effectID = m_config.Get<string>(string.Format("effect_id_{0}", i + 1));
            EFFECTIDS eid = Utils.StrToEnum<EFFECTIDS>(effectID, EFFECTIDS.NON, true);
            double v = m_config.Get<double>(string.Format("effect_value_{0}", i + 1));

            if (eid == EFFECTIDS.NON)
            {
                continue;
            }


            EffectAgent eff = EffectManager.GetAgent(eid);

            if (eff == null)
            {
                continue;
            }

            m_baseEffectValue[i] = v;

            lst.Add(eff);

            // The growth copy carries a tenth of the base value: a base of 50 gives 5.
            EffectAgent effGrow = EffectManager.GetAgent(eid);
            effGrow.SetValue(v * 0.1);
            lstGrow.Add(effGrow);


        }

        m_effAgent = lst.ToArray();
        Effects = m_effAgent;
        EffectsGrow = lstGrow.ToArray();

        var gc = Player.Current.GameConst;
        if (gc != null)
        {
            // Falls back to 1 when the constant is missing, and a factor of 1 leaves the first
            // effect flat across levels.
            m_baseValueFactor = gc.Get("weapon_value_base", 1f);
        }
        
        m_calcInfo();

    }

    /// <summary>
    /// The same object, seen through its WeaponInfo properties.
    /// </summary>
    public WeaponInfo Info
    {
        get
        {
            return this;
        }
    }

    /// <summary>
    /// Returns how many levels the cost can buy from the current level and sets truthCost to the
    /// price of those levels. Locked weapons and costs below GradeCost give 0, with truthCost 0.
    /// </summary>
    public int GetLevelCanUpByCost(XNumber cost,out XNumber truthCost)
    {
        truthCost = 0;
        
        if (IsLock) return 0;

        if (cost < GradeCost)
        {
            return 0;
        }

        truthCost = GradeCost;

        int costSum = GradeCost;

        // Fractions of the offered cost are dropped. The walk stops at the first level the cost
        // does not cover, or at MaxLevel.
        int iCost = (int)cost;

        // Example: base 100, Level 1, cost 250. GradeCost is 100. Level 2 adds 110, making 210,
        // and truthCost becomes 210. Level 3 adds 120, making 330 > 250, so the result is 2.
        for (int i = Level + 1; i < MaxLevel; ++i)
        {
            int c = (int)(m_baseGradeCost * (0.9 + 0.1 * i));
            costSum += c;
            if (costSum > iCost)
            {
                return i - Level;
            }
            truthCost = costSum;
        }

        return MaxLevel - Level;
    }

    private void m_calcInfo()
    {
        // Cost grows by 10% of base per level: base 100 gives 100 at level 1 and 120 at level 3.
        GradeCost = (int)(m_baseGradeCost * (0.9 + 0.1 * Level));

        for (int i = 0; i < m_effAgent.Length; ++i)
        {
            EffectAgent eff = m_effAgent[i];

            if (eff != null)
            {
                double p = 0;

                if (i == 0)		//01装备强化
                {
                    // The first slot compounds: base 10 with factor 1.1 at level 3 gives 10 × 1.21
                    // = 12.1.
                    p = m_baseEffectValue[i] * System.Math.Pow(m_baseValueFactor, Level-1);
                }
                else
                {
                    // Other slots grow linearly by 10% of base per level, so level 3 gives 1.2 ×
                    // base.
                    p = m_baseEffectValue[i] * (1 + 0.1 * (Level - 1));
                }

                eff.SetValue(p);

                // Only unlocked weapons apply their effects; UnDo then Do reapplies each effect
                // with its new value.
                if (!IsLock)
                {
                    eff.UnDo();
                    eff.Do();
                }
            }
        }
    }
    //////////////////////////////////////
    public bool Unlock()
    {
        // Only a locked weapon whose condition exists and is met can unlock. It starts at level 1,
        // and the new state and level are written to the config.
        if (!IsLock) return false;

        if (LockCondition == null || !LockCondition.Value)
        {
            return false;
        }

        IsLock = false;
        Level = 1;
        m_config.Set<int>("state", 1);
        m_config.Set<int>("level", 1);

        m_calcInfo();

        return true;

    }
    //////////////////////////////////////
    public void LevelUp(int add = 1)
    {
        if (IsLock) return;

        if (add < 1) return;

        // Levels clamp to MaxLevel: Level 8 with MaxLevel 10 and add 5 ends at 10.
        if (Level >= MaxLevel)
        {
            return;
        }

        int newLevel = Level + add;

        if (newLevel >= MaxLevel)
        {
            newLevel = MaxLevel;
        }

        Level = newLevel;

        m_config.Set<int>("level", Level);

        m_calcInfo();
    }
}
