/*
 * Player-owned warehouse that also saves and loads itself as the "Warehouse" archive. OnAddGoods
 * routes incoming goods by type. Dao, gold, immortal points, workers and body experience go to the
 * player or their managers rather than to the base warehouse. Equipment is instantiated one unit
 * at a time, and other goods fall back to the base. Every add, use and delete broadcasts a
 * Player_GoodsCount or Player_UseGoods message with the goods and the amount. m_saveVersion tracks
 * the config version last handed out so unchanged data is not returned again.
 */
using System;

/// <summary>
/// 用于玩家仓库
/// </summary>
public class PlayerWarehouse : EntityWarehouse<Player>, IArchive
{
    public PlayerWarehouse() {
        // Registers the two message names sent by the overrides below.
        MessageCenter.Instance.RegisterMessage("Player_GoodsCount");
        MessageCenter.Instance.RegisterMessage("Player_UseGoods");
    }

    private bool m_inited = false;
    private int m_saveVersion = 0;

    /// <summary>
    /// 获取存盘文件名
    /// </summary>
    public string getSaveFileName()
    {
        return "Warehouse";
    }

    /// <summary>
    /// 获取存盘数据字符串
    /// </summary>
    public string getSaveString()
    {
        //移除空物品
        var arr = m_config.GetAll();
        // Entries with a count of zero or less are deleted before serializing, so they never reach
        // the save string.
        for (int i=0; i<arr.Length;++i)
        {
            int count = arr[i].Get<int>("count");
            if (count <= 0)
            {
                m_config.Del(arr[i].Get<int>("uid"));
            }
        }

        return m_config.ToString(0, null);
    }

    /// <summary>
    /// 加载存盘数据字符串
    /// </summary>
    public bool loadSaveString(string data)
    {
        // Clears current contents first; a null or empty string loads as an empty config.
        Clear();
        WarehouseConfig cfg = new WarehouseConfig();
        if (!string.IsNullOrEmpty(data))
            cfg.LoadString(data);

        Player player = Player.Current;
        if (Init(player, cfg))
        {
            // Recording the loaded version makes getSaveData return null until something changes.
            m_saveVersion = m_config.Version;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取数据
    /// </summary>
    public object getSaveData(bool noVersion = false)
    {
        if (m_config==null)
        {
            return null;
        }

        // Example: with m_saveVersion 3 and Version 4 this returns the config and stores 4, so the
        // next call returns null unless the version moves again or noVersion is true.
        if (m_saveVersion < m_config.Version || noVersion)
        {
            WarehouseItemConfig[] arr = m_config.GetAll();
            if (arr == null || arr.Length == 0)
            {
                return null;
            }

            //移除空物品
            for (int i = 0; i < arr.Length; ++i)
            {
                XNumber count = arr[i].Get<XNumber>("count");
                if (count <= 0)
                {
                    m_config.Del(arr[i].Get<long>("uid"));
                }
            }

            m_saveVersion = m_config.Version;
            return m_config;
        }
        return null;
    }

    // 是否直接使用
    protected override bool IsNeedInstante(GoodsItem g)
    {
        return g != null && g.BNeedInstante;
    }

    protected override XNumber OnAddGoods(GoodsItem g, XNumber count)
    {
        if (g == null) 
        {
            return 0;
        }

        XNumber gain = 0;

        if (g.Type == GoodsType.Dao)
        {
            Owner.AddDao(count, this, "WAREHOUSE");
            gain = count;
        }
        else if (g.Type == GoodsType.Gold)
        {
            Owner.AddGold((int)count, this, "WAREHOUSE");
            gain = count;
        }
        else if (g.Type == GoodsType.Immortal)
        {
            Owner.AddImmortalPoint((int)count, this, "WAREHOUSE");
            gain = count;
        }
        else if (g.Type == GoodsType.Worker)
        {
            WorkshopManager.Instance.AddNewPeople((int)count);
            gain = count;
        }
        else if (g.Type == GoodsType.BodyExp)
        {
            var body = PlayerBodyCore.Instance;
            if (body != null)
            {
                body.AddExp(count);
            }
            gain = count;
        }
        else if (g.Type == GoodsType.Equip)
        {
            int succ = 0;
            // Each unit is instantiated separately; with count 3 and two successful Instante
            // calls, gain is 2. GoodsItem.Instante itself returns false.
            for (int i=0;i<(int)count;++i)
            {
                if (g.Instante())
                {
                    succ++;
                }
            }
            gain = succ;
        }
        else
        {
            gain = base.OnAddGoods(g, count);
        }

        MessageCenter.Instance.SendMessage(Player.Current, "Player_GoodsCount", new System.Object[] { g, gain });
        return gain;
    }

    protected override void OnGoodsUsed(WarehouseItem w, XNumber cost)
    {
        base.OnGoodsUsed(w, cost);
        MessageCenter.Instance.SendMessage(Player.Current, "Player_UseGoods", new System.Object[] { w.Goods, cost });
    }

    protected override bool OnDelGoods(WarehouseItem w, XNumber count)
    {
        // Deletions are reported as a negative count, so deleting 5 sends -5.
        MessageCenter.Instance.SendMessage(Player.Current, "Player_GoodsCount", new System.Object[] { w.Goods, count * (-1) });
        return true;
    }
}
