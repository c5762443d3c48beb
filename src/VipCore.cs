/*
 * Tracks the player's VIP level and experience, applies level-based attribute bonuses, and runs a
 * month card and a year card with rewards the player can claim once per day. The instance is
 * created on first access, and Init must run before most members are used, because m_config,
 * m_gameConfig and m_moonConfig are only set there. Init restores level, experience and card
 * timestamps, replays past charge records, and subscribes to charge-success and idle-skill
 * messages. Charges reach AddExp through m_chargeMsg; it climbs levels, removing the old level's
 * attribute values before writing the new ones. Each Get method checks its CanGet property, grants
 * the reward, then stores the claim time in the game archive.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// VIP
/// </summary>
public class VipCore
{
    private static VipCore _instance;

    /// <summary>
    /// Links a VIP config key to a player attribute key; factor sets both scale and sign, so a
    /// world_cd of 5 writes -5000 to world_visit_cd_add.
    /// </summary>
    struct AttrMap
    {
        public string vipKey;
        public string attrKey;
        public int factor;
        public AttrMap(string vipk, string attrk, int fac)
        {
            vipKey = vipk;
            attrKey = attrk;
            factor = fac;
        }
    }
    /// <summary>
    /// m_updateVipFunction writes every entry of this table each time it applies or removes
    /// bonuses.
    /// </summary>
    AttrMap[] m_attrMap = new AttrMap[] {
        new AttrMap("offline_dao","offline_dao_inc",1),
        new AttrMap("world_cd","world_visit_cd_add",-1000),
        new AttrMap("meridian_recover","meridian_recove_time_add",-1000),
        new AttrMap("boss_exp","level_boss_exp_inc",-1),
        new AttrMap("free_xunfang","free_xunfang_count_add",1),
        new AttrMap("shop_rate","shop_cost_inc",-1),
        new AttrMap("xunfang_rate","xunfang_cost_inc",-1),
    };

    /// <summary>
    /// Filled once in the constructor with one VipInfo per VipConfig row; AllInfo hands out a copy
    /// as an array.
    /// </summary>
    private List<VipInfo> m_allInfo = new List<VipInfo>();

    /// <summary>
    /// Account-wide archive holding the VIP level, experience, card day count and year flag.
    /// </summary>
    ArchiveSingletonConfig m_config;
    VipMoonRightConfig m_moonConfig;
    /// <summary>
    /// Config row for the current Level; its "gold" value is the experience needed to leave that
    /// level.
    /// </summary>
    VipConfig m_curConfig;
    /// <summary>
    /// Per-save archive where the daily claim timestamps are written.
    /// </summary>
    ArchiveConfig m_gameConfig;
    bool m_inited = false;

    public static VipCore Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VipCore();
            }
            return _instance;
        }
    }

    public const string MoonChargeItemID = "item2";
    public const string YearChargeItemID = "item7";

    /// <summary>
    /// 构造函数
    /// </summary>
    private VipCore()
    {
        // Reads every VIP config row; the long ID is narrowed to int for VipInfo.
        foreach (VipConfig c in Configs<VipConfigs, VipConfig>.Instance.GetAll())
        {
            VipInfo info = new VipInfo();
            info.ID = (int)c.ID;
            info.Desc = c.Get<string>("desc");
            m_allInfo.Add(info);
        }

        // Registers the two message names that Init and AddExp send.
        MessageCenter.Instance.RegisterMessage("VIP_OnLevel");
        MessageCenter.Instance.RegisterMessage("VIP_OnLoad");
    }

    /// <summary>
    /// 清除数据
    /// </summary>
    public void Clear()
    {
        // A level-0 player has no bonuses to remove, so nothing is reset and the charge listener
        // stays as it is.
        if (Level == 0)
        {
            return;
        }
        // Must run before Level is zeroed, since m_updateVipFunction returns early at level 0.
        m_updateVipFunction(true);
        Level = 0;
        Exp = 0;
        MoonTS = 0;
        MoonGoldTS = 0;
        MoonImmTS = 0;
        MoonGift1TS = 0;
        MoonGift2TS = 0;

        // Undoes the AddListener made in Init.
        MessageCenter.Instance.RemoveListener("Charge_OnSuccess", m_chargeMsg);
    }

    /// <summary>
    /// 加载配置
    /// </summary>
    public bool Init(ArchiveSingletonConfig cfg, ArchiveConfig gameCfg)
    {
        Debug.Log("开始加载vip信息....");
        // Returns false before any state changes, so an earlier session stays loaded.
        if (cfg == null || gameCfg == null)
        {
            Debug.Log("vip init cfg == null || gameCfg == null");
            return false;
        }
        m_inited = true;
        m_config = cfg;
        m_gameConfig = gameCfg;
        // Clear still sees the previous session's Level and m_curConfig, so it removes that
        // session's bonuses before the new values are read.
        Clear();
        Level = (int)cfg.VIP;
        Exp = (int)cfg.VIPEXP;

        //月卡时间
        MoonTS = cfg.MoonTS;
        MoonGoldTS = m_gameConfig.MoonGoldTS;
        MoonImmTS = m_gameConfig.MoonImmTS;
        MoonGift1TS = m_gameConfig.MoonGift1TS;
        MoonGift2TS = m_gameConfig.MoonGift2TS;
        MoonGiftYearTS = m_gameConfig.MoonGiftYearTS;
        m_moonConfig = LuaConfig<VipMoonRightConfig>.Instance;

        ////添加效果
        m_updateVipFunction(true);
        // MaxExp comes from the restored level's row; if that row is missing, MaxExp keeps its
        // earlier value.
        m_curConfig = Configs<VipConfigs, VipConfig>.Instance.Get((long)Level);
        if (m_curConfig != null)
        {
            MaxExp = m_curConfig.Get<int>("gold");
        }

        // The top level is taken as the last index, so levels are expected to run 0 to Count-1.
        IsMaxLevel = Level == Configs<VipConfigs, VipConfig>.Instance.Count - 1;

        // Past charge records are replayed when the flag is unset or the level is below 1. For
        // example, records of 30 and 68 gold give AddExp(98).
        bool bNewPlayer = cfg.Get<bool>("vip_loaded_charge_recode");
        if (!bNewPlayer || Level < 1)
        {
            bNewPlayer = true;
            cfg.Set<bool>("vip_loaded_charge_recode", true);

            ChargeRecodeConfig[] recodes = cfg.GetChargeRecode();
            Debug.Log("等级为0，检测历史充值数据,记录数" + (recodes == null ? "0" : recodes.Length.ToString()));
            if (recodes != null && recodes.Length > 0)
            {
                int gold = 0;
                for (int i = 0; i < recodes.Length; ++i)
                {
                    gold += recodes[i].Get<int>("gold");
                    // Only month-card records move MoonTS, and only to a later timestamp.
                    if (recodes[i].Get<string>("item_id") == MoonChargeItemID)
                    {
                        long ts = recodes[i].Get<long>("ts");
                        if (ts > MoonTS)
                        {
                            MoonTS = ts;
                            m_config.Set<long>("vip_moon_ts", MoonTS);
                        }
                    }
                }
                // AddExp writes vip_lv and vip_exp into the archive before it is saved.
                AddExp(gold);
                Archive.SaveArchiveSingleton(0);
            }
        }
        else
        {
            //加载vip属性效果
            m_updateVipFunction();
        }


        ////判断要不要开启月卡
        if (MoonTS > 0 && cfg.MoonDays < m_moonConfig.KeepDay)
        {
            // Days used are counted from MoonTS up to Tomorrow. With KeepDay 30 and MoonTS three
            // days before today, that is 4 days, so 26 are left and MoonDays is raised back to 30.
            int leftDay = m_moonConfig.KeepDay - (int)((DateTimeManager.Tomorrow - MoonTS) / DateTimeManager.OneDay);
            if (leftDay > 0)
            {
                cfg.MoonDays = m_moonConfig.KeepDay;
            }
        }
        // The first load at level 4 or above sets the year flag, guarantees at least 180 card
        // days, and restarts the card from today.
        if (!cfg.BYearVIP && Level >= 4)
        {
            cfg.BYearVIP = true;
            if (cfg.MoonDays < 6 * 30)
            {
                cfg.MoonDays = 6 * 30;
            }
            MoonTS = DateTimeManager.Today;
            m_config.Set<long>("vip_moon_ts", MoonTS);
        }

        MessageCenter.Instance.AddListener("Charge_OnSuccess", m_chargeMsg);
        // Sent after all loading, so listeners read the final level and card state.
        MessageCenter.Instance.SendMessage(this, "VIP_OnLoad");

        //自动技能不可用时使用月卡功能
        MessageCenter.Instance.AddListener("PlayerSkill_Idle", m_skillMessage);

        // MoonLeftDay reads m_config, which is set earlier in Init.
        Debug.Log(string.Format("VIP加载完成！等级{0}月卡{1}", Level, MoonLeftDay));

        return true;
    }

    #region 更改vip等级触发功能
    /// <summary>
    /// Writes each mapped attribute from the current row; with bclear the values are negated. A
    /// shop_rate of 10 writes -10 to shop_cost_inc, and clearing writes 10.
    /// </summary>
    void m_updateVipFunction(bool bclear = false)
    {
        if (Level == 0)
        {
            return;
        }
        if (m_curConfig == null)
        {
            return;
        }
        var attrSet = Player.Current.AttributeSet;
        for (int i = 0; i < m_attrMap.Length; ++i)
        {
            var info = m_attrMap[i];
            double attrVal = m_curConfig.Get<double>(info.vipKey) * info.factor * (bclear ? -1 : 1);
            attrSet.Set(info.attrKey, attrVal);
        }
    }
    #endregion

    /// <summary>
    /// Param[0] is the item id. An unknown item adds no experience, but the month or year id still
    /// starts the card.
    /// </summary>
    void m_chargeMsg(GameMessage msg)
    {
        if (msg == null || msg.Param == null || msg.Param.Length == 0)
        {
            return;
        }
        string item_id = msg.Param[0].ToString();

        var item = ChargeCore.Instance.GetItem(item_id);
        if (item != null)
        {
            int gold = item.Gold;
            AddExp(gold);
        }

        if (item_id == MoonChargeItemID)
        {
            StartMoon();
        }
        else if (item_id == YearChargeItemID)
        {
            StartMoon(true);
        }

        // Saves the account archive after both the experience and the card changes.
        Archive.SaveArchiveSingleton(0);
    }

    /// <summary>
    /// While the card is active and the all-skill cooldown effect exists, any skill that reports
    /// Idle is activated again at once.
    /// </summary>
    void m_skillMessage(GameMessage msg)
    {
        if (MoonLeftDay <= 0)
        {
            return;
        }
        if (!BuffCore.Instance.ExistEffect(EFFECTIDS.EFFECT_ATTR_SKILL_ALL_CD))
        {
            return;
        }
        PlayerSkillInfo sinfo = msg.Sender as PlayerSkillInfo;
        if (sinfo == null)
        {
            return;
        }
        if (sinfo.State == SkillState.Idle)
        {
            PlayerSkillCore.Instance.Active(sinfo.ID, null);
        }
    }

    #region 等级相关
    public int Level { get; private set; }
    public int Exp { get; private set; }
    public int MaxExp { get; private set; }
    public bool IsMaxLevel { get; private set; }

    public bool IsYearVip
    {
        get
        {
            return m_config.BYearVIP;
        }
    }

    public T RightValue<T>(string key)
    {
        return m_curConfig.Get<T>(key);
    }

    public VipInfo[] AllInfo
    {
        get { return m_allInfo.ToArray(); }
    }

    /// <summary>
    /// 增加经验
    /// </summary>
    /// <param name="e"></param>
    public void AddExp(int e)
    {
        // Zero or negative amounts are ignored, so experience never goes down here.
        if (e <= 0)
        {
            return;
        }
        Exp += e;

        // Example: at level 1 with MaxExp 100 and Exp 90, adding 250 gives 340. Level 2 needs 300,
        // so the loop goes on; level 3 needs 1000, so it stops at 3.
        if (Exp >= MaxExp)
        {
            m_updateVipFunction(true);
            while (true)
            {
                Level += 1;
                VipConfig nextCfg = Configs<VipConfigs, VipConfig>.Instance.Get((long)Level);
                // With no row for the next level, the loop steps back and stays at the top level,
                // and Exp may stay above MaxExp.
                if (nextCfg == null)
                {
                    Level--;
                    break;
                }
                m_curConfig = nextCfg;
                MaxExp = m_curConfig.Get<int>("gold");
                if (Exp < MaxExp)
                {
                    break;
                }
            }
            IsMaxLevel = Level == Configs<VipConfigs, VipConfig>.Instance.Count - 1;
            m_updateVipFunction();

            // Sent once per qualifying call, however many levels were gained, including at the top
            // level where the level does not change.
            MessageCenter.Instance.SendMessage(this, "VIP_OnLevel");
        }
        // Before Init, m_config is null, so level and experience change only in memory.
        if (m_config != null)
        {
            m_config.Set<int>("vip_lv", Level);
            m_config.Set<int>("vip_exp", Exp);
        }
    }

    /// <summary>
    /// 多少tap秒
    /// </summary>
    public int AutoPractieSpeed
    {
        get
        {
            // Before a config is loaded the base is 0, and only the attribute bonus counts.
            int speed = m_curConfig == null ? 0 : m_curConfig.Get<int>("auto_tap");
            var attr = Player.Current.AttributeSet;
            int attr_value = (int)attr.Get("auto_practice_rate_add");
            return speed + attr_value;
        }
    }

    /// <summary>
    /// MoonTS is the day the card started; the other timestamps record when each reward was last
    /// claimed.
    /// </summary>
    public long MoonTS { get; private set; }
    public long MoonGoldTS { get; private set; }
    public long MoonImmTS { get; private set; }
    public long MoonGift1TS { get; private set; }
    public long MoonGift2TS { get; private set; }
    public long MoonGiftYearTS { get; private set; }

    public int MoonGold { get { return m_moonConfig.Gold; } }
    public long MoonGifID1 { get { return m_moonConfig.Gift1; } }
    public long MoonGifID2 { get { return m_moonConfig.Gift2; } }
    public long MoonGifIDYear { get { return m_moonConfig.GiftYear; } }
    public int MoonImmortal { get { return m_moonConfig.Immortal; } }
    public int MoonImmVip { get { return m_moonConfig.ImmortalVip; } }
    public int MoonGift1Vip { get { return m_moonConfig.Gift1Vip; } }
    public int MoonGift2Vip { get { return m_moonConfig.Gift2Vip; } }

    /// <summary>
    /// Does nothing while a card is active. The success callback only opens the UI; experience and
    /// card days are handled by m_chargeMsg.
    /// </summary>
    public void BuyMoon()
    {
        if (MoonLeftDay > 0)
        {
            return;
        }
        ChargeCore.Instance.Charge(MoonChargeItemID, (bool sucess, ChargeItem item) =>
        {
            if (sucess)
            {
                WindowsRoot.Open<UIChargeSuccess>(item);
            }
        });
    }

    /// <summary>
    /// A year card lasts six times KeepDay and sets the year flag.
    /// </summary>
    void StartMoon(bool bYear = false)
    {
        int keepDay = m_moonConfig.KeepDay;
        if (bYear)
        {
            keepDay *= 6;
            m_config.BYearVIP = true;
        }
        // An active card is extended without moving MoonTS. With 5 days left of 30, MoonDays
        // becomes 60.
        if (MoonLeftDay > 0)
        {
            m_config.MoonDays += keepDay;
            return;
        }

        MoonTS = DateTimeManager.Today;
        if (m_config != null)
        {
            m_config.Set<long>("vip_moon_ts", MoonTS);
            m_config.MoonDays = keepDay;
        }
    }

    /// <summary>
    /// A claim stores Now, so the check passes again only after Today reaches or passes that stored
    /// time.
    /// </summary>
    public bool CanGetMoonGold
    {
        get
        {
            if (MoonLeftDay <= 0)
            {
                return false;
            }
            if (DateTimeManager.Today < MoonGoldTS)
            {
                return false;
            }
            return true;
        }
    }
    public bool CanGetMoonImmortal
    {
        get
        {
            if (MoonLeftDay <= 0)
            {
                return false;
            }
            if (DateTimeManager.Today < MoonImmTS)
            {
                return false;
            }
            // The immortal reward and both gifts also need a minimum VIP level from the month
            // config.
            if (Level < MoonImmVip)
            {
                return false;
            }
            return true;
        }
    }
    public bool CanGetMoonGift1
    {
        get
        {
            if (MoonLeftDay <= 0)
            {
                return false;
            }
            if (DateTimeManager.Today < MoonGift1TS)
            {
                return false;
            }
            if (Level < MoonGift1Vip)
            {
                return false;
            }
            return true;
        }
    }
    public bool CanGetMoonGift2
    {
        get
        {
            if (MoonLeftDay <= 0)
            {
                return false;
            }
            if (DateTimeManager.Today < MoonGift2TS)
            {
                return false;
            }
            if (Level < MoonGift2Vip)
            {
                return false;
            }
            return true;
        }
    }

    //真年看
    public bool CanGetMoonGiftYear
    {
        get
        {
            if (MoonLeftDay <= 0)
            {
                return false;
            }
            if (DateTimeManager.Today < MoonGiftYearTS)
            {
                return false;
            }
            // The year gift needs the year flag rather than a VIP level.
            if (!IsYearVip)
            {
                return false;
            }
            return true;
        }
    }

    public int MoonKeepDay
    {
        get { return m_moonConfig.KeepDay; }
    }

    public int MoonLeftDay
    {
        get
        {
            // Whole days from MoonTS to Tomorrow, so the start day counts as used: with MoonTS
            // today and MoonDays 30, it returns 29. Once the card expires, the value goes
            // negative.
            int leftDay = (int)((DateTimeManager.Tomorrow - MoonTS) / DateTimeManager.OneDay);
            return m_config.MoonDays - leftDay;
        }
    }

    /// <summary>
    /// The callback is optional. The gold is added before the timestamp is stored, and the same
    /// order holds in every Get method below.
    /// </summary>
    public void GetMoonGold(System.Action<bool> callback)
    {
        if (CanGetMoonGold)
        {
            Player.Current.AddGold(MoonGold, this, "VipMoon");
            MoonGoldTS = DateTimeManager.Now;
            m_gameConfig.Set<long>("vip_moon_gold_ts", MoonGoldTS);
            if (callback != null)
            {
                callback(true);
            }
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
    public void GetMoonImmort(System.Action<bool> callback)
    {
        if (CanGetMoonImmortal)
        {
            Player.Current.AddImmortalPoint(MoonImmortal, this, "VipMoon");
            MoonImmTS = DateTimeManager.Now;
            m_gameConfig.Set<long>("vip_moon_imm_ts", MoonImmTS);
            if (callback != null)
            {
                callback(true);
            }
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
    public void GetMoonGift1(System.Action<bool> callback)
    {
        if (CanGetMoonGift1)
        {
            // Adds one item of the configured gift ID to the warehouse. Gift 2 and the year gift
            // work the same way.
            Player.Current.Warehouse.Add(MoonGifID1, 1);
            MoonGift1TS = DateTimeManager.Now;
            m_gameConfig.Set<long>("vip_moon_gift1_ts", MoonGift1TS);
            if (callback != null)
            {
                callback(true);
            }
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
    public void GetMoonGift2(System.Action<bool> callback)
    {
        if (CanGetMoonGift2)
        {
            Player.Current.Warehouse.Add(MoonGifID2, 1);
            MoonGift2TS = DateTimeManager.Now;
            m_gameConfig.Set<long>("vip_moon_gift2_ts", MoonGift2TS);
            if (callback != null)
            {
                callback(true);
            }
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
    public void GetMoonGiftYear(System.Action<bool> callback)
    {
        if (CanGetMoonGiftYear)
        {
            Player.Current.Warehouse.Add(MoonGifIDYear, 1);
            MoonGiftYearTS = DateTimeManager.Now;
            m_gameConfig.Set<long>("vip_moon_gift_year_ts", MoonGiftYearTS);
            if (callback != null)
            {
                callback(true);
            }
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
    #endregion
}
