/*
 * Sets up the player's named stat attributes and the formulas that derive combined values from
 * them, and saves and loads that group through the IArchive methods. PlayerModeAgent reads one
 * PlayerIconConfig row and collects up to two effect agents from it. If the row is already
 * unlocked, it applies those effects at once. Otherwise it unlocks immediately when the row's
 * condition already verifies, or else registers Unlock as that condition's listener. Unlock writes
 * the lock flag back to the row, applies the effects and raises OnUnlock, in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PlayerAttribute : AttributeGroup, IArchive {

	/// <summary>
	/// The config version this object last loaded or handed out. getSaveData compares it with
	/// m_config.Version, so it returns data only when the version has moved past it, unless
	/// noVersion is set.
	/// </summary>
	private int m_saveVersion;

	/// <summary>
	/// Every attribute and formula is registered here. loadSaveString repeats the same registration
	/// after clearing the group.
	/// </summary>
	public PlayerAttribute () {
		m_defineAttribute ();
	}

    void m_defineAttribute() {
        Define("base_power_add");
        Define("base_power_inc");

        Define("pre_base_power_add", 0, 2);
        Define("pre_base_power_inc", 0, 2);
        Define("pre_all_power_add", 0, 2);
        Define("pre_all_power_inc", 0, 2);

        Define("pre_body_exp_inc", 0, 2);
        Define("body_exp_inc", 0);

        Define("life_add", 0, 2);
        Define("max_life_add");

        Define("luck_day_lianjin_rate", 0, 0.5, 0, 2);

        Define("phase_1", 0, 2);
        Define("phase_2", 0, 2);
        Define("phase_3", 0, 2);
        Define("phase_4", 0, 2);
        Define("phase_5", 0, 2);

        Define("pre_td_fd_phase_all", 2);
        Define("pre_td_fd_phase_1", 2);
        Define("pre_td_fd_phase_2", 2);
        Define("pre_td_fd_phase_3", 2);
        Define("pre_td_fd_phase_4", 2);
        Define("pre_td_fd_phase_5", 2);

        Define("fight_attr_hp_inc");
        Define("fight_attr_hp_add");
        Define("fight_attr_at_inc");
        Define("fight_attr_at_add");
        Define("fight_attr_df_inc");
        Define("fight_attr_df_add");

		// Multiplier equal to 1 plus both experience increases. For example, pre_body_exp_inc 0.2
		// and body_exp_inc 0.3 give 1.5.
		Formula("body_exp_rate", (attrs) =>
			{
				XNumber pre = 0;
				XNumber cur = 0;
				attrs.TryGetValue("pre_body_exp_inc", out pre);
				attrs.TryGetValue("body_exp_inc", out cur);

				XNumber val = 1 + pre + cur;

				return val;
			}, new string[] { "pre_body_exp_inc", "body_exp_inc" }, 1);

		// Flat amount scaled by one plus the increase. For example, add 100 and inc 0.5 give 150.
		// The attack and defence formulas below follow the same shape.
		Formula("fight_attr_hp", (attrs) =>
			{
				XNumber value = 0;
				XNumber inc = 0;

				attrs.TryGetValue("fight_attr_hp_add", out value);
				attrs.TryGetValue("fight_attr_hp_inc", out inc);

				XNumber val = value * (1 + inc);

				return val;
			}, new string[] { "fight_attr_hp_inc", "fight_attr_hp_add" }, 1);

		Formula("fight_attr_at", (attrs) =>
			{
				XNumber value = 0;
				XNumber inc = 0;

				attrs.TryGetValue("fight_attr_at_add", out value);
				attrs.TryGetValue("fight_attr_at_inc", out inc);

				XNumber val = value * (1 + inc);

				return val;
			}, new string[] { "fight_attr_at_inc", "fight_attr_at_add" }, 1);
		Formula("fight_attr_df", (attrs) =>
			{
				XNumber value = 0;
				XNumber inc = 0;

				attrs.TryGetValue("fight_attr_df_add", out value);
				attrs.TryGetValue("fight_attr_df_inc", out inc);

				XNumber val = value * (1 + inc);

				return val;
			}, new string[] { "fight_attr_df_inc", "fight_attr_df_add" }, 1);
		
        Define("all_power_add");
        Define("all_power_inc");

        Define("practice_power_add");
        Define("practice_power_inc");

        Define("meridian_power_add");
        Define("meridian_power_inc");

        Define("all_boss_power");

        Define("crit_chance_add");
        Define("crit_value_inc");

        Define("skill_speed_inc");
        Define("dao_reward_inc");
        Define("dao_treasure_inc");

        Define("tap_power_from_meridian");

        Define("level_boss_dao_inc");
        Define("level_dao_inc");
        Define("level_process_add");
        Define("level_boss_exp_inc");
        Define("level_exp_inc");
        Define("level_boss_time_add");
        Define("level_thunder_delay");
        Define("level_thunder_defand");

        Define("skill_all_cd_add");
        Define("skill_10001_cd_add");
        Define("skill_10002_cd_add");
        Define("skill_10003_cd_add");
        Define("skill_10004_cd_add");
        Define("skill_10005_cd_add");
        Define("skill_10006_cd_add");
        
        Define("skill_10001_value_inc");
        Define("skill_10001_time_add");
        Define("skill_10002_time_add");
        Define("skill_10003_time_add");
        Define("skill_10004_time_add");
        Define("skill_10005_time_add");
        Define("skill_10006_time_add");

        Define("all_dao_cost_inc");
        Define("skill_dao_cost_inc");
        Define("meridian_dao_cost_inc");

        Define("meridian_recove_time_inc");
        Define("meridian_recove_time_add");

        Define("samsara_immortal_inc");
        
        // Returns 0 when base_power_add is absent. Otherwise it computes (2 + add + pre add) * (1
        // + inc + pre inc). For example, add 3, pre add 1, inc 0.5 and pre inc 0 give 6 * 1.5 = 9.
        Formula("base_power", (attrs) => {
            XNumber baseAdd = 0;
            XNumber baseInc = 0;
            XNumber baseAddPre = 0;
            XNumber baseIncPre = 0;
            XNumber basePow = 2;
            
            if(!attrs.TryGetValue("base_power_add", out baseAdd))
                return 0;
            
            attrs.TryGetValue("base_power_inc", out baseInc);
            attrs.TryGetValue("pre_base_power_add", out baseAddPre);
            attrs.TryGetValue("pre_base_power_inc", out baseIncPre);
            
            XNumber val = (basePow + baseAdd + baseAddPre) * (1 + baseInc + baseIncPre);
            
            return val;
        }, new string[] { "base_power_add", "base_power_inc", "pre_base_power_add", "pre_base_power_inc" }, 2);
        
        // Multiplier starting at 1, plus the meridian, shared all-power and pre all-power
        // increases. For example, 0.2, 0.1 and 0 give 1.3.
        Formula("total_meridian_power_inc", (attrs) => {
            
            XNumber all_power_inc = 0;
            XNumber meridian_power_inc = 0;
            XNumber pre_all_power_inc = 0;
            
            attrs.TryGetValue("meridian_power_inc", out meridian_power_inc);
            attrs.TryGetValue("all_power_inc", out all_power_inc);
            attrs.TryGetValue("pre_all_power_inc", out pre_all_power_inc);
            
            XNumber val = 1 + all_power_inc + meridian_power_inc + pre_all_power_inc;
            
            return val;
            
        }, new string[] { "meridian_power_inc", "all_power_inc", "pre_all_power_inc" }, 1);
        
        // Plain sum of the three flat meridian bonuses, with no base of 1, unlike the increase
        // formula above.
        Formula("total_meridian_power_add", (attrs) => {
            XNumber all_power_add = 0;
            XNumber meridian_power_add = 0;
            XNumber pre_all_power_add = 0;
            
            attrs.TryGetValue("meridian_power_add", out meridian_power_add);
            attrs.TryGetValue("all_power_add", out all_power_add);
            attrs.TryGetValue("pre_all_power_add", out pre_all_power_add);
            
            XNumber val = meridian_power_add + all_power_add + pre_all_power_add;
            
            return val;
        }, new string[] { "meridian_power_add", "all_power_add", "pre_all_power_add" });
        
        // Uses the same all_power_inc and pre_all_power_inc as the meridian multiplier. A change
        // to either therefore moves both totals.
        Formula("total_practice_power_inc", (attrs) => {
            
            XNumber all_practice_power_inc = 0;
            XNumber practice_power_inc = 0;
            XNumber pre_all_power_inc = 0;
            
            attrs.TryGetValue("practice_power_inc", out practice_power_inc);
            attrs.TryGetValue("all_power_inc", out all_practice_power_inc);
            attrs.TryGetValue("pre_all_power_inc", out pre_all_power_inc);
            
            XNumber val = 1 + all_practice_power_inc + practice_power_inc + pre_all_power_inc;
            
            return val;
            
        }, new string[] { "all_power_inc", "practice_power_inc", "pre_all_power_inc" }, 1);
        
        // Sum of the flat practice bonus and the shared all-power and pre all-power flat bonuses.
        Formula("total_practice_power_add", (attrs) => {
            XNumber all_practice_power_add = 0;
            XNumber practice_power_add = 0;
            XNumber pre_all_power_add = 0;
            
            attrs.TryGetValue("practice_power_add", out practice_power_add);
            attrs.TryGetValue("all_power_add", out all_practice_power_add);
            attrs.TryGetValue("pre_all_power_add", out pre_all_power_add);
            
            XNumber val = practice_power_add + all_practice_power_add + pre_all_power_add;
            
            return val;
        }, new string[] { "all_power_add", "practice_power_add", "pre_all_power_add" });

        // Reads base_power, total_practice_power_add and total_practice_power_inc, all formulas
        // registered above. It returns 0 when base_power is absent. Otherwise it computes base *
        // inc + add, so the flat bonus is not multiplied. For example, base 9, inc 1.5 and add 4
        // give 17.5.
        Formula("practice_power", (attrs) => {
            XNumber total_practice_power_add = 0;
            XNumber total_practice_power_inc = 0;
            XNumber base_power = 0;
            
            if(!attrs.TryGetValue("base_power", out base_power))
                return 0;
            
            attrs.TryGetValue("total_practice_power_add", out total_practice_power_add);
            attrs.TryGetValue("total_practice_power_inc", out total_practice_power_inc);
            
            XNumber val = base_power * total_practice_power_inc + total_practice_power_add;
            
            return val;
            
        }, new string[] { "base_power", "total_practice_power_add", "total_practice_power_inc" }, 2);
        
        // The base chance comes from Player.Current.GameConst each time this runs, so
        // Player.Current must be set by then. Without crit_chance_add, the base alone is returned.
        Formula("crit_chance", (attrs) => {
            
            XNumber add_val = 0;
            var obj = Player.Current.GameConst;
            var crit_chance_base = obj.Get<float>("crit_chance_base");
            
            if (!attrs.TryGetValue("crit_chance_add", out add_val))
                return crit_chance_base;
            
            return (XNumber)crit_chance_base + add_val;
            
        }, new string[] { "crit_chance_add" }, 0, 1);
        
        // Same pattern as crit_chance. The constant crit_value_base has crit_value_inc added to
        // it, and is returned alone when that value is absent.
        Formula("crit_value", (attrs) => {
            
            XNumber add_inc = 0;
            var obj = Player.Current.GameConst;
            var crit_value_base = obj.Get<float>("crit_value_base");
            
            if (!attrs.TryGetValue("crit_value_inc", out add_inc))
                return crit_value_base;
            
            return (XNumber)crit_value_base + add_inc;
            
        }, new string[] { "crit_value_inc" }, 0);
        
        Define("offline_dao_inc");
        Define("auto_practice_rate_add");
        Define("world_visit_cd_add");
        Define("free_xunfang_count_add");
        Define("shop_cost_inc");
        Define("xunfang_cost_inc");
        Define("treasure_time");
    }

    #region IArchive implementation
	/// <summary>
	/// The archive works on this object directly as its attribute group.
	/// </summary>
	public AttributeGroup AttributeGroup {
            get {
                return this;
        }
	}

	public string getSaveFileName () {
		return "PlayerAttr";
	}

	public Config GetConfig() {
		return m_config;
	}

	public string getSaveString () {
		return ToString (2);
	}

	/// <summary>
	/// Clear removes the current contents, so the attributes and formulas are defined again before
	/// FromString parses the saved text into them.
	/// </summary>
	public bool loadSaveString (string data) {
		Clear ();
		m_defineAttribute ();
		return FromString (data);
	}

	/// <summary>
	/// After a successful load, the saved version matches the config. The next getSaveData then
	/// returns null until the config version rises.
	/// </summary>
	public bool loadSaveData(object data) {
		if (FromData (data)) {
			m_saveVersion = m_config.Version;
			return true;
		}
		return false;
	}

	/// <summary>
	/// For example, with m_saveVersion 3 and Version 4, the config is returned and m_saveVersion
	/// becomes 4. A second call then returns null unless noVersion is true.
	/// </summary>
	public object getSaveData(bool noVersion = false) {
		if (m_saveVersion < m_config.Version || noVersion) {
			m_saveVersion = m_config.Version;
			return m_config;
		}
		else {
			return null;
		}
    }
    #endregion IArchive implementation
}

/// <summary>
/// Unlock state, text, type, lock condition and effects that outside code reads. Only subclasses
/// can set them.
/// </summary>
public class PlayerModeInfo : RoleModeView
{
    public PlayerModeInfo(RoleModeConfig cfg) : base(cfg)
    {
    }

    public bool unLock { get; protected set; }
    public string word { get; protected set; }
    public int type { get; protected set; }
    public ConditionBase LockCondition { get; protected set; }
    public EffectInfo[] Effects { get; protected set; }
}

class PlayerModeAgent : PlayerModeInfo
{
    /// <summary>
    /// When null, Refresh leaves every property at its default and Unlock skips the write-back.
    /// </summary>
    PlayerIconConfig m_cfg = null;
    /// <summary>
    /// Filled once by Refresh and applied by m_addEffects whenever the mode becomes unlocked.
    /// </summary>
    private List<EffectAgent> effects = new List<EffectAgent>();
    /// <summary>
    /// Raised only by Unlock. An unlock that happens inside the constructor, because the condition
    /// already verifies, fires before any handler can be attached.
    /// </summary>
    public Action<PlayerModeInfo> OnUnlock;

    public PlayerModeAgent(PlayerIconConfig cfg, RoleModeConfig mode) : base(mode)
    {
        m_cfg = cfg;
        Refresh();
    }

    void Refresh()
    {
        if (m_cfg == null)
        {
            return;
        }

        word = m_cfg.Get<string>("word");

        // Only the value 1 counts as unlocked. Any other value leaves the mode locked.
        int lockState = m_cfg.Get<int>("lock");
        type = m_cfg.Get<int>("type");
        unLock = lockState == 1;

        string efName = string.Empty;
        string efParam = string.Empty;

        // A slot is kept only when EffectManager returns an agent for its name. The agent is then
        // given the matching eff1_value or eff2_value string as its parameter.
        efName = m_cfg.Get<string>("effect1");
        var eff = EffectManager.GetAgent(efName);
        if (eff != null)
        {
            efParam = m_cfg.Get<string>("eff1_value");
            eff.SetParam(efParam);
            effects.Add(eff);
        }

        efName = m_cfg.Get<string>("effect2");
        eff = EffectManager.GetAgent(efName);
        if (eff != null)
        {
            efParam = m_cfg.Get<string>("eff2_value");
            eff.SetParam(efParam);
            effects.Add(eff);
        }

        // With no agents found, Effects keeps its default value.
        if (effects.Count > 0)
        {
            Effects = effects.ToArray();
        }

        // A locked row builds its condition by name. If the factory returns null, the mode stays
        // locked, with no condition and no listener.
        if (!unLock)
        {
            string condName = m_cfg.Get<string>("condition");
            string condParam = m_cfg.Get<string>("condition_param");

            ConditionBase cond = ConditionFactory.Create(condName);
            if (cond != null)
            {
                // Already satisfied, so it unlocks right away. Otherwise the condition is kept as
                // LockCondition and calls Unlock when it fires.
                if (cond.Verify(condParam))
                {
                    Unlock();
                }
                else
                {
                    LockCondition = cond;
                    cond.Listen(Unlock);
                }
            }
        }
        else
        {
            // Rows saved as unlocked get their effects applied straight away, because Unlock would
            // return early for them.
            m_addEffects();
        }
    }

    /// <summary>
    /// Calls Do on each collected agent, skipping null entries.
    /// </summary>
    private void m_addEffects()
    {
        if (effects.Count == 0)
        {
            return;
        }

        for (int i = 0; i < effects.Count; ++i)
        {
            var eff = effects[i];
            if (eff != null)
            {
                eff.Do();
            }
        }
    }

    /// <summary>
    /// The early return means the effects are applied and OnUnlock is raised at most once per
    /// agent, even if a condition calls this again. Writing lock = 1 to the row makes a later read
    /// of that row start out unlocked.
    /// </summary>
    public void Unlock()
    {
        if (unLock)
        {
            return;
        }

        if (m_cfg != null)
        {
            m_cfg.Set("lock", 1);
        }

        unLock = true;

        m_addEffects();

        if (OnUnlock != null)
        {
            OnUnlock(this);
        }
    }
}

/// <summary>
/// Declares no members.
/// </summary>
public class BodyCore {
}
