/*
 * Declares the game's data-driven config records: each Config subclass registers its fields with
 * Define, and each Configs<TSelf, TItem> collection loads those records from Lua tables, keyed by
 * an id. Mine-level records are keyed by id plus level. FightConfig turns a list of fighters into
 * a five-slot monster team and opens a battle window. SceneConfig parses fog indices, event groups
 * with their monster tables and a nested entity list. Each EntityListConfig resolves an entity
 * config through EntityFactory and creates its Entity lazily. Transport and workshop records each
 * own a nested item collection that is loaded and serialized through their "items" field.
 */
using System;
using System.Collections.Generic;
using SLua;

/// <summary>
/// Inherits MineLevelConfig, so besides these fields it also carries product_once_count and
/// whatever ConstructionConfig defines.
/// </summary>
[System.Serializable]
public class MineConfig : MineLevelConfig
{
    public MineConfig()
        : base()
    {

        // The value is read as a string and parsed to MineType, with MineType.Max as the fallback;
        // it is written back as the enum's name.
        Define<MineType>("type", v => Utils.StrToEnum<MineType>(v.ToString(), MineType.Max, true), v => (v).ToString());

        Define<long>("production");

        Define<int>("production_rate");

        Define<double>("p_count", 2);

        Define<long>("product_tiem", 2);//生产并且有上限的宝石矿生产一次需要的时间
    }

}

public class MineLevelConfigs : Configs<MineLevelConfigs, MineLevelConfig>
{
    public MineLevelConfigs()
        : base()
    {

    }

    public override string GetConfigName()
    {
        return "mine_upgrade";
    }

    /// <summary>
    /// Builds the collection key from "id" and "level", so each level of a mine is a separate
    /// entry; for example, id "3" with level 2 gives "3_2". When "level" is missing, GetNum returns
    /// -1 and null is returned instead of a key.
    /// </summary>
    protected override string getID(LuaTable tb)
    {
        string id = tb.GetStr("id", string.Empty);
        int level = (int)tb.GetNum("level", -1);
        if (level == -1)
        {
            return null;
        }

        id = crossID(id, level);

        return id;
    }

    /// <summary>
    /// The single place the key format lives; getID and Get(long, long) both use it, so loaded keys
    /// and lookups stay in step.
    /// </summary>
    private string crossID(string id, long level)
    {
        return id + "_" + level.ToString();
    }

    /// <summary>
    /// Looks up a level through the string-keyed Get with the same key scheme, so Get(3, 2) looks
    /// for "3_2".
    /// </summary>
    public MineLevelConfig Get(long ID, long level)
    {
        return Get(this.crossID(ID.ToString(), level));
    }
}

[System.Serializable]
public class MineLevelConfig : ConstructionConfig
{
    public MineLevelConfig()
        : base()
    {
        Define<double>("product_once_count");
    }

}

public class MonsterConfigs : Configs<MonsterConfigs, MonsterConfig>
{
    public MonsterConfigs()
        : base()
    {

    }

    public override string GetConfigName()
    {
        return "MonsterConfigs";
    }
}

[System.Serializable]
public class MonsterConfig : RoleConfig
{
    public MonsterConfig()
        : base()
    {

        Define<int>("quality");//怪物 怪物品质
        Define<int>("max_level");//怪物 怪物的最大等级
        Define<string>("drop");//怪物 怪物击败后的掉落, 格式: {shuliang:id};
    }
}

public class NPCConfigs : Configs<NPCConfigs, NPCConfig>
{
    public NPCConfigs()
        : base()
    {

    }

    public override string GetConfigName()
    {
        return "NPCConfigs";
    }
}

[System.Serializable]
public class NPCConfig : RoleConfig
{
    public NPCConfig()
        : base()
    {

        Define<long>("friendship", 2);//友好度
        Define<long>("hate", 2);//仇恨值
    }
}

public class SceneConfigs : Configs<SceneConfigs, SceneConfig>
{
    public SceneConfigs()
        : base()
    {

    }

    public override string GetConfigName()
    {
        return "SceneConfigs";
    }
}
public class SceneEventPoint
{
    public int id;
    public bool visible;
}

public class EventGroup
{
    public bool visible;
    public int minMonsterCount = 1;
    public int maxMonsterCount = 5;
    public List<SimpleRect> areas = new List<SimpleRect>();//区域
    public List<SceneEventPoint> events = new List<SceneEventPoint>();
}


public class FightConfig : Configs<FightConfig, FighterConfig>
{
    /// <summary>
    /// Returns false when there are no fighter entries. Fighters whose monster id has no
    /// MonsterConfig are skipped. The return value is whether the battle window ended up open.
    /// </summary>
    public bool StartBattle(Action<int> callback)
    {
        var all = this.GetAll();
        if (all.Length <= 0)
        {
            return false;
        }

        // The team always has five slots, and a slot can stay null if too few monsters resolve.
        IBattleRole[] team = new IBattleRole[5];
        List<Monster> poslater = new List<Monster>();

        for (int i = 0; i < all.Length; i++)
        {
            FighterConfig cfg = all[i];

            long monster = cfg.Get<long>("monster");
            MonsterConfig mcfg = MonsterConfigs.Instance.Get(monster);
            if (mcfg == null)
            {
                continue;
            }

            long level = cfg.Get<long>("level", 1);
            int color = cfg.Get<int>("color", 1);
            // A missing "pos" defaults to 5. That is outside 0–4, so such fighters go to the
            // overflow list rather than a fixed slot.
            int pos = cfg.Get<int>("pos", 5);

            // Writes the fighter's color into the monster config's "quality" before the Monster is
            // built from that config.
            mcfg.Set<int>("quality", color);

            var mon = new Monster(monster, mcfg, level);

            // A fighter with an explicit slot overwrites any earlier fighter given the same slot.
            if (pos >= 0 && pos < 5)
            {
                team[pos] = mon;
            }
            else
            {
                poslater.Add(mon);
            }
        }

        // Overflow fighters fill empty slots in the order they were listed. For example, with
        // fighters at pos 2, 7 and unset, the first lands in slot 2 and the other two take slots 0
        // and 1. Once no slot is free, the remaining fighters are dropped.
        for (int i = 0; i < poslater.Count; ++i)
        {
            bool inserted = false;
            for (int j = 0; j < 5; ++j)
            {
                if (team[j] == null)
                {
                    team[j] = poslater[i];
                    inserted = true;
                    break;
                }
            }

            if (!inserted)
            {
                break;
            }
        }

        var battle = BattleCore.BattleWithPlayer(BattleCore.Type.Normal, team);

        var ui = WindowsRoot.Open<UIBattle>(battle);

        // The callback runs only when the window closes, and it receives battle.Result as it
        // stands at that moment.
        if (callback != null)
        {
            ui.OnCloseAction += () =>
            {
                callback(battle.Result);
            };
        }

        return ui.IsOpen;
    }
}

public class FighterConfig : Config
{
    public FighterConfig()
        : base()
    {

        Define<int>("pos");
        Define<long>("monster");
        Define<long>("level");
        Define<int>("color");
    }

}
class EntityListConfigs : Configs<EntityListConfigs, EntityListConfig>
{
    public EntityListConfigs()
    {
    }

    /// <summary>
    /// Turns on forced merging. On a merge, the new entry's serialized form is loaded into the
    /// existing object and the old instance is returned, so its cached entity and fight data
    /// survive a reload. If either side is not an EntityListConfig, the old value is returned
    /// unchanged.
    /// </summary>
    protected override void OnCreate()
    {
        this.BMustMerge = true;
        this.OnMerge = (cold, cnew) =>
        {
            var o = cold as EntityListConfig;
            var n = cnew as EntityListConfig;
            if (o != null && n != null)
            {
                o.FromString(n.ToString());
            }
            return o;
        };
    }
}

class EntityListConfig : Config
{
    public EntityListConfig()
    {
        Define<string>("eventType");

        Define<long>("config_id");

        // Declared before Define so the serializer lambda can read fight.ToStringFlag; the lambda
        // only runs after the assignment has completed.
        ConfigValue fight = null;
        fight = Define<FightConfig>("fight"
            , v =>
            {
                // Every Lua table is parsed into m_fight, even an empty one, but the stored field
                // value is set only when the fight has at least one fighter; otherwise it is null.
                if (v != null)
                {
                    LuaTable tb = v as LuaTable;
                    var cfg = new FightConfig();
                    cfg.LoadLua(tb);
                    m_fight = cfg;

                    if (cfg.Count > 0)
                    {
                        return cfg;
                    }
                }

                return null;
            }
            , v =>
            {
                FightConfig cfg = v as FightConfig;
                if (cfg == null)
                {
                    return null;
                }

                return cfg.ToString(fight.ToStringFlag);
            }
        );




        ConfigValue param = null;
        // The parser keeps the raw table, or null for non-tables. The serializer prefers the
        // resolved entity config, which already has these params applied, and falls back to the
        // raw table, or an empty string when there is none.
        param = Define<LuaTable>("param"
            , v => { LuaTable tb = v as LuaTable; if (tb == null) { return null; } return v; }
            , v =>
            {
                if (m_entityCfg != null)
                {
                    return m_entityCfg.ToString(param.ToStringFlag);
                }

                LuaTable tb = v as LuaTable;
                if (tb == null)
                {
                    return string.Empty;
                }

                return tb.ToStringEx();
            }
            , 2
        );
    }

    /// <summary>
    /// On the first load, fetches the template config for eventType and config_id and copies it
    /// into a freshly created config of that type, so the params are applied to the copy. It logs
    /// an error and stops if either factory call returns null. The "param" table is reapplied on
    /// every load once a config exists.
    /// </summary>
    protected override void OnFromScriptDone()
    {
        if (m_entityCfg == null)
        {
            string type = this.Get<string>("eventType");
            if (type == null)
            {
                return;
            }
            string cfgid = this.Get<string>("config_id");
            if (cfgid == null)
            {
                return;
            }
            var cfg = EntityFactory.getEntityConfig(type, cfgid);
            if (cfg == null)
            {
                UnityEngine.Debug.LogError(string.Format("没有获得配置{0}:{1}", type, cfgid));
                return;
            }
            m_entityCfg = EntityFactory.createEntityConfig(type);
            if (m_entityCfg == null)
            {
                UnityEngine.Debug.LogError(string.Format("没有获得类型配置{0}:{1}", type, cfgid));
                return;
            }

            cfg.CloneTo(m_entityCfg);
        }

        if (m_entityCfg != null)
        {
            LuaTable tb = this.Get<LuaTable>("param");
            if (tb != null)
            {
                m_entityCfg.FromLua(tb);
            }
        }
    }

    /// <summary>
    /// Created on first access and cached; later reloads of this record do not rebuild an entity
    /// that has already been made. Returns null while there is no resolved entity config or no
    /// eventType.
    /// </summary>
    public Entity Entity
    {
        get
        {
            if (m_entity == null && m_entityCfg != null)
            {
                string type = this.Get<string>("eventType");
                if (type == null)
                {
                    return null;
                }

                bool bind = false;

                if (m_fight != null)
                {
                    // Compares the type with the lower-cased enum names. A fight is attached only
                    // to building or mine entries whose config "state" is 0 or 5.
                    if (type == EntityType.Building.ToString().ToLower()
                        || type == EntityType.Mine.ToString().ToLower()
                    )
                    {
                        var state = m_entityCfg.Get<int>("state", 0);
                        if (state == 0
                            || state == 5)
                        {
                            bind = true;
                        }
                    }
                }

                m_entity = EntityFactory.createEntity((int)ID
                    , type
                    , m_entityCfg);

                // The invasion is applied only when the created entity really is a
                // ConstructionEntity; for other types the fight is ignored.
                if (bind && m_entity is ConstructionEntity)
                {
                    ConstructionEntity cons = m_entity as ConstructionEntity;
                    cons.Invasion(m_fight);
                }
            }

            return m_entity;
        }
    }

    private Entity m_entity;
    private EntityConfig m_entityCfg;
    private FightConfig m_fight;
}

/// <summary>
/// The fog, event-group and entity-list fields are parsed into side structures or nested configs
/// rather than stored as plain values.
/// </summary>
public class SceneConfig : Config
{
    public SceneConfig()
        : base()
    {

        Define<string>("name");//ID 场景标志/缺省名称
        Define<string>("map");//地图

        Define<string>("desc");

        Define<int>("tileWidth");//地图 格子尺寸 1,2,4,8,16...
        Define<int>("tileWidthMeter");//地图 实际格子宽度

        Define<long>("levelLimit");//等级限制 等级限制, 低于该等级不能进入该场景

        Define<int>("width");//地图 宽
        Define<int>("height");//地图 高
        Define<int>("moveTime");//地图 移动一个格子花费的时间
        Define<int>("timeScale");//地图 时间倍率设置, 每天的时间消耗多少
        Define<int>("foodCost");//开荒消耗，总局的开荒地图定义10小时48，分局的定义为6小时，8小时分局定义为7小时，后面的以此类推

        Define<long>("last_workshop_ts", 2);//工坊时间戳 工坊时间戳（在进入该世界前更新）
        Define<int>("visit_count", 2);//访问次数 访问次数

        Define<int>("last_visit_time", 2);//访问递增的一个时间

        Define<int>("level", 2);//等级 
        Define<string>("exp", 2);//exp 

        Define<int>("player_position_x");//玩家 位置X
        Define<int>("player_position_y");//玩家 位置

        Define<int>("people_count", 2);//玩家 小人数量(派遣状态缓存)
        Define<int>("people_total", 2);//小人数量(派遣状态缓存)

        Define<string>("fog_info"
            , v =>
            {
                // Splits on ';' and adds each integer that is not already in fog_info; non-numeric
                // parts are ignored. For example, "3;7;x;3" adds 3 and 7. The field itself stores
                // an empty string, and serializing rebuilds the text from the list.
                string str = v.ToString();
                //通过分割标记 切割数据  
                string[] fogs = str.Split(';');
                for (int i = 0; i < fogs.Length; i++)
                {
                    int index = 0;
                    if (Int32.TryParse(fogs[i], out index))
                    {
                        if (fog_info.Contains(index) == false)
                            fog_info.Add(index);
                    }
                }
                return string.Empty;
            }

            , v =>
            {
                return m_getFogInfoStr();
            }
            , 2
        );

        // Parsing fills eventGroupList and monsterList as a side effect and stores true.
        // Serializing writes an empty string, so these groups are not written back.
        Define<bool>("eventsGroup"
            , v => { m_perserEventsGroup(v as LuaTable); return true; }
            , v => { return string.Empty; }
        );

        ConfigValue entitylist = null;
        // Reuses the existing EntityListConfigs when one is already stored, so a reload goes
        // through its merge logic and keeps the cached entities; a non-table value returns null.
        entitylist = Define<EntityListConfigs>("entityList"
            , v =>
            {
                EntityListConfigs tb = null;
                if (entitylist.Value == null)
                {
                    tb = new EntityListConfigs();
                }
                else
                {
                    tb = entitylist.Value as EntityListConfigs;
                }

                LuaTable lt = v as LuaTable;
                if (lt == null)
                {
                    return null;
                }

                tb.LoadLua(lt);
                return tb;
            }
            , v =>
            {
                EntityListConfigs tb = v as EntityListConfigs;
                if (tb == null)
                {
                    return string.Empty;
                }

                return tb.ToString(entitylist.ToStringFlag);
            }
            , 2
        );
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the list through it.
    /// </summary>
    public int[] FogIndexs
    {
        get
        {

            if (fog_info != null)
            {
                return fog_info.ToArray();
            }
            return null;
        }
    }

    /// <summary>
    /// Parsed fog indices in insertion order; it is never reassigned and so never null.
    /// </summary>
    List<int> fog_info = new List<int>();
    #region
    /// <summary>
    /// Cached ';'-joined form of fog_info. It is built lazily and extended by DisperseFog.
    /// </summary>
    string m_fogInfoStr;

    /// <summary>
    /// Rebuilds the cache only when it is empty and the list has entries; otherwise it returns the
    /// cache as it is, which is null when nothing has been set.
    /// </summary>
    string m_getFogInfoStr()
    {
        //前提 fog_info中始终保存"-1"的前提下
        if (string.IsNullOrEmpty(m_fogInfoStr) && fog_info != null && fog_info.Count > 0)
        {
            // There are n numbers and n-1 separators. For the list [1, 4, 9], the five slots are
            // "1", ";", "4", ";", "9", which concatenate to "1;4;9".
            string[] a = new string[fog_info.Count * 2 - 1];
            for (int i = 0; i < fog_info.Count; i++)
            {
                a[i * 2] = fog_info[i].ToString();
                if (i < fog_info.Count - 1)
                {
                    a[i * 2 + 1] = ";";
                }
            }

            m_fogInfoStr = string.Concat(a);
        }


        return m_fogInfoStr;
    }

    /// <summary>
    /// Does nothing once the stored value is "-1". Passing -1 clears the list and stores "-1",
    /// after which later calls return early. An index already in the list is ignored.
    /// </summary>
    public void DisperseFog(int pointIndex)
    {
        if (fog_info == null || this.Get<string>("fog_info") == "-1")
        {
            return;
        }

        if (pointIndex == -1)
        {
            fog_info.Clear();
            m_fogInfoStr = "-1";
            this.Set<string>("fog_info", m_fogInfoStr);
            return;
        }

        // The stored field receives only the new index, while the list and the cache carry the
        // full set.
        if (!fog_info.Contains(pointIndex))
        {
            fog_info.Add(pointIndex);
            string a = pointIndex.ToString();
            this.Set<string>("fog_info", a);
            m_getFogInfoStr();

            if (string.IsNullOrEmpty(m_fogInfoStr))
            {
                m_fogInfoStr = a;
            }
            else
            {
                m_fogInfoStr = string.Format("{0};{1}", m_fogInfoStr, pointIndex);
            }
        }
    }

    #endregion

    /// <summary>
    /// Builds one slot per entity-list record, which triggers lazy creation; a slot is null when
    /// its record could not resolve an entity.
    /// </summary>
    public Entity[] entityList
    {
        get
        {
            EntityListConfigs eb = this.Get<EntityListConfigs>("entityList");
            if (eb == null)
            {
                return null;
            }

            var cfgs = eb.GetAll();

            Entity[] all = new Entity[cfgs.Length];
            for (int i = 0; i < cfgs.Length; ++i)
            {
                all[i] = cfgs[i].Entity;
            }

            return all;
        }

    }

    /// <summary>
    /// Parallel to monsterList: both get exactly one entry per table-valued group, so index i of
    /// each refers to the same group.
    /// </summary>
    public List<EventGroup> eventGroupList = null;
    public List<List<MonsterInfo>> monsterList = null;

    /// <summary>
    /// Replaces both lists on every call, leaving them empty when the input is null. Entries that
    /// are not tables are skipped in both lists together, which keeps the lists aligned.
    /// </summary>
    void m_perserEventsGroup(LuaTable _luaEventsGroup)
    {
        //需要注意的地方，
        //配表的时候事件，怪物列表的数量要一样
        eventGroupList = new List<EventGroup>();
        monsterList = new List<List<MonsterInfo>>();
        if (_luaEventsGroup == null)
        {
            return;
        }

        foreach (var o in _luaEventsGroup)
        {
            LuaTable oItem = o.value as LuaTable;
            if (oItem == null)
                continue;

            EventGroup g = new EventGroup();
            g.visible = oItem.GetBool("visible"); //是否可见区域
            // The defaults of 1 and 5 match EventGroup's field initializers.
            g.minMonsterCount = (int)oItem.GetNum("min_monster_count", 1);    //最小怪物数量
            g.maxMonsterCount = (int)oItem.GetNum("max_monster_count", 5);    //最大怪物数量

            //方块区域的解析
            LuaTable luaRectList = oItem["areas"] as LuaTable;
            if (luaRectList != null)
            {
                foreach (var _LuaRect in luaRectList)
                {
                    LuaTable oLuaRect = _LuaRect.value as LuaTable;
                    if (oLuaRect == null)
                        continue;

                    int x = (int)oLuaRect.GetNum("x");
                    int y = (int)oLuaRect.GetNum("y");
                    int width = (int)oLuaRect.GetNum("width");
                    int height = (int)oLuaRect.GetNum("height");

                    SimpleRect simpleRect = new SimpleRect(x, y, width, height);
                    g.areas.Add(simpleRect);
                }
            }

            //事件类型的解析
            LuaTable luaEvents = oItem["events"] as LuaTable;
            if (luaEvents != null)
            {
                foreach (var _LuaEvent in luaEvents)
                {
                    LuaTable oLuaEvent = _LuaEvent.value as LuaTable;
                    if (oLuaEvent == null)
                        continue;

                    int eid = (int)oLuaEvent.GetNum("id");	                            //事件Id
                    bool ec = oLuaEvent.GetBool("visible");	                //事件是否可见

                    SceneEventPoint eps = new SceneEventPoint();
                    eps.id = eid;
                    eps.visible = ec;
                    g.events.Add(eps);
                }
            }

            eventGroupList.Add(g);
            List<MonsterInfo> monInfoList = new List<MonsterInfo>();
            LuaTable luaMonsterList = oItem["monsters"] as LuaTable;
            if (luaMonsterList != null)
            {
                foreach (var luaMon in luaMonsterList)
                {
                    LuaTable oLuaMon = luaMon.value as LuaTable;
                    if (oLuaMon == null)
                        continue;

                    // "min_level" defaults to 1 and "max_count" defaults to 5; a missing id or
                    // weight is cast from GetNum's default.
                    int mid = (int)oLuaMon.GetNum("id");	                            //怪物Id
                    int mmclv = (int)oLuaMon.GetNum("min_level", 1);	    //怪物最小等级 默认值1
                    int mmcn = (int)oLuaMon.GetNum("max_count", 5);	                    //怪物最大数量 
                    int mw = (int)oLuaMon.GetNum("weight");                 //怪物权重

                        MonsterInfo info;
                    info = new MonsterInfo();
                    info.id = mid;
                    info.MinLevel = mmclv;
                    info.MaxCount = mmcn;
                    info.Weight = mw;
                    monInfoList.Add(info);
                }
            }
            monsterList.Add(monInfoList);
        }
    }
}
/// <summary>
/// Returns null from perser instead of a config. Each entry's data ends up only in m_infos, which
/// nothing here clears, so repeated loads on one instance append to it.
/// </summary>
class TranspostItemConfigs : Configs<TranspostItemConfigs, TranspostItemConfig>
{
    List<WorldTransportInfo> m_infos = new List<WorldTransportInfo>();

    public TranspostItemConfigs()
        : base()
    {
    }

    protected override Config perser(string sid, LuaTable cfg)
    {
        TranspostItemConfig info = new TranspostItemConfig();
        info.FromLua(cfg);
        m_infos.Add(info.Info);
        return null;
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing has been loaded.
    /// </summary>
    public WorldTransportInfo[] GetAllTransport()
    {
        if(m_infos.Count == 0)
        {
            return null;
        }

        return m_infos.ToArray();
    }
}

class TranspostItemConfig : Config
{
    public WorldTransportInfo Info;
    public TranspostItemConfig()
    {

        Define<int>("unlock");
        Define<string>("world");
    }

    /// <summary>
    /// Builds Info only after the base has finished filling the fields, so "world" and "unlock"
    /// already hold their loaded values.
    /// </summary>
    protected override void OnFromScriptDone()
    {
        base.OnFromScriptDone();

        Info = new WorldTransportInfo
        {
            worldID = this.Get<string>("world"),
            UnlockLevel = this.Get<long>("unlock")
        };
    }
}

public class TranspostConfigs : Configs<TranspostConfigs, TranspostConfig>
{
    public TranspostConfigs()
        : base()
    {

    }

    public override string GetConfigName()
    {
        return "world_transport";
    }

    /// <summary>
    /// Returns null when there is no transport config for this id.
    /// </summary>
    public WorldTransportInfo[] GetAllTransport(long bid)
    {
        TranspostConfig cfg = this.Get(bid);
        if(cfg == null)
        {
            return null;
        }
        return cfg.TransportList;
    }
}
public class TranspostConfig : Config
{
    /// <summary>
    /// One collection per record, created with the record. The "items" parser loads into it and
    /// returns the same instance.
    /// </summary>
    TranspostItemConfigs items = new TranspostItemConfigs();
    public TranspostConfig()
        : base()
    {
        ConfigValue itemCfg = null;
        itemCfg = Define<TranspostItemConfigs>("items"
            , v =>
            {
                items.LoadLua(v as LuaTable);
                return items;
            }
            , v =>
            {
                // Falls back to flag 0 if serialization happens before the ConfigValue has been
                // assigned.
                int flag = 0;
                if(itemCfg != null)
                {
                    flag = itemCfg.ToStringFlag;
                }
                return items.ToString(flag);
            }
            , 2
        );

    }

    public WorldTransportInfo[] TransportList
    {
        get
        {
            return items.GetAllTransport();
        }
    }
}

public class WorkshopProductionItemConfigs : Configs<WorkshopProductionItemConfigs, WorkshopProductionItemConfig>
{
    public WorkshopProductionItemConfigs()
        : base()
    {

    }

    /// <summary>
    /// Entries without an id are keyed by their "formula" value.
    /// </summary>
    protected override string getID(LuaTable cfg)
    {
        string id = base.getID(cfg);
        if (string.IsNullOrEmpty(id))
        {
            id = cfg.GetStr("formula", null);
        }

        return id;
    }

    /// <summary>
    /// Keeps the base setup, then merges like EntityListConfigs: a reload writes the new entry's
    /// serialized form into the existing object and keeps that object.
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();
        this.BMustMerge = true;
        this.OnMerge = (cold, cnew) =>
        {
            var o = cold as WorkshopProductionItemConfig;
            var n = cnew as WorkshopProductionItemConfig;
            if (o != null && n != null)
            {
                o.FromString(n.ToString());
            }
            return o;
        };
    }
}

public class WorkshopProductionItemConfig : Config
{
    public WorkshopProductionItemConfig()
        : base()
    {

        Define<int>("index");//index 排序
        Define<int>("unlock");
        Define<int>("people");
        Define<int>("cur_people", 2);//当前派遣的人数
        Define<int>("work_state", 2);//制造中的状态
        Define<int>("product");//Id 制造的产物
    }
}

public class WorkshopProductionConfigs : Configs<WorkshopProductionConfigs, WorkshopProductionConfig>
{
    public WorkshopProductionConfigs()
        : base()
    {

    }

    public override string GetConfigName()
    {
        return "workshop_list";
    }
}
public class WorkshopProductionConfig : Config
{
    WorkshopProductionItemConfigs items = new WorkshopProductionItemConfigs();
    public WorkshopProductionConfig()
        : base()
    {
        Define<int>("unlock", 2);//工坊 解锁人数量
        ConfigValue itemCfg = null;
        itemCfg = Define<WorkshopProductionItemConfigs>("items"
            , v =>
            {
                items.LoadLua(v as LuaTable);
                return items;
            }
            , v =>
            {
                int flag = 0;
                if (itemCfg != null)
                {
                    flag = itemCfg.ToStringFlag;
                }
                return items.ToString(flag);
            }
            , 2
        );
    }

    public WorkshopProductionItemConfig[] AllProduction { get { return items.GetAll(); } }

    public WorkshopProductionItemConfig GetItem(long id)
    {
        return items.Get(id);
    }

    /// <summary>
    /// True only when "unlock" is exactly 1. Setting false writes nothing, so this property cannot
    /// re-lock a workshop.
    /// </summary>
    public bool BUnlock
    {
        get
        {
            int v = this.Get<int>("unlock");
            return v == 1;
        }
        set
        {
            if (value)
            {
                this.Set<int>("unlock", 1);
            }
        }
    }

    /// <summary>
    /// Copies by serializing this record and loading the string into the clone, so the nested items
    /// are rebuilt through the clone's own parser. A null clone is ignored.
    /// </summary>
    public override void CloneTo(Config clone)
    {
        if (clone == null)
        {
            return;
        }
        string str = this.ToString();
        clone.FromString(str);
    }
}
