/// <summary>
/// Battle attributes; configs name them and attribute_configs rows are keyed by the number.
/// None and non are both "no attribute".
/// </summary>
public enum BattleAttributeIDS
{
    None = 0,
    non = None,
    hp_max, mp_max, hp_body, hp_soul, at_body, at_soul, df_body, df_soul, act_speed, hit, doge, crit, crit_def, color,
    hp_add, mp_add, hp_body_add, hp_soul_add, at_body_add, at_soul_add, df_body_add, df_soul_add, act_speed_add,
    hit_add, doge_add, crit_add, crit_def_add, crit_value_add, damage_plus_add, damage_sub_add,
    hp_inc, at_body_inc, at_soul_inc, df_body_inc, df_soul_inc,
    phase1_add, phase2_add, phase3_add, phase4_add, phase5_add,
    race_damage_add1, race_damage_add2, race_damage_add3, race_damage_add4, race_damage_add5, race_damage_add6,
}
