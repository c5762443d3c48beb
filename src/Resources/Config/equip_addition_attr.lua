return {
	-- extra attributes rolled on equipment; equip_types = EquipType numbers joined by '|'
	[1]={id=1; attr="at_body_add"; min_percent=0.01; max_percent=0.05; max_grow_percent=0.1; weight=100; quality_limit=1; item_id=200002; item_count=1; equip_types="1|4|8"},
	[2]={id=2; attr="df_body_add"; min_percent=0.01; max_percent=0.05; max_grow_percent=0.1; weight=100; quality_limit=1; item_id=200002; item_count=1; equip_types="2|3|5|6"},
	[3]={id=3; attr="hp_body_add"; min_percent=0.02; max_percent=0.08; max_grow_percent=0.15; weight=80; quality_limit=2; item_id=200003; item_count=1; equip_types="2|3|5|6|7"},
	[4]={id=4; attr="crit_add"; min_percent=0.01; max_percent=0.03; max_grow_percent=0.05; weight=30; quality_limit=3; item_id=200003; item_count=2; equip_types="1|8"},
}
