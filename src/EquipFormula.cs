/*
 * Equipment recipe that tracks a proficiency level, ColorLevel, through accumulated experience,
 * and from it derives percentage chances for quality tiers 2 to 5. The constructor first works out
 * a bonus factor from how far the core's level exceeds the recipe level, then loads level data
 * from the saved experience. OnProduction weighs the core's counts of each result quality with the
 * daily luck value to get per-tier thresholds, rolls for a quality and creates the equipment. When
 * creation succeeds, m_addExp raises experience, possibly moves one level up, and writes the total
 * back to the config's "cexp" column.
 */
using System;
using UnityEngine;

public class EquipFormula : DuanZaoFormula
{
    #region Fields
    private EquipFormulaConfig m_config = null;
    private float m_duanzaoLevelRateFactor = 1.0f;
    #endregion

    public EquipFormula(DuanZaoCore core, EquipFormulaConfig cfg)
        : base(core, cfg)
    {
        Param = cfg.Get<string>("param");
        Target.param = Param;
        Equip = EquipManager.Instance.CreateEquip(Param);

        int cexp = cfg.Get<int>("cexp");

        // 计算等级系数 段造等级比公式等级每高1级 熟练度获得系数 +5%
        int off = core.Level - Level;
        // For example, core level 12 and recipe level 10 give off 2, so 0.1 and a factor of 1.1. A
        // core below the recipe level gives a negative value, which is clamped to 0, for a factor
        // of 1.0.
        m_duanzaoLevelRateFactor = off * 0.05f;
        if (m_duanzaoLevelRateFactor < 0)
            m_duanzaoLevelRateFactor = 0;
        m_duanzaoLevelRateFactor += 1;

        // Must run after the factor is set, because every tier rate is multiplied by it.
        m_initLevel(cexp);
        CurExp = cexp;
        // Stored last. m_addExp persists experience only when this is non-null.
        m_config = cfg;
    }

    /// <summary>
    /// 装备
    /// </summary>
    public EquipInfo Equip { get; private set; }
    public string Param { get; private set; }
    public int ColorLevel { get; private set; }
    public int CurExp { get; private set; }
    public int MaxExp { get; private set; }
    public float Color2Rate { get; private set; }
    public float Color3Rate { get; private set; }
    public float Color4Rate { get; private set; }
    public float Color5Rate { get; private set; }

    #region Funcs
    /// <summary>
    /// 初始化等级相关信息
    /// </summary>
    /// <param name="exp"></param>
    private void m_initLevel(int exp)
    {
        ColorLevel = 1;
        // If no level config comes back, ColorLevel stays 1 while MaxExp and every rate stay 0.
        // OnProduction's thresholds then come from the luck terms alone.
        var cfg = Configs<EquipFormulaLevelConfigs, EquipFormulaLevelConfig>.Instance.GetConfigByExp(exp);
        if (cfg == null)
            return;
        ColorLevel = (int)cfg.ID;
        MaxExp = cfg.Exp;
        Color2Rate = cfg.C2Rate * m_duanzaoLevelRateFactor; // 段造等级不高于公式等级 100% 每高1级 5%加成
        Color3Rate = cfg.C3Rate * m_duanzaoLevelRateFactor;
        Color4Rate = cfg.C4Rate * m_duanzaoLevelRateFactor;
        Color5Rate = cfg.C5Rate * m_duanzaoLevelRateFactor;
        // Rates are percentages compared against a 0–100 roll, so anything above 100 is capped.
        if (Color2Rate > 100f)
            Color2Rate = 100f;
        if (Color3Rate > 100f)
            Color3Rate = 100f;
        if (Color4Rate > 100f)
            Color4Rate = 100f;
        if (Color5Rate > 100f)
            Color5Rate = 100f;
    }

    /// <summary>
    /// Ignores non-positive gains and does nothing once the top level is reached. Experience is
    /// cumulative and is never reduced on level-up, and one call rises at most one level. Example:
    /// CurExp 95, MaxExp 100, gain 10 gives 105 &gt; 100, so the next level's MaxExp and rates
    /// load, ColorLevel goes up by one, and CurExp becomes 105.
    /// </summary>
    private void m_addExp(int e)
    {
        if (e <= 0)
            return;

        if (ColorLevel >= Configs<EquipFormulaLevelConfigs, EquipFormulaLevelConfig>.Instance.MaxLevel)
            return;

        int newExp = CurExp + e;
        if (newExp > MaxExp)
        {
            // 升级
            var cfg = Configs<EquipFormulaLevelConfigs, EquipFormulaLevelConfig>.Instance.Get(ColorLevel + 1);
            // A missing next-level config returns before CurExp is updated, so that gain is lost.
            if (cfg == null)
                return;

            MaxExp = cfg.Exp;
            Color2Rate = cfg.C2Rate * m_duanzaoLevelRateFactor;
            Color3Rate = cfg.C3Rate * m_duanzaoLevelRateFactor;
            Color4Rate = cfg.C4Rate * m_duanzaoLevelRateFactor;
            Color5Rate = cfg.C5Rate * m_duanzaoLevelRateFactor;
            if (Color2Rate > 100f)
                Color2Rate = 100f;
            if (Color3Rate > 100f)
                Color3Rate = 100f;
            if (Color4Rate > 100f)
                Color4Rate = 100f;
            if (Color5Rate > 100f)
                Color5Rate = 100f;
            ColorLevel++;
        }

        CurExp = newExp;

        if (m_config != null)
        {
            // Saved so the next construction reads it back through "cexp".
            m_config.Set<int>("cexp", newExp);
        }
    }
    #endregion

    protected override IItem OnProduction(Warehouse wh, float prate)
    {
        if (m_core == null)
            return null;

        // 段造的熟练度系数只影响段造的次数 不影响副产物的获得
        prate = 1f;

        int ncount = m_core.NormalCount; // 普通
        int goodCount = m_core.GoodCount; // 优秀
        int greatCount = m_core.GreatCount; // 罕见
        int perfectCount = m_core.PerfectCount; // 传说

        int totalCount = ncount + goodCount + greatCount + perfectCount;
        // Production needs at least Count results in total from the core. Otherwise nothing is
        // made.
        if (totalCount < Count)
            return null;

        // 计算奇幻玩法的这几个特殊比率
        float dayLuckValue = DailySuanguaCore.Instance.LuckDayValue;
        // Each threshold is the tier rate times a weighted share of better results, plus a luck
        // bonus; higher tiers get smaller weights. Example: 1 perfect and 3 normal give a total of
        // 4, so c5 = Color5Rate × 1.2 / 4 + luck × 0.1 = 0.3 × Color5Rate + 0.1 × luck.
        float c5 = Color5Rate * ((perfectCount * 1.2f + greatCount * 0.5f + goodCount * 0.1f) / totalCount) + dayLuckValue * 0.1f;
        float c4 = Color4Rate * ((perfectCount * 1.5f + greatCount * 1.0f + goodCount * 0.2f) / totalCount) + dayLuckValue * 0.15f;
        float c3 = Color3Rate * ((perfectCount * 1.8f + greatCount * 1.5f + goodCount * 0.3f) / totalCount) + dayLuckValue * 0.2f;
        float c2 = Color2Rate * ((perfectCount * 2.0f + greatCount * 2.0f + goodCount * 0.4f) / totalCount) + dayLuckValue * 0.25f;

        // Weighted average of all results, capped at 1. If every result is normal it is 0.2; if
        // every result is perfect it is 1.2, capped to 1.
        float luckRate = (perfectCount * 1.2f + greatCount * 0.8f + goodCount * 0.5f + ncount * 0.2f) / totalCount;
        if (luckRate > 1.0f)
            luckRate = 1.0f;

        int color = 1;
        // One roll is tested against c2 and then c3, and passing c3 gives tier 3 even when c2
        // failed. Tiers 4 and 5 each need a fresh roll, tried only after the tier below passed.
        float rate = UnityEngine.Random.value * 100; // 百分比
        if (rate <= c2)
            color = 2;
        if (rate <= c3)
        {
            color = 3;
            if (UnityEngine.Random.value * 100 <= c4)
            {
                color = 4;
                if (UnityEngine.Random.value * 100 <= c5)
                    color = 5;
            }
        }

        // The type, level and class come from the template equipment built from Param in the
        // constructor.
        var ret = EquipManager.Instance.AddEquip(Equip.Type, (GoodsQuality)color, Equip.Level, Equip.Class, luckRate, 0, true);

        // Experience is granted only when an item was returned: 10 per perfect and 1 per great.
        // For example, 2 perfect and 3 great give 23.
        if (ret != null)
        {
            // 打造成功后 按传说、罕见的数量获得熟练度
            m_addExp(perfectCount * 10 + greatCount * 1);
        }

        return ret;
    }
}
