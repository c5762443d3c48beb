/*
 * Builds a forging recipe from one config row. It reads the id, experience, level and use count,
 * and makes the target one unit of the configured item. It then gathers up to five source
 * ingredients from numbered columns. The core is stored for subclasses that produce items from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuanZaoFormula : ProductGoodsFormula
{
    #region Fields
    protected DuanZaoCore m_core;
    #endregion

    #region InitML
    public DuanZaoFormula(DuanZaoCore core, DuanZaoFormulaConfig cfg)
    {
        m_core = core;
        ID = cfg.Get<long>("id");
        Exp = cfg.Get<long>("exp");
        Level = cfg.Get<int>("level");
        Count = cfg.Get<int>("count");

        long targetcfgid = cfg.Get<long>("target");
        Target = new RewardConfigItem(targetcfgid, 1);

        List<RewardConfigItem> source = new List<RewardConfigItem>();
        // Reads column pairs source1/count1 through source5/count5. A pair is dropped when its id
        // or count is not positive, so empty slots may sit anywhere.
        for (int i = 1; i <= 5; i++)
        {
            long cfgid = cfg.Get<long>(string.Format("source{0}", i));
            double count = cfg.Get<double>(string.Format("count{0}", i));
            if (cfgid > 0 && count > 0)
            {
                RewardConfigItem ii = new RewardConfigItem(cfgid, count);
                source.Add(ii);
            }
        }
        // When no pair qualifies, Source is left as it was rather than set to an empty array.
        if (source.Count > 0)
            Source = source.ToArray();
    }
    #endregion

    /// <summary>
    /// 公式ID
    /// </summary>
    public long ID { get; private set; }

    /// <summary>
    /// 获得经验
    /// </summary>
    public long Exp { get; private set; }

    /// <summary>
    /// 公式等级
    /// </summary>
    public int Level { get; private set; }

    /// <summary>
    /// 使用次数
    /// </summary>
    public int Count { get; private set; }
}
