return {
	-- weapons; state 1 = owned from the start, 0 = locked until condition (a ConditionType name) is met with condition_param
	[1]={id=1; name="wp_name_1"; ani="Weapon/1"; max_level=100; level=1; grade_goods=200001; grade_cost=10; condition=""; condition_param=""; state=1; effect_id_1="EFFECT_ATTR_INC_BASE_POWER"; effect_value_1="1"},
	[2]={id=2; name="wp_name_2"; ani="Weapon/2"; max_level=100; level=1; grade_goods=200002; grade_cost=10; condition="PlayerLevel"; condition_param="10"; state=0; effect_id_1="EFFECT_ATTR_All_POWER"; effect_value_1="0.1"},
	[3]={id=3; name="wp_name_3"; ani="Weapon/3"; max_level=100; level=1; grade_goods=200003; grade_cost=10; condition="PlayerLevel"; condition_param="30"; state=0; effect_id_1="EFFECT_ATTR_EXP"; effect_value_1="0.1"; effect_id_2="EFFECT_ATTR_DAO_REWARD_INC"; effect_value_2="0.05"},
}
