/*
 * XueYuWorld runs one scene built from a SceneConfig. The constructor sizes a GroundData grid from
 * the config and creates the entity, monster and move-agent managers. Init loads entities and
 * monsters, subscribes to fog dispersal and loads the think agents, and Inited keeps it to one
 * run. Show, which does nothing before Init, counts a visit and places the current player's scene
 * entity at the configured start tile. Player moves are handed to MoveAgentManager, which Update
 * must tick; its arrival callback advances the world clock, clears fog and may pause the move for
 * a battle.
 */
using System;
using UnityEngine;

public class XueYuWorld
{
	private SceneConfig m_config;
	private GroundData m_ground;

	private XueYuWorldEnityManager m_entityMgr;
	private SceneMonsterManager m_monsterMgr;

	private Role m_player;
	private BuildingHome m_home;
	private MoveAgentManager moveMgr;
	private XueyuNewerGuide m_guide;

	public XueYuWorld (SceneConfig cfg)
	{
		m_config = cfg;
		// m_config must already be set here, because Width, Height and TileWidthMeter read it;
		// with a null config each falls back to 1.
		m_ground = new GroundData (Width, Height, TileWidthMeter, m_config);
		// The entity manager reads Width and Height from this world in its constructor, so it must
		// be created after m_config is assigned.
		m_entityMgr = new XueYuWorldEnityManager (this);
		m_monsterMgr = new SceneMonsterManager (this);
		moveMgr = new MoveAgentManager ();
	}

	public GroundData Ground {
		get {
			return m_ground;
		}
	}

	public XueYuWorldEnityManager EntityManager {
		get {
			return m_entityMgr;
		}
	}

	public Role RolePlayer {
		get {
			return m_player;
		}
	}
	private BuildingHome Home {
		get {
			// The lookup result is cached, but a null result is not, so a missing building is
			// searched for again on every access.
			if (m_home == null) {
				m_home = m_entityMgr.GetEntity (EntityType.Building, 101, false) as BuildingHome;
			}
			return m_home;
		}
	}

	public string ID {
		get {
			return m_config == null ? string.Empty : m_config.SID;
		}
	}

	public int Width {
		get {
			return m_config == null ? 1 : m_config.Get ("width", 1);
		}
	}

	public int Height {
		get {
			return m_config == null ? 1 : m_config.Get ("height", 1);
		}
	}

	public string Desc {
		get {
			return m_config == null ? string.Empty : m_config.Get ("desc", string.Empty);
		}
	}

	public long LevelLimit {
		get {
			// With no config the limit is 1000000000, but a config that lacks the key gives 0.
			return m_config == null ? 1000000000L : m_config.Get ("levelLimit", 0L);
		}
	}

	public int MoveStepTime {
		get {
			return m_config == null ? 1 : m_config.Get ("moveTime", 1);
		}
	}

	public int TimeScale {
		get {
			return m_config == null ? 2 : m_config.Get ("timeScale", 2);
		}
	}

	public int FoodCost {
		get {
			return m_config == null ? 1 : m_config.Get ("foodCost", 1);
		}
	}

	public float TileWidthMeter {
		get {
			return m_config == null ? 1 : m_config.Get ("tileWidthMeter", 1f);
		}
	}

	public bool Init ()
	{
		// Returns false only when there is no config; a second call returns true without loading
		// anything again.
		if (m_config == null) {
			return false;
		}

		if (Inited) {
			return true;
		}
		// The ground is initialised before the entity manager, whose placement code clears fog and
		// checks tile visibility on it.
		m_ground.Init ();

		m_entityMgr.Init (m_config.eventGroupList, m_config.entityList);
		m_monsterMgr.Init (m_config.monsterList);

		// This subscription is what makes every fog clearing reveal entities, advance the clock
		// and step monsters.
		m_ground.OnDisperseFog += onDisperseFog;

		BlacksmithThinkAgent.Load (this);
		SceneThinkAgent.Load (this);
		MineWaterThinkAgent.Load (this);

		m_guide = new XueyuNewerGuide ();
		Inited = true;
		return true;
	}

	public string GetThinkEnityID (EntityType type, string eid)
	{
		// For example, Name "A", type Building and eid "5" give "think_A_Building_5".
		return string.Format ("think_{0}_{1}_{2}", Name, type, eid);
	}

	public string mapName {
		get {
			return m_config == null ? null : m_config.Get<string> ("map");
		}
	}

	public string Name {
		get {
			return m_config == null ? null : m_config.Get<string> ("name");
		}
	}

	public SimpleRect ViewRect {
		get {
			return m_ground.ViewRect;
		}
	}

	public int VisitCount {
		get {
			return m_config.Get ("visit_count", 0);
		}
		set {
			m_config.Set ("visit_count", value);
		}
	}

	public bool Inited {
		get;
		private set;
	}

	public void Show ()
	{
		if (!Inited) {
			return;
		}

		VisitCount++;
		InitPlayer ();
		ThinkAgentManager.Instance.Iam (Name);
		if (m_guide != null) {
			m_guide.Start ();
		}

		WorkshopManager.Instance.GetProductionOffline ((GoodsGroup[] goodsg) => {
			if (goodsg == null || goodsg.Length == 0) {
				return;
			}
			RewardItem[] ris = new RewardItem[goodsg.Length];
			for (int i = 0; i < goodsg.Length; i++) {
				RewardItem ri = new RewardItem ();
				GoodsGroup gg = goodsg [i];
				ri.item = GoodsManager.Instance.Get (gg.id);
				ri.count = gg.count;
				ris [i] = ri;
			}
		});

		// A dead player is moved back to the configured start tile; SetEntityPos does nothing if
		// it is already there.
		if (m_player.RoleState == RoleState.Death) {
			int x = m_config.Get ("player_position_x", 0);
			int y = m_config.Get ("player_position_y", 0);

			GroundPoint p = new GroundPoint (x, y);
			m_entityMgr.SetEntityPos (m_player, p);
		}
	}

	public void Close ()
	{

	}

	private void InitPlayer ()
	{
		// The previous player entity is taken off its tile first, so repeated Show calls do not
		// leave a stale copy in the grid.
		if (m_player != null) {
			m_entityMgr.RemoveVisableEntity (m_player);
			m_player = null;
		}

		int x = m_config.Get ("player_position_x", 0);
		int y = m_config.Get ("player_position_y", 0);

		GroundPoint p = new GroundPoint (x, y);

		m_player = Player.Current.SceneEntity;

		m_entityMgr.AddEntity (m_player, p);
		m_ground.DisperseFogAround (p);

	}

	public void PlayerVisitTo (Entity entity)
	{
		if (entity == null) {
			return;
		}
		// The callback replaces the default end-of-move lookup, so the given entity is visited
		// even if another entity is listed first on its tile.
		playerMoveTo (new GroundPoint (entity.position), () => {
			OnVistitEntity (entity);
		}, 1);
	}

	public Entity GetVisableEntity (long id, bool byConfigID = false, bool bincludeOwner = false)
	{
		return m_entityMgr.GetVisableEntity (id, byConfigID, bincludeOwner);
	}

	public Entity GetEntity (long id, bool bconfigid = false)
	{
		return m_entityMgr.GetEntity (id, bconfigid);
	}

	public bool TryGetEntityPos (long id, out Vector3 pos, bool byConfigID = false)
	{
		Entity e = m_entityMgr.GetEntity (id, byConfigID);
		// A missing entity gives Vector3.zero and false.
		pos = e != null ? m_ground.Grid2Pos (new GroundPoint (e.position.x, e.position.y)) : Vector3.zero;
		return e != null;
	}

	public System.Action<Entity> OnEntityShow;
	public System.Action<GroundPoint> OnDisperseFog;

	private void onDisperseFog (GroundPoint p)
	{
		m_entityMgr.ShowEntityAt (p, OnEntityShow);
		// Example: MoveStepTime 1 and TimeScale 2 pass two hours per cleared tile, and monsters
		// get one extra step (TimeScale - 1).
		WorldClock.Instance.Pass (MoveStepTime * TimeScale * WorldClock.OneHour);
		m_monsterMgr.AddStep (TimeScale - 1);

		MessageCenter.Instance.SendMessage (this, "Scene_DisperseFog");

		if (OnDisperseFog != null) {
			OnDisperseFog (p);
		}
	}

	public RewardItem GetMineProduction (Mine mine, Building b = null)
	{
		if (b == null) {
			b = Home;
		}
		if (mine == null) {
			return null;
		}
		return mine.GetProcdutionToBuilding (b);
	}

	public void Update (float time)
	{
		if (moveMgr != null) {
			moveMgr.Update (time);
		}
	}
	public void PlayerMoveTo (GroundPoint moveTo)
	{
		playerMoveTo (moveTo, null);
	}
	private void playerMoveTo (GroundPoint moveTo, System.Action cb, int around = 0)
	{
		if (m_player.RoleState == RoleState.Death) {
			return;
		}
		// Targets outside the grid are ignored; with Width 10, x must be 0 to 9.
		if (moveTo.x < 0 || moveTo.x >= Width || moveTo.y < 0 || moveTo.y >= Height) {
			return;
		}

		// Runs when the move ends. It clears the agent ID, then either runs the given callback or
		// visits the first visible entity on the target tile, skipping the player itself.
		System.Action<Vector3> onmoveend = (target) => {
			m_playerMoveAgentID = 0;
			if (cb != null) {
				cb ();
				return;
			}
			GroundPoint p = Ground.Pos2Grid (target);
			Entity e = EntityManager.GetVisableEntity (p);
			if (e == null) {
				return;
			}
			if (e == m_player) {
				return;
			}
			if (OnVistitEntity != null) {
				OnVistitEntity (e);
			}
		};

		// Already on the target, so the end handler runs at once and no agent is created.
		if (moveTo.equal (m_player.position)) {
			onmoveend (Ground.Grid2Pos (moveTo));
			return;
		}

		// Any running move is stopped first, so the player has only one move agent at a time.
		if (m_player.RoleState == RoleState.Move || m_playerMoveAgentID != 0) {
			moveMgr.Stop (m_playerMoveAgentID);
			m_playerMoveAgentID = 0;
		}

		m_playerMoveAgentID = moveMgr.Add (
			this, m_player, moveTo, 
			onmoveend, null, playerArriveAt, OnPlayerMove, around);
	}

	private int m_playerMoveAgentID;
	public System.Action<Vector3> OnPlayerMove;

	private bool playerArriveAt (GroundPoint p)
	{
		// Time, fog and monsters advance only when the tile differs from the player's current
		// position; the method always returns true.
		if (!p.equal (m_player.position)) {
			// 步时
			WorldClock.Instance.Pass (MoveStepTime * WorldClock.OneHour);
			// 更新迷雾
			m_ground.DisperseFogAround (p, m_player.Ken);
			MessageCenter.Instance.SendMessage (this, "Scene_PlayerMove");
			Monster[] monsters = m_monsterMgr.MoveStep (p);
			if (monsters != null && monsters.Length > 0) {

				// A monster encounter costs extra time at the TimeScale rate. The move is paused,
				// then resumed when the battle window closes if Result is 0 or 1, and stopped
				// otherwise.
				WorldClock.Instance.Pass (MoveStepTime * TimeScale * WorldClock.OneHour);
				BattleCore battle = BattleCore.BattleWithPlayer (BattleCore.Type.Normal, monsters);
				UIBattle window = WindowsRoot.Open<UIBattle> (battle);
				window.OnCloseAction += () => {
					if (battle.Result == 0 || battle.Result == 1) {
						moveMgr.Resume (m_playerMoveAgentID);
					} else {
						moveMgr.Stop (m_playerMoveAgentID);
					}
				};
				moveMgr.Pause (m_playerMoveAgentID);
			}
		}
		return true;
	}

	public System.Action<Entity> OnVistitEntity;

}
