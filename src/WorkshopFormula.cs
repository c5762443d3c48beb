/*
 * Builds a production formula from its config. The target is one unit of the goods in target.
 * Sources come from up to five sourceN/countN pairs, and pairs with a non-positive goods ID or
 * count are skipped before the list goes through RewardConfigItem.Abs.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorkshopFormula : ProductGoodsFormula
{
    public WorkshopFormula(WorkshopFormulaConfig cfg)
        : base()
    {
        int id = cfg.Get<int>("target");
        Target = new RewardConfigItem(id, 1);

        List<RewardConfigItem> lrc = new List<RewardConfigItem>();
        for (int i = 1; i <= 5; ++i)
        {
            long goodsID = cfg.Get<long>(string.Format("source{0}", i));
            double count = cfg.Get<double>(string.Format("count{0}", i));
            if (goodsID > 0 && count > 0)
            {
                
                RewardConfigItem rcf = new RewardConfigItem(goodsID, count);
                lrc.Add(rcf);
            }
        }

        // When no pair qualifies, Source is not assigned here.
        if (lrc.Count > 0)
        {
            Source = RewardConfigItem.Abs(lrc.ToArray());
        }


    }
}
