/*
 * Renders a XueYuWorld as a Unity scene and routes input to it. The constructor sizes tiles from
 * the screen width and sets up the camera and ground. It subscribes to world events that add
 * entity views, move the player, send visit messages and disperse fog. m_sceneEntity holds one
 * view per entity ID. Taps become ground grid cells that either trigger an entity or ask the world
 * to move the player. The camera follows the player until the user pans, and a tap or a visit
 * turns following back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XueYuWorldView
{
    SceneEntityPlayer m_player;

    Ground m_ground;

    XueYuWorld m_world;

    List<SceneEntity> m_sceneEntity = new List<SceneEntity>();

    Transform m_entityRoot;

    int _maxTilesInRow = 7;
    CameraCtrl CameraCtrl { get; set; }
    public int TileWidthPx {get;private set;}
    public float TileWidthUnit { get; private set; }
    public float Unit2Meter { get; private set; }
    public float Unit2Px {
        get {
            return CameraCtrl.Unit2Px;
        }
    }
    public string Name { get { return m_world != null ? m_world.Name : null; } }
    public string ID { get { return m_world != null ? m_world.ID : null; } }
    public Transform transform {get; private set;}

    public XueYuWorld World { get { return m_world; } }

    /// <summary>
    /// Built lazily: one child per EntityType value from 1 to 6, named "_{Type}s". Each is set one
    /// step further back on z (-1 to -6), giving each type its own depth layer.
    /// </summary>
    public Transform EntityRoot {
        get {
            if (m_entityRoot == null) {
                m_entityRoot = this.transform.SafeGetChild("_Entitys");
                m_entityRoot.RemoveChilds();
                for (var i = 1; i < 7; i++) {
                    var t = (EntityType)i;
                    {
                        var obj = new GameObject();
                        obj.transform.SetParent(m_entityRoot);
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = new Vector3(0,0, -i);
                        obj.name = string.Format("_{0}s", t.ToString());
                    }
                }
            }
            return m_entityRoot;
        }
    }

    private void m_showEntity(Entity e)
    {
        // Linear scan by entity ID keeps an entity from getting a second view when the world
        // announces it again.
        for (int i = 0; i < m_sceneEntity.Count;i++ ) {
            var ee = m_sceneEntity[i];
			if ((ee.entity as Entity).ID == e.ID) {
                return ;
            }
        }
        SceneEntity se = SceneEntity.Create(this,e);
        if( se != null ) {
            m_sceneEntity.Add(se);
            m_showSceneEntityView(se);
        }
    }

    private void m_showSceneEntityView(SceneEntity se)
    {
        var e = se.entity;
        // Uses the same "_{Type}s" pattern as EntityRoot, so a view lands in its type's layer.
        string name = string.Format("_{0}s",e.Type);
        var eroot = EntityRoot.SafeGetChild(name);
        se.transform.SetParent(eroot);

        var pos = m_ground.Grid2Pos(new GroundPoint(e.position));
        
        se.transform.localPosition = pos;
    }

    private void m_visitEntity(Entity e)
    {
        for (int i = 0; i < m_sceneEntity.Count; i++) {
            var ee = m_sceneEntity[i];
			if ((ee.entity as Entity).ID == e.ID) {
                // A message is sent only when Visited returns true for the view.
                if (ee.Visited() == true) {
                    MessageCenter.Instance.SendMessage(this, "Scene_VisitEntity", ee);
                }
            }
        }
    }

    private void m_onPlayerMove(Vector3 meterPos)
    {
        // World meters become Unity units by dividing by Unit2Meter.
        var pos = MeterToUnityPos(meterPos);

        m_player.Position = pos;

        if (m_bCameraAutoFollowPlayer) { 
            lookPlayer();
        }
    }

	public float OverFogHeight
	{
		get{
			return m_ground.OverFogHeight;
		}
	}

    public XueYuWorldView(UnityEngine.Camera camera,Transform root, XueYuWorld world)
    {
		this.transform = root;

        
        m_world = world;

        // Integer division: a screen 1080 pixels wide gives tiles 154 pixels wide, so about seven
        // tiles fit across.
        TileWidthPx = (int)(Screen.width / _maxTilesInRow);

        CameraCtrl = new CameraCtrl();
        // The camera must be set up before the next lines, which read its Unit2Px to turn pixels
        // into units.
        CameraCtrl.Init(camera, m_world.Width, m_world.Height, TileWidthPx);
        CameraCtrl.SetViewRect(m_world.Ground.ViewRect);

        TileWidthUnit = TileWidthPx / CameraCtrl.Unit2Px;
        // For example, a tile 2 units wide that stands for 10 meters gives 5 meters per unit.
        Unit2Meter = m_world.TileWidthMeter / TileWidthUnit;

        m_ground = new Ground(root, m_world.mapName, m_world.Width, m_world.Height,TileWidthPx, CameraCtrl.Unit2Px);
        m_ground.Init(m_world.Ground.visibleArea);

        m_world.OnEntityShow += m_showEntity;
        m_world.OnPlayerMove += m_onPlayerMove;
        m_world.OnVistitEntity += m_visitEntity;

        m_world.OnDisperseFog += onDisperseFog;

        // Entities that became visible before these handlers were attached are shown here, through
        // the same de-duplicating path.
        var ents = m_world.EntityManager.GetAllVisableEntity();
        if( ents != null ) {
            for (int i = 0; i < ents.Length; i++) {
                m_showEntity(ents[i]);
            }
        }
    }
    
    public void Show()
    {
        m_world.Show();

        InitPlayer();
        
		this.transform.gameObject.SetActive(true);
        
        lookPlayer();
    }

    public void Close()
    {
        WindowsRoot.Close<UIScene>();
        transform.gameObject.SetActive(false);
    }
    
    private void InitPlayer()
    {
        // If the factory does not return a SceneEntityPlayer, a bare GameObject with the component
        // is built and entered into the scene instead.
        m_player = SceneEntity.Create(this, Player.Current.SceneEntity) as SceneEntityPlayer;
        if( m_player == null ) {
            Debug.LogError("InitPlayer failed m_player == null");
			var g = new GameObject("player");
			m_player = g.AddComponent<SceneEntityPlayer>();
        	m_player.EnterScene(this,Player.Current.SceneEntity);
        }

        m_showSceneEntityView(m_player);

        lookPlayer();
    }

    public Collider GroundCollider {
        get {
            return m_ground.collider;
        }
    }

    private void onDisperseFog(GroundPoint p)
    {
        if (CameraCtrl != null)
        {
            // Dispersing fog changes the ground's view rect, so the camera bounds are refreshed
            // before the fog is cleared at the cell.
            CameraCtrl.SetViewRect(m_world.Ground.ViewRect);
        }
        m_ground.DisperseFog(p.x, p.y);
	}

    public void LookAt(Vector3 pos)
    {
        CameraCtrl.LookAt(pos);
    }

    public void lookPlayer()
    {
        if (m_player != null && CameraCtrl != null)
        {
            CameraCtrl.LookAt(m_player.Position);
        }
    }

    bool m_bCameraAutoFollowPlayer = true;

    public void ViewMove(Vector3 move)
    {
        // A manual pan stops auto-follow until a tap-move or a visit turns it back on.
        m_bCameraAutoFollowPlayer = false;
        CameraCtrl.viewMove(move);
    }

    public void onTap(Vector3 p)
    {
		var pos = ScreenPointToPosition (p);
		var gridP = m_ground.Pos2Grid (pos);
		// The first view whose entity stands on the tapped cell takes the tap; the player is not
		// moved.
		for (int i = 0; i < m_sceneEntity.Count; i++) {
			var entity = m_sceneEntity [i];
			if (gridP.equal (entity.entity.position)) {
				entity.OnTap ();
				return;
			}
		}
		var playerP = m_player.Location;
		// Tapping the player's own cell does nothing.
		if (gridP.equal (playerP)) {
			return;
		}
        m_bCameraAutoFollowPlayer = true;
        m_world.PlayerMoveTo(gridP);
        
    }

    public void PlayerVisitTo (SceneEntity se)
	{
		if (se != null) {
            m_bCameraAutoFollowPlayer = true;
			m_world.PlayerVisitTo (se.entity);
		}
	}

    public Vector3 MeterToUnityPos(Vector3 meter)
    {
        return meter / Unit2Meter;
    }
    public Vector3 UnityPos2Meter(Vector3 pos)
    {
        return pos * Unit2Meter;
    }
    public Vector3 ScreenPointToPosition(Vector3 mousePos)
    {
        // Returns InvalidVect3 when there is no camera or the ray misses the ground collider
        // within 1000 units; HitTest tests for exactly this.
        var pos = UnityEx.InvalidVect3;
        if ( CameraCtrl != null) {
            Ray ray = CameraCtrl.Camera.ScreenPointToRay(new Vector3(mousePos.x, mousePos.y, 0));
            RaycastHit hit;
            if (GroundCollider.Raycast(ray, out hit, 1000))
            {
                pos = hit.point;
            }
        }
        return pos;
    }
    public Vector3 Position2ScreenPoint(Vector3 pos)
    {
        return CameraCtrl.Camera.WorldToScreenPoint(pos);
    }
    public bool HitTest(Vector3 mousePos)
    {
        var pos = ScreenPointToPosition(mousePos);
        return UnityEx.Valid(pos);
    }

    public SceneEntity GetSceneEntity(long id,bool byConfigID = false,bool bincludeOwner = false)
    {
        for( int i = 0; i < m_sceneEntity.Count; i++ ) {
            var se = m_sceneEntity[i];
          
            // With byConfigID the config ID is tried first, but the entity ID still matches either
            // way.
            if (byConfigID && se.entity.ConfigId == id) {
                return se;
            }

            if (se.entity.ID == id) {
                return se;
            }

            // 如果指定是查找附近建筑才使用以下逻辑
            if (bincludeOwner && se.entity is ConstructionEntity) {
                var ce = se.entity as ConstructionEntity;
                var a = ce.OwnerID;

                if (byConfigID && a == id) {
                    return se;
                }

                if (a == id) {
                    return se;
                }

            }

        }
        return null;
    }

    public Entity GetEntity( long id)
    {
        return World.EntityManager.GetEntity(id, false);
    }
    public bool TryGetEntityPos(long id,out Vector3 pos,bool byConfigID = false)
    {
        // pos stays at zero when the entity is not found.
        pos = Vector3.zero;
        var e = World.EntityManager.GetEntity(id,byConfigID);
        if( e == null ) {
            return false;
        }
        pos = m_ground.Grid2Pos(new GroundPoint(e.position));
        return true;
    }
}
