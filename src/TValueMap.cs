/*
 * Stores named values as cells and keeps those cells in lists that are looked up by key. ValueCell
 * fixes its type from its first non-null value and converts later values to that type through
 * ValueConvert. Both map classes scan their list in insertion order and keep the first cell added
 * for a key. Their string indexer can create a missing cell through OnCreateItem, and ValueCellMap
 * wires that hook to build ValueCells.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 单个值
/// </summary>
public class TValueCell<T>
{
	protected string m_key;
	protected T m_value = default(T); 
	
    public TValueCell(string key)
    {
        m_key = key;
    }
    public TValueCell(string key,T value)
    {
        m_key = key;
        m_value = value;
    }
	
	/// <summary>
	/// A cell with a null or empty key is invalid; TryGet and ValueCell.TrySet also refuse to work
	/// on such a cell.
	/// </summary>
	public virtual bool IsValid{
		get{
			return !string.IsNullOrEmpty(m_key);
		}
	}
	
	/// <summary>
	/// Key.
	/// </summary>
	/// <value>The key.</value>
	public string Key
	{
		get
		{
			return m_key;
		}
	}
	
	/// <summary>
	/// Value.
	/// </summary>
	/// <value>The value.</value>
	public T Value
	{
		get
		{
			return m_value;
		}
		// Goes through the virtual TrySet, so subclass conversion and type rules apply and a
		// rejected value is dropped silently.
		set
		{
			TrySet(value);
		}
	}

	public virtual bool TryGet<TValue>(out TValue v)
	{
		if(string.IsNullOrEmpty(m_key)){
			v = default(TValue);
			return false;
		}
		return ValueConvert.Convert(m_value,out v);
	}
	
	public virtual bool TrySet(T v)
	{
		m_value = v;
		return true;
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="TValueCell"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="TValueCell"/>.</returns>
	public new string ToString(){
		string s;
		// Value types are printed directly and a null reference as "null"; key "hp" holding 5
		// gives "hp=5".
		if (typeof(T).IsValueType) {
			s = m_value.ToString();
		} 
		else {
			s = (m_value != null) ? m_value.ToString() : "null";
		}
		return m_key + '=' + s;
	}
}

/// <summary>
/// 带类型的单个值
/// </summary>
public class ValueCell:TValueCell<object>
{
	protected System.Type m_type;
	public ValueCell(string key):base(key)
	{
		
	}
	
	public ValueCell(string key,object value):base(key,value)
	{
		if(value != null)
			m_type = value.GetType();
	}
	
	public System.Type Type
	{
		get
		{
			return m_type;
		}
	}

	/// <summary>
	/// Rules in order: an empty key fails; null over null succeeds; a value equal to the current
	/// one succeeds unchanged; with no type yet, the first non-null value is stored as is and fixes
	/// m_type; anything else must convert to m_type, and a failed conversion returns false and
	/// keeps the old value.
	/// </summary>
	public override bool TrySet(object v)
	{
		if(string.IsNullOrEmpty(m_key)){
			return false;
		}
		
		if(v == null && m_value == null)return true;
		
		if(v != null)
		{
			if(v.Equals(m_value)) return true;
			
			if(m_type == null)
			{
				m_type = v.GetType();
				m_value = v;
				return true;
			}
			
		}
		object tmp = null;
		if(!ValueConvert.Convert(v,m_type,out tmp)){
			return false;
		}
		
		m_value = tmp;
		return true;
	}
}

/// <summary>
/// 某类型的储存器
/// </summary>
public class TValueMap<T>
{
	public delegate TValueCell<T> CreateHandle(string key,T value);
	public CreateHandle OnCreateItem;
	/// <summary>
	/// Kept in insertion order: Add appends, SetCell replaces in place, and removals shift later
	/// cells down, which is the order TryGetValueAt indexes by.
	/// </summary>
	protected List<TValueCell<T>> m_values = new List<TValueCell<T>>();

    public TValueMap()
    {

    }

    public List<TValueCell<T>> Values
    {
        get
        {
            return m_values;
        }
    }


    /// <summary>
    /// Linear scan returning the first cell with an equal key, or null.
    /// </summary>
    public TValueCell<T> GetCell(string field)
	{
		for(int i=0;i<m_values.Count;++i)
		{
			if(m_values[i].Key == field)
			{
				return m_values[i];
			}
		}
		return null;
	}
	
	public TValueCell<T> Del(string field)
	{
		for(int i=0;i<m_values.Count;++i)
		{
			if(m_values[i].Key == field)
			{
				m_values.RemoveAt(i);
			}
		}
		return null;
	}
	
	/// <summary>
	/// An existing key keeps its position and gets the new cell, or loses its cell when cell is
	/// null; an unknown key is appended through Add, which ignores null.
	/// </summary>
	public void SetCell(string key,TValueCell<T> cell)
	{
		if(string.IsNullOrEmpty(key))return;
		
		for(int i=0;i<m_values.Count;++i)
		{
			if(m_values[i]!=null && m_values[i].Key == key)
			{
				if(cell != null)
				{
					m_values[i] = cell;
				}
				else
				{
					m_values.RemoveAt(i);
				}
				return;
			}
		}
		Add(cell);
	}
	
	public bool Add(TValueCell<T>[] values)
	{
		if(values == null) return false;
		bool v = true;
		for(int i=0; i<values.Length;++i){
			// The && stops calling Add once one fails: for [a, a duplicate of a, b] only a is
			// added, b is never tried, and the result is false.
			v = v && Add(values[i]);
		}
		return v;
	}
	
	/// <summary>
	/// Null and duplicate keys are rejected, so the first cell added for a key stays.
	/// </summary>
	public bool Add(TValueCell<T> value)
	{
		if(value == null )
			return false;
		
		var cell = GetCell(value.Key);
		if(cell == null)
		{
			m_values.Add(value);
			return true;
		}
		return false;
	}
	
	public TValue Get<TValue>(string field)
	{
		return Get(field,default(TValue));
	}
	
	/// <summary>
	/// 得到一个带默认值的
	/// </summary>
	/// <param name='field'>
	/// Field.
	/// </param>
	/// <param name='def'>
	/// Def.
	/// </param>
	/// <typeparam name='TValue'>
	/// The 1st type parameter.
	/// </typeparam>
	public TValue Get<TValue>(string key,TValue def)
	{
		var v = GetCell(key);
		if(v == null)
		return def;
		
		TValue value = default(TValue);
		if(v.TryGet<TValue>(out value))
		{
			return value;
		}
		
		return def;
	}
	
	/// <summary>
	/// 设置某个值
	/// </summary>
	/// <param name='field'>
	/// Field.
	/// </param>
	/// <param name='v'>
	/// V.
	/// </param>
	/// <typeparam name='TValue'>
	/// The 1st type parameter.
	/// </typeparam>
	public bool Set<TValue>(string field,T v)
	{
        // Only updates an existing cell; an unknown field is not created and yields false.
        var cell = GetCell(field);
        if(cell != null)
        return cell.TrySet(v);
		return false;
	}
	
	public T this[string key]{
		get
		{
			var v = GetCell(key);
			if(v == null) return default(T);
			return v.Value;
		}
		// An empty key is ignored; an existing cell goes through TrySet; a missing key is added
		// only when OnCreateItem is set and returns a cell, otherwise the value is dropped.
		set
		{
			if(string.IsNullOrEmpty(key)){
					return;
			}
			
			var v = GetCell(key);
			if(v != null){
				v.TrySet(value);
			}else if(OnCreateItem != null){
				var c = OnCreateItem(key, value);
				if(c != null)
					Add(c);
			}
		}
	}
	
	public bool TryGetValueAt(int i,out T v)
	{
		v = default(T);
		if( i >= 0 && i < m_values.Count){
			v = m_values[i].Value;
			return true;
		}
		return false;
	}
	
}

/// <summary>
/// 某类型的储存器
/// </summary>
public class TValueCellMap<T> where T:ValueCell
{
    /// <summary>
    /// Same key rules as TValueMap, but the cells are ValueCell subclasses and the indexer reads
    /// and writes object.
    /// </summary>
    public delegate T CreateHandle(string key, object value);
    public CreateHandle OnCreateItem;
    protected List<T> m_values = new List<T>();

    public TValueCellMap()
    {

    }

    public List<T> Values
    {
        get
        {
            return m_values;
        }
    }

    public T GetCell(string field)
    {
        for (int i = 0; i < m_values.Count; ++i)
        {
            if (m_values[i].Key == field)
            {
                return m_values[i];
            }
        }
        return null;
    }

    public void SetCell(string key, T cell)
    {
        if (string.IsNullOrEmpty(key)) return;

        for (int i = 0; i < m_values.Count; ++i)
        {
            if (m_values[i] == null) continue;
            if (m_values[i].Key == key)
            {
                if (cell != null)
                {
                    m_values[i] = cell;
                }
                else
                {
                    m_values.RemoveAt(i);
                }
                return;
            }
        }
        Add(cell);
    }

    public bool Add(T[] values)
    {
        if (values == null) return false;
        bool v = true;
        for (int i = 0; i < values.Length; ++i)
        {
            v = v && Add(values[i]);
        }
        return v;
    }

    public bool Add(T value)
    {
        if (value == null)
            return false;

        var cell = GetCell(value.Key);
        if (cell == null)
        {
            m_values.Add(value);
            return true;
        }
        return false;
    }

    public TValue Get<TValue>(string field)
    {
        return Get(field, default(TValue));
    }

    /// <summary>
    /// 得到一个带默认值的
    /// </summary>
    /// <param name='field'>
    /// Field.
    /// </param>
    /// <param name='def'>
    /// Def.
    /// </param>
    /// <typeparam name='TValue'>
    /// The 1st type parameter.
    /// </typeparam>
    public TValue Get<TValue>(string key, TValue def)
    {
        var v = GetCell(key);
        if (v == null)
            return def;

        TValue value = default(TValue);
        if (v.TryGet<TValue>(out value))
        {
            return value;
        }

        return def;
    }

    /// <summary>
    /// 设置某个值
    /// </summary>
    /// <param name='field'>
    /// Field.
    /// </param>
    /// <param name='v'>
    /// V.
    /// </param>
    /// <typeparam name='TValue'>
    /// The 1st type parameter.
    /// </typeparam>
    public bool Set<TValue>(string field, TValue v)
    {
        var cell = GetCell(field);

        if (cell != null)
        {
            // Calls the cell's virtual TrySet, so a subclass such as ConfigValue decides
            // conversion and change handling.
            return cell.TrySet(v);
        }
        return false;
    }

    public object this[string key]
    {
        get
        {
            var v = GetCell(key);
            if (v == null) return null;
            return v.Value;
        }
        set
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            var v = GetCell(key);
            if (v != null)
            {
                v.TrySet(value);
            }
            else if (OnCreateItem != null)
            {
                var c = OnCreateItem(key, value);
                if (c != null)
                    Add(c);
            }
        }
    }
}

/// <summary>
/// A write through the indexer to a new key creates a ValueCell whose type comes from the value; an
/// empty key or null value creates nothing, so the write is dropped.
/// </summary>
public class ValueCellMap : TValueMap<object>
{
	public ValueCellMap():base()
	{
		OnCreateItem = m_createItem;	
	}
	
	ValueCell m_createItem(string key,object value){
		if(string.IsNullOrEmpty(key) || value == null) return null;
		return new ValueCell(key,value);
	}
}
