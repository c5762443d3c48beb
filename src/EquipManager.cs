/*
 * Keeps the player's equipment as a lazily built singleton: a save archive of equipment configs
 * plus a parallel list of live agents built from them, so every add, delete and load touches both.
 * Public calls find an agent by ID, change it, and pay or collect silver or refine items through
 * the player's warehouse. Random affix lines come from quality and make-rate rules. Recasting
 * merges four spare pieces with a source piece into a new one a quality higher. Previews build
 * unsaved agents that never enter the archive or the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//装备
public class EquipManager : IArchive
{
    /// <summary>
    /// Created on the first read of Instance, which also registers the strengthen message at that
    /// moment.
    /// </summary>
    private static EquipManager _instance = null;

    /// <summary>
    /// Persisted equipment configs; getSaveData hands out this object itself, and loadSaveString
    /// refills it in place.
    /// </summary>
    private EquipConfigs _archive = new EquipConfigs();
    /// <summary>
    /// Template ID to goods item lookup, filled once in the constructor and read by GetInfoByParam.
    /// </summary>
    private XDictionary<long, IItem> m_equipTemp = new XDictionary<long, IItem>();
    /// <summary>
    /// Live agents mirroring the archive; every lookup by ID scans this list in order.
    /// </summary>
    private List<EquipAgent> m_equipList = new List<EquipAgent>();

    private EquipManager()
    {
        var list = Configs<EquipInfoTempConfigs, EquipInfoTempConfig>.Instance.GetAll();
        foreach (var cfg in list)
        {
            var goods = GoodsManager.Instance.Get(cfg.GoodsID);
            // Configs whose goods item isn't found are skipped, so their IDs are never added to
            // the lookup.
            if (goods != null)
            {
                m_equipTemp.Add(cfg.ID, goods);
            }
        }
    }
    public static EquipManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EquipManager();
                // Runs only on first creation, so the message name is registered once.
                MessageCenter.Instance.RegisterMessage("Equip_Strength");
            }

            return _instance;
        }
    }

    public string getSaveFileName()
    {
        return "Equip";
    }
    public string getSaveString()
    {
        // The text form is empty; the saved content travels as the archive object returned by
        // getSaveData.
        return string.Empty;
    }
    public object getSaveData(bool noVersion = false) { return _archive; }
    public bool loadSaveString(string data)
    {
        // Both stores are emptied before reading, so loading replaces rather than merges; a null
        // or empty string leaves no equipment.
        if (_archive != null)
        {
            _archive.Clear();
        }
        m_equipList.Clear();
        if (!string.IsNullOrEmpty(data))
        {
            _archive.LoadString(data);
        }
        var list = _archive.GetAll();
        if (list != null)
        {
            for (var i = 0; i < list.Length; ++i)
            {
                // A config whose agent fails to initialise stays in the archive but gets no live
                // agent.
                m_addAgent(list[i]);
            }
        }
        return true;
    }

    public IItem GetInfoByParam(int cls, int type, long level)
    {
        // The ID is derived from class, type and level and must match a key filled in the
        // constructor.
        var id = EquipInfoTempConfigs.CalcID(cls, type, level);
        return m_equipTemp.Get(id);
    }

    //创建一个装备
    private EquipAgent m_createEquip(EquipType type, GoodsQuality quality, long level, EquipTemplate temp, float makeRate = 0.5f, int strength = 0)
    {
        // The config gets no ID and is neither archived nor listed, so the agent only serves
        // recast previews; null when it fails to initialise.
        var cfg = new EquipConfig()
        {
            Type = (int)type,
            Class = (int)temp,
            Quality = (int)quality,
            Level = level,
            MakeRate = makeRate,
            Strength = strength
        };
        var agent = new EquipAgent(cfg);
        if (!agent.Inited)
        {
            return null;
        }

        return agent;
    }
    public EquipInfo CreateEquip(string cfgstr)
    {
        // Parses a serialised config into a standalone agent; nothing is stored and the Info is
        // returned as built.
        var cfg = new EquipConfig();
        cfg.FromString(cfgstr);
        var agent = new EquipAgent(cfg);
        return agent.Info;
    }
    //增加一个装备
    public EquipInfo AddEquip(EquipType type, GoodsQuality quality, long level, EquipTemplate temp, float makeRate = 0.2f, int strength = 0, bool bAddAttr = true)
    {
        // Null when the agent fails to initialise; on success the piece is saved, numbered and, by
        // default, given random affix lines.
        var agent = m_addEquip(type, quality, level, temp, makeRate, strength, bAddAttr);
        if (agent != null)
        {
            return agent.Info;
        }
        return null;
    }
    private EquipAgent m_addEquip(EquipType type, GoodsQuality quality, long level, EquipTemplate temp, float makeRate = 1f, int strength = 0, bool bAddAttr = true)
    {
        // The next ID is the saved counter plus one, but the counter is written back only after
        // the agent initialises, so a failed creation consumes no ID.
        var uid = Archive.GameArchive.SystemState.EquipUID;
        ++uid;
        var cfg = new EquipConfig()
        {
            ID = uid,
            Type = (int)type,
            Class = (int)temp,
            Quality = (int)quality,
            Level = level,
            MakeRate = makeRate,
            Strength = strength,
        };
        var agent = new EquipAgent(cfg);
        if (!agent.Inited)
        {
            return null;
        }
        Archive.GameArchive.SystemState.EquipUID = uid;
        _archive.Add(cfg);

        // Recast passes false here so it can roll lines with its own count bounds after creation.
        if (bAddAttr)
        {
            m_makeEquipAdditionAttribute(agent);
        }

        m_equipList.Add(agent);

        return agent;
    }
    /// <summary>
    /// Returns {min, max} affix-line counts, or null when the quality has no config or allows none.
    /// Min starts at quality minus 3 and grows with make rate; the 1.0 branch stacks with the 0.9
    /// branch. Example: q 5, config max 4, factor 0.85 gives min 2+2=4, so {4,4}; factor 1.0 gives
    /// min 2+4+3=9 and max 5, clamped to {5,5}. Low qualities can give a negative min.
    /// </summary>
    private int[] m_getAdditionAttribureCountRange(int q, float makeFactor)
    {
        var max = GetAdditionAttributeMaxCount(q);
        if (max < 1) return null;
        var min = q - 3;
        if (makeFactor >= 1f)
        {
            min += 4;
            ++max;
        }
        if (makeFactor >= 0.9f)
        {
            min += 3;
        }
        else if (makeFactor >= 0.8f)
        {
            min += 2;
        }
        else if (makeFactor >= 0.7f)
        {
            min++;
        }
        if (min > max)
        {
            min = max;
        }
        return new int[] { min, max };
    }
    /// <summary>
    /// Negative counts mean take that bound from the quality and make-rate range; explicit bounds,
    /// as Recast passes, are used as given.
    /// </summary>
    private void m_makeEquipAdditionAttribute(EquipAgent a, int minCount = -1, int maxCount = -1)
    {
        if (a == null)
            return;

        if (minCount<0 || maxCount<0)
        {
            var range = m_getAdditionAttribureCountRange(a.Quality, a.MakeRate);
            if (range == null)
                return;
            if (minCount < 0)
                minCount = range[0];
            if (maxCount < 0)
                maxCount = range[1];
            if (minCount > maxCount)
                minCount = maxCount;
        }

        // Unity's integer Random.Range excludes its upper bound unless both are equal, so total
        // runs from minCount to maxCount-1; a zero or negative draw adds no lines.
        var total = UnityEngine.Random.Range(minCount, maxCount);
        if (total <= 0)
            return;

        var Quality = a.Quality;
        // Values are scaled over a colour span reaching from up to four qualities below this one,
        // never below 1, up to this quality.
        var minq = Quality - 4;
        if (minq < 1)
        {
            minq = 1;
        }
        if (minq > Quality)
        {
            minq = Quality;
        }
        var minrange = EquipAdditionAttributeManager.Instance.GetAttrColorValueRange(minq);
        var maxrange = EquipAdditionAttributeManager.Instance.GetAttrColorValueRange(Quality);
        //假设装备颜色[minq,q], 每条永久会产生一个颜色，颜色间差值为minrange[0]与maxrange[1]及颜色个数求得
        var val0 = minrange[0];
        var val1 = maxrange[1];
        // cvd is a tenth of the span between the lowest colour's bottom value and this colour's
        // top value.
        var cvd = (val1 - val0) / 10L;
        //每条永久属生成一个较为合适的随机值
        var types = EquipAdditionAttributeManager.Instance.RandomAttributes(a.Type, total, minq, Quality);
        if (types == null || types.Length == 0)
            return;
        for (var i = 0; i < types.Length; ++i)
        {
            // Each value is val0 plus between 0 and 4+2*MakeRate tenths of the span. Example: val0
            // 100 and val1 1100 give cvd 100; a roll of 0.5 with make rate 0.8 gives 3.6 tenths,
            // so value 460.
            var value = (long)(val0 + (UnityEngine.Random.value * 4f + a.MakeRate*2f) * cvd);
            a.AdditionAttributeMgr.AddAttribute(types[i], a.UseLevel, value);
        }
    }
    /// <summary>
    /// Called from loadSaveString; unlike m_addEquip it touches neither the archive nor the ID
    /// counter.
    /// </summary>
    private bool m_addAgent(EquipConfig cfg)
    {
        if (cfg == null) return false;
        var agent = new EquipAgent(cfg);
        if (!agent.Inited)
        {
            return false;
        }
        m_equipList.Add(agent);
        return true;
    }
    private EquipAgent m_getAgent(long id)
    {
        for (var i = 0; i < m_equipList.Count; ++i)
        {
            if (m_equipList[i].ID == id)
            {
                return m_equipList[i];
            }
        }
        return null;
    }

    public int GetAdditionAttributeMaxCount(int q)
    {
        var qualitycfg = Configs<EquipQualityTempConfigs, EquipQualityTempConfig>.Instance.Get(q);
        // Zero when the quality has no config, which makes the count range null and skips affix
        // rolling.
        if (qualitycfg == null)
        {
            return 0;
        }
        return qualitycfg.AdditionAttributeCount;
    }
    //获取装备的信息
    public EquipInfo GetEquip(long id)
    {
        var agent = m_getAgent(id);
        if (agent == null)
        {
            return null;
        }

        return agent.Info;
    }
    //获取所有的装备
    public EquipInfo[] GetAll()
    {
        List<EquipInfo> list = new List<EquipInfo>();

        for (var i = 0; i < m_equipList.Count; ++i)
        {
            list.Add(m_equipList[i].Info);
        }

        return list.ToArray();
    }
    //脱掉装备
    public void PutOffEquip(long id)
    {
        var r = m_getAgent(id);
        if (r != null)
        {
            r.SetBEquiped(false);
        }
    }
    //穿上装备
    public EquipInfo WareEquip(long id)
    {
        var r = m_getAgent(id);
        // Null for an unknown or already worn piece, and also when the player's level is below the
        // piece's use level.
        if (r != null && !r.IsEquiped)
        {
            if (PlayerBodyCore.Instance.Level < r.UseLevel)
            {
                return null;
            }
            r.SetBEquiped(true);
            return r.Info;
        }

        return null;
    }
    //强化花费
    public XNumber GetStrengthCost(EquipInfo info, int lvCount = 1)
    {
        return EquipAgent.GetStrengthCost(info.Quality, info.UseLevel, info.strength, lvCount);
    }
    /// <summary>
    /// Return codes: 0 done, 1 silver deduction failed, 2 already at the strength cap of 100, 3 no
    /// such equip, 4 this equip can't be strengthened.
    /// </summary>
    public int StrengthEquip(long id, int lvcount, Action<EquipInfo> callback)
    {
        var r = m_getAgent(id);
        if (r == null)
        {
            return 3;
        }
        if (!r.CanStrength)
        {
            return 4;
        }

        if (r.strength >= 100)
        {
            return 2;
        }
        // Clamps the request to the levels left below 100; strength 97 with lvcount 5 gives 3
        // levels.
        var max = 100 - r.strength;
        if (lvcount > max) lvcount = max;

        var silver = GetStrengthCost(r, lvcount);

        //扣除银子
        if (Player.Current.Warehouse.Del(GoodsManager.Instance.SilverID, silver))
        {
            // Strength changes only after the deduction succeeds; the callback gets the updated
            // info before the message carrying the attributes from SetStrength is sent.
            var strength = r.strength + lvcount;
            var attrs = r.SetStrength(strength);
            r.CalcPrice();

            if (callback != null)
            {
                callback(r.Info);
            }
            MessageCenter.Instance.SendMessage(r.Info, "Equip_Strength", new object[] { attrs });

            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Spends warehouse silver across worn armour, weapons and jewellery: first lift every piece
    /// toward the highest current strength, then spread the rest one level per piece per pass, then
    /// apply the plan through StrengthEquip, which pays the actual costs. Returns 1 with under one
    /// silver or nothing planned, 2 when every entry is full, 0 otherwise.
    /// </summary>
    public int StrengthAllEquip(Action callback)
    {
        //不能全部强化
        var silver = Player.Current.Warehouse.Count(GoodsManager.Instance.SilverID);
        if (silver < (XNumber)1)
        {
            return 1;
        }
        var list = new List<EquipInfo>();
        list.AddRange(PlayerBodyCore.Instance.EquipList);
        list.AddRange(PlayerBodyCore.Instance.WeaponList);
        list.AddRange(PlayerBodyCore.Instance.JewelryList);
        // arr holds the planned level count per entry; arrStop marks entries that ran out of
        // silver and are left out of the spreading pass.
        var arr = new int[list.Count];
        var arrStop = new bool[list.Count];
        var max = 0;
        var full = 0;
        for (var i = 0; i < list.Count; ++i)
        {
            var info = list[i];
            if (info == null) continue;
            if (!info.CanStrength)
                continue;
            // full counts strengthenable entries at 100; the return-2 check compares it with the
            // whole entry count.
            if (info.strength == 100)
                ++full;
            if (max < info.strength)
            {
                max = info.strength;
            }
        }
        //都满强了，没有可强化的装备
        if (full == list.Count)
        {
            return 2;
        }
        for (var i = 0; i < list.Count; ++i)
        {
            var info = list[i];
            if (info == null || !info.CanStrength) continue;
            // diff is how far this entry lies below the highest strength; entries already there
            // get nothing in this pass.
            var diff = max - info.strength;
            if (diff > 0)
            {
                var cost = EquipAgent.GetStrengthCost(info.Quality, info.UseLevel, info.strength, diff);
                // When the whole gap is affordable it is planned at once and its cost reserved
                // from the local silver tally.
                if (cost <= silver)
                {
                    arr[i] = diff;
                    silver -= cost;
                    continue;
                }
                // When not even one level is affordable the entry is left with no plan.
                cost = EquipAgent.GetStrengthCost(info.Quality, info.UseLevel, info.strength, 1);
                if (cost > silver)
                    continue;
                //说明强化不到指定等
                var min = 1;
                var max1 = diff;
                var find = false;
                while (min < max1)
                {
                    //二分
                    diff = (min + max1 + 1) / 2;
                    cost = EquipAgent.GetStrengthCost(info.Quality, info.UseLevel, info.strength, diff);
                    if (cost > silver)
                    {
                        max1 = diff - 1;
                        // Any unaffordable probe removes the entry from the spreading pass.
                        arrStop[i] = true;
                    }
                    else
                    {
                        min = diff;
                        find = true;
                    }
                }
                if (find)
                {
                    arr[i] = min;
                }
                else
                {
                    // find stays false only when every probe failed; one level is already known to
                    // be affordable.
                    arr[i] = 1;
                }
                silver -= EquipAgent.GetStrengthCost(info.Quality, info.UseLevel, info.strength, arr[i]);
            }
        }
        // Each pass adds at most one level per remaining entry, so silver is shared round-robin;
        // capping passes at 100 minus the highest strength keeps every plan within 100, and a pass
        // that adds nothing ends the loop.
        for (var i = 0; i < 100-max; ++i)
        {
            var count = 0;
            for (var j=0;j<list.Count;++j)
            {
                if (arrStop[j]) continue;
                var info = list[j];
                if (info == null || !info.CanStrength) continue;
                var strength = info.strength + arr[j];
                // The next level is priced from the strength already planned, not the current one.
                var cost1 = EquipAgent.GetStrengthCost(info.Quality, info.UseLevel, strength, 1);
                if (cost1 > silver)
                {
                    arrStop[j] = true;
                    continue;
                }
                silver -= cost1;
                arr[j] = arr[j] + 1;
                ++count;
            }
            if (count == 0) break;
        }
        var finalcount = 0;
        for (var i = 0; i < list.Count; ++i)
        {
            var info = list[i];
            if (info == null || !info.CanStrength) continue;
            var lvcount = arr[i];
            if (lvcount <= 0) continue;
            ++finalcount;
            // The callback is passed as null so only the single callback below runs; finalcount
            // counts planned entries whatever StrengthEquip returns.
            StrengthEquip(info.ID, lvcount, null);
        }
        if (finalcount > 0)
        {
            if (callback != null)
            {
                callback();
            }

            return 0;
        }
        return 1;
    }

    private void m_deleteEquip(EquipAgent a)
    {
        // Removes the piece from both the archive and the live list.
        if (a == null) return;
        _archive.Del(a.ID);
        m_equipList.Remove(a);
    }

    //出售装备
    public XNumber Sell(long id)
    {
        var r = m_getAgent(id);
        if (r == null)
        {
            return XNumber.Zero;
        }
        // Worn pieces can't be sold and yield zero, the same as unknown IDs.
        if (r.IsEquiped)
        {
            return XNumber.Zero;
        }

        // The price is read before deletion, then credited as silver.
        var silver = r.SellPrice;
        m_deleteEquip(r);
        Player.Current.Warehouse.Add(GoodsManager.Instance.SilverID, silver);
        return silver;
    }

    public int EquipLevelUp(long id, Action callback)
    {
        return 0;
    }
    //获得本次精炼后的属性预览
    public EquipAttrInfo[] GetRefineAttrPreview(long id)
    {
        var a = m_getAgent(id);
        if (a == null)
        {
            return null;
        }
        // Previews the next level at the current strength.
        return a.LevelUpPreview(a.Level + 1, a.strength);
    }
    /// <summary>
    /// Return codes: 0 refined one level, 1 already at max level, 2 not enough refine items, 3 no
    /// such equip; the callback gets the number of levels gained.
    /// </summary>
    public int RefineOnece(long id, Action<int> callback)
    {
        var r = m_getAgent(id);
        if (r == null)
        {
            return 3;
        }
        if (r.Level >= r.MaxLevel)
        {
            return 1;
        }
        var cost = r.LevelUpCost;
        if (!Player.Current.Warehouse.Del(DuanZaoCore.Instance.RefineItemID, cost))
        {
            return 2;
        }
        r.SetLevel(r.Level + 1);
        if (callback!=null)
        {
            callback(1);
        }
        return 0;
    }

    public int RefineToMax(long id, Action<int> callback)
    {
        var r = m_getAgent(id);
        if (r == null)
        {
            return 3;
        }
        if (r.Level >= r.MaxLevel)
        {
            return 1;
        }
        var cost = r.LevelUpCost;
        var total = Player.Current.Warehouse.Count(DuanZaoCore.Instance.RefineItemID);
        if (total < cost)
        {
            return 2;
        }
        // Levels bought are whole multiples of the per-level cost, capped by the levels left.
        // Example: 25 items, cost 4, level 7 of 10: 6 affordable, capped to 3, so 12 items are
        // taken.
        var count = (int)(total/cost);
        var max = (int)(r.MaxLevel - r.Level);
        if (count > max)
            count = max;
        cost *= count;
        if (!Player.Current.Warehouse.Del(DuanZaoCore.Instance.RefineItemID, cost))
        {
            return 2;
        }
        r.SetLevel(r.Level + count);
        if (callback != null)
        {
            callback(count);
        }
        return 0;
    }

    //分解装备
    public int DecomposEquips(EquipInfo[] equips, Action<RewardConfigItem[]> callback)
    {
        // Always returns 0; a null or empty array does nothing.
        if (equips == null || equips.Length == 0)
        {
            return 0;
        }
        XNumber total = 0;
        for (int i = 0; i < equips.Length; ++i)
        {
            var info = equips[i];
            if (info == null) continue;
            // Unknown IDs are skipped, so a piece listed twice is paid for once, since the first
            // visit deletes it.
            var r = m_getAgent(info.ID);
            if (r == null)
            {
                continue;
            }
            // The item count comes from the passed info, not from the stored agent.
            total += info.DecomposItemCount;
            m_deleteEquip(r);
        }
        var refineid = DuanZaoCore.Instance.RefineItemID;
        //添加精炼道具数量
        Player.Current.Warehouse.Add(refineid, total);
        if (callback != null && total > 0)
        {
            var items = new RewardConfigItem[] { new RewardConfigItem(refineid, total) };
            callback(items);
        }
        return 0;
    }

    /// <summary>
    /// Result of GetRecastAttr: make-rate bounds for the recast, unsaved equips built at each
    /// bound, and the affix-line count bounds used for the roll.
    /// </summary>
    public struct RecastInfoPreview
    {
        public EquipInfo EquipMin;
        public EquipInfo EquipMax;
        public float MakeRateMin;
        public float MakeRateMax;
        public int AddAttribureCountMin;
        public int AddAttribureCountMax;
    }
    public float MinMakeRateCanCast { get { return 0.7f; } }
    public EquipInfo GetRecastPreviewEquip(EquipInfo source)
    {
        if (source == null)
        {
            return null;
        }
        // Quality 6 gives no preview; otherwise an unsaved piece one quality higher keeps type,
        // level, template, make rate and strength.
        if (source.Quality == 6)
        {
            return null;
        }
        var nextq = (GoodsQuality)(source.Quality + 1);
        var agent = m_createEquip((EquipType)source.Type, nextq, source.Level, (EquipTemplate)source.Class, source.MakeRate, source.strength);
        if (agent == null || !agent.Inited)
        {
            return null;
        }
        return agent.Info;
    }
    public RecastInfoPreview GetRecastAttr(EquipInfo source, EquipInfo[] costs)
    {
        var c = new RecastInfoPreview();
        if (source == null)
        {
            return c;
        }
        // rate sums the source's and each material's make rate; min and max track the lowest and
        // highest of them.
        var rate = source.MakeRate;
        var min = source.MakeRate;
        var max = source.MakeRate;
        if (costs != null)
        {
            for (int i = 0; i < costs.Length; ++i)
            {
                var info = costs[i];
                if (info == null) continue;
                if (min > info.MakeRate)
                    min = info.MakeRate;
                if (max < info.MakeRate)
                    max = info.MakeRate;
                rate += info.MakeRate;
            }
        }
        // Scaling by 0.2 averages five rates, the source plus the four materials Recast requires;
        // null entries still count in the divisor.
        rate *= 0.2f;
        // Materials averaging above source plus 0.1 lift the floor to the midpoint of average and
        // source, keeping the highest rate as ceiling. Example: source 0.6, materials 0.8, 0.9,
        // 0.7, 0.8: average 0.76, range 0.68 to 0.9.
        if (rate > source.MakeRate + 0.1f)
        {
            //根据本次材料制作度区间，判断装备制作值区间
            min = (rate + source.MakeRate) * 0.5f;
        }
        else
        {
            // Otherwise the ceiling drops to the midpoint of average and highest rate, and the
            // floor becomes the lowest rate times 0.8, or 0.9 of the new ceiling when within 0.05
            // of it. Example: source 0.8, materials 0.5, 0.6, 0.7, 0.8: average 0.68, max 0.74,
            // min 0.4.
            max = (rate + max) * 0.5f;
            if (min > max - 0.05f)
            {
                min = max * 0.9f;
            }
            else
            {
                min = min * 0.8f;
            }
        }

        var q = source.Quality + 1;
        var m = m_getAdditionAttribureCountRange(q, min);
        var x = m_getAdditionAttribureCountRange(q, max);
        // Count bounds come from the next quality at each end; when one end has no range the other
        // end's value stands in, and 0 when neither has.
        c.AddAttribureCountMin = m == null ? (x == null ? 0 : x[0]) : m[0];
        c.AddAttribureCountMax = x == null ? (m == null ? 0 : m[1]) : x[1];
        c.MakeRateMin = min;
        c.MakeRateMax = max;
        c.EquipMin = m_createEquip((EquipType)source.Type, (GoodsQuality)q, source.Level, (EquipTemplate)source.Class, min, source.strength);
        c.EquipMax = m_createEquip((EquipType)source.Type, (GoodsQuality)q, source.Level, (EquipTemplate)source.Class, max, source.strength);

        return c;
    }
    public GoodsQuality MinRecastQuality { get { return GoodsQuality.Green; } }
    public GoodsQuality MaxRecastQuality { get { return GoodsQuality.Yellow; } }
    /// <summary>
    /// Return codes: 0 done, 1 a material is worn, 2 materials aren't exactly four distinct known
    /// pieces, 3 no such source, 4 source above the top recast quality or new piece failed, 5
    /// source below the lowest.
    /// </summary>
    public int Recast(long id, EquipInfo[] cost, Action<EquipInfo> callback)
    {
        if (cost == null || cost.Length != 4)
        {
            return 2;
        }
        var r = m_getAgent(id);
        if (r == null)
        {
            return 3;
        }
        if (r.Quality > (int)MaxRecastQuality)
        {
            return 4;
        }
        if (r.Quality < (int)MinRecastQuality)
        {
            return 5;
        }

        // All materials are checked before any is deleted; the inner loop rejects a piece listed
        // twice.
        for (var i = 0; i < cost.Length; ++i)
        {
            var info = cost[i];
            if (info == null || info.ID <= 0 || m_getAgent(info.ID) == null)
            {
                return 2;
            }
            for (var j = 0; j < i; ++j)
            {
                if (cost[j].ID == info.ID)
                {
                    return 2;
                }
            }

            if (info.IsEquiped)
            {
                return 1;
            }
        }

        var cfg = GetRecastAttr(r, cost);
        // Float Random.Range includes both ends, so the new make rate falls within the previewed
        // bounds.
        var rate = UnityEngine.Random.Range(cfg.MakeRateMin, cfg.MakeRateMax);

        //删除材料装备
        for (int i = 0; i < cost.Length; ++i)
        {
            var info = m_getAgent(cost[i].ID);
            if (info == null)
            {
                return 2;
            }
            m_deleteEquip(info);
        }

        //添加新的装备
        var newq = r.Quality + 1;
        // Created without affix lines so the roll below uses the previewed count bounds; it takes
        // a fresh ID, and the source is deleted only afterwards.
        var equip = m_addEquip((EquipType)r.Type, (GoodsQuality)newq, r.Level, (EquipTemplate)r.Class, rate, r.strength, false);
        if (equip == null)
        {
            return 4;
        }
        //增加永久属性
        m_makeEquipAdditionAttribute(equip, cfg.AddAttribureCountMin, cfg.AddAttribureCountMax);

        //如果装备穿着，替换之
        if (r.IsEquiped)
        {
            PlayerBodyCore.Instance.PutOffEquip(r, 0);
            PlayerBodyCore.Instance.WareEquip(equip.ID, 0);
        }

        m_deleteEquip(r);

        if (callback != null)
        {
            callback(equip.Info);
        }

        return 0;
    }
}
