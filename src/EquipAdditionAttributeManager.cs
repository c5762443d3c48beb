/*
 * Loads equipment addition-attribute rows and game constants into a lazily created singleton, then
 * uses them to pick attribute IDs and turn stored roll values into a quality tier and a scaled
 * stat. The constructor fills m_baseInfos (one entry per row whose "attr" maps to a battle
 * attribute), the per-quality thresholds in m_colorValues and the per-quality factors in
 * m_colorFoctor, and every later method only reads this state. RandomAttributes chooses IDs for an
 * equipment type and quality window. GetEquipAttr takes such an ID with a level and a roll value
 * in 0..MaxValue, gets the level-scaled range through GetAdditionAttrInfo and interpolates inside
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class EquipAdditionAttributeManager
{
    static EquipAdditionAttributeManager _instance = null;
    /// <summary>
    /// Creates the instance on first access with no locking, so every config-table read happens
    /// inside that first call.
    /// </summary>
    public static EquipAdditionAttributeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EquipAdditionAttributeManager();
            }
            return _instance;
        }
    }

    private EquipAdditionAttributeConfig[] m_configs;

    
    private List<BaseEquipAdditionAttribute> m_baseInfos = new List<BaseEquipAdditionAttribute>();

    /// <summary>
    /// 附加属性颜色对应的属性值
    /// </summary>
    private List<long> m_colorValues = new List<long>();

    /// <summary>
    /// Upper bound of a roll value and the divisor used in GetEquipAttr; stays 10000 only when the
    /// constants row is missing.
    /// </summary>
    private long m_valueMax = 10000;

    /// <summary>
    /// One multiplier per quality index, applied to the interpolated value in GetEquipAttr.
    /// </summary>
    private List<float> m_colorFoctor = new List<float>();

    private EquipAdditionAttributeManager()
    {
        m_configs = Configs<EquipAdditionAttributeConfigs, EquipAdditionAttributeConfig>.Instance.GetAll();

        m_baseInfos.Clear();
        for (int i = 0; i < m_configs.Length; ++i)
        {
            EquipAdditionAttributeConfig data = m_configs[i];

            EquipAdditionAttribute attrInfo = new EquipAdditionAttribute();
            attrInfo.ID = data.ID;

            // Rows whose "attr" does not parse to a known attribute are skipped entirely, so their
            // IDs are never found by GetAdditionAttrInfo.
            BattleAttributeIDS attrID = Utils.StrToEnum<BattleAttributeIDS>(
                data.Get<string>("attr"), BattleAttributeIDS.non, true);
            if (attrID == BattleAttributeIDS.non)
            {
                continue;
            }
            attrInfo.AttrID = attrID;
            attrInfo.MinValue = data.Get<float>("min_percent");
            attrInfo.MaxValue = data.Get<float>("max_percent");

            BaseEquipAdditionAttribute baseAttr = new BaseEquipAdditionAttribute();
            baseAttr.AttributeInfo = attrInfo;
            baseAttr._max_grow_percent = data.Get<float>("max_grow_percent");
            baseAttr._quality_limit = data.Get<int>("quality_limit");
            baseAttr._item_id = data.Get<long>("item_id");
            baseAttr._item_count = data.Get<long>("item_count");
            baseAttr._weight = data.Get<long>("weight");

            // equip_types holds 1-based type numbers separated by "|"; "1|3" sets slots 0 and 2,
            // while non-numeric or out-of-range entries are ignored.
            bool[] equipTypes = new bool[(int)EquipType.max];
            string typesStr = data.Get<string>("equip_types");
            if(!string.IsNullOrEmpty(typesStr))
            {
                string[] subtypes = typesStr.Split('|');
                if (subtypes != null)
                {
                    for (int j = 0; j < subtypes.Length; ++j)
                    {
                        int tp = 0;
                        if (int.TryParse(subtypes[j], out tp))
                        {
                            if (tp > 0 && tp <= equipTypes.Length)
                                equipTypes[tp - 1] = true;
                        }
                    }
                }
            }            
            baseAttr._equipType = equipTypes;
            
            m_baseInfos.Add(baseAttr);
        }

        GameConstConfig config = Configs<GameConstConfigs, GameConstConfig>.Instance.Const;
        // Without the constants row both lists stay empty and m_valueMax keeps its default.
        if (config != null)
        {
            m_valueMax = config.Get<long>("equip_addition_max");

            string colors = config.Get<string>("equip_addition_color", string.Empty);
            string[] values = colors.Split(';');
            for (int i = 0; i < values.Length; ++i)
            {
                long cv = 0;
                if (long.TryParse(values[i], out cv))
                {
                    // Thresholds above the maximum are clamped to it.
                    if (cv > m_valueMax)
                        cv = m_valueMax;
                    m_colorValues.Add(cv);
                }
            }
            int max = (int)GoodsQuality.max;
            // Pads to one threshold per quality; with max 10000, "0;3000;6000" and five qualities
            // give 0,3000,6000,10000,10000.
            if (m_colorValues.Count < max)
            {
                int tc = m_colorValues.Count;
                for (int i = tc; i < max; ++i)
                {
                    m_colorValues.Add(m_valueMax);
                }
            }

            string cColors = config.Get<string>("equip_addition_color_factor", string.Empty);
            string[] cfactors = cColors.Split(';');
            for (int i = 0; i < cfactors.Length; ++i)
            {
                float factor = 0.0f;
                if (float.TryParse(cfactors[i], out factor))
                {
                    m_colorFoctor.Add(factor);
                }
            }
            if (m_colorFoctor.Count < max)
            {
                int tc = m_colorFoctor.Count;
                // Missing factors repeat the last parsed factor, or 1.0 when none parsed.
                var default_factor = (tc > 0) ? m_colorFoctor[tc - 1] : 1.0f;
                for (int i = tc; i < max; ++i)
                {
                    m_colorFoctor.Add(default_factor);
                }
            }
        }
    }

    public long MaxValue
    {
        get { return m_valueMax; }
    }

    /// <summary>
    /// Returns the inclusive [low, high] roll range of a quality after clamping the index into the
    /// list; with thresholds 0,3000,6000,10000,10000, color 1 gives [3000,5999] and the last color
    /// gives [10000,10000].
    /// </summary>
    public long[] GetAttrColorValueRange(int color)
    {
        long[] result = new long[2];
        
        if (color < 0)
            color = 0;
        if (color >= m_colorValues.Count)
            color = m_colorValues.Count - 1;

        result[0] = m_colorValues[color];
        ++color;
        if (color == m_colorValues.Count)
            result[1] = m_valueMax;
        else
            result[1] = m_colorValues[color] - 1;

        return result;
    }

    public EquipAdditionAttribute GetAttrInfo(long id, long lv, GoodsQuality q)
    {
        return new EquipAdditionAttribute();
    }

    /// <summary>
    /// Keeps the last index from 1 upward whose threshold is at most v, so index 0 covers
    /// everything below the second threshold; with 0,3000,6000,10000,10000, v=6500 gives 2 and
    /// v=10000 gives 4.
    /// </summary>
    public GoodsQuality GetQualityByValue(long v)
    {
        int id = 0;
        for (int i = 1; i < m_colorValues.Count; ++i)
        {
            long color = m_colorValues[i];
            if (color > v)
                break;
            id = i;
        }

        /// max
        if (id >= (int)GoodsQuality.max)
            id = (int)GoodsQuality.max - 1;

        return (GoodsQuality)id;
    }

    public EquipAttrInfo GetEquipAttr(long id, long lv, long value)
    {
        EquipAttrInfo result = new EquipAttrInfo();
        if (lv < 1)
            lv = 1;
        // An unknown ID or a failed calculation comes back with ID 0, and the result is then
        // returned unset.
        EquipAdditionAttribute attr = GetAdditionAttrInfo(id, lv);
        if (attr.ID > 0)
        {
            result.Qualiy = GetQualityByValue(value);

            int iQuality = (int)result.Qualiy;
            float f = 1.0f;
            // Qualities beyond the factor list keep the factor 1.0.
            if (iQuality < m_colorFoctor.Count)
            {
                f = m_colorFoctor[iQuality];
            }

            // Linear interpolation by value/m_valueMax; with min 10, max 20, value 2500 and max
            // 10000 this gives 12.5 before the quality factor.
            XNumber tV = attr.MinValue + (attr.MaxValue - attr.MinValue) * (XNumber)(value * 1.0f / m_valueMax);
            if (tV == (XNumber)0)
            {
                // Only logs the zero result; the value is still scaled and returned.
                Debug.LogError(string.Format("EquipAdditionAttributeAgent:22222 id:{0} l:{1} v:{2}", id, lv, value));
            }

            tV *= (XNumber)f;

            result.Value = tV;
            result.AttrID = attr.AttrID;
        }
        return result;
    }

    BaseEquipAdditionAttribute[] m_getAllAttributeEquipType(EquipType t, int minq, int maxq)
    {
        // Converts the 1-based type to the slot index used when equip_types was parsed.
        int tid = (int)t - 1;
        int qa = minq;
        int qb = maxq;
        List<BaseEquipAdditionAttribute> ret = new List<BaseEquipAdditionAttribute>();
        for (int i = 0; i < m_baseInfos.Count; ++i)
        {
            var bi = m_baseInfos[i];
            // The quality window is inclusive at both ends.
            if (bi._equipType[tid]
                && bi._quality_limit >= qa
                && bi._quality_limit <= qb)
            {
                ret.Add(bi);
            }                
        }

        return ret.ToArray();
    }

    public EquipAdditionAttribute GetAdditionAttrInfo(long id, long lv)
    {
        for (int i = 0; i < m_baseInfos.Count; ++i)
        {
            BaseEquipAdditionAttribute baseInfo = m_baseInfos[i];

            if (baseInfo.AttributeInfo.ID == id)
            {
                // The first row with a matching ID wins.
                return m_calcAttrValue(baseInfo, lv);
            }
        }
        return new EquipAdditionAttribute();
    }

    EquipAdditionAttribute m_calcAttrValue(BaseEquipAdditionAttribute baseInfo, long lv)
    {
        BattleAttributeIDS attrID = baseInfo.AttributeInfo.AttrID;
        BattleAttributeConfig attrConfig = Configs<BattleAttributeConfigs, BattleAttributeConfig>.Instance.Get(attrID);

        EquipAdditionAttribute attr = new EquipAdditionAttribute();
        if (attrConfig == null)
        {
            Debug.LogError(string.Format("EquipAdditionAttribute error:111111,{0}", attrID));
            return attr;
        }

        XNumber baseValue = 0;
        XNumber minValue = 0;
        XNumber maxValue = 0;
        if (lv < 1)
            lv = 1;
        // Growth adds (lv-1)*max_grow_percent to both bounds before they are scaled; min 0.1, max
        // 0.2, growth 0.01 and lv 5 give 0.14..0.24.
        float growPercent = (lv - 1) * baseInfo._max_grow_percent;
        /// 极品附加属性数值不走配置表
        if (EquipAttributeTemplate.Instance.Contains(attrID))
        {
            baseValue = EquipAttributeTemplate.Instance.GetValue(attrID, lv);
        }
        else if (attrConfig.IsPercent)
        {
            // Percent attributes use base 1, so the grown bounds are the final percent values.
            baseValue = 1;
        }
        else
        {
            // Non-percent attributes without a template entry are rejected with an empty result
            // (ID 0).
            Debug.LogError(string.Format("EquipAdditionAttribute error:222222,{0}", attrID));
            return attr;
        }

        minValue = baseInfo.AttributeInfo.MinValue + growPercent;
        maxValue = baseInfo.AttributeInfo.MaxValue + growPercent;

        minValue = baseValue * minValue;
        maxValue = baseValue * maxValue;
        // A zero bound also yields ID 0, which makes GetEquipAttr return an unset result.
        if (minValue == 0 || maxValue == 0)
        {
            Debug.LogError(string.Format("EquipAdditionAttribute error:333333,{0}", attrID));
            return attr;
        }

        attr.ID = baseInfo.AttributeInfo.ID;
        attr.AttrID = attrID;
        attr.MinValue = minValue;
        attr.MaxValue = maxValue;

        return attr;
    }

    /// <summary>
    /// Returns the chosen attribute IDs, or null when nothing can be chosen.
    /// </summary>
    public long[] RandomAttributes(EquipType t, int count, int minq, int maxq)
    {
        BaseEquipAdditionAttribute[] attrs = m_getAllAttributeEquipType(t, minq, maxq);
        List<BaseEquipAdditionAttribute> all = new List<BaseEquipAdditionAttribute>();
        List<long> ids = new List<long>();

        // When the candidates do not exceed count, all are taken with no random pick.
        if (attrs.Length <= count)
        {
            for (int i = 0; i < attrs.Length; ++i)
            {
                all.Add(attrs[i]);
            }
        }
        else
        {
            // Each candidate's weight comes from its configured weight column.
            WeightRandom<BaseEquipAdditionAttribute> r =
             new WeightRandom<BaseEquipAdditionAttribute>(attrs, (item) =>
             {
                 return item._weight;
             });
            r.IsDeleteSelected = true;
            var selectedAttrs = r.Random(count);
            // A null pick result is passed on as null.
            if (null == selectedAttrs)
            {
                return null;
            }

            for (int i = 0; i < selectedAttrs.Length; ++i)
            {
                all.Add(selectedAttrs[i]);
            }
        }

        for (int i = 0; i < all.Count; ++i)
        {
            BaseEquipAdditionAttribute b = all[i];
            var attr = b.AttributeInfo;
            // Only IDs above zero are returned; an empty list becomes null.
            if (attr.ID > 0)
            {
                ids.Add(attr.ID);
            }
        }

        if (ids.Count == 0)
        {
            return null;
        }

        return ids.ToArray();
    }
}
