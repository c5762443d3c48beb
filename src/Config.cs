using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Config 数据,用于数据配置，服务器，或其它地方创建好的数据反向生成DefineConfig数据，对DefineConfig类进行生成和序列化操作
/// </summary>
public class Config : TValueCellMap<ConfigValue>
{
	public System.Action<Config, ConfigValue> OnConfigValueChange;
	/// <summary>
	/// Field flags: Normal is read from the script only; GetOnly fields are set at run time and saved.
	/// </summary>
	protected const int Normal = ConfigValueFlag.Normal;
	protected const int GetOnly = ConfigValueFlag.CanSave;
    //配置需要检测有效性向导策划
	public bool IsValid = true;
	
	private int m_version	= 0;
	public int Version {
		get { return m_version; }
	}

	/// <summary>
	/// Any string shorter than 5 characters counts as empty, not only "{}".
	/// </summary>
	public static bool IsEmptyStringTable(string str) {
		return string.IsNullOrEmpty(str) || str == "{}" || str.Length < 5;
	}
	
	/// <summary>
	/// 配置的键就是：id 值
	/// </summary>
	long m_id = -1;		//缓存
	string s_id = string.Empty;  //缓存
	public Config()
	{
		// The id field's parser caches the first value it sees; after that it returns the cache
		// and ignores new input.
		Define<string>("id",(v)=>{ 
			if(m_id >=0){
				return m_id;
			}
			if(!string.IsNullOrEmpty(s_id)){
				return s_id;
			}
			long num = -1;
			s_id = v.ToString();
			// Numeric ids fill both caches; other text stays only in s_id and m_id remains -1.
			if(long.TryParse(v.ToString(), out num)){
				m_id = num;
				return m_id;
			}
			return s_id;
		}, (v)=>{ 
			// An id of 0 is written from s_id, because only positive m_id is used here.
			return (m_id > 0) ? m_id.ToString() : s_id;
		},ConfigValueFlag.ReadOnly | ConfigValueFlag.CanSave );
		
	}

	public long ID
	{
		get
		{ 
			return m_id; 
		}
		set
		{
			// Write-once: ignored when either cache already holds an id.
			if(m_id < 0 && string.IsNullOrEmpty(s_id)){
				m_id = value; 
				s_id = value.ToString();
				Set<string>("id",s_id);
			}
		}
	}
	
	public string SID
	{
		get
		{ 
			return s_id; 
		}
		set
		{
			if(m_id < 0 && string.IsNullOrEmpty(s_id)){
				s_id = value; 
				var num = -1;
				// Parsed as int, so numeric strings beyond int range keep m_id at -1 but still set
				// s_id.
				if(int.TryParse(value,out num)){
					m_id = num;
				}
				Set<string>("id",s_id);
			}
		}
	}

	/// <summary>
	/// Define the specified field and fromHandle and toHandle and flags and def.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="fromHandle">如何讲其他数据转换为该字段的（主动）.</param>
	/// <param name="toHandle">将该字段数据转换为其它数据(或格式化)</param>
	/// <param name="flags">Flags.</param>
	/// <param name="def">Def.</param>
	/// <typeparam name="T">字段类型.</typeparam>
	protected ConfigValue Define<T>(string field,ConfigValue.PerserValueHandle fromHandle,ConfigValue.FormatStringHandle toHandle,int flags,T def){
		// Returns null and defines nothing when the field name is empty or no parser is given.
		if(string.IsNullOrEmpty(field) || fromHandle==null) return null;
		
		var cell = new ConfigValue(field, typeof(T),fromHandle,toHandle,flags);
		
		// The default goes through TrySet, so it bumps the version and makes the field valid.
		cell.TrySet(def);
		
		return Add(cell);
	}
	
	
	
	/// <summary>
	/// Define the specified field and fromHandle and toHandle and flags.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="fromHandle">如何讲其他数据转换为该字段的（主动）.</param>
	/// <param name="toHandle">将该字段数据转换为其它数据(或格式化)</param>
	/// <param name="flags">Flags.</param>
	/// <typeparam name="T">字段类型.</typeparam>
	protected ConfigValue Define<T>(string field,ConfigValue.PerserValueHandle fromHandle,ConfigValue.FormatStringHandle toHandle,int flags){
		if(string.IsNullOrEmpty(field) || fromHandle==null) return null;

		var cell = new ConfigValue(field, typeof(T),fromHandle,toHandle,flags);
		return Add(cell);
	}
	
	/// <summary>
	/// Define the specified field and fromHandle and toHandle.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="fromHandle">如何讲其他数据转换为该字段的（主动）.</param>
	/// <param name="toHandle">将该字段数据转换为其它数据(或格式化)</param>
	/// <typeparam name="T">字段类型.</typeparam>
	protected ConfigValue Define<T>(string field,ConfigValue.PerserValueHandle fromHandle,ConfigValue.FormatStringHandle toHandle){
		if(string.IsNullOrEmpty(field) || fromHandle==null) return null;
		
		return Add(new ConfigValue(field, typeof(T),fromHandle,toHandle,ConfigValueFlag.Normal));
	}
	
	protected ConfigValue Define<T>(string field,ConfigValue.PerserValueHandle fromHandle){
		return Define<T>(field,fromHandle,null);
	}
	
	/// <summary>
	/// Define the specified field and flags.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="flags">Flags.</param>
	/// <typeparam name="T">字段类型.</typeparam>
	protected ConfigValue Define<T>(string field,int flags){
		
		// Uses the plain conversion with no formatter and no default, so the field is invalid
		// until first set.
		return Define<T>(field,(v)=>{
			return ConfigValue.ConvertScriptValue<T>(v);
		},null,flags);
	}
	
	/// <summary>
	/// Define the specified field.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <typeparam name="T">字段类型.</typeparam>
	protected ConfigValue Define<T>(string field){
		
		return Define<T>(field,(v)=>{
			return ConfigValue.ConvertScriptValue<T>(v);
		},null,ConfigValueFlag.Normal);
	}
	
	
	/// <summary>
	/// 添加一个数据评估
	/// </summary>
	/// <param name="value">实例对象.</param>
	public ConfigValue Add(ConfigValue value){
		// The change handler is attached only when the key is new; a duplicate key returns null.
		if(base.Add(value)){
			value.OnValueChange += m_valueChangeHandle;
			return value;
		}
		return null;
	}
	
	protected virtual void m_onValueChange(ConfigValue value)
	{
		var v = value.Version;
		// Config version is the highest version among its values.
		if(v > m_version)m_version = v;
		if(OnConfigValueChange!=null)
			OnConfigValueChange(this,value);
	}
	
	void m_valueChangeHandle(ConfigValue value){
		m_onValueChange(value);
	}
	
	/// <summary>
	/// Froms the string.
	/// </summary>
	/// <returns><c>true</c>, if string was froomed, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	public bool FromString(string data){
		if(string.IsNullOrEmpty(data)) return false;
		
		data = data.Trim();

		if(data.Length < 2) {
			Debug.LogErrorFormat("lua 文本错误:{0}",data);
			return false;
		}
		
		//解析lua数据
		var vk = data;
		vk = vk.Trim(new char[]{' ','\n', '\t','\r'});
		// Text without a leading "return" is wrapped: "a=1" becomes "return {a=1}".
		if(vk.Length < 8 || vk.Substring(0,6) != "return"){ 
			//尾部
			if(!vk.StartsWith("{")){
				vk = '{' + vk + '}';
			}
			
			vk = "return " + vk;
		}
		
		try{
			
			var tb = Singleton<Lua>.Instance.DoString(vk) as SLua.LuaTable;
			FromLua(tb);
			
			return true;
		}catch{
			Debug.LogErrorFormat("无法解析lua文本：{0}",data);
			return false;
		}

	}

	protected virtual void OnFromScriptDone(){
		
	}
	
	public void FromLua(SLua.LuaTable tb){
		for(int i=0;i<m_values.Count;++i)
			m_values[i].FromScript(tb);
		OnFromScriptDone();
	}
	
	/// <summary>
	/// 转换为脚本数据
	/// </summary>
	/// <returns>The script.</returns>
	public SLua.LuaTable ToLua(){
		// Builds the table by evaluating this config's own Lua text.
		var str = ToString();
		
		str = "return " + str;
		var d = Singleton<Lua>.Instance.DoString(str);
		return d as SLua.LuaTable;
	}
	
	/// <summary>
	/// 根据类型查找该类配置
	/// </summary>
	/// <param name="flag">Flag.</param>
	public ConfigValue[] Find(int flag)
	{
		List<ConfigValue> list= new List<ConfigValue>();
		if( m_values.Count > 0 )
		{
			for(int i=0; i<m_values.Count; ++i)
			{
				//过滤无效数据
				ConfigValue cfv = m_values[i];
				if(cfv == null || !cfv.IsValid)
					continue;
					
				// A value matches only if it has every bit in flag; flag 0 matches all valid
				// values.
				if(cfv.CheckFlag(flag)){
					list.Add(cfv);
				}
			}
		}
		return list.ToArray();
	}

	public new string ToString(){
		return ToString(ConfigValueFlag.Normal);
	}
	
	public string ToString(int flag){
		var ls = new List<string>();
		if( m_values.Count > 0 )
		{
			bool isempty = true;
			for(int i=0; i<m_values.Count; ++i)
			{
				//过滤无效数据
				ConfigValue cfv = m_values[i];
				if(cfv == null || !cfv.IsValid)
					continue;
				
				if (cfv.CheckFlag(flag)){
					string str = m_values[i].ToString(flag);
					if(string.IsNullOrEmpty(str)){
						continue;
					}
					
					// Output holding only the id counts as empty and becomes "{}".
					if(isempty && cfv.Key != "id"){
						isempty = false;
					}
					
					ls.Add(str);
					// Separators are added after each entry and the trailing one is removed below,
					// e.g. "{id=3;hp=10}".
					ls.Add(";");
				}
			}
			if(isempty){
				ls.Clear();
			}else if(ls.Count > 0){
				ls.RemoveAt(ls.Count-1);
			}
			
		}
		var str1 = string.Concat(ls.ToArray());
		var v = "{" +  str1 + "}";
		return v;
	}
	
	public virtual void CloneTo(Config clone){
		if(clone == null) return;

		// Copies through Lua text, so only fields that serialize under Normal and parse back are
		// carried.
		clone.FromString(ToString());
	}
	
	/// <summary>
	/// 设置某个键的标签类型
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="flag">自动生成的配置数据，可以标记某个数据是只读(ConfigValueFlag.ReadOnly)或是可保存(ConfigValueFlag.CanSave)</param>
	protected void SetKeyFlag(string key,int flag){
		var cell = GetCell(key);
		if(cell != null){
			// Replaces all flags on the cell rather than adding to them.
			cell._setFlag(flag);
		}
	}
	
}
