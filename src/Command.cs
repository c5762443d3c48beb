using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 命令描述
/// </summary>
public class CommandCell  
{
	protected string m_tag;
	protected string m_desc;
	protected bool m_bUseParamOnce;
	protected object[] m_params;
	protected System.Action<object[]> m_action;
	
	/// <summary>
	/// tag is the lookup name; desc may be null and then Desc falls back to the tag.
	/// </summary>
	public CommandCell(string tag,string desc,System.Action<object[]> action){
		m_create(tag,desc,action);
	}
	
	
	public string Tag
	{
		get
		{
			return m_tag;
		}
	}
	
	public string Desc
	{
		get
		{
			return m_desc == null ? m_tag : m_desc; 
		}
	}
	
	/// <summary>
	/// 参数改变
	/// </summary>
	protected virtual void OnParam(){
		
	}

	/// <summary>
	/// 设置参数
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void SetParam(params object[] param){
		// This overload always keeps the parameters for every later Execute.
		m_bUseParamOnce = false;
		m_params = param;
		OnParam();
	}
	

	/// <summary>
	/// 设置参数,可以设置只使用一次参数
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void SetParam(bool useOnce,params object[] param){
		m_bUseParamOnce = useOnce;
		m_params = param;
		OnParam();
	}

	/// <summary>
	/// 执行(如果事先设置好参数则可以执行无参的命令)
	/// </summary>
	public virtual bool Execute(){
		// Runs with the stored parameters, which may be null if none were set.
		var ret = Execute(m_params);
		if(m_bUseParamOnce )
		{
			// Cleared after the run, so a second parameterless Execute passes null.
			m_params = null; 
		}
		return ret;
	}
		
	/// <summary>
	/// 执行(可以设置参数，执行后参数一直有效)
	/// </summary>
	/// <param name="param">Parameter.</param>
	public virtual bool Execute(params object[] param){
		// Always reports success, even with no action or when nothing ran.
		if(m_action == null)
			return true;
		m_action(param);
		return true;
	}
	
	private void m_create(string tag,string desc,System.Action<object[]> action){
		m_tag = tag;
		m_desc = desc;
		m_action = action;
	}
	
	/// <summary>
	/// The copy shares the same action and the same parameter array reference.
	/// </summary>
	public virtual CommandCell Clone(){
		var cc = new CommandCell(m_tag,m_desc,m_action);
		cc.SetParam(m_bUseParamOnce, m_params);
		return cc;
	}
}

// 命令列表
public abstract class Commands  
{
	
	/// <summary>
	/// One static list shared by every caller; tags are kept unique by Add.
	/// </summary>
	static List<CommandCell> m_cmds = new List<CommandCell>();
	
	protected Commands(){
		
	}
	
	/// <summary>
	/// 得到指定命令
	/// </summary>
	/// <returns>
	/// The get.
	/// </returns>
	/// <param name='cmd'>指令名称</param>
	public static CommandCell Get(string cmd){
		// Null or empty names never match, even if a cell was registered with such a tag.
		if(string.IsNullOrEmpty(cmd))
			return null;

		for (int i = 0; i < m_cmds.Count;i++ ){
			if ( m_cmds[i] !=null && m_cmds[i].Tag == cmd){ 
				return m_cmds[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Clone the specified cmd.
	/// </summary>
	/// <returns>
	/// 得到一个Clone.
	/// </returns>
	/// <param name='cmd'>指令名称</param>
	public static CommandCell Clone(string cmd){
		var cc = Get(cmd);
		return cc == null ? null : cc.Clone();
	}
	
	/// <summary>
	/// 删除一个指定的命令(本列表里，单例，Clone的Cell 不会被删除)
	/// </summary>
	/// <param name='cmd'>指令名称</param>
	public static void Del(string cmd){
		// Walks backwards so RemoveAt does not skip entries; null entries met on the way are also
		// dropped.
		for(int i = m_cmds.Count-1;i>=0; -- i) {
			if(m_cmds[i] == null){
				m_cmds.RemoveAt(i);
				continue;
			}
			
			if(m_cmds[i].Tag == cmd){
				m_cmds.RemoveAt(i);
				// Stops at the first match; entries before it are not scanned for nulls.
				break;
			}
		}
	}
	
	/// <summary>
	/// 添加一条命令
	/// </summary>
	/// <returns>
	/// True=添加成功
	/// False=已存在，失败
	/// </returns>
	/// <param name='cmd'>实例对象.</param>
	public static bool Add(CommandCell cmd){
		// A null cmd throws here; an existing tag makes the add fail rather than replace.
		var c = Get(cmd.Tag);
		
		if(c == null){
			m_cmds.Add(cmd);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 执行一条命令
	/// </summary>
	/// <returns>
	/// 成功执行后的返回值
	/// </returns>
	/// <param name='cmd'>指令名称</param>
	public static bool Do(string cmd){
		// Passes null explicitly, so the cell's stored parameters are not used.
		return Do(cmd,null);
	}
	
	/// <summary>
	/// 执行一条命令.
	/// </summary>
	/// <returns>
	/// 成功执行后的返回值
	/// </returns>
	/// <param name='cmd'>指令名称</param>
	/// <param name='args'>执行参数.</param>
	public static bool Do(string cmd,params object[] args){
		var c = Get(cmd);
		if(c == null)
			return false;
		// Uses the given arguments, not the cell's stored ones, and never clears them.
		return c.Execute(args);
	}
}
