/*
 * Binds a logic Entity to a scene GameObject. Create instantiates the prefab and lets
 * EntityFactory pick the subclass. EnterScene then stores the world view and entity, adds a tap
 * collider and runs initialization, which loads the info overlay and hooks the entity's visit and
 * state events. The view exposes entity data for windows, with construction-only values falling
 * back to 0, -1 or null, and routes taps to an info window and visits to a visit window.
 * Subclasses retype the entity and add building level, state and invasion handling, or a different
 * visit window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneEntity : ToBehaviour
{
	private SceneEntityModeView m_modeView;
	public Action OnStateChange;
	public Action OnOnceTap;

	public Action OnOnceVisit;
	protected XueYuWorldView m_scene;
	private Entity m_entity;
	protected SphereCollider m_collider;

	public SceneEntity ()
	{
	}

	/// <summary>
	/// Returns null on a null argument, a failed EnterScene or any exception, which is logged
	/// rather than thrown, so callers must check the result.
	/// </summary>
	public static SceneEntity Create(XueYuWorldView s , Entity entity)
	{
		try 
		{
			if(s == null)
			{
				Debug.LogError("SceneEntity.Create s == null");
				return null;
			}

			if(entity == null)
			{
				Debug.LogError("SceneEntity.Create entity == null");
				return null;
			}

			GameObject obj = ResourceMgr.Instantiate<GameObject>("SceneEntity");
			obj.AddComponent<SetActiveFlaseTrue>();

			SceneEntity se = EntityFactory.createSceneEntity( entity , obj);
			
			if(se.EnterScene(s , entity ))
			{
				return se;
			}
			else
			{
				Debug.LogError("EnterScene false"+ entity.Name);
			}
			
		}
		catch (System.Exception ex) 
		{
			Debug.LogException(ex);
		}
		
		return null;
	}


	public virtual  string Icon { get { return m_entity.Icon; } }

	public virtual string Dialog{ get { return m_entity.Desc; } }

	public virtual string Name { get { return m_entity.Name; } }

	public virtual SceneEntityModeView Mode { 
		get {
			if(m_modeView == null)
			{
				m_modeView = new SceneEntityModeView(m_entity.Mode);
			}
			return m_modeView;
		}
	}

	/// <summary>
	/// Only construction entities have an owner; every other entity yields null, which UIVisit uses
	/// to choose building art over role art.
	/// </summary>
	public Role Owner {
		get {
			if(entity is ConstructionEntity)
			{
				ConstructionEntity c = entity as ConstructionEntity;
				Role r = c.Owner;
				return r;
			}
			return null;
		}
	}

	/// <summary>
	/// For constructions this is the owner's name, or null when unowned; any other entity reports
	/// its own name.
	/// </summary>
	public virtual string OwnerName {
		get {
			if(entity is ConstructionEntity)
			{
				ConstructionEntity c = entity as ConstructionEntity;
				Role r = c.Owner;
				return r != null ? r.Name : null;
			}
			return entity.Name;

		}
	}
	

	/// <summary>
	/// Fraction of durability left, e.g. 30 of 120 gives 0.25; -1 marks entities without
	/// durability.
	/// </summary>
	public virtual float Percent{ get { 
			if(m_entity is ConstructionEntity)
			{
				ConstructionEntity mb = m_entity as ConstructionEntity;
				return mb.Durable/(float)mb.MaxDurable;
			}
			return -1;
		} }

	public virtual EntityType Type{ get { return m_entity.Type ; } }
	public long ID{ get { return m_entity.ID ; } }
	public long Level{ get { return m_entity.Level ; } }
	public long MaxLevel{ get { return m_entity.MaxLevel ; } }

	/// <summary>
	/// Power, Durable and MaxDurable pick constructions by EntityType rather than by class and fall
	/// back to 0, which UIVisit reads as having no durability bar.
	/// </summary>
	public int Power{ get { 
			if(m_entity.Type == EntityType.Building || m_entity.Type == EntityType.Mine)
			{
				return (m_entity as ConstructionEntity).Power; 
			}
			return 0;
		} }

	public int Durable{ get { 
			if(m_entity.Type == EntityType.Building || m_entity.Type == EntityType.Mine)
			{
				return (m_entity as ConstructionEntity).Durable; 
			}
			return 0;
		} }

	public int MaxDurable{ get { 
			if(m_entity.Type == EntityType.Building || m_entity.Type == EntityType.Mine)
			{
				return (m_entity as ConstructionEntity).MaxDurable; 
			}
			return 0;
		} }
	

	/// <summary>
	/// Maps each listed ConstructionState to a fixed label; non-constructions and unlisted states
	/// get the final label.
	/// </summary>
	public string StateName { get { 
			if(entity is ConstructionEntity)
			{
				ConstructionEntity c  = entity as ConstructionEntity;
				
				if(c.State == ConstructionState.Damage)
				{
					return "破損";
				}
				if (c.State == ConstructionState.Destroy)
				{
					return "廢棄";
				}
				if (c.State == ConstructionState.Idle)
				{
					return "空閒";
				}
				if (c.State == ConstructionState.Invasion)
				{
					return "入侵";
				}
				if (c.State == ConstructionState.Normal)
				{
					return "正常";
				}
			}

			return "未知";
		} }


	/// <summary>
	/// entity position
	/// </summary>
	/// <value>The position.</value>
	public Vector3 Position { 
		get {
			if(transform != null)
				return transform.localPosition ;
			return Vector3.zero;
		}
		set {
			if(transform != null)
				transform.localPosition = value;
		}
	}


	/// <summary>
	/// Entity coordinates are truncated toward zero, so (3.7, 2.2) becomes (3, 2).
	/// </summary>
	public GroundPoint Location { get { return new GroundPoint((int)m_entity.position.x , (int)m_entity.position.y); } }

	public bool Show { set { gameObject.SetActive(value); OnShow(value); } }

	protected virtual void OnShow (bool bshow)
	{
		m_collider.enabled = bshow;
	}
	protected SceneEntityInfoUI m_infoUI{get;set;}
	protected virtual void loadSceneView()
	{
		m_infoUI = new SceneEntityInfoUI (transform , m_scene , this);

	}
	private void OnState ()
	{
		if(OnStateChange != null)
		{
			OnStateChange();
		}
	}
	/// <summary>
	/// Fails before base initialization when the entity or scene is missing, so EnterScene must set
	/// both first. loadSceneView runs after the entity's own Init and base.OnInit, so overrides can
	/// read entity data.
	/// </summary>
	protected override bool OnInit ()
	{
		if(m_entity == null)
		{
			Debug.LogError("SceneEntity Oninit false  m_entity == null");
			return false;
		}

		if(m_scene == null)
		{
			Debug.LogError("SceneEntity Oninit false  m_scene == null");
			return false;
		}

		if(!m_entity.Init(m_scene.World))
		{
			Debug.LogError("SceneEntity Oninit false  m_entity.Init false");
			return false;
		}


		base.OnInit();

		loadSceneView();

		name = m_entity.Name ;
		
		m_entity.OnVisitAction += OnVisit;
		entity.OnState += OnState;

		return true;
	}

	protected override void OnUninit ()
	{
		base.OnUninit ();
	}

	public virtual CommandCell[] getMenu()
	{
		List<CommandCell> list = new List<CommandCell>();

		CommandCell[] cmds = entity.GetFunctionalList();
		
		if(cmds != null)
		{
			
			for(int i = 0 ; i < cmds.Length; ++i)
			{
				list.Add( cmds[i] );
			}
		}

		return list.ToArray();
	}

	/// <summary>
	/// The one-shot tap handler is cleared after its first call; later taps only open the info
	/// window.
	/// </summary>
	public void OnTap()
	{
		showInfoUI();

		if(OnOnceTap != null)
		{
			OnOnceTap();
			OnOnceTap = null;
		}
	}

	protected virtual void showInfoUI()
	{
		WindowsRoot.Open<UIEntityInfo>(new object[]{ this});
	}

	/// <summary>
	/// OnOnceVisit fires only when the entity's Visit call succeeds, and then only once.
	/// </summary>
	public bool Visited()
	{
		if(m_entity.Visit(  ))
		{
			if(OnOnceVisit != null)
			{
				OnOnceVisit();
				OnOnceVisit = null;
			}
			return true;
		}
		return false;
	}

	protected virtual void OnVisit()
	{
		// Skips opening the window when this object already compares equal to null.
		if(this == null)
			return;
		WindowsRoot.Open<UIVisit>(new object[]{ this});
	}

	public Entity entity { get { return m_entity ; } }

	public bool EnterScene(XueYuWorldView scene , Entity entity)
	{
		m_scene = scene;
		m_entity = entity;

		m_collider = gameObject.SafeAddComponent<SphereCollider>();
		// A radius of 0.45 tile widths, e.g. 0.9 for a tile width of 2, keeps the collider's
		// diameter just under one tile.
		m_collider.radius = m_scene.TileWidthUnit * 0.45f;
		return Init();
	}
	
	/// <summary>
	/// Exits the scene.
	/// </summary>
	public virtual void ExitScene()
	{
		// m_scene is cleared after the first call, so repeated calls do nothing.
		if(m_scene == null)
			return;
		
		
		Uninit ();
		m_scene = null;
	}
}

public class SceneRole : SceneEntity
{
	public SceneRole()
	{

	}
	
	public Role entity{get {
			return base.entity as Role;
		} }
	
	public float Speed{get {return entity.Speed;}}
}

public class TSceneRole<T> : SceneRole where T : Role
{
	public TSceneRole()
	{
		
	}
	
	public new T entity{get {
			return base.entity as T;
		} }
}

public class SceneEntityBuilding :TSceneEntity<Building> 
{
	public SceneEntityBuilding()
	{
		
	}
	
	
	public virtual  BuildingType BuildingType  {get {
			return entity.BuildingType;
		} }

	protected override void loadSceneView()
	{
		base.loadSceneView();

		m_infoUI.TypeName = entity.KeyWord;
		
		// Removing before adding keeps a single subscription even if loadSceneView runs again. The
		// two calls at the end bring the overlay in line with the current level and state.
		entity.OnState -= onConstructionState;
		entity.OnState += onConstructionState;

		entity.OnLevelUp -= onLevel;
		entity.OnLevelUp += onLevel;

		entity.OnInvasionWin -= on_OnInvasionWin;
		entity.OnInvasionWin += on_OnInvasionWin;

		onLevel();
		onConstructionState();
	}

	private void on_OnInvasionWin()
	{
		// 侵略建筑物成功 ， 建筑被侵略之后立即发生访问动作
		if(m_scene == null)
			return;
		m_scene.World.OnVistitEntity( entity);
	}

	private void onLevel()
	{
		if(m_infoUI == null)
			return;

		m_infoUI.Level = Level;
	}
	private void onConstructionState()
	{
		if(m_infoUI == null)
			return;

		if(entity.State == ConstructionState.Destroy)
		{
			m_infoUI.SetState(SceneEntityInfoUI.ShowState.Destroy);
		}
		else if ( entity.State == ConstructionState.Invasion)
		{
			m_infoUI.SetState( SceneEntityInfoUI.ShowState.Invasion);
			// An invaded building shows level 0 until a level-up event or a state change rewrites
			// it.
			m_infoUI.Level = 0;
		}
		else
		{
			m_infoUI.SetState( SceneEntityInfoUI.ShowState.Non);
		}
		
	}
}

public class SceneEntityBuilding_Post :SceneEntityBuilding
{
	public SceneEntityBuilding_Post()
	{
		
	}

	/// <summary>
	/// Visiting a post opens the transport window instead of the generic visit window.
	/// </summary>
	protected override void  OnVisit()
	{
		WindowsRoot.Open<UITransport>(new object[]{ this});
	}
	
}

public class SceneEntityMaze : TSceneEntity<Maze> 
{
	public SceneEntityMaze()
	{
		
	}
	
	protected override void loadSceneView()
	{
		base.loadSceneView();
	}

}
