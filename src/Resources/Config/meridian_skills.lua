return {
	[101]={id=101; name="mrd_skill_name_1"; desc="mrd_skill_desc_1"; icon="Icon/MeridianSkill/1"; effect="EFFECT_ATTR_MERIDIAN_POWER_INC"; effect_value=1; unlock_level=10; unlock_cost=100},
	[102]={id=102; name="mrd_skill_name_2"; desc="mrd_skill_desc_2"; icon="Icon/MeridianSkill/2"; effect="EFFECT_ATTR_All_POWER"; effect_value=0.1; unlock_level=50; unlock_cost=1000},
	[201]={id=201; name="mrd_skill_name_1"; desc="mrd_skill_desc_1"; icon="Icon/MeridianSkill/1"; effect="EFFECT_ATTR_MERIDIAN_POWER_INC"; effect_value=1; unlock_level=10; unlock_cost=1000},
	[202]={id=202; name="mrd_skill_name_2"; desc="mrd_skill_desc_2"; icon="Icon/MeridianSkill/2"; effect="EFFECT_ATTR_All_POWER"; effect_value=0.1; unlock_level=50; unlock_cost=10000},
	[301]={id=301; name="mrd_skill_name_1"; desc="mrd_skill_desc_1"; icon="Icon/MeridianSkill/1"; effect="EFFECT_ATTR_MERIDIAN_POWER_INC"; effect_value=1; unlock_level=10; unlock_cost=10000},
	[302]={id=302; name="mrd_skill_name_2"; desc="mrd_skill_desc_2"; icon="Icon/MeridianSkill/2"; effect="EFFECT_ATTR_All_POWER"; effect_value=0.1; unlock_level=50; unlock_cost=100000},
	[401]={id=401; name="mrd_skill_name_1"; desc="mrd_skill_desc_1"; icon="Icon/MeridianSkill/1"; effect="EFFECT_ATTR_MERIDIAN_POWER_INC"; effect_value=1; unlock_level=10; unlock_cost=100000},
	[402]={id=402; name="mrd_skill_name_2"; desc="mrd_skill_desc_2"; icon="Icon/MeridianSkill/2"; effect="EFFECT_ATTR_All_POWER"; effect_value=0.1; unlock_level=50; unlock_cost=1000000},
	[501]={id=501; name="mrd_skill_name_1"; desc="mrd_skill_desc_1"; icon="Icon/MeridianSkill/1"; effect="EFFECT_ATTR_MERIDIAN_POWER_INC"; effect_value=1; unlock_level=10; unlock_cost=1000000},
	[502]={id=502; name="mrd_skill_name_2"; desc="mrd_skill_desc_2"; icon="Icon/MeridianSkill/2"; effect="EFFECT_ATTR_All_POWER"; effect_value=0.1; unlock_level=50; unlock_cost=10000000},
	[601]={id=601; name="mrd_skill_name_1"; desc="mrd_skill_desc_1"; icon="Icon/MeridianSkill/1"; effect="EFFECT_ATTR_MERIDIAN_POWER_INC"; effect_value=1; unlock_level=10; unlock_cost=10000000},
	[602]={id=602; name="mrd_skill_name_2"; desc="mrd_skill_desc_2"; icon="Icon/MeridianSkill/2"; effect="EFFECT_ATTR_All_POWER"; effect_value=0.1; unlock_level=50; unlock_cost=100000000},
}
