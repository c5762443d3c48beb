/*
 * XueYuWorldEnityManager tracks a scene's entities in two structures. m_allEntitys groups every
 * registered entity into one list per EntityType. m_entitys_point has one slot per tile (Width *
 * Height) listing the entities placed on that tile. Init registers entities, places configured
 * event points (fixed positions first, then random free spots) and binds owners last. Placement
 * goes through m_setEntityPos, which removes an entity from the slot of its current position
 * before adding it to the new one. ShowEntityAt moves registered entities whose stored position
 * matches a tile into the grid when fog clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XueYuWorldEnityManager
{
	private XueYuWorld m_scene;
	/// <summary>
	/// Indexed by Ground.Grid2Index; only entities on tiles that were visible when placed are
	/// listed.
	/// </summary>
	private readonly List<Entity>[] m_entitys_point;

	/// <summary>
	/// Each inner list is created with one entity, and its first element decides which type the
	/// list holds.
	/// </summary>
	private readonly List<List<Entity>> m_allEntitys = new List<List<Entity>> ();

	public XueYuWorldEnityManager (XueYuWorld s)
	{
		m_scene = s;
		int size = s.Width * s.Height;
		m_entitys_point = new List<Entity>[size];
	}

	public Entity[] GetAllVisableEntity ()
	{
		List<Entity> r = new List<Entity> ();
		for (int i = 0; i < m_entitys_point.Length; i++) {
			List<Entity> le = m_entitys_point [i];
			if (le != null && le.Count > 0) {
				r.AddRange (le);
			}
		}
		// Returns null rather than an empty array when no tile holds an entity.
		return r.Count > 0 ? r.ToArray () : null;
	}
	/// <summary>
	/// Finds the list whose first entity has the same type; returns false when the entity is
	/// already registered.
	/// </summary>
	private bool m_joinEntity (Entity e)
	{
		List<Entity> l = null;
		for (int i = 0; i < m_allEntitys.Count; i++) {
			if (m_allEntitys [i] [0].Type == e.Type) {
				l = m_allEntitys [i];
				break;
			}
		}
		if (l == null || l.Count == 0) {
			l = new List<Entity> ();
			l.Add (e);
			m_allEntitys.Add (l);
			return true;
		} else if (l.Contains (e)) {
			return false;
		}
		l.Add (e);
		return true;

	}
	/// <summary>
	/// OwnerID 0 makes the current player the owner. A positive ID looks up that role, removes it
	/// from its tile, moves it onto the building's position and links the two both ways. Negative
	/// IDs bind nothing.
	/// </summary>
	private void m_bindOwner (Entity e)
	{
		if (e is ConstructionEntity) {
			ConstructionEntity ce = e as ConstructionEntity;
			if (ce == null) {
				return;
			}
			if (ce.OwnerID == 0) {
				ce.Owner = Player.Current.SceneEntity;
			} else if (ce.OwnerID > 0) {
				Role r = GetEntity (ce.OwnerID) as Role;
				if (r != null) {
					deleteEntityPos (r);
					r.position = ce.position;
					r.OwnBuilding = ce;
					ce.Owner = r;
				}
			}
		}
	}

	public bool Init (List<EventGroup> egList, Entity[] all)
	{
		m_creatEntity (all);
		_initConfigEntitys (egList);
		// Owners are bound after placement, so a role moved onto its building takes the building's
		// final position.
		_initOwner ();
		return true;
	}

	private void m_creatEntity (Entity[] all)
	{
		for (int i = 0; i < all.Length; i++) {
			Entity e = all [i];
			if (e != null) {
				m_joinEntity (e);
			}
		}
	}

	private void _initOwner ()
	{
		List<Entity> le = null;
		for (int j = 0; j < m_allEntitys.Count; j++) {
			le = m_allEntitys [j];
			for (int i = 0; i < le.Count; i++) {
				Entity e = le [i];
				m_bindOwner (e);
			}
		}
	}

	private void _initConfigEntitys (List<EventGroup> egList)
	{
		// Marks the tiles around each placed event so that randomly placed events keep away from
		// them.
		bool[,] tileMapData = new bool[m_scene.Width, m_scene.Height];

		for (int i = 0; i < egList.Count; i++) {
			EventGroup eg = egList [i];
			List<SceneEventPoint> les = eg.events;
			for (int j = 0; j < les.Count; j++) {
				SceneEventPoint sep = les [j];
				Entity e = GetEntity (sep.id);
				if (e == null) {
					continue;
				}
				Vector3 pos = e.position;
				// Entities with a negative coordinate are skipped here and placed randomly in the
				// second pass.
				if (pos.x >= 0 && pos.y >= 0) {
					GroundPoint gp = new GroundPoint (pos.x, pos.y);
					m_scene.Ground.TraverseAround (gp, newp => {
						if (tileMapData [newp.x, newp.y]) {
							Debug.LogWarning ("坐标离的太近啦" + newp.x + " " + newp.y);
						}
						tileMapData [newp.x, newp.y] = true;
						return true;
					});
					// A visible event in a hidden group clears fog around itself; the entity
					// enters the grid only if its tile is then visible.
					if (!eg.visible && sep.visible) {
						m_scene.Ground.DisperseFogAround (gp);
					}
					if (m_scene.Ground.isVisible (gp)) {
						m_setEntityPos (e, gp);
					}
				}
			}
		}

		for (int i = 0; i < egList.Count; i++) {
			EventGroup eg = egList [i];
			List<SceneEventPoint> les = eg.events;
			for (int j = 0; j < les.Count; j++) {
				SceneEventPoint sep = les [j];
				Entity e = GetEntity (sep.id);

				if (e == null) {
					continue;
				}
				Vector3 pos = e.position;

				if (pos.x < 0 || pos.y < 0) {
					GroundPoint tmp = new GroundPoint (0, 0);
					// The first search passes 2 to TraverseAround and the second uses the default
					// overload. If both fail, the entity is skipped and keeps its negative
					// position.
					if (!m_scene.Ground.RandomPoint (i, p => {
						return m_scene.Ground.TraverseAround (p, 2, newp => {
							if (tileMapData [newp.x, newp.y]) {
								return false;
							}
							return true;
						});
					}, out tmp)) {

						Debug.LogWarning ("first time not find point " + sep.id);
						if (!m_scene.Ground.RandomPoint (i, p => {
							return m_scene.Ground.TraverseAround (p, newp => {
								if (tileMapData [newp.x, newp.y]) {
									return false;
								}
								return true;
							});
						}, out tmp)) {
							Debug.LogError ("second time not find point " + sep.id);
							continue;
						}

					}
					m_scene.Ground.TraverseAround (tmp, newp => {
						tileMapData [newp.x, newp.y] = true;
						return true;
					});

					if (!eg.visible && sep.visible) {
						m_scene.Ground.DisperseFogAround (tmp);
					}

					if (m_scene.Ground.isVisible (tmp)) {
						m_setEntityPos (e, tmp);
					} else {
						// On a hidden tile only the position is stored, so ShowEntityAt can match
						// it later when fog clears.
						e.position = new Vector3 (tmp.x, tmp.y, 0);
					}
				}
			}
		}
	}

	private void deleteEntityPos (Entity entity)
	{
		Vector3 p = entity.position;
		// Negative or out-of-range positions are ignored, since such entities are in no slot.
		if (p.x < 0 || p.y < 0) {
			return;
		}
		GroundPoint gp = new GroundPoint (p);
		int index = m_scene.Ground.Grid2Index (gp);
		if (index < 0 || index >= m_entitys_point.Length) {
			return;
		}
		List<Entity> entitys = m_entitys_point [index];
		if (entitys != null && entitys.Contains (entity)) {
			entitys.Remove (entity);
		}
	}

	public void SetEntityPos (Entity entity, GroundPoint p)
	{
		Vector3 pos = entity.position;
		if (p.equal (pos)) {
			return;
		}
		m_setEntityPos (entity, p);
	}

	public void SetEntityPos (Entity entity, Vector3 pos)
	{
		GroundPoint gp = m_scene.Ground.Pos2Grid (pos);
		SetEntityPos (entity, gp);
	}

	private void m_setEntityPos (Entity entity, GroundPoint grid)
	{
		if (entity == null) {
			return;
		}
		deleteEntityPos (entity);

		// With a negative grid the entity is taken off its old tile but its position is left
		// unchanged.
		if (grid.x < 0 || grid.y < 0) {
			return;
		}
		int index = m_scene.Ground.Grid2Index (grid);

		if (index < 0 || index >= m_entitys_point.Length) {
			return;
		}
		List<Entity> entitys = m_entitys_point [index];
		if (entitys == null) {
			entitys = new List<Entity> ();
			m_entitys_point [index] = entitys;
		}
		if (!entitys.Contains (entity)) {
			entitys.Add (entity);
		}

		// The stored position is reset to whole tile coordinates with z 0.
		entity.position = new Vector3 (grid.x, grid.y);
	}

	/// <summary>
	/// Registration ignores duplicates; owner binding runs before placement.
	/// </summary>
	public void AddEntity (Entity entity, GroundPoint p)
	{
		if (entity == null) {
			Debug.LogError ("AddEntity entity == null");
			return;
		}
		m_joinEntity (entity);
		m_bindOwner (entity);
		m_setEntityPos (entity, p);
	}
	
	public Entity[] GetVisableEntitys (GroundPoint p)
	{
		int index = m_scene.Ground.Grid2Index (p);
		// The point must lie inside the grid, as the index is not range-checked here.
		List<Entity> entitys = m_entitys_point [index];
		return entitys != null ? entitys.ToArray () : null;
	}

	public Entity GetVisableEntity (GroundPoint p)
	{
		int index = m_scene.Ground.Grid2Index (p);
		List<Entity> entitys = m_entitys_point [index];
		// Returns the entity added to this tile earliest among those still on it.
		return entitys != null && entitys.Count > 0 ? entitys [0] : null;
	}

	/// <summary>
	/// Scans every tile. With includOwner, a building is returned when its owner matches the id.
	/// </summary>
	public Entity GetVisableEntity (long id, bool byConfigID = false, bool includOwner = false)
	{
		for (int i = 0; i < m_entitys_point.Length; i++) {
			List<Entity> entitys = m_entitys_point [i];
			if (entitys == null) {
				continue;
			}
			foreach (Entity entity in entitys) {
				if (byConfigID) {
					if (entity.ConfigId == id) {
						return entity;
					}
				} else {
					if (entity.ID == id) {
						return entity;
					}
				}
				if (includOwner && entity is ConstructionEntity) {
					ConstructionEntity building = entity as ConstructionEntity;
					Role owner = building.Owner;
					if (owner != null) {
						if (byConfigID) {
							if (owner.ConfigId == id) {
								return entity;
							}
						} else {
							if (owner.ID == id) {
								return entity;
							}
						}
					}
				}
			}
		}

		return null;
	}

	public Entity GetEntity (EntityType type, long id, bool byConfigID = false)
	{
		List<Entity> l = null;
		for (int i = 0; i < m_allEntitys.Count; i++) {
			if (m_allEntitys [i] [0].Type == type) {
				l = m_allEntitys [i];
				break;
			}
		}
		if (l == null || l.Count == 0) {
			return null;
		}
		// The id is compared to ID, or to ConfigId when byConfigID is true.
		return l.Find (e => {
			if (byConfigID) {
				return e.ConfigId == id;
			}
			return e.ID == id;
		});
	}

	/// <summary>
	/// Returns the first match, searching the type lists in registration order.
	/// </summary>
	public Entity GetEntity (long id, bool byConfigID = false)
	{
		List<Entity> l = null;
		for (int i = 0; i < m_allEntitys.Count; i++) {
			l = m_allEntitys [i];
			Entity e = l.Find (en => {
				if (byConfigID) {
					return en.ConfigId == id;
				}

				return en.ID == id;
			});
			if (e != null) {
				return e;
			}
		}
		return null;
	}

	public Entity[] GetEntitys (long ConfigID)
	{
		List<Entity> l = null;
		List<Entity> le = new List<Entity> ();
		for (int i = 0; i < m_allEntitys.Count; i++) {
			l = m_allEntitys [i];
			for (int j = 0; j < l.Count; j++) {
				if (l [j].ConfigId == ConfigID) {
					le.Add (l [j]);
				}
			}
		}
		if (le.Count == 0) {
			return null;
		}

		return le.ToArray ();
	}

	public void RemoveVisableEntity (Entity entity)
	{
		// Exceptions are logged and not rethrown.
		try {
			if (entity == null) {
				return;
			}
			deleteEntityPos (entity);
		} catch (Exception e) {
			Debug.LogException (e);
		}
	}

	public void ShowEntityAt (GroundPoint p, Action<Entity> onshow)
	{
		int index = m_scene.Ground.Grid2Index (p);
		Entity[] entitys = GetVisableEntitys (p);

		List<Entity> le = null;
		for (int j = 0; j < m_allEntitys.Count; j++) {
			le = m_allEntitys [j];
			for (int i = 0; i < le.Count; i++) {
				Entity e = le [i];
				// A role standing on its own building is swapped for the building. Entities
				// already on the tile, matched by ID, are skipped, and the rest are placed and
				// passed to onshow.
				if (p.equal (e.position)) {
					bool isFind = true;
					if (e is Role) {
						Role r = e as Role;
						ConstructionEntity home = r.OwnBuilding;
						if (home != null && home.position == r.position) {
							e = home;
						}
					}
					if (entitys != null) {
						for (int n = 0; n < entitys.Length; n++) {
							if (e.ID == entitys [n].ID) {
								isFind = false;
								break;
							}
						}
					}

					if (isFind) {
						m_setEntityPos (e, p);
						if (onshow != null) {
							onshow (e);
						}
					}
				}
			}
		}
	}
}
