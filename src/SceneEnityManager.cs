/*
 * Keeps a scene's entities in two forms: data Entity objects grouped into one list per EntityType,
 * and SceneEntity game objects filed by the ground cell they stand on. The constructor registers
 * the given entities, then Init must run once. Init files the SceneEntity objects already placed
 * under the _Entitys folders, places the entities named by event groups at fixed or random free
 * cells, and links buildings to their owners. A SceneEntity is made only for a cell the ground
 * reports visible, and ShowEntityAt later makes the missing ones for a cell. SetEntityPos keeps
 * the per-cell lists in step with each object's position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class SceneEnityManager
{
    XueYuScene m_scene;


    List<EventGroup> egList;
    /// <summary>
    /// One list per ground cell, indexed by Ground.Grid2Index and sized Width * Height; a slot
    /// stays null until something is placed there.
    /// </summary>
    readonly List<SceneEntity>[] m_sceneEntitys_point;

    Transform m_entityRoot;

    /// <summary>
    /// Each inner list holds entities of one Type, and lookups test its first element; lists are
    /// created holding one entity and nothing here removes from them, so none is empty.
    /// </summary>
    readonly List<List<Entity>> m_allEntitys = new List<List<Entity>>();

    /// <summary>
    /// Null slots in entityList are skipped; a null entityList leaves the manager with no entities
    /// but a ready cell table.
    /// </summary>
    public SceneEnityManager(XueYuScene s, List<EventGroup> egList, Entity[] entityList)
    {
        this.m_scene = s;
        int size = s.Width * s.Height;
        m_sceneEntitys_point = new List<SceneEntity>[size];

        this.egList = egList;
        if (entityList == null)
            return;

        for (int i = 0; i < entityList.Length; ++i)
        {
            Entity ent = entityList[i];
            if (ent != null)
                m_joinEntity(ent);
        }
    }



    /// <summary>
    /// Adds e to the list for its Type, making that list when e is the first of its type. Returns
    /// false when the same entity is already registered, which CreateSceneEntity uses to refuse
    /// duplicates.
    /// </summary>
    bool m_joinEntity(Entity e)
    {
        List<Entity> entitys = null;
        for (int j = 0; j < m_allEntitys.Count; ++j)
        {
            if (m_allEntitys[j][0].Type == e.Type)
            {
                entitys = m_allEntitys[j];
                break;
            }
        }
        if (entitys == null || entitys.Count == 0)
        {
            entitys = new List<Entity>();
            entitys.Add(e);
            m_allEntitys.Add(entitys);
            return true;
        }
        else
        {
            if (entitys.Contains(e))
            {
                return false;
            }
            else
            {
                entitys.Add(e);
                return true;
            }
        }
    }

    /// <summary>
    /// Only ConstructionEntity is handled. OwnerID 0 makes the current player the owner; a positive
    /// ID looks up that entity, and if it is a Role, the role is moved onto the building and the
    /// two are linked both ways. A negative ID, or one that finds no Role, leaves Owner unchanged.
    /// </summary>
    void m_bindOwner(Entity e)
    {
        if (e is ConstructionEntity)
        {
            ConstructionEntity c = e as ConstructionEntity;
            if (c == null) return;
            if (c.OwnerID == 0)
            {
                c.Owner = Player.Current.SceneEntity;
            }
            else if (c.OwnerID > 0)
            {
                Role r = GetEntity(c.OwnerID, false) as Role;
                if (r != null)
                {
                    r.position = c.position;
                    r.OwnBuilding = c;
                    c.Owner = r;
                }

            }
        }
    }

    /// <summary>
    /// Returns true in every case; problems inside are only logged. Owners are bound last, after
    /// config placement has set each building's final position, because binding copies that
    /// position onto the owning role.
    /// </summary>
    public bool Init()
    {
        _initStaticEntitys();

        _initConfigEntitys();


        _initOwner();


        return true;
    }

    void _initOwner()
    {
        List<Entity> entitys = null;
        for (int j = 0; j < m_allEntitys.Count; ++j)
        {
            entitys = m_allEntitys[j];
            for (int i = 0; i < entitys.Count; ++i)
            {
                Entity e = entitys[i];

                m_bindOwner(e);
            }
        }
    }

    /// <summary>
    /// Runs two passes over all event points so that every fixed placement is marked in tileMapData
    /// before any random cell is chosen. Points whose id matches no registered entity are skipped.
    /// </summary>
    void _initConfigEntitys()
    {
        bool[,] tileMapData = new bool[m_scene.Width, m_scene.Height];
        for (int g = 0; g < egList.Count; ++g)
        {
            EventGroup eg = egList[g];
            List<SceneEventPoint> points = eg.events;
            for (int i = 0; i < points.Count; ++i)
            {
                SceneEventPoint eventPoint = points[i];
                Entity e = GetEntity(eventPoint.id, false);
                if (e == null)
                {
                    continue;
                }
                Vector3 pos = e.position;


                // A non-negative position means a fixed cell; the cells TraverseAround visits
                // around it are marked taken, and a warning is logged when one was already taken
                // by an earlier point.
                if (pos.x >= 0 && pos.y >= 0)
                {
                    GroundPoint point = new GroundPoint(pos.x, pos.y);

                    m_scene.Ground.TraverseAround(point, (_point) =>
                    {//设置地图阻挡

                        if (tileMapData[_point.x, _point.y])
                        {
                            Debug.LogWarning("坐标离的太近啦" + _point.x + " " + _point.y);
                        }
                        tileMapData[_point.x, _point.y] = true;
                        return true;
                    });
                    m_createSceneEntity(e, point);

                    if (!eg.visible && eventPoint.visible)
                    { //防止一开始出现怪物  需要跳过视野不可见的
                        m_scene.Ground.DisperseFogAround(point);
                    }
                }
            }
        }



        for (int g = 0; g < egList.Count; ++g)
        {
            EventGroup eg = egList[g];
            List<SceneEventPoint> points = eg.events;
            for (int i = 0; i < points.Count; ++i)
            {
                SceneEventPoint eventPoint = points[i];
                Entity e = GetEntity(eventPoint.id, false);
                if (e == null)
                {
                    continue;
                }
                Vector3 pos = e.position;

                // Negative coordinates ask for a random cell. RandomPoint gets the group index g
                // and a test whose callback returns false on any cell already marked; the first
                // try passes 2 to TraverseAround and the fallback uses the overload without it. If
                // both fail, the entity is logged and skipped, keeping its negative position and
                // getting no SceneEntity.
                if (pos.x < 0 || pos.y < 0)
                { //随机位置
                    GroundPoint point = new GroundPoint(0, 0);

                    bool success = m_scene.Ground.RandomPoint(g, (_point) =>
                    {
                        return m_scene.Ground.TraverseAround(_point, 2, (_p) =>
                        {
                            if (tileMapData[_p.x, _p.y])
                            {
                                return false;
                            }
                            return true;
                        });

                    }, out point);

                    if (!success)
                    {
                        Debug.LogWarning("first time not find point " + eventPoint.id);

                        success = m_scene.Ground.RandomPoint(g, (_point) =>
                        {
                            return m_scene.Ground.TraverseAround(_point, (_p) =>
                            {
                                if (tileMapData[_p.x, _p.y])
                                {
                                    return false;
                                }
                                return true;
                            });

                        }, out point);

                        if (!success)
                        {
                            Debug.LogError("second time not find point " + eventPoint.id);
                            continue;
                        }

                    }

                    // The chosen cell's surroundings are marked so that later random picks keep
                    // clear of it.
                    m_scene.Ground.TraverseAround(point, (_point) =>
                    {//设置地图阻挡
                        tileMapData[_point.x, _point.y] = true;
                        return true;
                    });


                    m_createSceneEntity(e, point);

                    if (!eg.visible && eventPoint.visible)
                    { //防止一开始出现怪物  需要跳过视野不可见的
                        m_scene.Ground.DisperseFogAround(point);
                    }
                }
            }
        }
    }



    /// <summary>
    /// Always stores the cell as the entity's position, but makes the SceneEntity, parents it and
    /// files it in the cell only when the cell is visible; otherwise returns null.
    /// </summary>
    SceneEntity m_createSceneEntity(Entity ent, GroundPoint pos)
    {
            ent.position = new Vector3(pos.x, pos.y);

            if (m_scene.Ground.isVisible(pos))
            {
                SceneEntity seEmpty = SceneEntity.Create(m_scene, ent);
                _addSceneEntity(seEmpty);
                SetEntityPos(seEmpty, pos);

                return seEmpty;

            }
            return null;
    }

    /// <summary>
    /// Returns null both for an entity already registered and for one on a hidden cell. A new
    /// entity is registered and owner-bound before its object is made.
    /// </summary>
    public SceneEntity CreateSceneEntity(Entity ent, GroundPoint pos)
    {
        if (m_joinEntity(ent))
        {//原来没有
            m_bindOwner(ent);
            return m_createSceneEntity(ent, pos);
        }
        return null;
    }


    /// <summary>
    /// Walks EntityType values 1 to 6 and their _&lt;Type&gt;s folders under EntityRoot. Each
    /// child's SceneEntity must pass Init and match its folder's type; it is then filed at the cell
    /// of its local position, and a failed Init or a type mismatch is logged and the child skipped.
    /// </summary>
    void _initStaticEntitys()
    {
        Transform tRoot = this.EntityRoot;
        for (int i = 1; i < 7; ++i)
        {
            EntityType type = (EntityType)i;
            Transform tParent = tRoot.Find(string.Format("_{0}s", type.ToString()));
            if (tParent == null)
                continue;

            foreach (Transform t in tParent)
            {
                SceneEntity se = t.GetComponent<SceneEntity>();

                if (se.Init())
                {
                    if (se.Type != type)
                    {
                        Debug.LogErrorFormat("Invalid entity type under:_{0}s", type);
                        continue;
                    }

                    _addSceneEntity(se);
                    SetEntityPos(se, se.transform.localPosition);
                }
                else
                {
                    Debug.LogErrorFormat("entity Init error:_{0}s", type);
                }
            }
        }
    }

    /// <summary>
    /// On first access this makes the missing _&lt;Type&gt;s folders under _Entitys, each one unit
    /// further back in z per type. Folders placed there in the scene keep their entities for
    /// _initStaticEntitys.
    /// </summary>
    public Transform EntityRoot
    {
        get
        {
            if (m_entityRoot == null)
            {
                // _Entitys is fetched or made under the scene and given a world-space Canvas.
                m_entityRoot = UnityEx.SafeGetChild(m_scene.transform, "_Entitys");
                var canvas = UnityEx.SafeAddComponent<Canvas>(m_entityRoot.gameObject);
                m_entityRoot = canvas.transform;
                canvas.renderMode = RenderMode.WorldSpace;

                for (int i = 1; i < 7; ++i)
                {
                    EntityType type = (EntityType)i;
                    if (m_entityRoot.Find(string.Format("_{0}s", type.ToString())) != null)
                        continue;
                    var _root = new GameObject();
                    _root.transform.SetParent(m_entityRoot);
                    _root.transform.localScale = Vector3.one;
                    _root.transform.localPosition = new Vector3(0, 0, -i);
                    _root.name = string.Format("_{0}s", type.ToString());

                }
            }
            return m_entityRoot;
        }
    }


    /// <summary>
    /// Finds the cell from the entity's current local position, so it must run before that position
    /// changes; an entity filed under a different cell is not found and stays listed there.
    /// </summary>
    private void deleteEntityPos(SceneEntity entity)
    {
        Vector3 pos = entity.transform.localPosition;
        GroundPoint gp = m_scene.Ground.Pos2Grid(pos);
        deleteEntityPos(entity, gp);
    }
    private void deleteEntityPos(SceneEntity entity, GroundPoint grid)
    {
        int index = m_scene.Ground.Grid2Index(grid);
        List<SceneEntity> entitys = m_sceneEntitys_point[index];
        if (entitys != null && entitys.Contains(entity))
        {
            entitys.Remove(entity);
        }
    }

    public void SetEntityPos(SceneEntity entity, GroundPoint p)
    {
        Vector3 pos = m_scene.Ground.Grid2Pos(p);
        m_setEntityPos(entity, p, pos);
    }

    public void SetEntityPos(SceneEntity entity, Vector3 pos)
    {

        GroundPoint p = m_scene.Ground.Pos2Grid(pos);
        m_setEntityPos(entity, p, pos);
    }

    /// <summary>
    /// The old cell is computed from the transform before entity.Position is set, which is why
    /// removal comes first; moving within the same cell removes and re-adds the entity, so it is
    /// listed once.
    /// </summary>
    void m_setEntityPos(SceneEntity entity, GroundPoint grid, Vector3 pos)
    {
        if (entity == null)
            return;


        {//先删除有的
            Vector3 oldPos = entity.transform.localPosition;
            GroundPoint lastP = m_scene.Ground.Pos2Grid(oldPos);
            deleteEntityPos(entity, lastP);
        }

        int index = m_scene.Ground.Grid2Index(grid);

        List<SceneEntity> entitys = m_sceneEntitys_point[index];
        if (entitys == null)
        {
            entitys = new List<SceneEntity>();
            m_sceneEntitys_point[index] = entitys;
        }
        entitys.Add(entity);
        entity.Position = pos;
    }


    /// <summary>
    /// Both overloads log and return on null, link an owner for a building, move the object under
    /// its type folder, then file it at the cell.
    /// </summary>
    public void AddSceneEntity(SceneEntity entity, GroundPoint p)
    {
        if (entity == null)
        {
            Debug.LogError("AddSceneEntity entity == null");
            return;
        }

        m_bindOwner(entity.entity);

        _addSceneEntity(entity);

        SetEntityPos(entity, p);
    }

    public void AddSceneEntity(SceneEntity entity, Vector3 pos)
    {
        if (entity == null)
        {
            Debug.LogError("AddSceneEntity entity == null");
            return;
        }
        m_bindOwner(entity.entity);

        _addSceneEntity(entity);

        SetEntityPos(entity, pos);
    }

    /// <summary>
    /// Parents the object under the _&lt;Type&gt;s folder below EntityRoot, found through
    /// SafeGetChild; returns false only for null.
    /// </summary>
    bool _addSceneEntity(SceneEntity entity)
    {//放到父亲节点里去
        if (entity == null)
            return false;
        string parentName = string.Format("_{0}s", entity.Type);
        Transform parent = EntityRoot.SafeGetChild(parentName);

        entity.transform.SetParent(parent);
        return true;
    }



    /// <summary>
    /// Returns a copy of the cell's list: null for a cell never used, and an empty array for a cell
    /// whose entities were all removed.
    /// </summary>
    public SceneEntity[] GetSceneEntitys(GroundPoint p)
    {
        int index = m_scene.Ground.Grid2Index(p);
        List<SceneEntity> entitys = m_sceneEntitys_point[index];
        if (entitys != null)
        {
            return entitys.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Returns the first object filed at the cell, or null.
    /// </summary>
    public SceneEntity GetSceneEntity(GroundPoint p)
    {
        int index = m_scene.Ground.Grid2Index(p);
        List<SceneEntity> entitys = m_sceneEntitys_point[index];
        if (entitys != null && entitys.Count > 0)
        {
            return entitys[0];
        }
        return null;
    }

    /// <summary>
    /// Scans every cell in index order and returns the first match by ID, or by ConfigId when
    /// byConfigID is set. With includOwner, a building also matches when its owner Role has that
    /// id, so asking for a role can return the building it owns. Only objects filed in cells are
    /// found.
    /// </summary>
    public SceneEntity GetSceneEntity(long id, bool byConfigID = false, bool includOwner = false)
    {


        for (int i = 0; i < m_sceneEntitys_point.Length; ++i)
        {
            List<SceneEntity> entitys = m_sceneEntitys_point[i];
            if (entitys == null)
                continue;
            foreach (SceneEntity entity in entitys)
            {
                if (byConfigID)
                {
                    if (entity.entity.ConfigId == id)
                    {
                        return entity;
                    }
                }
                else
                {
                    if (entity.ID == id)
                    {
                        return entity;
                    }
                }

                if (includOwner && entity.entity is ConstructionEntity)
                {
                    ConstructionEntity con = entity.entity as ConstructionEntity;
                    Role owner = con.Owner;
                    if (owner != null)
                    {
                        if (byConfigID)
                        {
                            if (owner.ConfigId == id)
                            {
                                return entity;
                            }
                        }
                        else
                        {
                            if (owner.ID == id)
                            {
                                return entity;
                            }
                        }
                    }

                }
            }
        }
        return null;
    }


    /// <summary>
    /// Finds the list for the type by its first element, then the first entity with the id; returns
    /// null when no entity of that type is registered.
    /// </summary>
    public Entity GetEntity(EntityType type, long id, bool byConfigID = false)
    {
        List<Entity> entitys = null;
        for (int j = 0; j < m_allEntitys.Count; ++j)
        {
            if (m_allEntitys[j][0].Type == type)
            {
                entitys = m_allEntitys[j];
                break;
            }
        }

        if (entitys == null || entitys.Count == 0)
            return null;

        return entitys.Find(e =>
        {
            if (byConfigID)
            {
                return e.ConfigId == id;
            }
            else
            {
                return e.ID == id;
            }
        });
    }

    /// <summary>
    /// Searches the type lists in the order the types were first registered; with byConfigID
    /// several entities can share an id and only the first is returned.
    /// </summary>
    public Entity GetEntity(long id, bool byConfigID = false)
    {
        List<Entity> entitys = null;
        for (int j = 0; j < m_allEntitys.Count; ++j)
        {
            entitys = m_allEntitys[j];
            Entity rt = entitys.Find(e =>
            {
                if (byConfigID)
                {
                    return e.ConfigId == id;
                }
                else
                {
                    return e.ID == id;
                }
            });
            if (rt != null)
                return rt;
        }
        return null;
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing has this config id.
    /// </summary>
    public Entity[] GetEntitys(long ConfigID)
    {
        List<Entity> entitys = null;
        List<Entity> rts = new List<Entity>();
        for (int j = 0; j < m_allEntitys.Count; ++j)
        {
            entitys = m_allEntitys[j];
            for (int i = 0; i < entitys.Count; ++i)
            {
                if (entitys[i].ConfigId == ConfigID)
                {
                    rts.Add(entitys[i]);
                }
            }
        }
        if (rts.Count == 0)
            return null;

        return rts.ToArray();
    }

    /// <summary>
    /// Only takes the object out of its cell list; the object and its Entity stay registered.
    /// Exceptions are logged, not thrown.
    /// </summary>
    public void RemoveEntity(SceneEntity entity)
    {
        try
        {
            if (entity == null)
                return;
            deleteEntityPos(entity);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Makes the missing SceneEntity objects for every registered entity standing on cell p,
    /// skipping those whose ID is already filed there.
    /// </summary>
    public void ShowEntityAt(GroundPoint p)
    {
        int index = m_scene.Ground.Grid2Index(p);
        SceneEntity[] entitys = GetSceneEntitys(p);

        List<Entity> entitys1 = null;
        for (int j = 0; j < m_allEntitys.Count; ++j)
        {
            entitys1 = m_allEntitys[j];

            for (int i = 0; i < entitys1.Count; ++i)
            {
                Entity e = entitys1[i];
                if (p.equal(e.position))
                {

                    bool needCreate = true;
                    // A Role standing on its own building is shown as that building, so the role
                    // and the building resolve to the same object.
                    if (e is Role)
                    {
                        Role role = e as Role;
                        var bd = role.OwnBuilding;

                        if (bd != null && bd.position == role.position)
                        {
                            e = bd;
                        }
                    }
                    if (entitys != null)
                    {
                        for (int j2 = 0; j2 < entitys.Length; ++j2)
                        {
                            if (e.ID == entitys[j2].ID)
                            {
                                needCreate = false;
                                break;
                            }
                        }
                    }


                    // The cell's list is read again after creating, so a second entity that
                    // resolves to the same building, such as its owner, is not made twice.
                    if (needCreate)
                    {
                        m_createSceneEntity(e, p);
                        entitys = GetSceneEntitys(p);
                    }
                }
            }
        }
    }
}
