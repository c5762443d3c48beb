return {
	[0]={id=0; icon="Icon/Head/role_0"; mode="Role/Player_M"; sex=1},
	[1]={id=1; icon="Icon/Head/role_1"; mode="Role/Player_F"; sex=2},
	[2]={id=2; icon="Icon/Head/role_2"; mode="Role/Player_M2"; sex=1},
	[101]={id=101; icon="Icon/Head/imm_101"; mode="Role/Immortal_101"; sex=1},
	[102]={id=102; icon="Icon/Head/imm_102"; mode="Role/Immortal_102"; sex=2},
	[103]={id=103; icon="Icon/Head/imm_103"; mode="Role/Immortal_103"; sex=1},
	[104]={id=104; icon="Icon/Head/imm_104"; mode="Role/Immortal_104"; sex=1},
	[105]={id=105; icon="Icon/Head/imm_105"; mode="Role/Immortal_105"; sex=2},
	[201]={id=201; icon="Icon/Head/mon_201"; mode="Role/Monster_201"; sex=1},
}
