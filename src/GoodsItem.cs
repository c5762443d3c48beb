/*
 * Defines game items: ItemBase is a plain property bag, GoodsErrCode holds localized error texts
 * for item use, and GoodsItem wraps a GoodsConfig whose keyed values back most of its properties.
 * GoodsItem's constructor runs a one-time initialization. It resolves the effect id, decides
 * CanUse and fetches an EffectAgent, then calls the OnCreate hook for subclasses. Both Use methods
 * go through the virtual OnUse or OnUseBatch and raise OnGoodsUseAction only after a successful
 * use. A null or empty error string means success throughout.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

//### 物品基类
public class ItemBase : IItem
{
    public ItemBase() { }

    public long ID
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public string Icon
    {
        get;
        set;
    }

    public string Desc
    {
        get;
        set;
    }

    public int Quality
    {
        get;
        set;
    }

    public XNumber Price
    {
        get;
        set;
    }
}

public class GoodsErrCode
{
    /// <summary>
    /// Each text is looked up by key once, when Instance is first read; UseOK stays null because
    /// callers treat a null error as success.
    /// </summary>
    private GoodsErrCode()
    {
        NotUse = Configs<LanguageConfigs,LanguageConfig>.Instance.Text("sys_err_use_goods_notuse");
        BuffSame = Configs<LanguageConfigs,LanguageConfig>.Instance.Text("sys_err_use_goods_buff_same");
        ConditinFalse = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_err_use_goods_condition_failed");
        BuffFailed = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_err_use_goods_buff_failed");
        NoCount = Configs<LanguageConfigs,LanguageConfig>.Instance.Text("sys_err_use_goods_nocount");
        UseOK = null;
    }

    static GoodsErrCode _inst;
    public static GoodsErrCode Instance
    {
        get
        {
            if (_inst == null)
            {
                _inst = new GoodsErrCode();
            }
            return _inst;
        }
    }

    public string NotUse { get; private set; }
    public string BuffSame { get; private set; }
    public string ConditinFalse { get; private set; }
    public string BuffFailed { get; private set; }
    public string UseOK { get; private set; }
    public string NoCount { get; private set; }
}

public class GoodsItem : IItem
{
    // 物品配置文件
    protected GoodsConfig goods_config;

    public GoodsItem(GoodsConfig cfg)
    {
        BNeedInstante = false;
        // A null cfg becomes an empty config so the getters below never read through a null
        // reference.
        goods_config = cfg == null ? new GoodsConfig() : cfg;
        m_init();
    }

    public bool BNeedInstante { get; protected set; } //是否需要即时使用 属性、货币、 直接使用 

    #region 内部属性设置

    public string Name
    {
        get
        {
            return goods_config.Get<string>("name");
        }
        protected set
        {
            goods_config.Set("name", value);
        }
    }

    public string Icon
    {
        get
        {
            return goods_config.Get<string>("icon");
        }
        protected set
        {
            goods_config.Set("icon", value);
        }
    }

    public string Desc { get; protected set; }

    public int Quality
    {
        get
        {
            return goods_config.Get<int>("quality");
        }
        protected set
        {
            goods_config.Set("quality", value);
        }
    }

    public XNumber Price
    {
        get
        {
            return goods_config.Get<XNumber>("price");
        }
        set
        {
            goods_config.Set("price", value);
        }
    }

    public EFFECTIDS EffectID { get; private set; }

    public string EffectValue
    {
        get
        {
            return goods_config.Get<string>("effect_value");
        }
    }

    public long EffectTime
    {
        get
        {
            return goods_config.Get<long>("effect_time");
        }
    }

    public bool CanUse { get; protected set; }

    public long ID
    {
        get
        {
            // The id is stored as a string; if it does not parse, TryParse leaves id at 0, which
            // is then returned.
            var str = goods_config.Get<string>("id");
            long id;
            long.TryParse(str, out id);
            return id;
        }
    }

    // 类型
    public GoodsType Type
    {
        get
        {
            return goods_config.Get<GoodsType>("type", GoodsType.Max);
        }
    }

    // 最大叠加数 目前一律不能叠加
    public int MaxStack
    {
        get
        {
            return goods_config.Get<int>("max_stack", 1);
        }
    }

    // 能否批量使用
    public bool CanUseBatch
    {
        get
        {
            return CanUse && goods_config.Get<bool>("batch_use", false);
        }
    }

    #endregion

    public GoodsConfig CloneConfig
    {
        get
        {
            // Round-trips through the string form so callers get a separate GoodsConfig instead of
            // this item's own instance.
            GoodsConfig cfg = new GoodsConfig();
            cfg.FromString(goods_config.ToString());
            return cfg;
        }
    }

    // 效果执行器
    public EffectAgent EffectAgent { get { return m_effAgent; } }
    protected EffectAgent m_effAgent { get; private set; }

    private bool m_bInited = false;
    protected void m_init()
    {
        // Guard keeps the effect lookup and OnCreate from running twice.
        if (m_bInited)
        {
            return;
        }
        var str = goods_config.Get<string>("effect_id");
        // Falls back to NON, which makes CanUse false and leaves m_effAgent null.
        EffectID = Utils.StrToEnum<EFFECTIDS>(str, EFFECTIDS.NON, true);
        CanUse = EffectID != EFFECTIDS.NON;
        if (CanUse)
        {
            m_effAgent = EffectManager.GetAgent(EffectID);
        }

        Desc = goods_config.Get<string>("desc");

        // OnCreate runs inside the base constructor, before any subclass constructor body, so
        // overrides see only state set so far.
        OnCreate();
        m_bInited = true;
    }

    protected virtual void OnCreate() { }

    public System.Action<GoodsItem, string> OnGoodsUseAction;

    // is need instante. attr will be add directly when get it from exp or level up
    public virtual bool Instante()
    {
        return false;
    }

    protected virtual string OnUse()
    {
        return null;
    }

    protected virtual XNumber OnUseBatch(XNumber count, out string err)
    {
        // Default batch use ignores count: it calls OnUse once and reports 1 on success, 0 on any
        // error text.
        err = OnUse();
        if (string.IsNullOrEmpty(err))
        {
            return 1;
        }
        return 0;
    }

    public XNumber Use(XNumber count, out string err)
    {
        err = null;
        // Unlike Use(), an unusable item returns 0 with err left null rather than the NotUse text.
        if (!CanUse)
        {
            return 0;
        }
        var res = OnUseBatch(count, out err);
        // The callback fires only when at least one unit was used.
        if (res > 0 && OnGoodsUseAction != null)
        {
            OnGoodsUseAction(this, err);
        }
        return res;
    }

    public string Use()
    {
        if (!CanUse)
        {
            return GoodsErrCode.Instance.NotUse;
        }
        string err = null;
        err = OnUse();
        // The callback fires only on success, so its error argument is always null or empty here.
        if (string.IsNullOrEmpty(err) && OnGoodsUseAction != null)
        {
            OnGoodsUseAction(this, err);
        }
        return err;
    }

    public object GetEffectParam()
    {
        return m_effAgent == null ? null : m_effAgent.Params;
    }

    public string ToString()
    {
        return goods_config == null ? string.Empty : goods_config.ToString();
    }
}
