using UnityEngine;
/* 条件设计说明
 * 
 * 设计思想（参考mongo数据库的实现）
 * 数据表查询是从一个数据主题中获取数据条件是否满足
 * 例如：我们有一个人:
 * {
 * name:"王小二",
 * career:"牧师",
 * level:8,
 * exp:500,
 * attack:50,
 * defense:80
 * }
 * 
 * 常用的数据是需要被以下条件查询获取
 * 1.name 名称被判断
 * 2.exp 经验达到一定要求
 * 3.level 等级达到一定要求
 * 4.attack 攻击力达到一定要求
 * 5.defense 防御力达到一定要求
 * 6.has_item 达到无任何武器和护具
 * 
 * 条件逻辑非
 * has_not_item 达到无任何武器和护具
 * 
 */
public class ConditionBase  
{

    /// <summary>
    /// Stays -1 unless a subclass assigns it.
    /// </summary>
    public int ID
	{
		get;
		protected set;
	}
	
	/// <summary>
	/// 当前进度（使用与显示 MaxProcess/CurProcess）
	/// </summary>
	/// <value>The cur process.</value>
	public long CurProcess
	{
		get;
		protected set;
	}
	
	
	/// <summary>
	/// 最大进度
	/// </summary>
	public long MaxProcess
	{
		get;
		protected set;
	}
	
	/// <summary>
	/// 描述（使用与显示）
	/// </summary>
	/// <value>The desc.</value>
	public string Desc
	{
		get ;
		protected set;
	}
	
	
	/// <summary>
	/// 验证结果
	/// </summary>
	/// <value><c>true</c> if value; otherwise, <c>false</c>.</value>
	public bool Value
	{
		get ;
		private set;
	} 
	
	
	/// <summary>
	/// A null condition counts as false, so callers can test it directly as a bool.
	/// </summary>
	public static implicit operator bool(ConditionBase c){
		return c != null && c.Value;
	}
	
	/// <summary>
	/// Defaults show progress 0 of 1 until the condition is met.
	/// </summary>
	public ConditionBase(){
		Value = false;
		MaxProcess = 1;
		CurProcess = 0;
		ID = -1;
	}
	
	public delegate void VoidAction();
	VoidAction m_onListenOK = null;

	protected virtual void ParseParam(object[] param){
	
	}
	
	protected virtual void OnListen(){
		
	}
	
	protected virtual void OnCancelListen(){
		
	}
	
	/// <summary>
	/// Marks success and fills progress, fires the callback, then stops listening; the callback
	/// runs before OnCancelListen.
	/// </summary>
	protected void ListenOK(){
		Value = true;
		CurProcess = MaxProcess; 
		if(m_onListenOK != null)
			m_onListenOK();
		CancelListen();
	}
	
	protected virtual bool OnVerify(){
		return false;
	}
	
	public void Listen(VoidAction okAction){
		// A null callback is ignored and does not start listening.
		if(okAction == null)return;
		m_onListenOK = okAction;
		OnListen();
	}
	
	public void CancelListen(){
		m_onListenOK = null;
		OnCancelListen();
	}
	
	/// <summary>
	/// 检验这条件
	/// </summary>
	/// <returns><c>true</c> if verify the specified param; otherwise, <c>false</c>.</returns>
	/// <param name="param">Parameter.</param>
	public bool Verify(params object[] param){
		// With null parameters the previously parsed ones stay in effect.
		if(param != null && param.Length > 0)
			ParseParam(param);
		Value = OnVerify();
		return Value;
	}
	
}
