/*
 * Models a buildable world entity whose durability, level, state and owner all live in its config,
 * so each property reads or writes a Config key. Each clock tick wears durability down, and
 * _checkState turns the durability ratio into a ConstructionState. That state decides which
 * commands GetFunctionalList offers. Upgrading and repairing both take goods from the current
 * player's warehouse, and both re-run _checkState. An invasion locks the entity until a battle
 * started by a visit is won.
 */
using UnityEngine;using System.Collections.Generic;using System;using System.Linq;using System.Text;

public abstract class ConstructionEntity : Entity
{
	/// <summary>
	/// Extra commands shown in Damage and Normal states, one per Tag, added by subclasses through
	/// baseFunction.
	/// </summary>
	private List<CommandCell> m_baseFunctions = null;

	protected Warehouse m_warehouse;

	private ConstructionState m_state;

	private CommandCell _prepairFunction;
	private CommandCell _upgradeFunction;
	private CommandCell _talkFunction;

	private int m_level;

	private Role owner;

	public Action OnLevelUp = null;
	public event Action OnInvasionWin;

	private List<GoodsGroup> m_updateItems;

	/// <summary>
	/// Set by Invasion; while non-null, _checkState leaves an Invasion state as it is.
	/// </summary>
	private FightConfig m_fight;

	public ConstructionEntity(int sceneid, ConstructionConfig cfg) : base(sceneid, cfg)
	{
		if (cfg == null) {
			return;
		}		
		_prepairFunction = Commands.Clone(Singleton<GameCommands>.Instance._PrepairConstruction);
		_upgradeFunction = Commands.Clone(Singleton<GameCommands>.Instance._UpgradeConstruction);
		_talkFunction = Commands.Clone(Singleton<GameCommands>.Instance._TalkWithRole);
		if (_prepairFunction != null) {
			_prepairFunction.SetParam(this);
		}
		if (_talkFunction != null) {
			_talkFunction.SetParam(this);
		}
		if (_upgradeFunction != null) {
			_upgradeFunction.SetParam(this);
		}
		// setLevel is virtual, so a subclass override runs here, before the subclass constructor
		// body.
		setLevel(cfg.Get<int>("level", 1));

		// The saved state is restored, then recomputed from durability; a saved Invasion turns
		// into Max here because no fight exists yet.
		int state = cfg.Get<int>("state",(int)ConstructionState.NONE);
		m_state = (ConstructionState)state;
		_checkState();
	}

	protected override bool OnInit()
	{
		base.OnInit();
		return true;
	}

	protected override bool OnPreVisit()
	{
		// While invaded, a visit starts the battle and returns false, so Entity.Visit does not
		// register it and VisitCount stays the same.
		if (State == ConstructionState.Invasion && m_fight != null) {
			m_fight.StartBattle((int r) => {
				// On a win, setting Max moves the state off Invasion, so _checkState recomputes it
				// from durability, e.g. 90 of 100 gives Normal.
				if (r == 1){
					State = ConstructionState.Max;
					_checkState();
					if (OnInvasionWin != null) {
						OnInvasionWin();
					}
				}
			} );
			return false;
		}
		VisitCount++;
		return base.OnPreVisit ();
	}

	protected override void OnClock (WorldTime time)
	{
		// Durability drops by Loss per hour and stops at zero, e.g. 3 hours with Loss 2 removes 6.
		int t = (int)(time.HourCount * Loss);
		Durable -= t;
		if (Durable < 0) {
			Durable = 0;
		}
		_checkState();
	}

	public override Warehouse Warehouse{
		get{
			prepareWarehouse();
			return m_warehouse;
		}
	}
		
	public ConstructionState State{
		get{
			return m_state;
		}
		set{
			// Only a real change is written to config and fires OnState.
			if (m_state != value) {
				m_state = value;
				Config.Set<int>("state",(int)value);
				if (OnState != null){ OnState(); }
			}
		}
	}

	protected ConstructionConfig Config{
		get{
			return m_config as ConstructionConfig;
		}
	}

	public long OwnerID{
		get{
			return Config.Get<long>("owner", -1);
		}
	}

	public Role Owner{
		get{
			return owner;
		}
		set{
			owner = value;
			// A null owner is stored as -1, the same default OwnerID returns.
			long ownerid = -1;
			if (value != null){
				ownerid = value.ID;
			}
			Config.Set<long>("owner", ownerid);
		}
	}

	public int Durable{
		get{
			return Config.Get<int>("durable", 1);
		}
		protected set{
			Config.Set<int>("durable", value);
		}
	}

	public int MaxDurable{
		get{
			return Config.Get<int>("max_durable", 1);
		}
	}

	public int VisitCount{
		get{
			return Config.Get<int>("visit_count", 0);
		}
		protected set{
			Config.Set<int>("visit_count", value);
		}
	}

	public int Loss{
		get{
			return Config.Get<int>("loss", 1);
		}
	}

	public int WarehouseCapacity{
		get{
			return Config.Get<int>("warehouse_capacity", 1);
		}
	}

	public int Power{
		get{
			return Config.Get<int>("power", 1);
		}
	}

	public string KeyWord{
		get{
			return Config.Get<string>("key_word");
		}
	}

	/// <summary>
	/// Every item is counted before any is deleted, so a shortfall leaves the warehouse untouched;
	/// with no upgrade items the upgrade is refused.
	/// </summary>
	protected virtual bool PreLevelUp(){
		var arr = GetUpdateItems();
		if (arr == null || arr.Length == 0) { return false; }
		var player = Player.Current;
		for (int i = 0; i < arr.Length; ++i) {
			var count = player.Warehouse.Count(arr[i].id);
			if (count < arr[i].count) {
				return false;
			}
		}
		for (int i = 0; i < arr.Length; ++i) {
			player.Warehouse.Del(arr[i].id, arr[i].count);
		}
		return true;
	}

	public bool LevelUp(){
		if (Level >= MaxLevel) { return false; }
		if (!PreLevelUp()) {
			return false;
		}
		// Durability grows by the rise in MaxDurable, e.g. max 100 to 150 with durability 60 gives
		// 110.
		int oldMax = MaxDurable;
		if (setLevel(Level + 1)) {
			int newMax = MaxDurable;
			int m = newMax - oldMax;
			Durable += m;
			_checkState();
			if (OnLevelUp != null){OnLevelUp();}
			MessageCenter.Instance.SendMessage(this, "XueYu_ConstructionLevelUp");
			return true;
		}
		return false;
	}

	protected virtual void prepareWarehouse(){
	}

	/// <summary>
	/// Null commands, empty tags and repeated tags are ignored, so the first command registered for
	/// a tag wins.
	/// </summary>
	protected void baseFunction(CommandCell cmd){
		if (m_baseFunctions == null) {
			m_baseFunctions = new List<CommandCell>();
		}
		if (cmd == null || string.IsNullOrEmpty(cmd.Tag)) {
			return;
		}
		for (int i = 0; i < m_baseFunctions.Count; ++i) {
			if (m_baseFunctions[i].Tag == cmd.Tag) {
				return;
			}
		}
		m_baseFunctions.Add(cmd);
	}

	public override CommandCell[] GetFunctionalList(){
		List<CommandCell> cds = new List<CommandCell>();
		// NONE and Destroy offer repair, Damage adds base functions and repair, Normal adds base
		// functions and upgrade, and other states add none; talk follows when an owner is set,
		// then the base commands.
		if (State == ConstructionState.NONE) {
			cds.Add(_prepairFunction);
		} else if (State == ConstructionState.Invasion) {
		} else if (State == ConstructionState.Idle) {
		} else if (State == ConstructionState.Destroy) {
			cds.Add(_prepairFunction);
		} else if (State == ConstructionState.Damage) {
			if (m_baseFunctions != null) {
				cds.AddRange(m_baseFunctions);
			}
			cds.Add(_prepairFunction);
		}else if (State == ConstructionState.Normal) {
			if (m_baseFunctions != null) {
				cds.AddRange(m_baseFunctions);
			}
			cds.Add(_upgradeFunction);
		}

		if (owner != null) {
			cds.Add(_talkFunction);
		}

		cds.AddRange(base.GetFunctionalList());
		return cds.ToArray();
	}

	/// <summary>
	/// Parses id;count pairs split by '|', e.g. "3;10|7;2" gives goods 3 x10 and 7 x2; malformed
	/// pairs and counts below 1 are skipped. Only a non-empty result is cached.
	/// </summary>
	public GoodsGroup[] GetUpdateItems(){
		if (m_updateItems != null) {
			return m_updateItems.Count > 0 ? m_updateItems.ToArray() : null;
		}

		if (Config == null) { return null;}
		string strUpItems = null;
		{
			strUpItems = Config.Get<string>("upgrade_items");
		}
		if (string.IsNullOrEmpty(strUpItems)) { return null;}
		var up = strUpItems.Split(new char[]{'|'});
		if (up == null || up.Length == 0) { return null; }

		List<GoodsGroup> lst = new List<GoodsGroup>();
		for (int i = 0; i < up.Length; ++i) {
			var o = up[i].Split(new char[]{';'});
			if (o != null && o.Length == 2) {
				int id = 0;
				int count = 0;
				if (int.TryParse(o[0],out id) && int.TryParse(o[1], out count)) {
					var tmp = count;
					if (tmp > 0) {
						lst.Add(new GoodsGroup(id, tmp));
					}
				}
			}
		}
		if (lst.Count > 0) {
			m_updateItems = lst;
			return lst.ToArray();
		}
		return null;
	}

	public GoodsGroup[] GetPrepairItems(){
		GoodsGroup[] arr = GetUpdateItems();
		if (arr == null) { return null;}
		GoodsGroup[] ret = new GoodsGroup[arr.Length];
		// Repair costs a tenth of the upgrade cost times the missing durability fraction, floored,
		// with at least 1 of each item; e.g. 100 items at 40 of 100 durability gives 6.
		float rate = (1f - (float)Durable / (float)MaxDurable) * 0.1f;
		for (int i = 0; i < arr.Length; ++i) {
			GoodsGroup it = arr[i];
			XNumber cnt = it.count * rate;
			cnt = XNumber.Floor(cnt);
			if (cnt < 1) { cnt = 1;}
			ret[i] = new GoodsGroup(it.id, cnt);
		}
		return ret;
	}
		
	/// <summary>
	/// Same check-then-delete order as PreLevelUp, then durability is restored to its maximum.
	/// </summary>
	protected virtual bool OnPrepair(){
		GoodsGroup[] arr = GetPrepairItems();
		if (arr == null || arr.Length == 0) { return false;}
		var player = Player.Current;
		for (int i = 0; i < arr.Length; ++i) {
			var count = player.Warehouse.Count(arr[i].id);
			if (count < arr[i].count) {
				return false;
			}
		}
		for (int i = 0; i < arr.Length; ++i) {
			player.Warehouse.Del(arr[i].id, arr[i].count);
		}

		Durable = MaxDurable;
		return true;
	}

	public bool Prepair(){
		bool ret = OnPrepair();
		if (ret) {
			State = ConstructionState.Normal;
			_checkState();
			if (Type == EntityType.Building) {
				MessageCenter.Instance.SendMessage(this, "XueYu_PrepareBuilding");
			} else if (Type == EntityType.Mine) {
				MessageCenter.Instance.SendMessage(this, "XueYu_PrepareMine");
			}
		}
		return ret;
	}

	public virtual void TalkWithOwner(){
		if (owner == null) {return ;}
		owner.Hello ();
	}

	protected virtual bool setLevel(long lv){
		if (lv > MaxLevel) {
			lv = MaxLevel;
		}
		Level = lv;
		// The level's items may have changed with it: parsed again on the next call.
		m_updateItems = null;
		return true;
	}

	public void Invasion(FightConfig f){
		if (f == null) {
			return;
		}
		State = ConstructionState.Invasion;
		m_fight = f;
	}

	private void _checkState(){

		// At least 0.8 of MaxDurable is Normal, at least 0.15 is Damage, lower is Destroy; e.g. 10
		// of 100 gives Destroy. NONE is never changed, and a zero MaxDurable gives Max.
		if (State == ConstructionState.NONE) {
			return;
		}
		if (m_state == ConstructionState.Invasion) {
			if (m_fight != null) {
				return;
			}
			State = ConstructionState.Max;
			return;
		}

		if (MaxDurable == 0) {
			State = ConstructionState.Max;
			return;
		}
		float p = (float)Durable / (float)MaxDurable;
		if (p >= 0.8f) {
			State = (owner == null) ?  ConstructionState.Normal : ConstructionState.Normal;
		} else if (p >= 0.15f) {
			State = ConstructionState.Damage;
		} else {
			State = ConstructionState.Destroy;
		}
	}
}
