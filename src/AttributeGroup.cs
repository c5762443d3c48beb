using System.Collections.Generic;

/// <summary>
/// Named number attributes kept in a Config (m_config), and formulas: attributes computed from
/// others. A formula is computed when read and computed again after any of its dependencies
/// (attributes or other formulas) changed. Formulas are not saved; attributes flagged CanSave are.
/// </summary>
public class AttributeGroup
{
    public delegate XNumber FormulaHandle(AttributeGroup attrs);

    class FormulaInfo
    {
        public FormulaHandle handle;
        public XNumber? min, max;
        public bool dirty = true;
        public XNumber value;
    }

    protected Config m_config = new Config();
    readonly Dictionary<string, FormulaInfo> m_formulas = new Dictionary<string, FormulaInfo>();
    readonly Dictionary<string, List<string>> m_dependents = new Dictionary<string, List<string>>();
    readonly Dictionary<string, XNumber[]> m_ranges = new Dictionary<string, XNumber[]>();

    public AttributeGroup()
    {
        m_config.OnConfigValueChange += (cfg, value) => m_setDirty(value.Key);
    }

    /// <summary>
    /// An attribute without a value until it is set.
    /// </summary>
    protected void Define(string name)
    {
        Define(name, ConfigValueFlag.Normal);
    }

    protected void Define(string name, int flag)
    {
        m_config.Add(new ConfigValue(name, typeof(XNumber), (v) => ConfigValue.ConvertScriptValue<XNumber>(v), null, flag));
    }

    protected void Define(string name, XNumber def, int flag)
    {
        Define(name, flag);
        Set(name, def);
    }

    /// <summary>
    /// An attribute kept between the two bounds (given in either order).
    /// </summary>
    protected void Define(string name, XNumber def, XNumber bound1, XNumber bound2, int flag)
    {
        m_ranges[name] = bound1 < bound2 ? new XNumber[] { bound1, bound2 } : new XNumber[] { bound2, bound1 };
        Define(name, def, flag);
    }

    /// <summary>
    /// A formula over the attributes named in dependencies; its result is kept at least min and
    /// at most max when they are given.
    /// </summary>
    protected void Formula(string name, FormulaHandle handle, string[] dependencies, XNumber? min = null, XNumber? max = null)
    {
        m_formulas[name] = new FormulaInfo { handle = handle, min = min, max = max };
        foreach (var dep in dependencies)
        {
            List<string> list;
            if (!m_dependents.TryGetValue(dep, out list)) m_dependents[dep] = list = new List<string>();
            if (!list.Contains(name)) list.Add(name);
        }
    }

    void m_setDirty(string name)
    {
        List<string> list;
        if (!m_dependents.TryGetValue(name, out list)) return;
        foreach (var f in list)
        {
            var info = m_formulas[f];
            if (info.dirty) continue;
            info.dirty = true;
            m_setDirty(f);
        }
    }

    void m_setAllDirty()
    {
        foreach (var info in m_formulas.Values) info.dirty = true;
    }

    /// <summary>
    /// False when name is not defined, or is an attribute that has no value yet.
    /// </summary>
    public bool TryGetValue(string name, out XNumber value)
    {
        FormulaInfo info;
        if (m_formulas.TryGetValue(name, out info))
        {
            if (info.dirty)
            {
                info.dirty = false;
                var v = info.handle(this);
                if (info.min.HasValue && v < info.min.Value) v = info.min.Value;
                if (info.max.HasValue && v > info.max.Value) v = info.max.Value;
                info.value = v;
            }
            value = info.value;
            return true;
        }
        value = XNumber.Zero;
        var cell = m_config.GetCell(name);
        return cell != null && cell.IsValid && cell.TryGet(out value);
    }

    /// <summary>
    /// The value of name, 0 when it has none.
    /// </summary>
    public XNumber Get(string name)
    {
        XNumber value;
        return TryGetValue(name, out value) ? value : XNumber.Zero;
    }

    /// <summary>
    /// Sets a defined attribute (not a formula); false when there is none of that name.
    /// </summary>
    public bool Set(string name, XNumber value)
    {
        XNumber[] range;
        if (m_ranges.TryGetValue(name, out range))
        {
            if (value < range[0]) value = range[0];
            if (value > range[1]) value = range[1];
        }
        return m_config.Set<XNumber>(name, value);
    }

    /// <summary>
    /// Drops every attribute and formula; the owner defines them again.
    /// </summary>
    public void Clear()
    {
        m_config = new Config();
        m_config.OnConfigValueChange += (cfg, value) => m_setDirty(value.Key);
        m_formulas.Clear();
        m_dependents.Clear();
        m_ranges.Clear();
    }

    /// <summary>
    /// Reads attribute values from Lua table text (as ToString writes it).
    /// </summary>
    public bool FromString(string data)
    {
        bool ok = m_config.FromString(data);
        m_setAllDirty();
        return ok;
    }

    /// <summary>
    /// Reads attribute values from saved data: a Config, a Lua table or its text.
    /// </summary>
    public bool FromData(object data)
    {
        var table = data as SLua.LuaTable;
        if (table != null)
        {
            m_config.FromLua(table);
            m_setAllDirty();
            return true;
        }
        var cfg = data as Config;
        return FromString(cfg != null ? cfg.ToString() : data as string);
    }

    /// <summary>
    /// The attributes whose flags include flag, as Lua table text.
    /// </summary>
    public string ToString(int flag)
    {
        return m_config.ToString(flag);
    }
}
