return {
	-- rows are keyed by the EFFECTIDS number of effect_id (EffectConfigs.getID)
	{effect_id="EFFECT_ATTR_All_POWER"; name="eff_name_effect_attr_all_power"; desc="eff_desc_effect_attr_all_power"; is_percent=1},
	{effect_id="EFFECT_ATTR_BODY_EXP_INC"; name="eff_name_effect_attr_body_exp_inc"; desc="eff_desc_effect_attr_body_exp_inc"; is_percent=1},
	{effect_id="EFFECT_ATTR_DAO_REWARD_INC"; name="eff_name_effect_attr_dao_reward_inc"; desc="eff_desc_effect_attr_dao_reward_inc"; is_percent=1},
	{effect_id="EFFECT_ATTR_EXP"; name="eff_name_effect_attr_exp"; desc="eff_desc_effect_attr_exp"; is_percent=1},
	{effect_id="EFFECT_ATTR_INC_BASE_POWER"; name="eff_name_effect_attr_inc_base_power"; desc="eff_desc_effect_attr_inc_base_power"; is_percent=0},
	{effect_id="EFFECT_ATTR_MAXLIFE_ADD"; name="eff_name_effect_attr_maxlife_add"; desc="eff_desc_effect_attr_maxlife_add"; is_percent=0},
	{effect_id="EFFECT_ATTR_MERIDIAN_POWER_ADD"; name="eff_name_effect_attr_meridian_power_add"; desc="eff_desc_effect_attr_meridian_power_add"; is_percent=0},
	{effect_id="EFFECT_ATTR_MERIDIAN_POWER_INC"; name="eff_name_effect_attr_meridian_power_inc"; desc="eff_desc_effect_attr_meridian_power_inc"; is_percent=1},
	{effect_id="EFFECT_ATTR_SKILL_ALL_CD"; name="eff_name_effect_attr_skill_all_cd"; desc="eff_desc_effect_attr_skill_all_cd"; is_percent=0},
	{effect_id="EFFECT_ATTR_TREASURE_TIME"; name="eff_name_effect_attr_treasure_time"; desc="eff_desc_effect_attr_treasure_time"; is_percent=0},
	{effect_id="EFFECT_CHANGE_BATTLE_ATTR"; name="eff_name_effect_change_battle_attr"; desc="eff_desc_effect_change_battle_attr"; is_percent=0},
	{effect_id="EFFECT_GOODS_DAHUANDAN"; name="eff_name_effect_goods_dahuandan"; desc="eff_desc_effect_goods_dahuandan"; is_percent=0},
	{effect_id="EFFECT_GOODS_DAODAN"; name="eff_name_effect_goods_daodan"; desc="eff_desc_effect_goods_daodan"; is_percent=0},
	{effect_id="EFFECT_GOODS_GIFT"; name="eff_name_effect_goods_gift"; desc="eff_desc_effect_goods_gift"; is_percent=0},
	{effect_id="EFFECT_GOODS_BUFF"; name="eff_name_effect_goods_buff"; desc="eff_desc_effect_goods_buff"; is_percent=0},
	{effect_id="EFFECT_GOODS_PHASE"; name="eff_name_effect_goods_phase"; desc="eff_desc_effect_goods_phase"; is_percent=0},
}
