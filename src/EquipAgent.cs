/*
 * Builds a runtime equipment item from a saved EquipConfig and keeps its derived numbers in step.
 * The constructor reads the part, quality and display templates and turns up to three part
 * attributes into per-level factors. It then calls SetLevel and SetStrength, which share
 * m_baseAttrValues (the level's values without strength) and write BaseAttr and the config back.
 * Power is recomputed after changes only once Inited is true, so the constructor computes it once
 * at the end. Price, decompose count and level-up cost come from quality coefficients and powers
 * of two or ten of the level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Equipment item backed by an EquipConfig; if any template lookup in the constructor fails, the
/// object keeps Inited false and most stats stay unset.
/// </summary>
class EquipAgent : EquipInfo
{
    private EquipConfig m_config;
    public EquipAdditionAttributeAgent AdditionAttributeMgr;

    /// <summary>
    /// Quality-template price, scaled by level in CalcPrice.
    /// </summary>
    private XNumber m_basePrice;
    /// <summary>
    /// Per-attribute multipliers (part rate times quality factor times MakeRate) that
    /// LevelUpPreview applies to the attribute template's value for a level.
    /// </summary>
    private List<EquipAttrInfo> m_baseAttrFactor = new List<EquipAttrInfo>();
    /// <summary>
    /// Attribute values for the current level before strength is added; strength previews are built
    /// from these, not from BaseAttr.
    /// </summary>
    private List<EquipAttrInfo> m_baseAttrValues = new List<EquipAttrInfo>();
    /// <summary>
    /// Quality attr_factor times MakeRate; stays 1 if the constructor returns before the quality
    /// template is read.
    /// </summary>
    private float m_attrFactor = 1f;
    private string m_cfgName = string.Empty;

    public EquipAgent(EquipConfig cfg)
    {
        Inited = false;
        this.ID = cfg.ID;
        this.m_config = cfg;

        int etype = cfg.Class;
        int pType = cfg.Type;
        int quality = cfg.Quality;
        long level = cfg.Level;

        this.Type = (EquipType)cfg.Type;
        this.Class = (EquipTemplate)cfg.Class;
        this.MakeRate = cfg.MakeRate;


        // Levels fall into bands of 100: level 250 gives UseLevel 200 and MaxLevel 299, while any
        // level below 100 gives UseLevel 1 and MaxLevel 100.
        this.UseLevel = (long)(level / 100) * 100;
        if (this.UseLevel < 1) this.UseLevel = 1;
        this.MaxLevel = this.UseLevel + 99;


        // Each early return below leaves Inited false, BaseAttr unset and AdditionAttributeMgr
        // null.
        EquipPartTempConfig pCfg = EquipPartTempConfigs.Instance.Get(etype, pType);
        if (pCfg == null)
        {
            return;
        }

        EquipQualityTempConfig qCfg = EquipQualityTempConfigs.Instance.Get(quality);
        if (qCfg == null)
        {
            return;
        }

        IItem equipInfo = EquipManager.Instance.GetInfoByParam(etype, pType, UseLevel);
        if (equipInfo == null)
        {
            return;
        }

        float qAttrFactor = qCfg.Get<float>("attr_factor", 1f);
        // For example attr_factor 1.5 and MakeRate 0.8 give a factor of 1.2 for every attribute.
        this.m_attrFactor = qAttrFactor * cfg.MakeRate;
        int qAttrCount = qCfg.Get<int>("attr_count", 0);
        this.m_basePrice = qCfg.Get<long>("price", 0);

		// Reads the part template's attr1..attr3 and rate1..rate3 pairs; a slot is skipped when
		// its name is empty or its rate is not positive.
		for (int index = 1; index <= 3;index++ )
        {
            string attrName = string.Format("attr{0}", index);
            attrName = pCfg.Get<string>(attrName);

            if (string.IsNullOrEmpty(attrName))
            {
                continue;
            }

            float attrRate = pCfg.Get<float>(string.Format("rate{0}",index));

            if (attrRate <= 0)
            {
                continue;
            }

            EquipAttrInfo attrInfo = new EquipAttrInfo()
            {
                AttrID =  Utils.StrToEnum<BattleAttributeIDS>(attrName,BattleAttributeIDS.hp_body, true),
                Qualiy = GoodsQuality.White,
                Value  = attrRate * this.m_attrFactor,
            };
            m_baseAttrFactor.Add(attrInfo);
        }

        // With no usable attributes the item stays uninitialised.
        if (m_baseAttrFactor.Count == 0)
        {
            return;
        }

        this.m_cfgName = equipInfo.Name;
        this.Desc      = equipInfo.Desc;
        this.Icon      = equipInfo.Icon;
        this.Quality   = quality;
        // SetLevel must run before SetStrength, because SetStrength builds its preview from the
        // m_baseAttrValues that SetLevel fills.
        this.SetLevel(level);
        // The saved strength is applied on top of the level's values.
        this.SetStrength(cfg.Strength);

        this.AdditionAttributeMgr = new EquipAdditionAttributeAgent(m_config.AdditionAttribute);
        // Later changes to the addition attributes refresh Addttr and, once Inited, Power.
        this.AdditionAttributeMgr.OnAttributeChange = m_onAdditionAttrChange;
        this.Addttr = this.AdditionAttributeMgr.Attribute;
        this.CalcPrice();
        // Inited is set before the power pass so that later setters recompute power; the level-up
        // cost is computed only here.
        this.Inited = true;
        this.m_calcPower();
        this.m_levelUpCost();
    }

    public EquipInfo Info { get { return this; } }
    public EquipConfig Config { get { return this.m_config; } }
    public bool Inited { get; private set; }

    /// <summary>
    /// An ID can be assigned only while the current one is zero or negative; it is written into the
    /// config first, and the result reports whether the property now holds it.
    /// </summary>
    public bool SetID(long id)
    {
        if (this.ID > 0)
            return false;
        this.m_config.ID = id;
        this.ID = this.m_config.ID;
        return this.ID == id;
    }

    private void m_onAdditionAttrChange()
    {
        this.Addttr = this.AdditionAttributeMgr.Attribute;
        if(this.Inited)
            this.m_calcPower();
    }

    /// <summary>
    /// Adds strength linearly: each value gains max(10% of its input value, 1) per strength level,
    /// so 50 at strength 3 gives 50 + 5*3 = 65 and 4 gives 4 + 1*3 = 7. Level 0 returns the input
    /// array itself; null or empty input returns null.
    /// </summary>
    private EquipAttrInfo[] m_strengthPreview(EquipAttrInfo[] baseAttrs, int level)
    {
        if (baseAttrs == null || baseAttrs.Length == 0)
        {
            return null;
        }

        if (level == 0)
        {
            return baseAttrs;
        }

        EquipAttrInfo[] newAttrs = new EquipAttrInfo[baseAttrs.Length];
        for (int index = 0; index < baseAttrs.Length;++index )
        {
            EquipAttrInfo temp = baseAttrs[index];
            XNumber attrValue = temp.Value * 0.1f;

            if (attrValue < 1)
            {
                attrValue = 1;
            }
            temp.Value = temp.Value + attrValue * level;
            newAttrs[index] = temp;
        }

        return newAttrs;
    }

    private void m_calcPower()
    {
        // Power sums the base attributes and, when present, the addition attributes through
        // BattlePowerCalc.
        BattlePowerCalc pc = new BattlePowerCalc();
        for (int index = 0; index < this.BaseAttr.Length; index++)
        {
            EquipAttrInfo temp = this.BaseAttr[index];
            pc.AddAttr(temp.AttrID, temp.Value);
        }
        if (this.Addttr != null)
        {
            for (int index = 0; index < this.Addttr.Length; index++)
            {
                EquipAttrInfo temp = this.Addttr[index];
                pc.AddAttr(temp.AttrID, temp.Value);
            }
        }
        this.Power = pc.Value;
    }

    /// <summary>
    /// 强化
    /// </summary>
    /// <returns>返回强化的属性预览</returns>
    public EquipAttrInfo[] SetStrength(int level)
    {
        // Strength can only rise: a target at or below the current strength returns null and
        // changes nothing.
        int result = level - this.strength;
        if (result <= 0)
        {
            return null;
        }

        // The preview starts from the unstrengthened level values, so the result is absolute for
        // the target level, not added onto the current BaseAttr.
        EquipAttrInfo[] previews = m_strengthPreview(this.m_baseAttrValues.ToArray(), level);
        if (previews == null)
        {
            return null;
        }

        // The returned array holds per-attribute gains: a base of 50 going from strength 2 (60) to
        // 3 (65) reports 5. Entries whose AttrID differs at the same index are left out.
        List<EquipAttrInfo> diff = new List<EquipAttrInfo>();
        for (int index = 0; index < this.m_baseAttrValues.Count; index++)
        {
            EquipAttrInfo temp  = this.BaseAttr[index];
            EquipAttrInfo ltemp = previews[index];
            if(temp.AttrID == ltemp.AttrID)
            {
                temp.Value = ltemp.Value - temp.Value;
                diff.Add(temp);
            }
        }

        this.BaseAttr = previews;
        this.strength = level;

        if(this.Inited)
            this.m_calcPower();

        // The new strength is written back to the config, which the constructor reads as
        // cfg.Strength.
        if (m_config != null)
        {
            m_config.Strength = level;
        }

        return diff.ToArray();
    }

	public void SetBEquiped(bool equiped){
		this.IsEquiped = equiped;
	}


    public void CalcPrice()
    {
        // Price doubles every ten levels from level 20: level 35 gives (long)3.5 - 1 = 2, so base
        // price times 4, while levels below 20 keep the base price.
        long tempLevel = (long)(this.Level * 0.1f) - 1;
        if (tempLevel < 0)
        {
            tempLevel = 0;
        }

        XNumber dynPrice = this.m_basePrice * XNumber.Pow(2, tempLevel);

        // Adds the total cost of all strength levels from 0 up to the current strength.
        XNumber str_cost = GetStrengthCost((int)this.Quality, (long)this.UseLevel, 0, (int)this.strength); 

        this.Price = dynPrice + str_cost;
    }
    /// <summary>
    /// 分解返回道具数量
    /// </summary>
    private XNumber m_calcDecomposItemCount()
    {
        // Quality indexes this table after clamping to 0..6.
        float[] soulQualityCoeff = { 0.8f, 1f, 1.2f, 1.5f, 2f, 2.5f, 3f};

        int tempQuality = (int)this.Quality;
        if (tempQuality < 0) tempQuality = 0;
        if (tempQuality >= soulQualityCoeff.Length) tempQuality = soulQualityCoeff.Length - 1;
        float qualityCoeff = soulQualityCoeff[tempQuality];

        // per is 10 to the power of the level band: UseLevel 1 gives 1, UseLevel 200 gives 100.
        XNumber per = XNumber.Pow(10, (long)this.UseLevel / 100);
        if (per < 1)
        {
            per = 1;
        }

        // Example: UseLevel 1, Level 50, quality 1 gives per 1 and 10 + (50 - 1 + 2) * 1 * 1 = 61,
        // whose floored quarter is 15.
        XNumber result = 10 * per;
        long tempLevel = (long)this.Level - (long)this.UseLevel + 2;
        result += tempLevel * per * qualityCoeff;
        result = XNumber.Floor(result / 4);
        return result;
    }


    /// <summary>
    /// Computes the values for a level, clamped to MaxLevel, as the attribute template's value
    /// times each factor, floored. slv only selects the mode: -1 or any positive value applies the
    /// current strength (not slv), while 0 or another negative value returns raw values.
    /// </summary>
    public EquipAttrInfo[] LevelUpPreview(long level,long slv = -1)
    {
        if (level > this.MaxLevel)
        {
            level = this.MaxLevel;
        }

        List<EquipAttrInfo> tempInfos = new List<EquipAttrInfo>();
        EquipAttributeTemplate  template = EquipAttributeTemplate.Instance;
        //计算当前等级的属性
        for (int index = 0; index < this.m_baseAttrFactor.Count; index++)
        {
            EquipAttrInfo temp = this.m_baseAttrFactor[index];
            XNumber ft  = template.GetValue(temp.AttrID, level);
            ft *= temp.Value;
            temp.Value = XNumber.Floor(ft);
            tempInfos.Add(temp);
        }

        if (slv > 0 || slv == -1)
        {
            return this.m_strengthPreview(tempInfos.ToArray(), this.strength);
        }

        return tempInfos.ToArray();
    }

    public void SetLevel(long level)
    {
        // An unchanged level returns at once; a level above MaxLevel is clamped, lower values are
        // not.
        if (level == this.Level)
        {
            return;
        }

        if (level >= this.MaxLevel)
        {
            level = this.MaxLevel;
        }

        // Level values are rebuilt without strength (slv 0), and any strength is then reapplied
        // from them.
        m_baseAttrValues.Clear();
        m_baseAttrValues.AddRange(this.LevelUpPreview(level,0));
        this.Level = level;

        if (this.strength > 0)
        {
            this.BaseAttr = m_strengthPreview(m_baseAttrValues.ToArray(), this.strength);

            if(this.Inited)
                this.m_calcPower();
        }
        else
        {
            this.BaseAttr = m_baseAttrValues.ToArray();

            if(this.Inited)
                this.m_calcPower();
        }
        if (m_config != null)
        {
            m_config.Level = this.Level;
        }
        // The display name is the template name followed by the level.
        this.Name = string.Format("{0} {1}级", this.m_cfgName, this.Level);
        this.DecomposItemCount = m_calcDecomposItemCount();
    }

    private void m_levelUpCost()
    {
        // Quality indexes this table after clamping to 0..6; qualities 0 and 1 share a coefficient
        // of 1.
        float[] qualityCoeff = { 1f, 1f, 1.5f, 2f, 3f, 4f, 5f };
        int tempQuality = (int)this.Quality;
        if (tempQuality < 0) tempQuality = 0;
        if (tempQuality >= qualityCoeff.Length) tempQuality = qualityCoeff.Length - 1;
        float coeff = qualityCoeff[tempQuality];

        // Cost is 10 to the power of the level band times the coefficient, at least 1: UseLevel
        // 200 with quality 2 gives 100 * 1.5 = 150.
        long per = this.UseLevel / 100;
        XNumber result = XNumber.Pow(10, per) * coeff;
        if (result < 1)
        {
            result = 1;
        }

        this.LevelUpCost = XNumber.Floor(result);
    }
 

    /// <summary>
    /// 强化从startlv开始
    /// </summary>
    /// <returns>The strength cost.</returns>
    /// <param name="quality">Quality.</param>
    /// <param name="equiplv">Equiplv.</param>
    /// <param name="startlv">Startlv.</param>
    /// <param name="lvCount">Lv count.</param>
    public static XNumber GetStrengthCost(int quality, long equiplv, int startlv, int lvCount = 1)
    {
        // At most 100 - startlv levels are charged, so costs are counted only up to strength 100.
        if (lvCount > 100 - startlv)
        {
            lvCount = 100 - startlv;
        }

        if (lvCount == 0)
        {
            return 0;
        }

        EquipQualityTempConfig qCfg = EquipQualityTempConfigs.Instance.Get(quality);
        if (qCfg == null)
        {
            // An unknown quality yields MaxValue.
            return XNumber.MaxValue;
        }
        float grow_cost_factor = qCfg.Get<float>("grow_cost_factor", 1.0f);

        // The multiplier doubles every ten equipment levels from level 20: equiplv 1 gives 1,
        // while 200 gives 2^19, each times grow_cost_factor.
        long tempLevel = (long)(equiplv * 0.1f) - 1;
        if (tempLevel < 0)
        {
            tempLevel = 0;
        }

        XNumber per   = XNumber.Pow(2, tempLevel) * grow_cost_factor;

        // Level k costs 100 + 10k, so lvCount levels from startlv sum to n*lvCount +
        // 5*lvCount*(lvCount-1); three levels from 0 give 100 + 110 + 120 = 330.
        XNumber n = (100 + startlv * 10);
        XNumber cost = n * lvCount + (lvCount - 1) * lvCount *5;
        XNumber result = cost * per;
        return result;
    }
   
}
