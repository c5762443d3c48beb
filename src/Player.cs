/*
 * Holds the one current player's save data and exposes it as typed properties, currency
 * operations, phase bonuses and a battle formation. Nearly every property reads or writes a key in
 * m_config. loadSaveString builds that PlayerConfig from a save string, and getSaveData and
 * getSaveString hand it back for saving. Before a load, m_config is null and getters fall back to
 * fixed defaults. The static Current creates the instance on first use and Clear drops it.
 * loadSaveString also hooks the day-change event and the "Battle_End" and "GameLogic_Playing"
 * messages; the latter builds the five phase maps whose effect values come from the
 * "phase_1".."phase_5" attributes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家类
/// </summary>
public class Player : IEntity, IRole, IBattleEntity, IBattleRole, IArchive
{
    /// <summary>
    /// Backs both UID and ID; ID widens the same value to long.
    /// </summary>
    private int m_uid;
    /// <summary>
    /// Backing store for almost all persistent player state; null until loadSaveString runs, which
    /// is why nearly every accessor checks it first.
    /// </summary>
    private PlayerConfig m_config;
    private GameConstConfig m_gameConst;
    /// <summary>
    /// Holds the "phase_N" values and the daily "luck_day_lianjin_rate"; it is archived on its own
    /// through LoadAttr and SaveAttr, not inside m_config.
    /// </summary>
    private PlayerAttribute m_attrSet = new PlayerAttribute();
    private PlayerWarehouse m_warehouse = new PlayerWarehouse();

    /// <summary>
    /// Set by the constructor and cleared by Clear. The battle and game-running handlers compare
    /// against it, so an instance that is no longer current ignores messages its listeners still
    /// receive.
    /// </summary>
    private static Player m_current;
    private int m_saveVersion;
    /// <summary>
    /// Cached mode resolved lazily from "icon_index" by the Mode getter.
    /// </summary>
    private RoleModeView m_curMode;
    private PlayerEntity m_sceneEntity;

    /// <summary>
    /// Formation id passed to the last GetBattleRoles call, so m_onBattleEnd writes the battle's
    /// lineup back into that same formation.
    /// </summary>
    private int m_lastBattlePositionID;
    private PlayerBattlePositionConfigs m_battlePositionCfg;

    /// <summary>
    /// Index i holds the effects for phase i+1. It stays null until "GameLogic_Playing" arrives,
    /// and GetPhaseEffects and AddPhase check for that.
    /// </summary>
    private PhaseAttrMap[] m_attrMap;

    /// <summary>
    /// When a current player already exists, the constructor returns at once: the new object gets
    /// no constants, registers nothing and does not become current. Otherwise it registers the six
    /// message names that the currency methods send.
    /// </summary>
    public Player()
    {
        if (m_current != null) return;

        m_config = null;
        // Reads the game constants row with id 1.
        m_gameConst = Configs<GameConstConfigs, GameConstConfig>.Instance.Get(1);

        MessageCenter.Instance.RegisterMessage("Player_OnAddDao");
        MessageCenter.Instance.RegisterMessage("Player_OnCostDao");

        MessageCenter.Instance.RegisterMessage("Player_OnSubGold");
        MessageCenter.Instance.RegisterMessage("Player_OnAddGold");

        MessageCenter.Instance.RegisterMessage("Player_OnCostImmortal");
        MessageCenter.Instance.RegisterMessage("Player_OnAddImmortal");

        m_current = this;
    }

    public int UID { get { return m_uid; } }

    public long ID
    {
        get { return m_uid; }
    }

    /// <summary>
    /// 清除玩家信息
    /// </summary>
    public void Clear()
    {
        // After this, the next access to Current builds a fresh Player. The battle and
        // game-running listeners stay registered, so their handlers rely on the m_current check to
        // do nothing for this instance.
        m_current = null;

        // Undoes the subscription made at the end of loadSaveString.
        DateTimeManager.OnNewDay -= m_onNewDay;

        // 节假日清除
        ActVersionFixed.Clear();
        ActShuangDan.Clear();
    }

    /// <summary>
    /// 获得玩家配置
    /// </summary>
    public PlayerConfig Config
    {
        get { return m_config; }
    }

    public GameConstConfig GameConst
    {
        get { return m_gameConst; }
    }

    public AttributeGroup AttributeSet
    {
        get { return m_attrSet; }
    }

    public PlayerWarehouse Warehouse
    {
        get { return m_warehouse; }
    }

    public static Player Current
    {
        get
        {
            // The constructor already stores itself in m_current, so this assignment writes back
            // the same object.
            if (m_current == null)
            {
                m_current = new Player();
            }
            return m_current;
        }
    }

    //===========序列化相关接口===========
    public string getSaveFileName()
    {
        return "Player";
    }

    public string getSaveString()
    {
        // Stamps the real and world times before serializing, so a reload can measure how long the
        // game was closed.
        m_config.Set("lastPlayTruthTime", LastPlayTimeTS);
        m_config.Set("lastPlayWorldTime", WorldClock.Instance.Now.Value);
        return this.Config.ToString(2);
    }

    private void m_adjustWorldTime()
    {
        // The default world time is 1000 years. A save whose world time is earlier than that, or
        // which has no birthday (below 1), is moved to that point, with a birthday five years
        // earlier. With OneYear = Y, this gives world time 1000Y and birthday 995Y, so the
        // character starts five years old.
        WorldTime defaultTime = (WorldTime)(1000 * WorldClock.OneYear);
        long lastPlayWorldTime = m_config.Get<long>("lastPlayWorldTime");
        long birthday = m_config.Get<long>("birthday");
        if (lastPlayWorldTime < defaultTime.Value || birthday < 1)
        {
            m_config.Set<long>("lastPlayWorldTime", defaultTime.Value);
            birthday = (long)defaultTime - (WorldClock.OneYear * 5);
            m_config.Set<long>("birthday", birthday);
        }
    }

    public bool loadSaveString(string data)
    {
        // A fresh config is built on every load, so nothing from a previous load carries over. The
        // method returns true even when the data fails to parse.
        m_config = new PlayerConfig();
        // A parse failure is treated as a brand-new game; only the first-play time is seeded
        // before the shared setup below.
        if (!m_config.FromString(data))
        {
            m_config.Set("firstPlayTruthTime", DateTimeManager.Now);
        }
        else
        {
            var firstPlayTruthTime = m_config.Get<long>("firstPlayTruthTime", 0);
            if (firstPlayTruthTime < 1)
            {
                m_config.Set("firstPlayTruthTime", DateTimeManager.Now);
            }
        }
        // A game without a race rolls it once here; the config keeps it, so every start has the same one.
        if (m_config.Race == default(RaceType))
            m_config.Set<int>("race_type", (int)Role.RandomRace());

        // Dropping the cached entity makes SceneEntity rebuild it from the new config on next
        // access.
        m_sceneEntity = null;
        // A missing key falls back to the current time, so a new save counts as played just now.
        LastPlayTimeTS = m_config.Get<long>("lastPlayTruthTime", DateTimeManager.Now);
        // A new save has no time in the config, which Game reads: the world clock would catch up since 1970.
        if (m_config.Get<long>("lastPlayTruthTime") < 1)
            m_config.Set<long>("lastPlayTruthTime", LastPlayTimeTS);
        // Runs after lastPlayTruthTime is settled, so both the real and world times are in place.
        m_adjustWorldTime();
        
        // A saved real time later than now means the device clock went backwards. The time is
        // clamped to now and a persistent counter is raised; on the third occurrence the
        // application quits.
        if (LastPlayTimeTS > DateTimeManager.Now)
        {
            LastPlayTimeTS = DateTimeManager.Now;
            m_config.Set<long>("lastPlayTruthTime", LastPlayTimeTS);
            int time_error_count = m_config.Get<int>("time_error");
            ++time_error_count;
            m_config.Set<int>("time_error", time_error_count);
            if (time_error_count >= 3)
            {
                Application.Quit();
            }
            UIMessageBox.Message(string.Format("道友穿越时空，导致存档异常,第{0}次。\n满3次将无法正常游戏！", time_error_count), "时空错乱");
        }
        // The day handler runs once however many days were missed. For example, a player returning
        // after three days gains one login day, not three.
        if (DateTimeManager.ATToday(LastPlayTimeTS) < 0)
        {
            m_onNewDay();
        }

        // Records the loaded version; getSaveData refreshes it on each save.
        m_saveVersion = m_config.Version;
        // Subscribed only after the catch-up call above, so that call is the only new-day run
        // during the load itself.
        DateTimeManager.OnNewDay += m_onNewDay;
        m_battlePositionCfg = Archive.GameArchive.BattlePositions;
        // These listeners are added on each load and not removed in Clear; the m_current checks in
        // the handlers limit their effect.
        MessageCenter.Instance.AddListener("Battle_End", m_onBattleEnd);
        MessageCenter.Instance.AddListener("GameLogic_Playing", m_onGameRunning);
        return true;
    }

    private void m_onNewDay()
    {
        // Increments the day count and resets the daily rate attribute to 0.
        LoginDays += 1;
        m_attrSet.Set("luck_day_lianjin_rate", 0);
    }

    public void SaveMainSceneLevelInfo()
    {
        // Does nothing unless the active scene is the main scene; it then copies that scene's
        // level progress into the config.
        MainScene scene = SceneMgr.Instance.Current as MainScene;
        if (scene != null)
        {
            LevelInfo levelInfo = scene.LevelInfo;
            Level = levelInfo.Level;
            SavedLevelProcess = levelInfo.CurProcess;
            SavedLevelFaild = levelInfo.IsFaild;
            SavedLevelPhase = levelInfo.Phase;
            SavedLevelExp = levelInfo.CurExp;
        }
    }

    /// <summary>
    /// Returns the live config object itself, or null before any load. World time is written only
    /// when positive, so a clock that has not started does not overwrite the saved world time.
    /// </summary>
    public object getSaveData(bool noVersion = false)
    {
        if (m_config != null)
        {
            m_config.Set<long>("lastPlayTruthTime", DateTimeManager.Now);
            if (WorldClock.Instance.Now.Value > 0)
            {
                m_config.Set<long>("lastPlayWorldTime", WorldClock.Instance.Now.Value);
            }
            m_saveVersion = m_config.Version;
            return m_config;
        }
        return null;
    }

    //=============场景切换相关接口==============
    public RaceType RaceType
    {
        // Race, death state, birthday, life and age all go through SceneEntity, which builds the
        // entity on first access.
        get { return this.SceneEntity.RaceType; }
    }

    public bool IsDead
    {
        get { return this.SceneEntity.RoleState == RoleState.Death; }
    }

    public void CheckLife()
    {
        this.SceneEntity.CheckLife();
    }

    public RoleModeView Mode
    {
        get
        {
            // Without a config there is no icon index, so Mode and Icon stay null until a save is
            // loaded.
            if (m_config == null) return null;
            if (m_curMode == null)
            {
                int icon_index = m_config.Get<int>("icon_index");
                m_curMode = Configs<RoleModeConfigs, RoleModeConfig>.Instance.GetMode(icon_index);
            }
            return m_curMode;
        }
        set
        {
            // The setter ignores null and a missing config. Otherwise it persists the mode's id
            // and stamps the change time through Current, which is this object when it is the
            // current player.
            if (value == null || m_config == null) return;
            m_curMode = value;
            m_config.Set<int>("icon_index", value.id);
            Player.Current.LastSetIconTS = DateTimeManager.Now;
        }
    }

    public long LastPlayTimeTS
    {
        get;
        set;
    }

    public string Name
    {
        get
        {
            if (m_config == null) return string.Empty;
            string name = m_config.Get<string>("name");
            // An empty or missing name shows a fixed placeholder instead of a blank.
            return string.IsNullOrEmpty(name) ? "某道友" : name;
        }
        set { if (m_config != null) m_config.Set<string>("name", value); }
    }

    public XNumber CurDao
    {
        get { return m_config == null ? 0 : m_config.Get<XNumber>("cur_dao"); }
    }

    public XNumber MaxDao
    {
        get { return m_config == null ? 0 : m_config.Get<XNumber>("max_dao"); }
    }

    public XNumber DaoLost
    {
        get { return m_config == null ? 0 : m_config.Get<XNumber>("samsara_dao_lost"); }
        set { if (m_config != null) m_config.Set<XNumber>("samsara_dao_lost", value); }
    }

    /// <summary>
    /// The total is the stored "gold" plus the archive's ChargeGold, floored at 0. When "gold" is
    /// 0, the legacy "cur_gold" value is copied into it, so this getter can write to the config.
    /// Example: gold 0, cur_gold 50, ChargeGold 20 sets gold to 50 and returns 70.
    /// </summary>
    public XNumber Gold
    {
        get
        {
            if (m_config == null)
            {
                return 0;
            }
            var cfg = Archive.ArchiveSingleton;
            XNumber values = (XNumber)cfg.ChargeGold;
            long curValue = m_config.Get<long>("gold", 0);
            if (curValue == 0)
            {
                curValue = m_config.Get<long>("cur_gold", 0);
                m_config.Set("gold", curValue);
            }
            values = curValue + values;
            if (values < 0)
            {
                values = 0;
            }

            return values;
        }
    }

    /// <summary>
    /// Works like Gold but with "cur_immortal" and ChargeImmortal, without a legacy fallback. The
    /// stored value may be negative after CostImmortal, and this total hides that up to the charged
    /// amount.
    /// </summary>
    public XNumber ImmortalPoint
    {
        get
        {
            if (m_config == null)
            {
                return 0;
            }
            var cfg = Archive.ArchiveSingleton;
            var values = (XNumber)cfg.ChargeImmortal;
            var curValue = m_config.Get<XNumber>("cur_immortal");
            values = curValue + values;
            if (values < 0)
            {
                values = 0;
            }
            return values;
        }
    }

    public GoodsQuality Quality
    {
        get { return GoodsQuality.White; }
    }

    public string Desc
    {
        get;
        protected set;
    }

    public long Level
    {
        get { return m_config == null ? 1 : m_config.Get<long>("level", 1); }
        // Raising the level past the recorded maximum also raises max_level and reports the
        // level-up. Example: with max_level 10, setting 12 stores 12 in both and reports 12;
        // setting 8 afterwards changes only "level".
        set
        {
            if (m_config == null) return;
            m_config.Set<long>("level", value);

            long maxLevel = m_config.Get<long>("max_level");
            if (value > maxLevel)
            {
                m_config.Set<long>("max_level", value);
                AnalyticsAgent.Instance.LevelUp(value);
            }
        }
    }

    public long BodyLevel
    {
        get
        {
            return PlayerBodyCore.Instance.Level;
        }
    }

    public int SavedLevelPhase
    {
        get { return m_config == null ? 1 : m_config.Get<int>("level_phase"); }
        set { if (m_config != null) m_config.Set<int>("level_phase", value); }
    }

    public int SavedLevelProcess
    {
        get { return m_config == null ? 1 : m_config.Get<int>("level_process"); }
        set { if (m_config != null) m_config.Set<int>("level_process", value); }
    }

    public bool SavedLevelFaild
    {
        get { return m_config == null ? true : m_config.Get<bool>("level_faild"); }
        set { if (m_config != null) m_config.Set<bool>("level_faild", value); }
    }

    public XNumber SavedLevelExp
    {
        get { return m_config == null ? 1 : m_config.Get<XNumber>("level_exp"); }
        set { if (m_config != null) m_config.Set<XNumber>("level_exp", value); }
    }

    public long LastFreeImmortalTS
    {
        // Without a config this returns a very large timestamp rather than 0.
        get { return m_config == null ? 9999999999 : m_config.Get<long>("imm_ft"); }
        set { if (m_config != null) m_config.Set("imm_ft", value); }
    }

    public long PracticeCount
    {
        get
        {
            return m_config == null ? 1 : m_config.Get<long>("tap_count");
        }
        set
        {
            if (m_config != null) m_config.Set<long>("tap_count", value);
        }
    }

    public long TotalPracticeCount
    {
        get
        {
            return m_config == null ? 1 : m_config.Get<long>("total_tap_count");
        }
        set
        {
            if (m_config != null) m_config.Set<long>("total_tap_count", value);
        }
    }

    public XNumber TotalImmortalPoint
    {
        get
        {
            return m_config == null ? 1 : m_config.Get<XNumber>("total_immortal");
        }
        protected set
        {
            if (m_config != null) m_config.Set<XNumber>("total_immortal", value);
        }
    }

    public long SamsaraCount
    {
        get
        {
            return m_config == null ? 1 : m_config.Get<long>("samsara_count");
        }
        set
        {
            if (m_config != null) m_config.Set<long>("samsara_count", value);
        }
    }

    public int MaxLevel
    {
        get
        {
            return m_config == null ? 1 : m_config.Get<int>("max_level");
        }
        set
        {
            if (m_config != null) m_config.Set<int>("max_level", value);
        }
    }

    public int LoginDays
    {
        get
        {
            // A new save starts at one login day; m_onNewDay counts up from there.
            return m_config == null ? 1 : m_config.Get<int>("login_days", 1);
        }
        set
        {
            if (m_config != null) m_config.Set<int>("login_days", value);
        }
    }

    /// <summary>
    /// 渡劫次数
    /// </summary>
    public int DujieCount
    {
        get { return m_config == null ? 1 : m_config.Get<int>("dujie_count"); }
        set { if (m_config != null) m_config.Set<int>("dujie_count", value); }
    }

    public string Icon
    {
        get { return Mode == null ? null : Mode.icon; }
    }

    /// <summary>
    /// 音频开关设置，0 关 1 开
    /// </summary>
    public int AudioOnOff
    {
        get { return m_config == null ? 1 : m_config.Get<int>("audio_onoff", 1); }
        set { if (m_config != null) m_config.Set<int>("audio_onoff", value); }
    }

    /// <summary>
    /// 上次设置玩家头像的时间
    /// </summary>
    public long LastSetIconTS
    {
        get { return m_config == null ? 1 : m_config.Get<long>("last_set_icon_time"); }
        set { if (m_config != null) m_config.Set("last_set_icon_time", value); }
    }

    //寿命
    public WorldTime BirthDay
    {
        get { return this.SceneEntity.BirthDay; }
    }

    public WorldTime Life
    {
        get { return this.SceneEntity.Life; }
    }

    public WorldTime MaxAlive
    {
        get
        {
            // Read straight from the config, unlike the other lifespan values, which come from the
            // scene entity.
            long v = m_config == null ? 1 : m_config.Get<long>("max_alive");
            return new WorldTime(v);
        }
    }

    public WorldTime Age
    {
        get { return this.SceneEntity.Age; }
    }

    //============通用货币操作===========
    private void m_setDao(XNumber dao)
    {
        if (m_config == null)
            return;

        if (dao > MaxDao)
        {
            m_config.Set<XNumber>("max_dao", dao);
        }
        m_config.Set<XNumber>("cur_dao", dao);
    }

    /// <summary>
    /// Ignores a null source, an empty type or a non-positive amount without any message. On
    /// success, listeners get the type and the added amount.
    /// </summary>
    public void AddDao(XNumber dao, object source, string type)
    {
        if (source == null)
            return;
        if (string.IsNullOrEmpty(type))
            return;
        if (dao <= 0)
            return;

        var cur_dao = CurDao;
        cur_dao += dao;
        m_setDao(cur_dao);

        MessageCenter.Instance.SendMessage(source, "Player_OnAddDao", type, dao);
    }

    /// <summary>
    /// Returns false without changing anything when the result would be negative. It also refuses a
    /// result that comes out larger than the current amount.
    /// </summary>
    public bool CostDao(XNumber cost, object source, string type)
    {
        if (source == null)
            return false;
        if (string.IsNullOrEmpty(type))
            return false;
        if (cost <= 0)
            return false;

        var cur_dao = CurDao;
        cur_dao -= cost;
        if (cur_dao < 0)
        { return false; }
        if (cur_dao > CurDao)
        { return false; }

        m_setDao(cur_dao);

        MessageCenter.Instance.SendMessage(source, "Player_OnCostDao", type, cost);

        return true;
    }

    /// <summary>
    /// Adds only to the stored "gold" after the same legacy "cur_gold" copy the Gold getter does;
    /// the charged part of Gold is not touched.
    /// </summary>
    public void AddGold(int g, object source, string type)
    {
        if (m_config == null)
            return;
        if (source == null)
            return;
        if (string.IsNullOrEmpty(type))
            return;
        if (g <= 0)
            return;

        long curValue = m_config.Get<long>("gold", 0);
        if (curValue == 0)
        {
            curValue = m_config.Get<long>("cur_gold", 0);
            m_config.Set("gold", curValue);
        }
        curValue += g;

        m_config.Set<long>("gold", curValue);

        MessageCenter.Instance.SendMessage(source, "Player_OnAddGold", type, g);
    }

    /// <summary>
    /// Affordability is checked against Gold, which includes charged gold, but the cost is taken
    /// from stored "gold" alone and refused if that would go negative. Example: gold 30 and charged
    /// 50 with cost 40 passes the first check (80), then 30-40 = -10 is refused. A cost of 0 is
    /// refused by the not-lower check.
    /// </summary>
    public bool CostGold(int cost, object source, string type)
    {
        if (m_config == null)
            return false;
        if (source == null)
            return false;
        if (string.IsNullOrEmpty(type))
            return false;
        if (cost < 0)
            return false;

        if(this.Gold < cost)
        {
            return false;
        }
        long lastValue = m_config.Get<long>("gold");
        long curValue = lastValue + cost * -1;
        if (curValue < 0)
        { return false; }
        if (curValue >= lastValue)
        { return false; }

        m_config.Set<long>("gold", curValue);

        MessageCenter.Instance.SendMessage(source, "Player_OnSubGold", type, cost);

        return true;
    }

    /// <summary>
    /// Each addition also raises the lifetime total in "total_immortal".
    /// </summary>
    public void AddImmortalPoint(int g, object source, string type)
    {
        if (m_config == null)
            return;
        if (source == null)
            return;
        if (string.IsNullOrEmpty(type))
            return;
        if (g <= 0)
            return;

        XNumber curValue = m_config.Get<XNumber>("cur_immortal");
        curValue += g;

        m_config.Set<XNumber>("cur_immortal", curValue);
        XNumber value = TotalImmortalPoint;
        value += g;
        TotalImmortalPoint = value;

        MessageCenter.Instance.SendMessage(source, "Player_OnAddImmortal", type, g);
    }

    /// <summary>
    /// The check uses the integer part of the total including charged points, while the cost is
    /// taken from "cur_immortal" only, which may then go negative. Example: cur 10, charged 20,
    /// cost 25: 30 &gt;= 25 passes, cur becomes -15, and ImmortalPoint then reports 5. A cost of 0
    /// succeeds and still sends the message.
    /// </summary>
    public bool CostImmortal(XNumber cost, object source, string type)
    {
        if (source == null)
            return false;
        if (m_config == null)
            return false;
        if (string.IsNullOrEmpty(type))
            return false;
        if (cost < 0)
            return false;

        if ((int)this.ImmortalPoint < cost)
        {
            return false;
        }

        XNumber curValue = m_config.Get<XNumber>("cur_immortal");
        curValue -= cost;

        m_config.Set<XNumber>("cur_immortal", curValue);

        MessageCenter.Instance.SendMessage(source, "Player_OnCostImmortal", type, cost);

        return true;
    }

    public void ClearAttribute()
    {
        m_attrSet.Clear();
    }

    public XNumber AttributeValue(string attrName)
    {
        return m_attrSet.Get(attrName);
    }

    public void SetAttributeValue(string attrName, XNumber value)
    {
        m_attrSet.Set(attrName, value);
    }

    public bool LoadAttr()
    {
        //读档
        var result = Archive.LoadData(m_attrSet);

        return result;
    }

    public void SaveAttr()
    {
        //存档
        Archive.SaveData(m_attrSet);
    }

    /// <summary>
    /// After a successful load, any dao, gold or immortal items found in the warehouse are removed
    /// and credited to the matching currency, with this player as source. Gold and immortal counts
    /// are cast to int before crediting. Only the dao credit shows a message box.
    /// </summary>
    public bool LoadWarehouse()
    {
        bool isLoad = Archive.LoadData(m_warehouse);
        if (isLoad)
        {
            XNumber daoCount = m_warehouse.Count(GoodsManager.Instance.DaoID);
            if (m_warehouse.Del(GoodsManager.Instance.DaoID, daoCount))
            {
                this.AddDao(daoCount, this, "WareHouseDao");
                UIMessageBox.Message("歷練道行補償：" + ShowNumber.ToString(daoCount , true));
            }

            XNumber goldCount = m_warehouse.Count(GoodsManager.Instance.GoldID);
            if (m_warehouse.Del(GoodsManager.Instance.GoldID, goldCount))
            {
                this.AddGold((int)goldCount, this, "WareHouseDao");
            }

            XNumber immCount = m_warehouse.Count(GoodsManager.Instance.ImmortalID);
            if (m_warehouse.Del(GoodsManager.Instance.ImmortalID, immCount))
            {
                this.AddImmortalPoint((int)immCount, this, "WareHouseDao");
            }
        }
        return isLoad;
    }

    /// <summary>
    /// Both checks use the total from Gold, but the cost is taken from stored "gold" alone, which
    /// can go negative when charged gold covers it. Example: gold 30, charged 50, cost 40: 80
    /// becomes 40 and passes, stored gold becomes -10, and Gold then reports 40. A cost of 0 is
    /// refused by the not-lower check.
    /// </summary>
    public bool SubGold(int cost, object source, string type)
    {
        if (m_config == null)
            return false;
        if (source == null)
            return false;
        if (string.IsNullOrEmpty(type))
            return false;
        if (cost < 0)
            return false;

        long oldValue = (long)this.Gold;
        if (oldValue < cost)
            return false;

        long curValue = oldValue + cost * -1;
        if (curValue < 0)
        { return false; }
        if (curValue >= oldValue)
        { return false; }

        long lastValue = m_config.Get<long>("gold", 0);
        if (lastValue == 0)
        {
            lastValue = m_config.Get<long>("cur_gold", 0);
            m_config.Set("gold", lastValue);
        }
        curValue = lastValue - cost;

        m_config.Set<long>("gold", curValue);

        MessageCenter.Instance.SendMessage(source, "Player_OnSubGold", type, cost);

        return true;
    }

    public void SaveWarehouse()
    {
        Archive.SaveData(m_warehouse);
    }

    public bool LoadMode()
    {
        // Mode data lives in the PlayerModeCore singleton and is archived separately from
        // m_config.
        bool res =Archive.LoadData(PlayerModeCore.Instance);

        return res;
    }

    public void SaveMode()
    {
        Archive.SaveData(PlayerModeCore.Instance);
    }
    //=============场景相关============
    public PlayerEntity SceneEntity
    {
        get
        {
            // Built lazily from the current config; loadSaveString resets it so a new save gets a
            // new entity. Entering the death state opens the samsara window.
            if (m_sceneEntity == null)
            {
                m_sceneEntity = new PlayerEntity(this, this.Config);
                m_sceneEntity.OnState = () =>
                {
                    if (m_sceneEntity.RoleState == RoleState.Death)
                    {
                        WindowsRoot.Open<UISamsara>();
                    }
                };
            }
            return m_sceneEntity;
        }
    }
    //========战斗相关========
    public BattleRole GetBattleRole()
    {
        return PlayerBodyCore.Instance.GetBattleRole();
    }

    /// <summary>
    /// Returns five slots, or null when there is no formation config. Entries whose position falls
    /// outside 0..4 are skipped. An entry of the default type places this player, and an Immortal
    /// entry places that immortal. If no entry placed the player, slot 0 is overwritten with the
    /// player. Example: a single Immortal entry at pos 2 gives the player in slot 0, the immortal
    /// in slot 2 and null elsewhere.
    /// </summary>
    public IBattleRole[] GetBattleRoles(int cfgid = 0)
    {
        m_lastBattlePositionID = cfgid;
        if (m_battlePositionCfg == null) return null;
        PlayerBattlePositionRoleInfo[] pb = m_battlePositionCfg.GetPostionList(cfgid);
        IBattleRole[] roles = new IBattleRole[5];
        bool defaultMainRole = true;
        if (pb != null)
        {
            for (int i = 0; i < pb.Length; ++i)
            {
                PlayerBattlePositionRoleInfo positionRoleInfo = pb[i];
                if (positionRoleInfo.pos < 0 || positionRoleInfo.pos >= roles.Length)
                {
                    continue;
                }
                if (positionRoleInfo.type == default(BattlePositionRoleType))
                {
                    defaultMainRole = false;
                    roles[positionRoleInfo.pos] = this;
                }
                else if (positionRoleInfo.type == BattlePositionRoleType.Immortal)
                {
                    var immInfo = ImmortalCore.Instance.Get(positionRoleInfo.id);
                    roles[positionRoleInfo.pos] = immInfo;
                }
            }
        }

        if (defaultMainRole)
        {
            roles[0] = this;
        }

        return roles;
    }

    /// <summary>
    /// Saves side A's final lineup into the formation last requested, using the array index as the
    /// position. Empty slots are stored as Non with id 0; roles that are neither the player nor an
    /// immortal leave their slot unchanged.
    /// </summary>
    private void m_onBattleEnd(GameMessage MSG)
    {
        if (m_current != this) return;
        BattleCore _battleCore = MSG.Sender as BattleCore;
        if (_battleCore == null || m_battlePositionCfg == null) return;
        PlayerBattlePositionConfig pb = m_battlePositionCfg.SaveGet(m_lastBattlePositionID);
        BattleRoleManager _battleRoleMgr = _battleCore.RoleManager;
        BattleRole[] roles = _battleRoleMgr.SideRoles(BattleSide.A);
        if (roles == null || roles.Length == 0) return;

        for (int i = 0; i < roles.Length; ++i)
        {
            BattleRole role = roles[i];
            if (role == null || role.RoleInfo == null)
            {
                pb.SetPositionInfo(i, 0, BattlePositionRoleType.Non);
                continue;
            }
            var ir = role.RoleInfo;
            if (ir is Player)
            {
                pb.SetPositionInfo(i, ir.ID, BattlePositionRoleType.Player);
            }
            else if (ir is ImmortalInfo)
            {
                pb.SetPositionInfo(i, ir.ID, BattlePositionRoleType.Immortal);
            }
        }
    }

    private void m_onGameRunning(GameMessage MSG)
    {
        if (m_current != this) return;
        // Builds new phase maps and effect agents every time the message arrives.
        m_initPhaseEffect();
    }

    // 玩家属性加成
    private void m_initPhaseEffect()
    {
        // The order is fixed: entry i serves phase i+1. Each pairs an attribute effect with a
        // battle-attribute change, and both receive the same computed value.
        m_attrMap = new PhaseAttrMap[]
        {
            new PhaseAttrMap(
            new EFFECT_ATTR_DAO_REWARD_INC(EFFECTIDS.EFFECT_ATTR_DAO_REWARD_INC),
                new EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR, BattleAttributeIDS.df_soul_inc)),
            new PhaseAttrMap(
            new EFFECT_ATTR_MERIDIAN_POWER_INC(EFFECTIDS.EFFECT_ATTR_MERIDIAN_POWER_INC),
                new EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR, BattleAttributeIDS.at_soul_inc)),
            new PhaseAttrMap(
            new EFFECT_ATTR_EXP(EFFECTIDS.EFFECT_ATTR_EXP),
                new EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR, BattleAttributeIDS.df_body_inc)),
            new PhaseAttrMap(
            new EFFECT_ATTR_INC_BASE_POWER(EFFECTIDS.EFFECT_ATTR_INC_BASE_POWER),
                new EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR, BattleAttributeIDS.at_body_inc)),
             new PhaseAttrMap(
            new EFFECT_ATTR_BODY_EXP_INC(EFFECTIDS.EFFECT_ATTR_BODY_EXP_INC),
                new EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR, BattleAttributeIDS.hp_inc)),
        };

        // Applies the saved "phase_1".."phase_5" values so the effects match the save right away.
        for (int i = 1; i <= 5; ++i)
        {
            string phaseName = string.Format("phase_{0}", i);
            PhaseAttrMap attrMap = m_attrMap[i - 1];
            XNumber phaseValue = m_attrSet.Get(phaseName);
            attrMap.SetPhaseValue(phaseValue);
        }
    }

    public EffectInfo[] GetPhaseEffects(int phaseid)
    {
        // Valid phase ids are 1..5; anything else, or a call before the maps exist, returns null.
        if (m_attrMap == null) return null;
        int index = phaseid - 1;
        if (index < 0 || index >= m_attrMap.Length) return null;
        PhaseAttrMap attrMap = m_attrMap[index];
        if (attrMap == null) return null;
        var infos = attrMap.Attrs.ToArray();
        return infos;
    }

    /// <summary>
    /// Adds to the stored phase value and clamps the result at 0. Example: phase_2 at 3 with value
    /// -5 stores 0. Effects are recomputed only for a non-zero change and only once the maps exist.
    /// </summary>
    public XNumber AddPhase(int id, XNumber value)
    {
        string phaseName = string.Format("phase_{0}", id);
        XNumber phaseValue = m_attrSet.Get(phaseName) + value;
        if (phaseValue < 0)
        {
            phaseValue = 0;
        }
        m_attrSet.Set(phaseName, phaseValue);
        if (value != 0 && m_attrMap != null)
        {
            PhaseAttrMap attrMap = m_attrMap[id - 1];
            if (attrMap != null)
            {
                attrMap.SetPhaseValue(phaseValue);
            }
        }
        return phaseValue;
    }
    /// <summary>
    /// Null agents passed to the constructor are dropped, so Attrs holds only real agents.
    /// </summary>
    private class PhaseAttrMap
    {
        public List<EffectAgent> Attrs = new List<EffectAgent>();
        public PhaseAttrMap(params EffectAgent[] attrs)
        {
            for (int i = 0; i < attrs.Length; ++i)
            {
                EffectAgent agent = attrs[i];
                if (agent != null)
                {
                    Attrs.Add(agent);
                }
            }
        }

        public void SetPhaseValue(XNumber value)
        {
            // The effect value grows with the square root of the phase value up to a threshold a1,
            // which depends on the highest level reached. Example: maxLevel 100 gives decay
            // 0.00001 + 10000/12000 ≈ 0.83334 and a1 = 10100/2 = 5050. A value of 400 then gives
            // 20 × 0.005 × 0.83334 ≈ 0.0833.
            long maxLevel = Player.Current.MaxLevel;
            double decay = 0.00001 + 10000.0 / (10000 + 20 * maxLevel);
            XNumber a1 = (maxLevel + maxLevel * maxLevel) / 2;
            long th = 1;
            // Above level 150 the threshold is multiplied by 1 plus the cube of the excess in
            // hundreds, truncated to a whole number. Example: maxLevel 250 gives th = 1 + 1³ = 2.
            if (maxLevel > 150)
            {
                th = 1 + (long)XNumber.Pow((maxLevel - 150) / 100.0, 3);
            }
            a1 *= th;

            XNumber V = 0;
            // Past the threshold, growth switches to a bounded factor (1 + r1) with r1 below 1, so
            // V stays under twice its value at a1. Example: maxLevel 100 and value 20200 give r1 =
            // 0.75 and V ≈ 71.06 × 0.005 × 0.83334 × 1.75 ≈ 0.518.
            if (value > a1)
            {
                double r1 = 1.0 - (a1 / value).ToValue();
                V = XNumber.Pow(a1, 0.5) * 0.005f * decay * (1 + r1);
            }
            else
            {
                V = XNumber.Pow(value, 0.5);
                V = V * 0.005f * decay;
            }

            for (int i = 0; i < Attrs.Count; ++i)
            {
                EffectAgent agent = Attrs[i];
                // Each agent is undone before taking the new value and applied again, so repeated
                // calls replace the effect instead of stacking it.
                agent.UnDo();
                agent.SetValue(V);
                agent.Do();
            }
        }
    }
}
