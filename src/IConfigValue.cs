using UnityEngine;

/// <summary>
/// 对应类DefineConfig 的FlagType，由于类在Lua中使用，所以改为这样
/// </summary>
public class ConfigValueFlag
{
	/// <summary>
	/// 普通类型
	/// </summary>
	public const int Normal = 0;

	/// <summary>
	/// 标记为只读
	/// </summary>
	/// <example>
	/// 策划配置里主动标记该类型
	/// configvalueflag属性 = [[类型等级只读==1]]
	/// 
	/// 或者是服务器配置下发时自动生成“只读”类型，客户端无法设置只能获取该值
	/// configvalueflag属性 = [[类型属性1只读==10]]
	/// </example>
	public const int ReadOnly = (1<<0);
		
	/// <summary>
	/// 可保存类型
	/// 
	/// </summary>
	/// <example>
	/// 策划配置里主动标记该类型
	/// configvalueflag属性 = [[类型等级保存==3]]
	/// 
	/// 或者是服务器配置下发时自动生成“可保存”类型
	/// configvalueflag属性 = [[类型属性1保存==10]]
	/// </example>
	public const int CanSave = (1<<1);
}

/// <summary>
/// 配置里的一个数据类型
/// </summary>
public class ConfigValue : ValueCell
{
	public delegate object PerserValueHandle(object value);
	public delegate string FormatStringHandle(object value);

	/// <summary>
	/// Flag of the fields that make up an object's saved state.
	/// </summary>
	public const int KeyFlag = ConfigValueFlag.CanSave;
	

	
	protected int m_version = -1;
	protected int m_flag = 0;
	private PerserValueHandle m_perserValueHandle;
	private FormatStringHandle m_formatStringHandle;
	public int ToStringFlag = 0 ;
	
	public System.Action<ConfigValue> OnValueChange;
	public ConfigValue(string field,System.Type type,PerserValueHandle valueHandle,FormatStringHandle toHandle,int flags):base(field)
	{
		m_type = type;
		m_perserValueHandle = valueHandle;
		m_formatStringHandle = toHandle;
		m_flag = flags;
	}

	
/// <summary>
/// 判断是不是数字
/// </summary>
/// <returns>
/// The number.
/// </returns>
/// <param name='v'>
/// V.
/// </param>
	static bool IsNum(string v)
	{
		double num = 0;
		return double.TryParse(v, out num);
	}

    /// <summary>
    /// 获取Key的实质字符串（关键字数字串要在外层加上[]）
	/// </summary>
	/// <param name="k">K.</param>
	public static string KeyStr(string k){
		string ks = k;
		// Numeric keys need brackets in Lua: "3" becomes "[3]".
		if(IsNum(ks)){
			ks = "[" + ks + "]";
		}
		return ks;
	}
	
/// <summary>
/// 值，带 引号
/// </summary>
/// <returns>
/// The string.
/// </returns>
/// <param name='v'>
/// V.
/// </param>
	public static string ValueStr(string v)
	{
		string vs = v;
		if(string.IsNullOrEmpty(vs)){
			return "\"\"";
		}
		// Numbers are written bare; other text is quoted unless it is already quoted or a table
		// like "{...}".
		if(IsNum(vs)){
			return vs;
		}
		// The result of Trim is discarded, so surrounding spaces still count in the checks below.
		vs.Trim();
		if(vs[0] == '{' && vs[vs.Length-1] == '}'){
			return vs;
		}
		if(vs[0] == '"' && vs[vs.Length-1] == '"'){
			return vs;
		}
		return QuoteStr(vs);
		
	}

	/// <summary>
	/// The text as a quoted Lua string, its backslashes, quotes and line breaks escaped.
	/// </summary>
	public static string QuoteStr(string v)
	{
		return '"' + v.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r") + '"';
	}
	
	public static int LastVersion
	{
        get { return s_version; }
	}

    /// <summary>
    /// KEY值，带头部（）
    /// </summary>
    /// <param name="k"></param>
    /// <param name="v"></param>
	public static string KeyValueStr(string k,string v)
	{
		return KeyStr(k) + '=' +  ValueStr(v);
	}
	
	/// <summary>
	/// Tos the string.
	/// </summary>
	/// <returns>The string.</returns>
	public new string ToString(){
		return ToString(ConfigValueFlag.Normal);
	}
	/// <summary>
	/// Tos the string.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="flag">Flag.</param>
	public string ToString(int flag){
		string v = string.Empty;
		
		// Unset values and values missing any requested flag bit produce an empty string, which
		// Config skips.
		if(m_value == null || !CheckFlag(flag))
			return v;
		
		if(m_formatStringHandle != null)
        {
            // Records the flag so the formatter can read which mode it is formatting for.
            ToStringFlag = flag;
			v = m_formatStringHandle(m_value);
		}else{
			v = m_value.ToString();
		}
		
		return KeyValueStr(Key, v);
	}
	
	
	/// <summary>
	/// Converts the script value. 强制转换
	/// </summary>
	/// <returns>The script value.</returns>
	/// <param name="v">V.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T ConvertScriptValue<T>(object v)
	{
		return ConvertScriptValue<T>(v,null);
	}
	
	/// <summary>
	/// Converts the script value.
	/// </summary>
	/// <returns>The script value.</returns>
	/// <param name="v">V.</param>
	/// <param name="valueCallback">Value callback. 事件会在转换完成后调用你</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T ConvertScriptValue<T>(object v,System.Action<T> valueCallback)
	{
		// Conversion errors are swallowed and give default(T).
		try
		{
            //根据 T，从v中把Value值拿出来
			T val = default(T);
			ValueConvert.Convert(v, out val);
			if(valueCallback != null) valueCallback(val);
			return val;
		}catch(System.Exception){
			
		}
		return default(T);
	}
	
	//版本号， -1为不存在
	public int Version
	{
		get
		{
			return m_version;
		}
		protected set
		{
			m_version = value;
		}
	}

	public bool IsReadOnly{
		get
		{
			int fs = m_flag & ConfigValueFlag.ReadOnly;
			return fs == ConfigValueFlag.ReadOnly;
		}
	}
	
	public bool CanSave
	{
		get
		{
			int fs = m_flag & ConfigValueFlag.CanSave;
			return fs == ConfigValueFlag.CanSave;
		}
	}

    //获取类型
	public int Flag
	{
		get
		{
			return m_flag;
		}
	}

    //检查类型
	public bool CheckFlag(int flag)
	{
		// True when every bit of flag is set here; flag 0 always passes.
		return (flag & m_flag) == flag;
	}
	
	public void _setFlag(int flag)
	{
		m_flag = flag;
	}

	/// <summary>
	/// 是否有效
	/// </summary>
	///<remark>
	///未被赋值过的评估，不是一个有效的数据返回false
	///</remark>
	/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
	public override bool IsValid
	{
		get
		{
			// -1 means never set; 0 means set from script without TrySet; positive values come
			// from the global counter.
			return m_version >= 0;
		}
	}
	
	public void FromScript(SLua.LuaTable tb)
	{
		if(tb == null || m_perserValueHandle == null || string.IsNullOrEmpty(Key) )
			return;
		
		// A missing key leaves the current value untouched.
		var v = tb[Key];
		if(v == null)return;
		m_setValue(m_perserValueHandle(v));
    }

	static int s_version = 1; //刷新ConfigValue的值

	private bool m_setValue(object v)
	{
		// A read-only value accepts one script load; once at version 0 it rejects more. TrySet
		// moves it past 0, so read-only does not block TrySet.
		if(m_version == 0 && IsReadOnly){
			return false;
		}
		if(base.TrySet(v)){
			// A script load only marks the value present, with no version bump and no change
			// event.
			if(m_version < 0) m_version = 0;
			return true;
		}
		return false;
	}

    //只设值版本+1
    public override bool TrySet(object v)
    {
        if (m_setValue(v))
        {
            // Every successful set takes a new global version, so versions order changes across
            // all values.
            m_version = s_version++;
            if (m_version >= 0 && OnValueChange != null)
                OnValueChange(this);
            return true;
        }
        return false;
    }

    //强制转换值
    public override bool TryGet<TValue>(out TValue v){
	
		// With a formatter, string reads return the formatted text instead of converting the raw
		// value.
		if(typeof(TValue) == typeof(string) && m_formatStringHandle != null){
			object s = m_formatStringHandle(m_value);
			v = (TValue)s;
			return true;
		}

        //调用ValueCell.TryGet()
        var ret = base.TryGet<TValue>(out v); 
		return ret;
	}
	
}
