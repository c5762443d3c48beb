return {
	-- portraits; mode = role_mode id; lock 1 = unlocked; condition is a ConditionType name
	[1]={id=1; image="Icon/Head/role_0"; type=1; mode=0; word="icon_word_1"; lock=1; condition=""; condition_param=""},
	[2]={id=2; image="Icon/Head/role_1"; type=1; mode=1; word="icon_word_2"; lock=1; condition=""; condition_param=""},
	[3]={id=3; image="Icon/Head/role_2"; type=2; mode=2; word="icon_word_3"; lock=0; condition="PlayerLevel"; condition_param="20"; effect1="EFFECT_ATTR_EXP"; eff1_value="0.05"},
}
