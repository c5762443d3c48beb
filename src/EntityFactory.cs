/*
 * Maps entity type names or enum values to concrete entities, empty configs, stored configs and
 * scene components. Type strings pass through Utils.StrToEnum with Max as the failure value, then
 * go to the enum overloads. Building and mine configs carry a second type key that picks the
 * concrete subclass; an unknown subtype gives null.
 */
using UnityEngine;

public class EntityFactory {

	public static Entity createEntity(int sceneid, string type, EntityConfig cfg){
		if (cfg == null) {
			return null;
		}

		// An unparsable type string maps to Max and gives null rather than an entity.
		EntityType eType = Utils.StrToEnum<EntityType>(type, EntityType.Max, true);
		if (eType == EntityType.Max) {
			return null;
		}

		return createEntity(sceneid, eType, cfg);
	}

	public static Entity createEntity(int sceneid, EntityType type, EntityConfig cfg){
		if (cfg == null) {
			return null;
		}

		if (type == EntityType.Player) {
			// No player is created: the current player's existing scene entity is returned, and
			// cfg only has to be non-null.
			return Player.Current.SceneEntity;
		} else if (type == EntityType.NPC) {
			return new NPC(sceneid,cfg as NPCConfig);
		} else if (type == EntityType.Maze) {
			return new Maze(sceneid, cfg as MazeConfig);
		}else if (type == EntityType.Building) {
			// The building config's type key, defaulting to Max, selects the subclass; Max or any
			// unlisted value falls through to null.
			BuildingConfig bldCfg = cfg as BuildingConfig;
			BuildingType bldType = bldCfg.Get<BuildingType>("type", BuildingType.Max);
			if (bldType == BuildingType.Blacksmith) {
				return new BuildingBlacksmith(sceneid, bldCfg);
			}else if (bldType == BuildingType.Home) {
				return new BuildingHome(sceneid, bldCfg);
			} else if (bldType == BuildingType.Hospital) {
				return new BuildingHospital(sceneid, bldCfg);
			} else if (bldType == BuildingType.Post) {
				return new BuildingPost(sceneid, bldCfg);
			} else if (bldType == BuildingType.Pub) {
				return new BuildingPub(sceneid, bldCfg);
			} else if (bldType == BuildingType.Shop) {
				return new BuildingShop(sceneid, bldCfg);
			} else if (bldType == BuildingType.Workshop) {
				return new BuildingWorkshop(sceneid, bldCfg);
			}
		}else if (type == EntityType.Mine) {
			MineConfig mCfg = cfg as MineConfig;
			MineType mType = mCfg.Get<MineType>("type", MineType.Max);
			if (mType == MineType.Water) {
				return new MineWater(sceneid, mCfg);
			} else if (mType == MineType.Herb) {
				return new MineHerb(sceneid, mCfg);
			} else if (mType == MineType.Iron) {
				return new MineIron(sceneid, mCfg);
			}else if (mType == MineType.Wood) {
				return new MineWood(sceneid, mCfg);
			} else if (mType == MineType.Solid) {
				return new MineSolid(sceneid, mCfg);
			}
		}
		return null;
	}

	public static EntityConfig createEntityConfig(string type){
		// An unknown string becomes Max, which matches no branch and gives null.
		var enType = Utils.StrToEnum<EntityType>(type, EntityType.Max, true);
		return createEntityConfig(enType);
	}

	public static EntityConfig createEntityConfig(EntityType type){
		if (type == EntityType.Player) {
			return null;
		}else if (type == EntityType.NPC) {
			return new NPCConfig();
		}else if (type == EntityType.Building) {
			return new BuildingConfig();
		}else if (type == EntityType.Mine) {
			return new MineConfig();
		}else if (type == EntityType.Maze) {
			return new MazeConfig();
		}
		return null;
	}

	public static EntityConfig getEntityConfig(string type, string ID){

		var enType = Utils.StrToEnum<EntityType>(type, EntityType.Max, true);
		return getEntityConfig(enType, ID);
	}

	/// <summary>
	/// Reads a stored config by ID from each type's config table; Player and unknown types have no
	/// table and give null.
	/// </summary>
	public static EntityConfig getEntityConfig(EntityType type, string ID){
		if (ID == null) {
			return null;
		}
		if (type == EntityType.Player) {
			return null;
		}else if (type == EntityType.NPC) {
			return Configs<NPCConfigs,NPCConfig>.Instance.Get(ID);
		}else if (type == EntityType.Building) {
			return Configs<BuildingConfigs,BuildingConfig>.Instance.Get(ID);
		}else if (type == EntityType.Mine) {
			return Configs<MineConfigs,MineConfig>.Instance.Get(ID);
		} else if (type == EntityType.Maze) {
			return Configs<MazeConfigs,MazeConfig>.Instance.Get(ID);
		}
		return null;
	}

	/// <summary>
	/// Chooses the scene component by entity type; a post building gets its own component, and
	/// types without a branch, NPC included, get the plain SceneEntity.
	/// </summary>
	public static SceneEntity createSceneEntity(Entity entity, GameObject go){
		if (entity.Type == EntityType.Player) {
			var sp = go.SafeAddComponent<SceneEntityPlayer>();
			Debug.Log("createSceneEntity player  " + entity.Name);
			return sp;
		} else if (entity.Type == EntityType.Building) {
			var b = entity as Building;
			if (b != null && b.BuildingType == BuildingType.Post) {
				return go.SafeAddComponent<SceneEntityBuilding_Post>();
			}
			return go.SafeAddComponent<SceneEntityBuilding>();
		} else if (entity.Type == EntityType.Mine) {
			return go.SafeAddComponent<SceneEntityMine>();
		} else if (entity.Type == EntityType.Maze) {
			return go.SafeAddComponent<SceneEntityMaze>();
		}
		return go.SafeAddComponent<SceneEntity>();
	}
}
