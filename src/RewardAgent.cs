/*
 * Turns reward configuration into goods placed in the current player's warehouse. Perser parses a
 * text list into RewardConfigItem entries, and RewardAgent collects valid entries through Add.
 * Bonus then merges entries with equal id and param, applies Scale, and checks warehouse capacity
 * for all of them. Only after that does it add the goods and report what was granted as RewardItem
 * objects. GoodsGroup.Abs and RewardConfigItem.Abs do the same kind of merge on arrays, building
 * new objects rather than changing the input.
 */
using System.Collections.Generic;

/// <summary>
/// Record of one grant returned by Bonus, which fills item and count but leaves param unset.
/// </summary>
public class RewardItem
{
    public IItem item;
    public XNumber count;
    public string param;
}

//--------------------------------------------------

public class GoodsGroup
{
    public long id;
    public XNumber count;

    public GoodsGroup(long id, XNumber count)
    {
        this.id = id;
        this.count = count;
    }

    /// <summary>
    /// Merges entries with equal id, keeping first-appearance order and skipping nulls; for example
    /// (1,2),(3,1),(1,5) becomes (1,7),(3,1). Null or empty input gives an empty array, not null.
    /// </summary>
    public static GoodsGroup[] Abs(GoodsGroup[] group)
    {
        List<GoodsGroup> ret = new List<GoodsGroup>();
        if (group == null || group.Length == 0)
            return ret.ToArray();

        for (int i = 0; i < group.Length; ++i)
        {
            GoodsGroup gb = group[i];
            if (gb == null)
                continue;

            bool find = false;
            for (int c = 0; c < ret.Count; ++c)
            {
                GoodsGroup item = ret[c];
                if (item.id == gb.id)
                {
                    find = true;
                    item.count += gb.count;
                    break;
                }
            }
            if (!find)
            {
                // A new object is added, so later sums go into it and never alter the caller's
                // array.
                ret.Add(new GoodsGroup(gb.id, gb.count));
            }
        }

        return ret.ToArray();
    }
}

//--------------------------------------------------

public class RewardConfigItem : GoodsGroup
{
    public string param;
    public RewardConfigItem(long id, XNumber count, string param) : base(id, count)
    { 
        this.param = param;
    }

    public RewardConfigItem(long id, XNumber count) : base(id, count)
    {
        this.param = null;
    }

    /// <summary>
    /// Hides the base version; here entries merge only when both id and param match.
    /// </summary>
    public static new RewardConfigItem[] Abs( RewardConfigItem[] group )
    {
        List<RewardConfigItem> ret = new List<RewardConfigItem>();
        if (group == null || group.Length == 0)
            return ret.ToArray();

        for (int i = 0; i < group.Length; ++i)
        {
            RewardConfigItem gb = group[i];
            if (gb == null)
                continue;

            bool find = false;
            for (int c = 0; c < ret.Count; ++c)
            {
                RewardConfigItem item = ret[c];
                // string.Compare treats two nulls as equal but a null and an empty param as
                // different, so those stay separate entries.
                if ( item.id == gb.id && string.Compare( item.param , gb.param ) == 0)
                {
                    find = true;
                    item.count += gb.count;
                    break;
                }
            }
            if (!find)
            {
                ret.Add(new RewardConfigItem(gb.id, gb.count, gb.param));
            }
        }

        return ret.ToArray();
    }
}

//--------------------------------------------------

public class RewardAgent
{
    List<RewardConfigItem> m_rewards = new List<RewardConfigItem>();
    public float Scale = 1;
    public string ErrMsg = string.Empty;

    public RewardAgent()
    {
    }

    public RewardAgent(RewardConfigItem[] rewards)
    {
        for(int i =0; i < rewards.Length; ++i )
        {
            this.Add(rewards[i]);
        }
    }

    /// <summary>
    /// Reads segments separated by '|' of the form id;count followed by optional further fields,
    /// which are rejoined with ';' into param. So "7;2|9;1;a;b" gives (7,2,"") and (9,1,"a;b"). Any
    /// empty segment (a trailing '|' produces one), fewer than two fields, or a non-integer id or
    /// count makes the whole result null rather than a partial list.
    /// </summary>
    public static RewardConfigItem[] Perser( string data )
    {
        if (string.IsNullOrEmpty(data))
            return null;

        string[] parms = data.Split('|');
        if (parms == null)
            return null;

        List<RewardConfigItem> items = new List<RewardConfigItem>();
        for(int i=0; i < parms.Length; ++i )
        {
            string sub = parms[i].Trim();
            if(string.IsNullOrEmpty( sub ))
            {
                return null;
            }

            string[] vals = sub.Split(';');
            if (vals == null || vals.Length < 2)
                return null;

            int id, count;
            string param = string.Empty;
            if (!int.TryParse(vals[0], out id))
                return null;

            if (!int.TryParse(vals[1], out count))
                return null;

            for (int c = 2; c < vals.Length; ++c)
                param = param + vals[c] + (c < vals.Length - 1 ? ";" : string.Empty);

            items.Add(new RewardConfigItem(id, count, param));
        }

        if (items.Count == 0)
        {
            return null;
        }

        return items.ToArray();
    }

    public bool Add( long id, XNumber count ) { return this.Add(id, count, null); }

    /// <summary>
    /// Entries with a count below 1, or an id that GoodsManager rejects, are not stored, and the
    /// call returns false.
    /// </summary>
    public bool Add(long id, XNumber count, string param)
    {
        if (count < 1 || !GoodsManager.Instance.CheckID(id))
            return false;

        this.m_rewards.Add(new RewardConfigItem(id , count, param));
        return true;
    }

    public bool Add( RewardConfigItem item )
    {
        if (item == null || item.count < 1 || !GoodsManager.Instance.CheckID(item.id))
            return false;

        // The item is stored as given, not copied; Bonus merges into copies, so it is not changed
        // there.
        this.m_rewards.Add(item);
        return true;
    }

    /// <summary>
    /// Returns true only when at least one entry was actually added to the warehouse; rwd stays
    /// null otherwise.
    /// </summary>
    public bool Bonus(out RewardItem[] rwd, bool autoStack = false )
    {
        rwd = null;

        Warehouse whouse = Player.Current.Warehouse;
        if (whouse == null)
            return false;

        List<RewardConfigItem> cfgItems = new List<RewardConfigItem>();

        // 将发放的物品先整理一下， 同样类型物品合并掉
        for (int i = 0; i < m_rewards.Count; ++i)
        {
            RewardConfigItem item = m_rewards[i];
            bool find = false;
            for (int c = 0; c < cfgItems.Count; ++c)
            {
                RewardConfigItem cfgItem = cfgItems[c];
                if (item.id == cfgItem.id && string.Compare(item.param, cfgItem.param) == 0)
                {
                    cfgItem.count += item.count;
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                // Merging works on copies, so the stored entries keep their original counts.
                cfgItems.Add(new RewardConfigItem(item.id, item.count, item.param));
            }
        }

        XNumber bagAvail = 0;
        for (int i = 0; i < cfgItems.Count; ++i)
        {
            RewardConfigItem item = cfgItems[i];
            // Scale applies to the merged counts, and any result below 1 is raised to 1.
            item.count = item.count * (XNumber)Scale;
            if (item.count < (XNumber)1)
                item.count = (XNumber)1;

            // Every entry is checked before anything is added. A negative NeedCapcity result for
            // any one aborts with ErrMsg set and nothing granted, and m_rewards is kept in that
            // case.
            XNumber c = whouse.NeedCapcity(item.id, item.count);
            if (c < 0)
            {
                this.ErrMsg = "only one:" + item.id;
                return false;
            }

            bagAvail += c;
        }

        List<RewardItem> rwds = new List<RewardItem>();
        // With autoStack, each merged and scaled entry is added once. Otherwise each stored entry
        // is added separately with its configured count, without Scale.
        if (autoStack)
        {
            for (int i = 0; i < cfgItems.Count; ++i)
            {
                RewardConfigItem item = cfgItems[i];
                GoodsItem gitem = GoodsManager.Instance.Get(item.id, item.param);
                // Only entries for which the warehouse returns a result above 0 are listed in rwd.
                if (whouse.Add(gitem, item.count) > (XNumber)0)
                {
                    RewardItem witem = new RewardItem();
                    witem.count = item.count;
                    witem.item = gitem;
                    rwds.Add(witem);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_rewards.Count; ++i)
            {
                RewardConfigItem item = m_rewards[i];
                GoodsItem gitem = GoodsManager.Instance.Get(item.id, item.param);
                if (whouse.Add(gitem, item.count) > (XNumber)0)
                {
                    RewardItem witem = new RewardItem();
                    witem.count = item.count;
                    witem.item = gitem;
                    rwds.Add(witem);
                }
            }
        }

        // Clearing here means a second Bonus call grants nothing unless new entries are added
        // first.
        cfgItems.Clear();
        m_rewards.Clear();

        if (rwds.Count > 0)
        { 
            rwd = rwds.ToArray();
            return true;
        }

        return false;
    }
}
