/*
 * Builds the concrete goods object for a GoodsType from a GoodsConfig and an optional parameter
 * string. Create picks the subclass. For most types it first applies a non-empty param to the
 * caller's cfg through FromString. For Equip it instead stores param under the "param" key, where
 * the GoodsEquip constructor reads it. The usable subclasses (Dan, Goods, Formula, Gift) override
 * OnUse and OnUseBatch: each passes EffectValue to the item's effect agent with SetParam, runs it
 * with Do, and treats a non-empty returned string as an error. GoodsGift also collects the rewards
 * the agent leaves in Params, and GoodsEquip builds an EquipInfo that Instante later turns into an
 * equipment entry.
 */
using System;
using System.Collections.Generic;

public class GoodsTypeFactory
{
    /// <summary>
    /// Checks the type in a fixed order, and param is applied to the caller's cfg object itself,
    /// not to a copy made here. Any type that matches no branch falls through to a plain GoodsItem.
    /// </summary>
    public static GoodsItem Create(GoodsType type, GoodsConfig cfg, string param = null)
    {
        if( type == GoodsType.RMB )
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsRMB(cfg);
        }
        else if(type == GoodsType.Gold)
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsGold(cfg);
        }
        else if(type == GoodsType.Dao)
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsDao(cfg);
        }
        else if( type == GoodsType.Immortal )
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsImmortal(cfg);
        }
        else if(type == GoodsType.Dan)
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsDan(cfg);
        }
        else if(type == GoodsType.Mat)
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsMat(cfg);
        }
        else if( type == GoodsType.Goods )
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsGoods(cfg);
        }
        else if(type == GoodsType.Formula || type == GoodsType.Formula_Dan )
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsFormula(cfg);
        }
        else if(type == GoodsType.Gift )
        {
            if (!string.IsNullOrEmpty(param))
                cfg.FromString(param);
            return new GoodsGift(cfg);
        }
        else if( type == GoodsType.Equip )
        {
            // Equip skips FromString and keeps the raw string under "param", so GoodsEquip can
            // pass it to EquipManager.CreateEquip.
            if (!string.IsNullOrEmpty(param))
                cfg.Set<string>("param", param);
            return new GoodsEquip(cfg);
        }

        if (!string.IsNullOrEmpty(param))
            cfg.FromString(param);
        return new GoodsItem(cfg);
    }
}

//////////////////////////////////////////////////////////////
public class GoodsRMB : GoodsItem
{
    public GoodsRMB(GoodsConfig cfg) : base(cfg)
    {
    }
}

public class GoodsGold : GoodsItem
{
    public GoodsGold(GoodsConfig cfg) : base(cfg)
    {
    }
}

public class GoodsDao : GoodsItem
{
    public GoodsDao(GoodsConfig cfg) : base(cfg)
    {
    }
}

public class GoodsImmortal : GoodsItem
{
    public GoodsImmortal(GoodsConfig cfg) : base(cfg)
    {
    }
}

public class GoodsDan : GoodsItem
{
    public GoodsDan(GoodsConfig cfg) : base(cfg)
    {
    }

    /// <summary>
    /// Passes only EffectValue to the agent. There is no empty-value check here, unlike GoodsGoods,
    /// so an empty EffectValue still reaches Do.
    /// </summary>
    protected override string OnUse()
    {
        if (m_effAgent == null)
            return GoodsErrCode.Instance.NotUse;

        m_effAgent.SetParam(new object[] { EffectValue });
        return m_effAgent.Do();
    }

    /// <summary>
    /// Sets the agent parameters once, then calls Do up to count times and stops at the first
    /// non-empty error. Returns how many calls succeeded: with count 5 and a failure on the third
    /// call, the result is 2 and err holds that error; with count 0 it returns 0 and err stays
    /// null.
    /// </summary>
    protected override XNumber OnUseBatch( XNumber count, out string err)
    {
        if (m_effAgent == null)
        {
            err = GoodsErrCode.Instance.NotUse;
            return 0;
        }

        err = null;

        m_effAgent.SetParam(new object[] { EffectValue });
        XNumber c = 0;
        while (c < count)
        {
            err = m_effAgent.Do();
            if( !string.IsNullOrEmpty( err ) )
            {
                break;
            }

            c += (XNumber)1;
        }

        return c;
    }
    
}

public class GoodsMat : GoodsItem
{
    public GoodsMat(GoodsConfig cfg) : base(cfg)
    {
    }
}

public class GoodsGoods : GoodsItem
{
    public GoodsGoods(GoodsConfig cfg) : base(cfg)
    {
    }

    protected override string OnUse()
    {
        if (m_effAgent == null)
            return GoodsErrCode.Instance.NotUse;

        // An empty EffectValue is rejected before the agent runs.
        if (string.IsNullOrEmpty(EffectValue))
            return GoodsErrCode.Instance.NotUse;

        m_effAgent.SetParam(new object[] { EffectValue });
        return m_effAgent.Do();
    }

    protected override XNumber OnUseBatch(XNumber count, out string err)
    {
        if (m_effAgent == null)
        {
            err = GoodsErrCode.Instance.NotUse;
            return 0;
        }

        err = null;

        m_effAgent.SetParam(new object[] { EffectValue });
        XNumber c = 0;
        while (c < count)
        {
            err = m_effAgent.Do();
            if (!string.IsNullOrEmpty(err))
            {
                break;
            }

            c += (XNumber)1;
        }

        return c;
    }
}

public class GoodsFormula : GoodsItem
{
    public GoodsFormula(GoodsConfig cfg) : base(cfg)
    {
    }

    protected override string OnUse()
    {
        if (m_effAgent == null)
            return GoodsErrCode.Instance.NotUse;

        if (string.IsNullOrEmpty(EffectValue))
            return GoodsErrCode.Instance.NotUse;

        // The agent receives the item itself as its first parameter, ahead of EffectValue.
        m_effAgent.SetParam(new object[] { this , EffectValue });
        return m_effAgent.Do();
    }

    /// <summary>
    /// Same loop as GoodsDan, but without the EffectValue check that OnUse does, so batch use runs
    /// even when EffectValue is empty.
    /// </summary>
    protected override XNumber OnUseBatch(XNumber count, out string err)
    {
        if (m_effAgent == null)
        {
            err = GoodsErrCode.Instance.NotUse;
            return 0;
        }

        err = null;

        m_effAgent.SetParam(new object[] { this, EffectValue });
        XNumber c = 0;
        while (c < count)
        {
            err = m_effAgent.Do();
            if (!string.IsNullOrEmpty(err))
            {
                break;
            }

            c += (XNumber)1;
        }

        return c;
    }
}

public class GoodsGift : GoodsItem
{
    /// <summary>
    /// Rewards from the latest OnUse or OnUseBatch call only, because each call clears the list
    /// first.
    /// </summary>
    List<RewardItem> m_reward = new List<RewardItem>();

    public GoodsGift(GoodsConfig cfg) : base(cfg)
    {
    }

    /// <summary>
    /// Returns a new array, so callers cannot change the internal list.
    /// </summary>
    public RewardItem[] Rewards { get { return m_reward.ToArray(); } }

    protected override string OnUse()
    {
        // Cleared before the checks, so a failed use leaves no stale rewards from an earlier call.
        m_reward.Clear();

        if (m_effAgent == null)
            return GoodsErrCode.Instance.NotUse;

        if (string.IsNullOrEmpty(EffectValue))
            return GoodsErrCode.Instance.NotUse;

        m_effAgent.SetParam(new object[] { this, EffectValue });
        string ret = m_effAgent.Do();
        // After Do, the agent's Params is read back, and rewards are taken only if it holds a
        // RewardItem array.
        RewardItem[] rwd = m_effAgent.Params as RewardItem[];
        if (rwd != null)
        {
            m_reward.AddRange(rwd);
        }

        return ret;
    }

    protected override XNumber OnUseBatch(XNumber count, out string err)
    {
        m_reward.Clear();

        if (m_effAgent == null)
        {
            err = GoodsErrCode.Instance.NotUse;
            return 0;
        }

        err = null;

        m_effAgent.SetParam(new object[] { this, EffectValue });
        XNumber c = 0;
        while (c < count)
        {
            err = m_effAgent.Do();
            if (!string.IsNullOrEmpty(err))
            {
                break;
            }

            // Rewards from each successful call are appended, so a batch of 3 calls that each
            // yield 2 items ends with 6 entries; the failing call adds none.
            RewardItem[] rwd = m_effAgent.Params as RewardItem[];
            if (rwd != null)
            {
                m_reward.AddRange(rwd);
            }

            c += (XNumber)1;
        }

        return c;
    }
}

public class GoodsEquip : GoodsItem
{
    /// <summary>
    /// Built from the "param" string; it stays null when no param was given or CreateEquip returned
    /// null.
    /// </summary>
    EquipInfo m_info;

    public GoodsEquip(GoodsConfig cfg) : base(cfg)
    {
        // Copies cfg into a fresh GoodsConfig and uses that as this item's config, instead of the
        // object passed in.
        GoodsConfig clone = new GoodsConfig();
        cfg.CloneTo(clone);
        this.goods_config = clone;

        string param = cfg.Get<string>("param");
        if (!string.IsNullOrEmpty(param))
        {
            m_info = EquipManager.Instance.CreateEquip(param);
        }

        // When equipment was built, its name, description, icon and quality replace the item's own
        // values.
        if (m_info != null)
        {
            //name
            this.Name = m_info.Name;
            //desc
            this.Desc = m_info.Desc;
            //icon
            this.Icon = m_info.Icon;

            //quality
            this.Quality = m_info.Quality;
        }

        // Flags the item for the Instante step.
        this.BNeedInstante = true;
    }

    public EquipInfo Info { get { return m_info; } }

    /// <summary>
    /// Adds a new equipment entry through EquipManager, using the type, quality, level, class and
    /// make rate of m_info, with 0 and true as the last two arguments. Returns false when m_info is
    /// null or AddEquip returns null.
    /// </summary>
    public override bool Instante()
    {
        if (m_info == null)
        {
            return false;
        }

        EquipInfo e = EquipManager.Instance.AddEquip(m_info.Type, (GoodsQuality)m_info.Quality, m_info.Level, m_info.Class, m_info.MakeRate, 0, true);
        return e != null;
    }
}
