/*
 * Base for world entities whose name, icon, level and similar data are read from and written to an
 * EntityConfig. Construction reads the position and runs OnCreate. Init needs a scene and a
 * successful OnCreate, runs OnInit, and only then subscribes OnClock to the game clock; UnInit
 * removes that subscription. Visit clears the command list and asks OnPreVisit before registering
 * the entity with the think agent manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class Entity : IEntity
{
	public Action OnVisitAction;
	public long ID {
		get;
		private set;
	}
	protected EntityConfig m_config;
	private Vector3 _position = new Vector3(-1,-1,-1);
	protected List<CommandCell> m_functions = new List<CommandCell>();

	XueYuWorld m_scene;

	private bool m_bInited = false;

	private bool m_bCreated = false;

	/// <summary>
	/// OnCreate is virtual and runs before any subclass constructor body, so an override sees only
	/// base state.
	/// </summary>
	public Entity(long sceneid, EntityConfig cfg){
		ID = sceneid;
		m_config = cfg;
		int x = cfg.Get<int>("x", -1);
		int y = cfg.Get<int>("y", -1);
		_position = new Vector3(x, y, 0);
		m_bCreated = OnCreate();
	}

	public bool Init(XueYuWorld scn){
		if (scn == null) {
			return false;
		}
		m_scene = scn;
		// The scene is stored even on a repeated call; a second Init logs and returns true without
		// subscribing OnClock again.
		if (m_bInited) {
			Debug.Log("entity 已经初始化过，重复初始化 " + Name);
			return true;
		}
		if (m_bCreated) {
			m_bInited = OnInit ();
		}

		if (m_bInited) {
			Game.OnClock += OnClock;
		} else {
			Debug.LogError ("entity 初始化失败 " + Name);
		}
		return m_bInited;
	}

	public void UnInit(){
		Game.OnClock -= OnClock;
		OnUnInit ();
	}

	public bool IsInited{
		get{return m_bInited;}
	}

	public bool Visit(){
		ClearFunctions ();
		if (OnPreVisit ()) {
			ThinkAgentManager.Instance.Iam(m_scene.GetThinkEnityID(Type,ID.ToString()), this, OnVisitAction);
			return true;
		}
		return false;
	}
		
	public long ConfigId{
		get{
			if (m_config != null) {
				return m_config.Get<long>("id");
			}
			return -1;
		}
	}

	public string Icon{
		get {
			if (m_config != null) {
				return m_config.Get<string>("icon");
			}
			return null;
		}
		set{
			if (m_config == null) {
				return;
			}
			m_config.Set<string>("icon", value);
		}
	}

	public long Level{
		get{
			if (m_config != null) {
				return m_config.Get<long>("level");
			}
			return 0;
		}
		set{
			if (m_config == null) {
				return;
			}
			m_config.Set<long>("level",value);
		}
	}

	public long MaxLevel{
		get{
			if (m_config != null) {
				return m_config.Get<long>("max_level");
			}
			return 0;
		}
		set{
			if (m_config == null) {
				return;
			}
			m_config.Set<long>("max_level", value);
		}
	}

	public string Name{
		get{
			if (m_config != null) {
				return m_config.Get<string>("name");
			}
			return null;
		}
		protected set{
			if (m_config == null) {
				return;
			}
			m_config.Set<string>("name", value);
		}
	}

	public string Desc{
		get{
			if (m_config != null) {
				return m_config.Get<string>("desc");
			}
			return null;
		}
		set{
			if (m_config == null) {
				return;
			}
			m_config.Set<string>("desc", value);
		}

	}

	public string Mode{
		get{
			if (m_config != null) {
				return m_config.Get<string>("mode");
			}
			return null;
		}
		set{
			if (m_config == null) {
				return;
			}
			m_config.Set<string>("mode", value);
		}
	}

	public virtual Warehouse Warehouse{
		get{
			return null;
		}
	}

	/// <summary>
	/// Config stores the coordinates as ints, so a fraction is dropped on save while _position
	/// keeps it.
	/// </summary>
	public Vector3 position{
		get{return _position;}
		set{
			_position = value;
			if (m_config != null) {
				m_config.Set<int>("x",(int)_position.x);
				m_config.Set<int>("y",(int)_position.y);
			}
		}
	}

	protected virtual bool OnCreate(){
		if (m_config == null) {
			return false;
		}
		return true;
	}
	protected virtual bool OnInit(){
		return true;
	}
	protected virtual void OnUnInit(){
	}

	protected virtual bool OnPreVisit(){
		return true;
	}

	protected virtual void OnClock(WorldTime time){
	}

	public bool AddFunctionalItem(CommandCell cmd){
		m_functions.Add(cmd);
		return true;
	}
	protected void ClearFunctions(){
		m_functions.Clear();
	}
		
	public virtual CommandCell[] GetFunctionalList(){
		return m_functions.ToArray();
	}
		
	/// <summary>
	/// Parses the runtime class name into EntityType, falling back to Max; Mine and Maze override
	/// this.
	/// </summary>
	public virtual EntityType Type{
		get{
			var type = Utils.StrToEnum<EntityType>(this.GetType().Name,EntityType.Max,false);
			return type;
		}
	}

	public override string ToString ()
	{
		if (m_config == null) {
			return string.Empty;
		}
		return m_config.ToString();
	}

	/// <summary>
	/// Fired by the ConstructionEntity State setter when the state changes.
	/// </summary>
	public Action OnState = null;
}
