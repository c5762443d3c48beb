/*
 * Gives one shared entry point for building goods items from GoodsConfig entries and for colouring
 * item names as rich-text tags. Get looks up the config and asks GoodsTypeFactory to build an item
 * of the configured type. Named currency and token properties cache the first item Get returns for
 * fixed ids. The colour helpers turn a quality, or a Color, into a color tag around the text.
 */
using UnityEngine;

/// <summary>
/// 物品管理类
/// </summary>
public class GoodsManager
{
    /// <summary>
    /// Created on first access through Instance; the private constructor keeps creation inside this
    /// class.
    /// </summary>
    static GoodsManager _instance;

    /// <summary>
    /// Caches filled lazily by the matching properties; a null from Get is not cached, so a missing
    /// config is looked up again on the next access.
    /// </summary>
    GoodsItem m_gold;
    GoodsItem m_dao;
    GoodsItem m_immortal;
    GoodsItem m_sliver;
    GoodsItem m_food;
    GoodsItem m_bodyExp;
    GoodsItem m_select;
    GoodsItem m_random;
    GoodsItem m_lock;

    /// <summary>
    /// Fixed goods ids for the currency-like items; the Silver, Food and BodyExp getters widen them
    /// to long.
    /// </summary>
    int m_goldID = 900001;
    int m_daoID = 900002;
    int m_immortalID = 900003;
    int m_sliverID = 900004;
    int m_foodID = 900005;
    int m_bodyExpID = 900007;

    GoodsManager()
    {
    }

    /// <summary>
    /// 实例
    /// </summary>
    public static GoodsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GoodsManager();
            }
            return _instance;
        }
    }

    public int GoldID
    {
        get { return m_goldID; }
    }

    public int DaoID
    {
        get { return m_daoID; }
    }

    public int ImmortalID
    {
        get { return m_immortalID; }
    }

    public long SilverID
    {
        get { return m_sliverID; }
    }

    public long FoodID
    {
        get { return m_foodID; }
    }

    public long BodyExpID
    {
        get { return m_bodyExpID; }
    }

    /// <summary>
    /// 检查ID类型
    /// </summary>
    public bool CheckID(long id)
    {
        // Asks the goods config table whether the id is one it holds.
        return Configs<GoodsConfigs, GoodsConfig>.Instance.CheckID(id);
    }

    //----------------------------------------
    /// <summary>
    /// 真气
    /// </summary>
    public GoodsItem BodyExp
    {
        get
        {
            // Built once and then reused, so later changes to the config are not picked up by this
            // property.
            if (m_bodyExp == null)
            {
                m_bodyExp = Get(m_bodyExpID);
            }
            return m_bodyExp;
        }
    }

    /// <summary>
    /// 铜钱
    /// </summary>
    public GoodsItem Gold
    {
        get
        {
            if (m_gold == null)
            {
                m_gold = Get(m_goldID);
            }
            return m_gold;
        }
    }

    /// <summary>
    /// 修为
    /// </summary>
    public GoodsItem Immortal
    {
        get
        {
            if (m_immortal == null)
            {
                m_immortal = Get(m_immortalID);
            }
            return m_immortal;
        }
    }

    /// <summary>
    /// 道行
    /// </summary>
    public GoodsItem Dao
    {
        get
        {
            if (m_dao == null)
            {
                m_dao = Get(m_daoID);
            }
            return m_dao;
        }
    }

    /// <summary>
    /// 银票
    /// </summary>
    public GoodsItem Sliver
    {
        get
        {
            if (m_sliver == null)
            {
                m_sliver = Get(m_sliverID);
            }
            return m_sliver;
        }
    }

    /// <summary>
    /// 粮食
    /// </summary>
    public GoodsItem Food
    {
        get
        {
            if (m_food == null)
            {
                m_food = Get(m_foodID);
            }
            return m_food;
        }
    }

    /// <summary>
    /// 选择令
    /// </summary>
    public GoodsItem GoodsSelect
    {
        get
        {
            if (m_select == null)
            {
                // The token items use the fixed ids 1, 2 and 3 instead of the 9000xx range.
                m_select = Get(1);
            }
            return m_select;
        }
    }

    /// <summary>
    /// 神兽令
    /// </summary>
    public GoodsItem GoodsRandom
    {
        get
        {
            if (m_random == null)
            {
                m_random = Get(2);
            }
            return m_random;
        }
    }

    /// <summary>
    /// 封印令
    /// </summary>
    public GoodsItem GoodsLock
    {
        get
        {
            if (m_lock == null)
            {
                m_lock = Get(3);
            }
            return m_lock;
        }
    }

    /// <summary>
    /// 获取商品
    /// </summary>
    public GoodsItem Get(long id)
    {
        // Shorthand for Get with no extra parameter.
        return Get(id, null);
    }

    public GoodsItem Get(long id, string param)
    {
        // Returns null when no config exists for the id; otherwise the "type" field chooses the
        // item class that the factory builds from config and param.
        GoodsConfig config = Configs<GoodsConfigs, GoodsConfig>.Instance.Get(id);
        if (config == null)
        {
            return null;
        }
        GoodsType type = config.Get<GoodsType>("type");
        return GoodsTypeFactory.Create(type, config, param);
    }

    /// <summary>
    /// 获取商品名html
    /// </summary>
    public string GoodsName4Html(long id)
    {
        // An unknown id yields an empty string rather than an uncoloured name.
        GoodsItem gi = Instance.Get(id);
        if (gi == null)
        {
            return string.Empty;
        }
        // This placeholder is always replaced by the formatted tag below.
        string result = "000000";
        Color c = GoodsQualityColor.ToColor(gi.Quality);
        // Colour channels from 0 to 1 are scaled to 0 to 255 and truncated, then written as two
        // hex digits with alpha ff, e.g. (1, 0.5, 0) gives 255, 127, 0 and "#FF7F00ff".
        result = string.Format("<color=#{0:X2}{1:X2}{2:X2}ff>{3}</color>", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255), gi.Name);
        return result;
    }

    public static string Quality2ColorHtml(string text, int q)
    {
        // Maps the quality to a colour and then uses the Color overload, so both overloads write
        // the same tag.
        Color c = GoodsQualityColor.ToColor(q);
        return Quality2ColorHtml(text, c);
    }

    public static string Quality2ColorHtml(string text, Color c)
    {
        string result = string.Format("<color=#{0:X2}{1:X2}{2:X2}ff>{3}</color>", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255), text);
        return result;
    }
}
