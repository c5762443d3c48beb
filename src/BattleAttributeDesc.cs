/// <summary>
/// Effect description for a battle attribute, read from BattleAttributeConfig instead of
/// EffectConfig; an is_percent above zero turns on percent formatting, and a null config gives an
/// empty name and text. GetEffectDesc returns one lazily created shared empty instance for the non
/// id or a missing config, and otherwise a new instance on each call.
/// </summary>
public class BattleAttributeDesc : EffectDesc {

    static BattleAttributeDesc m_default;
    public BattleAttributeDesc(BattleAttributeConfig cfg) {
        if (cfg == null) {
            m_name = string.Empty;
            m_desc = string.Empty;
            IsPercent = false;
            return;
        }
        m_name = cfg.Get<string>("name");
        m_desc = cfg.Get<string>("desc");
        int isPercent = cfg.Get<int>("is_percent");
        if (isPercent > 0) {
            this.IsPercent = true;
        } else {
            this.IsPercent = false;
        }
    }
    public static BattleAttributeDesc GetEffectDesc(BattleAttributeIDS id) {
        if (m_default == null) {
            m_default = new BattleAttributeDesc(null);
        }
        if (id == BattleAttributeIDS.non) {
            return m_default;
        }
        BattleAttributeConfig cfg = Configs<BattleAttributeConfigs, BattleAttributeConfig>.Instance.Get(id);
        if (cfg == null) {
            return m_default;
        }
        return new BattleAttributeDesc(cfg);
    }
}
