/*
 * Turns an effect value into display text, using a localized name and a description template with
 * a {value} placeholder read from the effect config. Values print either as numbers through
 * ShowNumber or as percentages with up to two decimals, and ValueDesc puts a plus before positive
 * values. The static GetEffectDesc overloads pick the description class by effect id:
 * battle-attribute changes go to BattleAttributeDesc, two ids get subclasses that render the value
 * as a time, and unknown or missing entries fall back to one shared empty instance.
 */
using UnityEngine;

    /// <summary>
    /// 描述effect显示时相关的内容
    /// </summary>
    public class EffectDesc {

        protected EffectDesc() {
            
        }
        public EffectDesc(string name, string desc, bool ispercent=false) {
            m_name = name;
            m_desc = desc;
            IsPercent = ispercent;
        }

        public EffectDesc(EffectConfig cfg) {
            if (cfg == null) {
                m_name = string.Empty;
                m_desc = string.Empty;
                IsPercent = false;
                return;
            }

            m_name = cfg.Get<string>("name");
            m_desc = cfg.Get<string>("desc");
            int isPercent = cfg.Get<int>("is_percent");
            if(isPercent > 0) {
                this.IsPercent = true;
            } else {
                this.IsPercent = false;
            }
        }

        /// <summary>
        /// A null text uses the config's own template with a plus on positive values; an empty text
        /// gives the bare value with no plus; any other text has {value} replaced by the value with
        /// no plus.
        /// </summary>
        public string Desc(string text, XNumber value) {
            if(text == null) {
                return ValueDesc(value);
            }
            string val = ValueString(value);
            if(string.IsNullOrEmpty(text)) {
                return val;
            }
            string desc = text.Replace("{value}", val);
            return desc;
        }

        public string Desc(XNumber value) {
            return Desc(null, value);
        }
        
        protected string m_desc;
        protected string m_name;
        /// <summary>
        /// 无护盾（无视护盾）--名称
        /// </summary>
        public string Name {
            get {
                return m_name;
            }
        }

        public bool IsPercent {
            get;
            protected set;
        }

        /// <summary>
        /// Desc and ValueDesc both end up here, so an override changes how every one of them
        /// renders the number; showFlag only adds a plus sign, and only for values above zero.
        /// </summary>
        public virtual string ValueString(XNumber value, bool showFlag) {
            string valDesc;
            if (IsPercent) {
                valDesc = PercentValueString(value);
            } else {
                valDesc = ShowNumber.ToString(value, true);
            }

            if (showFlag && value > 0) {
                valDesc = string.Format("+{0}", valDesc);
            }
            return valDesc;
        }

        public string ValueString(XNumber value) {
            return ValueString(value, false);
        }

        /// <summary>
        /// Scales by 100 and splits the result into whole and fractional parts, keeping two
        /// truncated decimals only when they are not zero: 0.125 gives 12.5, split into 12 and 50
        /// and printed as 12.50%, while 0.5 gives 50%.
        /// </summary>
        private string PercentValueString(XNumber value) {
            float num = (float)value * 100;
            long num2 = (long)num;
            int num3 = (int)Mathf.Abs((num - num2) * 100);
            if (num3 != 0) {
                return string.Format("{0}.{1}%", num2, num3.ToString("D2"));
            }
            return string.Format("{0}%", num2);
        }
        /// <summary>
        /// 无护盾（无视护盾）--值
        /// xx0% xx.05%
        /// </summary>
        public string ValueDesc(XNumber value) {
            // This always uses the config template and passes showFlag as true; the shared empty
            // instance has an empty template, so it returns an empty string.
            return m_desc.Replace("{value}", ValueString(value, true));
        }
        /// <summary>
        /// Shared fallback for every lookup that finds nothing; either overload creates it on first
        /// use, and it is never replaced.
        /// </summary>
        static EffectDesc m_default;

        public static EffectDesc GetEffectDesc(EFFECTIDS effectid) {
            if (m_default == null) {
                m_default = new EffectDesc(null);
            }
            if (effectid == EFFECTIDS.NON) {
                return m_default;
            }
            EffectConfig cfg = Configs<EffectConfigs, EffectConfig>.Instance.Get(effectid);
            if (cfg == null) {
                return m_default;
            }
            if (effectid == EFFECTIDS.EFFECT_ATTR_TREASURE_TIME) {
                return new EFFECT_ATTR_TREASURE_TIME_DESC(cfg);
            }
            return new EffectDesc(cfg);
        }

        public static EffectDesc GetEffectDesc(EffectInfo effect) {
            if (m_default == null) {
                m_default = new EffectDesc(null);
            }
            if (effect == null) {
                return m_default;
            }
            EFFECTIDS id = effect.ID;
            if (id == EFFECTIDS.NON) {
                return m_default;
            }
            // Battle-attribute changes carry the attribute name as their first inner parameter; it
            // is parsed into BattleAttributeIDS with non as the fallback, which
            // BattleAttributeDesc in turn maps to its own empty default.
            if (id == EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR) {
                object[] innerpars = effect.InnerParams;
                if(innerpars== null || innerpars[0] == null) {
                    return m_default;
                }
                var e = Utils.StrToEnum<BattleAttributeIDS>(innerpars[0].ToString(), BattleAttributeIDS.non, true);
                return BattleAttributeDesc.GetEffectDesc(e);
            }
            EffectConfig cfg = Configs<EffectConfigs, EffectConfig>.Instance.Get(id);
            if (cfg == null) {
                return m_default;
            }
            if (id == EFFECTIDS.EFFECT_ATTR_TREASURE_TIME) {
                return new EFFECT_ATTR_TREASURE_TIME_DESC(cfg);
            }
            // Only this overload maps EFFECT_ATTR_MAXLIFE_ADD to its subclass; the id-only
            // overload returns a plain EffectDesc for it.
            if (id == EFFECTIDS.EFFECT_ATTR_MAXLIFE_ADD) {
                return new EFFECT_ATTR_MAXLIFE_ADD_DESC(cfg);
            }
            return new EffectDesc(cfg);
        }
    }

    /// <summary>
    /// 加宝图的速度效果
    /// </summary>
    public class EFFECT_ATTR_TREASURE_TIME_DESC : EffectDesc {
        public EFFECT_ATTR_TREASURE_TIME_DESC(EffectConfig cfg) : base(cfg) {

        }
        /// <summary>
        /// The value is cast to a whole number, multiplied by 1000 and subtracted from
        /// TimerTreasure's LongestGetTime, so 30 shows LongestGetTime minus 30000; showFlag is
        /// ignored, so no plus is ever added.
        /// </summary>
        public override string ValueString(XNumber value, bool showFlag) {
            long val = (long)value;
            val = TimerTreasure.Instance.LongestGetTime - val * 1000;
            string str = Utils.DataTime(val);
            return str;
        }
    }

    public class EFFECT_ATTR_MAXLIFE_ADD_DESC : EffectDesc {
        public EFFECT_ATTR_MAXLIFE_ADD_DESC(EffectConfig cfg) : base(cfg) {

        }
        /// <summary>
        /// The value is multiplied by WorldClock.OneHour, so 3 becomes three times OneHour before
        /// WorldTimeString formats it; showFlag is ignored here too.
        /// </summary>
        public override string ValueString(XNumber value, bool showFlag) {
            WorldTime d = (WorldTime)(((long)value) * WorldClock.OneHour);
            string time = WorldTimeString.String(d, true);
            return time;
        }
    }
