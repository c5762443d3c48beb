return {
	-- gold: charge gold needed to reach the next level; world_cd and meridian_recover: seconds taken off those cooldowns (VipCore multiplies by -1000 into ms); shop_rate: the shop discount (0.1 = 九折)
	[0]={id=0; gold=60; offline_dao=0; world_cd=0; meridian_recover=0; boss_exp=0; free_xunfang=0; shop_rate=0; auto_tap=0; xunfang_rate=0; desc="vip_desc_0"},
	[1]={id=1; gold=300; offline_dao=0.1; world_cd=1800; meridian_recover=3600; boss_exp=0.05; free_xunfang=1; shop_rate=0; auto_tap=0; xunfang_rate=0.05; desc="vip_desc_1"},
	[2]={id=2; gold=1000; offline_dao=0.2; world_cd=3600; meridian_recover=7200; boss_exp=0.1; free_xunfang=2; shop_rate=0; auto_tap=1; xunfang_rate=0.1; desc="vip_desc_2"},
	[3]={id=3; gold=3000; offline_dao=0.3; world_cd=5400; meridian_recover=10800; boss_exp=0.15; free_xunfang=3; shop_rate=0.1; auto_tap=2; xunfang_rate=0.15; desc="vip_desc_3"},
	[4]={id=4; gold=10000; offline_dao=0.5; world_cd=7200; meridian_recover=14400; boss_exp=0.2; free_xunfang=5; shop_rate=0.2; auto_tap=3; xunfang_rate=0.2; desc="vip_desc_4"},
}
