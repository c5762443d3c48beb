/*
 * Represents a stack of one goods type held in a warehouse, identified by a per-stack UID so the
 * same goods can occupy several slots. The count lives in a WarehouseItemConfig. Name, icon, price
 * and the other display values are read through the GoodsItem looked up by goods id, with empty or
 * zero fallbacks when none was found. Use runs a PreUseCheck hook, delegates to GoodsItem.Use and
 * raises OnUseEvent with the amount actually used.
 */
using System;
using UnityEngine;

public class WarehouseItem : IItem 
{
    private GoodsItem m_goods;

    public const int INVALID_UID = -1;

    public WarehouseItem(WarehouseItemConfig cfg)
    {
        warehouseItem_config = cfg;
        // Rebuilds an item from saved config; goods_id and uid are read back from it.
        if (warehouseItem_config != null)
        {
            var gid = cfg.Get<int>("goods_id");
            m_goods = GoodsManager.Instance.Get(gid);
            m_ud = warehouseItem_config.Get<int>("uid",0);
        }
    }

    public WarehouseItem(WarehouseItemConfig cfg, long id, long ud, XNumber count)
    {
        warehouseItem_config = cfg;
        m_goods = GoodsManager.Instance.Get(id);
        // Writes the ids into cfg as strings so the config can be saved and later read by the
        // first constructor.
        cfg.Set("goods_id", id.ToString());
        cfg.Set("uid", ud.ToString());
        m_ud = ud;
        Count = count;
    }

    public long ID
    {
        get
        {
            if (m_goods != null)
            {
                return m_goods.ID;
            }
            // Missing goods reports INVALID_UID (-1) as the id.
            return INVALID_UID;
        }
    }

    public string Name
    {
        get
        {
            if (m_goods != null)
            {
                return m_goods.Name;
            }
            return string.Empty;
        }
    }

    public string Icon
    {
        get
        {
            if (m_goods != null)
            {
                return m_goods.Icon;
            }
            return string.Empty;
        }
    }

    public string Desc
    {
        get
        {
            if (m_goods != null)
            {
                return m_goods.Desc;
            }
            return string.Empty;
        }
    }
    
    public int Quality
    {
        get
        {
            if (m_goods != null)
            {
                return m_goods.Quality;
            }
            return 0;
        }
    }

    /// <summary>
    /// 出售价格
    /// </summary>
    public XNumber Price
    {
        get
        {
            if (m_goods != null)
            {
                return m_goods.Price;
            }
            return 0;
        }
    }

    public GoodsItem Goods
    {
        get
        {
            return m_goods;
        }
    }

    // 唯一ID 仓库可放置多个 添加id
    private Int64 m_ud;

    public Int64 UID
    {
        get { return m_ud; }
    }

    #region incoming data
    // 物品配置文件
    private WarehouseItemConfig warehouseItem_config;

    public XNumber Count
    {
        get 
        {
            return warehouseItem_config.Get<XNumber>("count", 0);
        }
        set 
        {
            // Negative values are clamped: setting -3 stores 0.
            warehouseItem_config.Set("count", value >= 0 ? value : 0);
        }
    }
    #endregion

    public delegate void OnChangeAction(WarehouseItem g);
    public OnChangeAction OnChangeEvent;

    public delegate void OnUseAction(WarehouseItem g, XNumber cost);
    public OnUseAction OnUseEvent;

    public String ToString()
    {
        return warehouseItem_config.ToString();
    }

    protected virtual bool PreUseCheck()
    {
        return true;
    }

    protected virtual int UseCost()
    {
        return 1;
    }

    public virtual void Change()
    {
        if (OnChangeEvent != null)
        {
            OnChangeEvent(this);
        }
    }

    public XNumber Use(XNumber count, out string err)
    {
        err = null;
        if (!PreUseCheck())
        {
            // A failed PreUseCheck reports ConditinFalse and uses nothing.
            err = GoodsErrCode.Instance.ConditinFalse;
            return 0;
        }
        var num = m_goods.Use(count, out err);

        // OnUseEvent fires only when goods were actually consumed, passing the count GoodsItem.Use
        // returned; err from that call goes back to the caller.
        if (num > 0)
        {
            if (OnUseEvent != null)
            {
                OnUseEvent(this, num);
            }
            return num;
        }
        return 0;
    }
}
