return {
	-- buffs; type is the BuffType number (Other=0); effect_time in ms
	[1]={id=1; type=0; name="buff_name_1"; desc="buff_desc_1"; icon="Icon/Buff/1"; effect_id="EFFECT_ATTR_EXP"; effect_value="1"; effect_time=1800000; same_effect_add=false},
	[2]={id=2; type=0; name="buff_name_2"; desc="buff_desc_2"; icon="Icon/Buff/2"; effect_id="EFFECT_ATTR_DAO_REWARD_INC"; effect_value="0.5"; effect_time=1800000; same_effect_add=false},
	[3]={id=3; type=0; name="buff_name_3"; desc="buff_desc_3"; icon="Icon/Buff/3"; effect_id="EFFECT_ATTR_SKILL_ALL_CD"; effect_value="1"; effect_time=3600000; same_effect_add=false},
}
