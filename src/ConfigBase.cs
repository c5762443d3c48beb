/*
 * Holds a list of Config entries loaded from Lua table text and provides lookup, removal,
 * filtering and serialization, while Configs<T, TC> adds a lazily created per-type singleton that
 * reads its text through ResourceMgr. Loading runs LoadString, then LoadLua, then getID and perser
 * for each entry, then Add, which rejects or merges an entry whose SID is already present. Each
 * added config's OnConfigValueChange is hooked so Version follows the highest Version reported.
 * Lookups scan the array from GetConfigDatas, so a subclass that overrides it changes what Get and
 * Find see.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SLua;
/// <summary>
/// 配置表的基类
/// </summary>
public class ConfigsBase
{
    /// <summary>
    /// Receives the stored config and the incoming one with the same SID and returns the entry to
    /// keep; a null result leaves the list unchanged.
    /// </summary>
    public delegate Config OnMergeHandle(Config cold, Config cnew);
    public OnMergeHandle OnMerge;


    private int m_version = 0;

    /// <summary>
    /// When false, Add logs an error and drops a config whose SID is already stored; when true, the
    /// decision goes to OnMerge.
    /// </summary>
    public bool BMustMerge = false; //是否一定要合并

    protected readonly List<Config> m_configs = new List<Config>();

    public ConfigsBase()
    {
    }

    /// <summary>
    /// Builds a config from one Lua table entry; the base returns null, so LoadLua adds nothing
    /// unless a subclass overrides this.
    /// </summary>
    protected virtual Config perser(string id, LuaTable cfg)
    {
        return null;
    }
    protected virtual string getID(LuaTable cfg)
    {
        string id = cfg.GetStr("id");
        return id;
    }

    /// <summary>
    /// Removes only the first entry with a matching numeric ID; any later duplicates stay.
    /// </summary>
    public void Del(long key)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            Config cfg = m_configs[i];
            if (cfg.ID == key)
            {
                m_configs.RemoveAt(i);
                break;
            }
        }
    }

    public void Del(string key)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            Config cfg = m_configs[i];
            if (cfg.SID == key)
            {
                m_configs.RemoveAt(i);
                break;
            }
        }
    }

    public int Version
    {
        get { return m_version; }
    }

    /// <summary>
    /// Raises Version only when the changed config's Version is higher, so Version holds the
    /// maximum reported and never decreases.
    /// </summary>
    void m_onConfigValueChange(Config cfg, ConfigValue value)
    {
        if (m_version < cfg.Version)
        {
            m_version = cfg.Version;
        }
    }

    /// <summary>
    /// Null is ignored. Duplicates are detected by SID through the base Get(string), not by numeric
    /// ID.
    /// </summary>
    public virtual void Add(Config c)
    {
        if (c != null)
        {
            Config tc = Get(c.SID);
            if (tc == null)
            {
                c.OnConfigValueChange += m_onConfigValueChange;
                m_configs.Add(c);
            }
            else
            {
                if (BMustMerge)
                {
                    // With no OnMerge handler set, the incoming duplicate is dropped and nothing
                    // is logged.
                    if (OnMerge != null)
                    {
                        Config ncfg = OnMerge(tc, c);
                        if (ncfg != null)
                        {
                            if (ncfg != tc)
                            {
                                ncfg.OnConfigValueChange += m_onConfigValueChange;
                            }

                            // The merged entry is appended at the end, so a merge moves that SID
                            // to the last position in lookup order.
                            m_configs.Remove(tc);
                            m_configs.Add(ncfg);
                        }
                    }

                }
                else
                {
                    Debug.LogError(string.Format("已经包含了相同id的配置:{0}", tc.ID)); 
                }
            }
        }
    }

    /// <summary>
    /// Each key must map to a table. The entry's ID comes from the table's id field, else from the
    /// key's text: { [1] = { id = "a" } } yields "a", { b = { } } yields "b". Bad entries are
    /// skipped with a warning; the result is false only for a null table.
    /// </summary>
    public bool LoadLua(LuaTable config)
    {
        if (config == null)
        {
            Debug.LogWarningFormat("lua config is invalid");
            return false;
        }
        foreach (LuaTable.TablePair kv in config)
        {
            object o_key = kv.key;
            if (o_key == null)
            {
                Debug.LogWarningFormat("key:{0} is must be string !", kv.key);
                continue;
            }

            object o_value = kv.value;
            if (o_value == null)
            {
                Debug.LogWarningFormat("value is not valid table for:{0}!", kv.key);
                continue;
            }

            LuaTable cfg = o_value as LuaTable;
            if (cfg == null)
            {
                Debug.LogWarningFormat("value is not valid table for:{0}!", kv.key);
                continue;
            }
            Config c = null;
            string id = getID(cfg);
            if (string.IsNullOrEmpty(id))
            {
                id = o_key.ToString();
            }
            c = perser(id, cfg);
            // An entry is kept only if perser returned a config whose SID still equals id after
            // parsing.
            if (c != null && c.SID == id) { Add(c); }
        }

        return true;
    }

    //使用Lua来读取配置表
    //此函数会忽略所有出错的key , value ，不会返回false
    public bool LoadString(string data)
    {
        try
        {
            if (string.IsNullOrEmpty(data) || data.Length < 2) { Debug.LogErrorFormat("lua 文本不能为空"); return false; }
            if (data.Length < 2) { Debug.LogErrorFormat("lua 文本错误:{0}", data); return false; }

            LuaState ls = Lua.Instance.LuaState;
            if (ls == null) { return false; }

            string str = data;
            // The text is turned into a Lua expression, so "{a=1}" becomes "return {a=1}"; text of
            // at least 8 characters that already starts with "return" is run as is.
            if (data.Length >= 8 && data.Substring(0, 6) == "return")
            { } else { str = "return " + data; }

            // A chunk that does not yield a table gives null here, which LoadLua reports as
            // invalid and answers with false.
            LuaTable ltb = (ls.doString(str)) as LuaTable;
            return this.LoadLua(ltb);
        }
        catch (Exception e)
        {
            // Any exception from parsing or loading is logged together with the text and turned
            // into false.
            Debug.LogErrorFormat("无法解析lua文本：{0}", data);
            Debug.LogException(e);
            return false;
        }
    }
    public delegate bool CheckHandle(Config c);

    /// <summary>
    /// Linear scan over a fresh array from GetConfigDatas; returns the first config with this
    /// numeric ID, or null.
    /// </summary>
    public virtual Config Get(long ID)
    {
        Config[] cfgs = GetConfigDatas();
        if (cfgs == null || cfgs.Length < 1) { return null; }

        for (int i = 0; i < cfgs.Length; i++)
        {
            Config cfg = cfgs[i];
            if (cfg.ID == ID) { return cfg; }
        }
        return null;
    }

    public virtual Config Get(string sID)
    {
        Config[] cfgs = GetConfigDatas();
        if (cfgs == null || cfgs.Length < 1) { return null; }

        for (int i = 0; i < cfgs.Length; i++)
        {
            Config cfg = cfgs[i];
            if (cfg.SID == sID) { return cfg; }
        }
        return null;
    }

    public int Count
    {
        get
        {
            return m_configs.Count;
        }
    }

    /// <summary>
    /// List.ToArray returns a copy, so callers can iterate it while Add or Del change m_configs.
    /// </summary>
    protected virtual Config[] GetConfigDatas()
    {
        return m_configs.ToArray();
    }

    //查找
    public T[] Find<T>(CheckHandle check = null) where T : Config
    {
        // Returns null, not an empty array, when there is no data; otherwise keeps each entry that
        // check accepts (all of them when check is null), cast with as T.
        List<T> v = new List<T>();
        Config[] cfgs = GetConfigDatas();
        if (cfgs == null || cfgs.Length < 1) { return null; }

        for (int i = 0; i < cfgs.Length; i++)
        {
            Config cfg = cfgs[i];
            if (check != null && !check(cfg)) { continue; }
            if (cfg != null) { v.Add(cfg as T); }
        }
        return v.ToArray();
    }

    /// <summary>
    /// Serializes each non-null config with ToString(flag), drops strings that
    /// Config.IsEmptyStringTable reports empty, and wraps the comma-joined rest in braces, so two
    /// configs give "{A,B}".
    /// </summary>
    public static string MakeString<T>(T[] cfgs, int flag = 0) where T : Config
    {
        List<string> s = new List<string>();
        for (int i = 0; cfgs != null && i < cfgs.Length; i++)
        {
            T c = cfgs[i];
            if (c != null)
            {
                string t = c.ToString(flag);
                if (!Config.IsEmptyStringTable(t)) { s.Add(t); }
            }
        }

        return "{" + Utils.ConcatArray(s.ToArray(), ",") + "}";
    }
}

/// <summary>
/// T is the concrete subclass itself and serves as the singleton type; TC is the type each entry is
/// created as.
/// </summary>
public class Configs<T, TC> : ConfigsBase, IConfigs
    where T : IConfigs, new() //这个泛型约束，其实是用来约束子类的
    where TC : Config, new()
{
    /// <summary>
    /// OnCreate runs from this base constructor, so an override executes before the derived
    /// constructor's body.
    /// </summary>
    protected Configs()
        : base()
    {
        OnCreate();
    }


    /// <summary>
    /// Created and loaded on the first Instance access; Clear empties its entries but keeps this
    /// instance.
    /// </summary>
    static T s_instance = default(T);
    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                // Activator relies on the public parameterless constructor guaranteed by the new()
                // constraint on T.
                s_instance = System.Activator.CreateInstance<T>();
                s_instance.loadConfig();
            }
            return s_instance;
        }
    }

    //重写这个函数，可以在 Configs 创建后马上执行，
    protected virtual void OnCreate()
    {
    }

    /// <summary>
    /// Reads the Lua text at Config/&lt;GetConfigName()&gt;, for example "Config/ItemConfigs", into
    /// this instance; a missing file logs an error and leaves the instance empty.
    /// </summary>
    public void loadConfig()
    {
        string cfgFile = GetLuaFileName();
        string str = ResourceMgr.LoadLuaStr(cfgFile);
        if (str == null)
        {
            Debug.LogError(string.Format("无法获得配置：{0}", cfgFile));
            return;
        }

        string tt = str;
        LoadString(tt);
    }

    //派生类必须重写这个
    public virtual string GetConfigName()
    {
        string name = typeof(T).Name;
        Debug.LogError(string.Format("Configs.GetConfigName() 没有进行重写 {0}", name));
        return name;
    }

    string GetLuaFileName()
    {
        return string.Format("Config/{0}", GetConfigName());
    }

    /// <summary>
    /// SID is set before FromLua so FromLua can see it; if FromLua changes it, LoadLua discards the
    /// result.
    /// </summary>
    protected override Config perser(string sid, LuaTable cfg)
    {
        if (string.IsNullOrEmpty(sid)) { return null; }
        TC c = System.Activator.CreateInstance<TC>();
        c.SID = sid;
        c.FromLua(cfg);
        return c;
    }

    //检查是否包含ID
    public bool CheckID(Int64 id)
    {
        Config c = (Config)this.Get(id);
        return c != null;
    }

    //获得配置的副本
    public virtual TC GetClone(Int64 ID)
    {
        // Copies through a ToString/FromString round trip, while the string overload copies with
        // CloneTo.
        TC tc = (TC)Get(ID);
        if (tc != null)
        {
            TC c = System.Activator.CreateInstance<TC>();
            string cfgString = tc.ToString();
            c.FromString(cfgString);
            return c;
        }

        return null;
    }

    //获得配置的副本
    public virtual TC GetClone(string sID)
    {
        TC tc = (TC)Get(sID);
        if (tc != null)
        {
            TC c = System.Activator.CreateInstance<TC>();
            tc.CloneTo(c);
            return c;
        }

        return null;
    }

    /// <summary>
    /// These hide rather than override the base Get methods, so code typed as ConfigsBase,
    /// including Add, still runs the base lookups.
    /// </summary>
    public virtual new TC Get(Int64 ID)
    {
        return base.Get(ID) as TC;
    }

    public virtual new TC Get(string sID)
    {
        return base.Get(sID) as TC;
    }

    public TC[] GetAll()
    {
        return this.Find<TC>();
    }
    /// <summary>
    /// Like Find, returns null when there are no entries; each copy is a new TC filled by CloneTo.
    /// </summary>
    public TC[] CloneAll()
    {
        TC[] tcs = Find<TC>();
        if (tcs == null || tcs.Length == 0) { return null; }

        TC[] rt = new TC[tcs.Length];
        for (int i = 0; i < tcs.Length; i++)
        {
            TC c = System.Activator.CreateInstance<TC>();
            TC tc = tcs[i];
            tc.CloneTo(c);
            rt[i] = c;
        }
        return rt;
    }

    public string ToString(int flag = 0, CheckHandle check = null)
    {
        TC[] m = Find<TC>(check);
        return MakeString<TC>(m, flag);
    }

    //清除数据
    public void Clear()
    {
        // Only the entries are removed; Version and the OnMerge handler keep their values.
        m_configs.Clear();
    }
}
