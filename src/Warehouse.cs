/*
 * Keeps goods grouped by goods ID, each group a list of WarehouseItem entries mirrored by entries
 * in a WarehouseConfig. Goods that stack live in one stacked entry whose UID equals the goods ID.
 * Goods that need instancing are added as one entry per unit, with UIDs from an increasing
 * counter. Create loads the config first. After that, Add, Del, Use and item events all go through
 * m_add, m_newItem and m_del, which keep the groups, the config entries and the shown item count
 * in step. Subclasses choose instancing through IsNeedInstante and react to public removals
 * through OnDelGoods.
 */
using System;
using System.Collections.Generic;

public class Warehouse
{
    /// <summary>
    /// Stays null until Create runs. m_newItem and m_del write to it, so they need Create to have
    /// stored a non-null config first.
    /// </summary>
    protected WarehouseConfig m_config = null;
    /// <summary>
    /// One inner list per goods ID. When a group has a stacked entry, m_add keeps it at index 0,
    /// with instanced entries after it.
    /// </summary>
    protected List<List<WarehouseItem>> m_list = new List<List<WarehouseItem> >();
    /// <summary>
    /// Instanced UIDs start at 10000 and grow by one per new instance; loading moves the start
    /// past the loaded instances' UIDs.
    /// </summary>
    private int m_maxID = 10000;
    /// <summary>
    /// Sum of the counts of entries whose goods are shown (see m_showInWarehouse). m_add and
    /// OnAddGoods raise it and m_del lowers it.
    /// </summary>
    protected XNumber m_itemCount = 0;
    /// <summary>
    /// Nothing in this class changes it, so Capcity reports int.MaxValue unless a subclass sets it.
    /// </summary>
    protected int m_capcity = int.MaxValue;

    public Warehouse()
    {

    }
    ///////////////////////////////////////////////
    private int NewID
    {
        get
        {
            // Post-increment hands out the current value and then advances, so from the start of
            // 10000 the first two instances get 10000 and 10001.
            return m_maxID++;
        }
    }
    public List<WarehouseItem> All
    {
        get
        {
            // Builds a new flat list, group by group, on each read, so adding to or removing from
            // the result leaves the groups unchanged.
            List<WarehouseItem> arrAll = new List<WarehouseItem>();
            
            for (int i = 0; i < m_list.Count; ++i)
            {
                arrAll.AddRange(m_list[i]);
            }

            return arrAll;
        }
    }

    public bool Create(WarehouseConfig cfg)
    {
        // The config is stored before the null check, so a null cfg also replaces any earlier
        // config.
        m_config = cfg;

        if(cfg == null)
        {
            return false;
        }

        WarehouseItemConfig[] arrConf = cfg.GetAll();

        // An empty config counts as a successful load with nothing to add.
        if(arrConf == null || arrConf.Length == 0)
        {
            return true;
        }

       

        for(int i = 0; i < arrConf.Length; ++i)
        {
            long loadedID = arrConf[i].ID;
            // A stacked entry's ID is its goods ID, not an instance UID.
            if (loadedID != arrConf[i].Get<long>("goods_id") && loadedID >= m_maxID && loadedID < int.MaxValue)
            {
                // Example: loaded instance UIDs 10003 and 10007 move the counter to 10008, so new
                // instances do not reuse them.
                m_maxID = (int)loadedID + 1;
            }
        }

        for(int i = 0; i < arrConf.Length; ++i)
        {
            WarehouseItemConfig c = arrConf[i];

            WarehouseItem w = new WarehouseItem(c);
            // Entries holding less than one unit are not put into any group.
            if(w.Count < 1)
            {
                continue;
            }

            // A stacked entry for goods that need instancing is replaced: its config entry is
            // deleted and one instanced entry carrying the whole count is created under a new UID.
            if (w.UID == w.ID && IsNeedInstante(w.Goods))
            {
                m_config.Del(w.UID);
                w = m_newItem(w.Goods, w.Count, true);
            }
            else
            {
                // Loaded entries get the same two event hooks that m_newItem attaches to new
                // entries.
                w.OnUseEvent += new WarehouseItem.OnUseAction(OnGoodsUsed);
                w.OnChangeEvent += new WarehouseItem.OnChangeAction(OnGoodsChange);

            }

            m_add(w);
        }

        return true;
    }
    ///////////////////////////////////////////////
    public XNumber ItemCount
    {
        get
        {
            return m_itemCount;
        }
    }
    public int Capcity
    {
        get
        {
            return m_capcity;
        }
    }

    /// <summary>
    /// Linear scan that returns the first non-empty group whose first entry has this goods ID. When
    /// ud is not -1, that first entry's UID must also equal ud. Empty groups are skipped, and null
    /// means no match.
    /// </summary>
    private List<WarehouseItem> m_findAllByID(long id, int ud = -1)
    {
        for (int i = 0; i < m_list.Count; ++i)
        {
            List<WarehouseItem> ls = m_list[i];

            if (ls.Count > 0)
            {
                WarehouseItem w = ls[0];
                if (w.ID == id)
                {
                    if (ud == -1 || ud == w.UID)
                    {
                        return ls;
                    }
                }
            }
        }
        return null;
    }
    /////////////////////////////////////////////
    protected virtual bool IsNeedInstante(GoodsItem g)
    {
        return false;
    }
    protected virtual void OnGoodsChange(WarehouseItem w)
    {
        // Acts only on entries whose UID is -1. It removes one unit from that goods group without
        // firing OnDelGoods and adds a single instanced entry in its place.
        if (w.UID != -1) return;

        m_del(w.ID, w.UID, 1, false);
        m_add(m_newItem(w.Goods, 1, true));

    }
    protected virtual void OnGoodsUsed(WarehouseItem w, XNumber cost)
    {
        // Removes the used amount from entries of that goods ID that are stacked or carry this
        // UID. OnDelGoods is not called.
        if (cost > 0)
        {
            m_del(w.ID, w.UID, cost, false);
        }
    }
    protected virtual XNumber OnAddGoods(GoodsItem g, XNumber count)
    {
        if (g == null || count <= 0)
        {
            return 0;
        }

        // The group is found or created before the stacked or instanced path is chosen.
        List<WarehouseItem> list = m_findAllByID(g.ID, -1);

        if (list == null)
        {
            list = new List<WarehouseItem>();

            m_list.Add(list);
        }

        WarehouseItem w = null;

        if (IsNeedInstante(g))
        {
            // Each unit becomes its own entry of count one, and m_add counts it into m_itemCount.
            // The loop compares i against count, so a count of 2.5 makes three tries. The
            // requested count is returned even when some Instante calls fail.
            for (int i = 0; i < count; ++i)
            {
                if (g.Instante())
                {
                    w = m_newItem(g, 1, true);
                    m_add(w);
                }
            }
        }
        else
        {
            // The stacked path bypasses m_add, so m_itemCount is raised here.
            if (list.Count == 0)
            {
                w = m_newItem(g, count, false);

                list.Add(w);
            }
            else
            {
                // Goods that stack keep a single entry, so later adds only raise its count: 3 held
                // plus 2 added gives 5.
                w = list[0];
                w.Count = w.Count + count;
            }

            if (m_showInWarehouse(g))
            {
                m_itemCount += count;
            }
        }

        return count;
    }
    protected virtual bool OnDelGoods(WarehouseItem w, XNumber count)
    {
        return true;
    }

    /// <summary>
    /// Null goods and goods of type Dao, Immortal, Gold or RMB are left out of m_itemCount and out
    /// of NeedCapcity.
    /// </summary>
    protected bool m_showInWarehouse(GoodsItem g)
    {
        if (g == null)
        {
            return false;
        }
        var type = g.Type;
        if (type == GoodsType.Dao ||
            type == GoodsType.Immortal ||
            type == GoodsType.Gold ||
            type == GoodsType.RMB)
        {
            return false;
        }
        return true;
    }

    private WarehouseItem m_newItem(GoodsItem g, XNumber count, bool bInstante)
    {
        WarehouseItemConfig conf = new WarehouseItemConfig();

        // Stacked entries use the goods ID as their UID, and instanced ones take the next counter
        // value. The config entry is keyed by that UID and added before the item is built.
        long uid = bInstante ? NewID : g.ID;

        conf.ID = uid;

        m_config.Add(conf);

        WarehouseItem w = new WarehouseItem(conf, g.ID, uid, count);

        w.OnUseEvent += new WarehouseItem.OnUseAction(OnGoodsUsed);
        w.OnChangeEvent += new WarehouseItem.OnChangeAction(OnGoodsChange);

        return w;
    }
    private void m_add(WarehouseItem w)
    {
     
        // Merges or inserts w into its goods group, then raises m_itemCount by w.Count for shown
        // goods.
        List<WarehouseItem> list = m_findAllByID(w.ID, -1);

        if (list == null)
        {
            list = new List<WarehouseItem>();
            list.Add(w);
            m_list.Add(list);
        }
        else
        {
            // A stacked newcomer is merged into a stacked head, so only the head's count grows and
            // w itself is not kept. With no stacked head, w goes to the front, where Find returns
            // it.
            if (w.UID == w.ID)
            {
                if (list[0].UID == list[0].ID)
                {
                    list[0].Count += w.Count;
                }
                else
                {
                    list.Insert(0, w);
                }
            }
            else
            {
                // Instanced entries go after the head.
                list.Add(w);
            }
        }

        if (m_showInWarehouse(w.Goods))
        {
            m_itemCount += w.Count;
        }
    }


    /// <summary>
    /// Capacity a request would take: the count for shown goods, and zero for excluded types or
    /// unknown IDs.
    /// </summary>
    public virtual XNumber NeedCapcity(long id, XNumber count)
    {
        GoodsItem gds = GoodsManager.Instance.Get(id);

        if (gds == null)
        {
            return 0;
        }

        if(m_showInWarehouse(gds))
        {
            return count;
        }

        return 0;
    }
    public XNumber Add(long id, XNumber count)
    {
        return Add(id, count, null);
    }
    /// <summary>
    /// param is passed to GoodsManager's lookup. Unknown goods yield 0 and nothing is added.
    /// </summary>
    public XNumber Add(long id, XNumber count, string param)
    {
        GoodsItem g = GoodsManager.Instance.Get(id, param);

       
        if (g == null)
        {
            return 0;
        }
        return Add(g, count);
    }
    public XNumber Add(GoodsItem g, XNumber count)
    {
        return OnAddGoods(g, count);
    }

    private bool m_del(long ID, long UID, XNumber count, bool callEvent)
    {
        // Removes count units of a goods ID from matching entries in group order. If the matching
        // entries do not hold enough, nothing changes and it returns false.
        List<WarehouseItem> list = m_findAllByID(ID, -1);

        if (list == null)
        {
            return false;
        }


        if (list.Count == 0) return false;

        // Fractional amounts round up: a request for 2.3 removes 3.
        count = XNumber.Ceiling(count);

        XNumber needCount = count;
        WarehouseItem w = null;


        List<WarehouseItem> result = new List<WarehouseItem>();

        // The first pass only selects, taking matching entries until the need is covered. With UID
        // -1 every entry matches; otherwise stacked entries and the entry with that UID do.
        for (int i = 0; i < list.Count; ++i)
        {
            if (needCount <= 0)
            {
                break;
            }

            w = list[i];

            if (UID == -1 || w.ID == w.UID || UID == w.UID)
            {
                if (w.Count >= needCount)
                {
                    needCount = 0;
                }
                else
                {
                    needCount -= w.Count;
                }
                result.Add(w);
            }
        }

        

        if (needCount < 1 && result.Count > 0)
        {
            needCount = count;

            // Second pass: every selected entry but the last is removed whole, config entry
            // included, and the last takes the remainder. Example: removing 5 from a stacked 3 and
            // two instances of 1 drops the stacked entry (5-3=2 left), then the first instance (1
            // left), then zeroes and removes the last.
            for (int i = 0; i < result.Count - 1; ++i)
            {
                w = result[i];
                needCount -= w.Count;
                list.Remove(w);
                m_config.Del(w.UID);
            }

            w = result[result.Count - 1];

            if (w.Count > needCount)
            {
                w.Count -= needCount;
            }
            else
            {
                w.Count = 0;
                list.Remove(w);
                m_config.Del(w.UID);
            }

            result.Clear();

            // Uses the goods of the last entry touched; every entry in a group shares one goods
            // ID.
            if (m_showInWarehouse(w.Goods))
            {
                m_itemCount -= count;
            }

        }
        else
        {
            return false;
        }

        // A group emptied by the removal is dropped from m_list.
        if (list.Count == 0)
        {
            m_list.Remove(list);
        }

        // Only the public Del path fires OnDelGoods, passing the last entry touched and the
        // rounded count. Removals from use and change events skip it.
        if (callEvent)
        {
            OnDelGoods(w, count);
        }

        return true;
    }
    public bool Del(long ID, XNumber count)
    {
        // UID -1 lets the removal draw from any entry of the goods.
        return Del(ID, -1, count);
    }
    public bool Del(long ID, long UID, XNumber count)
    {
        return m_del(ID, UID, count, true);
    }

    public WarehouseItem FindByUID(long UID)
    {
        // Searches every entry for the given UID.
        List<WarehouseItem> list = All;

        if (list == null)
        {
            return null;
        }

        if (list.Count == 0) return null;

        for (int i = 0; i < list.Count; ++i)
        {
            WarehouseItem w = list[i];
            if (UID == w.UID)
            {
                return w;
            }
        }

        return null;
    }

    ///////////////////////////////////////////////
    public XNumber Use(long ID, XNumber count, out string err)
    {
        err = null;

        WarehouseItem item = Find(ID);

        // Counts below one are treated as one.
        if(count < 1)
        {
            count = 1;
        }
        // Only the group's first entry is checked, so units spread across several instanced
        // entries can still fail with NoCount.
        if (item == null || item.Count < count)
        {
            err = GoodsErrCode.Instance.NoCount;
            return 0;
        }

        return item.Use(count, out err);
    }

    public WarehouseItem Find(long ID)
    {
        List<WarehouseItem> list = m_findAllByID(ID, -1);

        if (list == null)
        {
            return null;
        }

        if (list.Count == 0) return null;

        //最上层为指定的，压根不需要遍历列表，所以这里直接取第一个即可
        return list[0];
    }

    /// <summary>
    /// Returns the group copied into an array, or null when the goods are not held.
    /// </summary>
    public WarehouseItem[] FindAll(long ID)
    {
        List<WarehouseItem> list = m_findAllByID(ID);
        if (list == null)
        {
            return null;
        }

        if (list.Count == 0) return null;

        return list.ToArray();
    }

    /// <summary>
    /// Gathers whole groups whose first entry's goods has type t. It returns null, not an empty
    /// array, when none match.
    /// </summary>
    public WarehouseItem[] FindAll(GoodsType t)
    {
        List<WarehouseItem> list = new List<WarehouseItem>();

        for (int i = 0; i < m_list.Count; ++i)
        {
            List<WarehouseItem> ls = m_list[i];

            if (ls.Count > 0)
            {
                WarehouseItem w = ls[0];
                if (w.Goods.Type == t)
                {
                    list.AddRange(ls);
                }
            }
        }

        return list.Count > 0 ? list.ToArray() : null;
    }

    /// <summary>
    /// Total held across the group, floored: 2.7 gives 2, and anything below 1 gives 0.
    /// </summary>
    public XNumber Count(long id)
    {
        WarehouseItem[] arr = FindAll(id);

        XNumber count = 0;

        if (arr != null)
        {
            for (int i = 0; i < arr.Length; ++i)
            {
                count += arr[i].Count;
            }
        }

        if (count < 1)
        {
            return 0;
        }

        return XNumber.Floor(count);
    }
    /// <summary>
    /// Same floor-and-zero rule as Count(id), summed over every group of type t.
    /// </summary>
    public XNumber Count(GoodsType t)
    {

        WarehouseItem[] arr = FindAll(t);

        XNumber count = 0;

        if (arr != null)
        {
            for (int i = 0; i < arr.Length; ++i)
            {
                count += arr[i].Count;
            }
        }

        if (count < 1)
        {
            return 0;
        }

        return XNumber.Floor(count);

    }

    /// <summary>
    /// Only the groups are dropped; m_itemCount, the UID counter and the config keep their values.
    /// </summary>
    protected void Clear()
    {
        m_list.Clear();
    }


}
