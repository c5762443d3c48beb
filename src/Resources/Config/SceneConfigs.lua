return {
	-- XueYu worlds: size in tiles, the player's start, fog groups (events = entity ids of entityList, monsters = MonsterConfigs ids), entities (eventType + config_id of building_class/mine_class/NPCConfigs, param overrides; a building's owner is an npc entity)
	XueYuScene={id="XueYuScene"; name="雪域"; map="Map/XueYu_1"; desc="冰封千里的雪域"; tileWidth=1; tileWidthMeter=20; levelLimit=1; width=12; height=12; moveTime=1; timeScale=2; foodCost=1; player_position_x=2; player_position_y=2; fog_info="";
		eventsGroup={
			{visible=true; min_monster_count=0; max_monster_count=0; areas={{x=0;y=0;width=6;height=6}}; events={{id=101;visible=true},{id=201;visible=true},{id=401;visible=true}}; monsters={}},
			{visible=false; min_monster_count=1; max_monster_count=3; areas={{x=6;y=0;width=6;height=12},{x=0;y=6;width=6;height=6}}; events={{id=102;visible=true},{id=103;visible=false},{id=104;visible=false},{id=105;visible=false},{id=202;visible=false}}; monsters={{id=1;weight=10;min_level=1;max_count=2},{id=2;weight=5;min_level=1;max_count=1}}},
		};
		entityList={
			[101]={id=101; eventType="building"; config_id=1001; param={x=1;y=1;state=1;durable=100}},
			[102]={id=102; eventType="building"; config_id=1002; param={x=7;y=3;state=0;durable=0;owner=301}},
			[103]={id=103; eventType="building"; config_id=1003; param={x=9;y=8}},
			[104]={id=104; eventType="building"; config_id=1004; param={x=3;y=10;state=1;durable=100}},
			[105]={id=105; eventType="building"; config_id=1005; param={x=9;y=1}},
			[201]={id=201; eventType="mine"; config_id=2001; param={x=4;y=4}},
			[202]={id=202; eventType="mine"; config_id=2002; param={x=2;y=8}},
			[301]={id=301; eventType="npc"; config_id=1; param={}},
			[401]={id=401; eventType="maze"; config_id=1; param={x=0;y=4}},
		}},
	XueYuScene2={id="XueYuScene2"; name="冰原"; map="Map/XueYu_2"; desc="更远处的冰原"; tileWidth=1; tileWidthMeter=20; levelLimit=20; width=8; height=8; moveTime=1; timeScale=2; foodCost=2; player_position_x=1; player_position_y=1; fog_info="";
		eventsGroup={
			{visible=true; min_monster_count=0; max_monster_count=0; areas={{x=0;y=0;width=4;height=4}}; events={{id=501;visible=true}}; monsters={}},
			{visible=false; min_monster_count=2; max_monster_count=4; areas={{x=4;y=0;width=4;height=8},{x=0;y=4;width=4;height=4}}; events={{id=502;visible=false}}; monsters={{id=2;weight=10;min_level=20;max_count=3}}},
		};
		entityList={
			[501]={id=501; eventType="building"; config_id=1006; param={x=2;y=2;state=1;durable=100}},
			[502]={id=502; eventType="mine"; config_id=2003; param={x=6;y=6}},
		}},
}
