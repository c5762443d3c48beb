/// <summary>
/// Turns source materials held in a Warehouse into one target item. Product validates its
/// arguments, then m_costRes checks that every material is present in sufficient quantity and
/// deletes them, and only then does OnProduction add the target scaled by the production rate. The
/// material list is built from Source on first use by either CheckSource or m_costRes and cached,
/// so later changes to Source are ignored. CheckSource runs the same check as m_costRes without
/// deleting anything.
/// </summary>
public class ProductGoodsFormula
{
    public RewardConfigItem Target { get; protected set; }
    public RewardConfigItem[] Source { get; protected set; }
    private GoodsGroup[] m_absResource;

    public ProductGoodsFormula()
    {
    }

    public IItem Product(Warehouse wh, float costRage=1, float productionRate=1)
    {
        if (Target == null)
        {
            return null;
        }
        if (wh == null)
        {
            return null;
        }
        if (productionRate <= 0)
        {
            return null;
        }
        // A zero cost factor is accepted and makes every required amount round to zero.
        if (costRage < 0)
        {
            return null;
        }
        if (m_costRes(wh, costRage))
        {
            return OnProduction(wh, productionRate);
        }
        return null;
    }
    protected virtual IItem OnProduction(Warehouse wh, float prate)
    {
        // The amount added is Target.count times prate, and a non-positive result from Add yields
        // null.
        if (wh.Add(Target.id, Target.count * (XNumber)prate) > 0)
        {
            return GoodsManager.Instance.Get(Target.id);
        }
        return null;
    }
    /// <summary>
    /// 检查消耗物品是否足够
    /// </summary>
    /// <param name="w"></param>
    /// <param name="rate">材料消耗个数系数</param>
    /// <returns></returns>
    public bool CheckSource(Warehouse w, float rate = 1.0f)
    {
        if (m_absResource == null)
            m_absResource = GoodsGroup.Abs(Source);

        // A null or empty material list fails the check, so a formula without materials can never
        // be produced.
        if (m_absResource == null || m_absResource.Length == 0)
        {
            return false;
        }
        if (w == null)
        {
            return false;
        }
        for (int i = 0; i < m_absResource.Length; i++)
        {
            var r = m_absResource[i];
            // Required amounts are rounded up, so a count of 3 with rate 0.5 needs Ceiling(1.5) =
            // 2.
            if (w.Count(r.id) < XNumber.Ceiling(r.count * (XNumber)rate))
            {
                return false;
            }
        }
        return true;
    }
    private bool m_costRes(Warehouse w, float rate = 1.0f)
    {
        if (m_absResource == null)
            m_absResource = GoodsGroup.Abs(Source);

        if (m_absResource == null || m_absResource.Length == 0)
        {
            return false;
        }
        if (w == null)
        {
            return false;
        }
        for (int i = 0; i < m_absResource.Length; i++)
        {
            var r = m_absResource[i];
            if (w.Count(r.id) < XNumber.Ceiling(r.count * (XNumber)rate))
            {
                return false;
            }
        }
        // Deletion starts only after the loop above has confirmed that every material is
        // sufficient.
        for (int i = 0; i < m_absResource.Length; i++)
        {
            var r = m_absResource[i];
            if (!w.Del(r.id, XNumber.Ceiling(r.count * (XNumber)rate)))
            {
                return false;
            }
        }
        return true;
    }
}
