return {
	-- worlds (xianyu): level = base level, level_step per stage, count stages; reward / random_reward / finish_reward are goods ids
	[1]={id=1; name="world_name_1"; bg="Background/World/1"; level=10; level_step=2; count=10; process=0; power_inc=0.05; reward=900002; reward_count=100; rate1=80; random_reward=200001; random_count=1; rate2=20; unlimited=0; finish_reward=900001; finish_reward_count=10; visit_count=0; last_visit_time=0},
	[2]={id=2; name="world_name_2"; bg="Background/World/2"; level=30; level_step=3; count=10; process=0; power_inc=0.08; reward=900002; reward_count=1000; rate1=80; random_reward=200002; random_count=1; rate2=20; unlimited=0; finish_reward=900001; finish_reward_count=20; visit_count=0; last_visit_time=0},
	[3]={id=3; name="world_name_3"; bg="Background/World/3"; level=60; level_step=5; count=10; process=0; power_inc=0.1; reward=900002; reward_count=10000; rate1=70; random_reward=200003; random_count=1; rate2=30; unlimited=0; finish_reward=900001; finish_reward_count=30; visit_count=0; last_visit_time=0},
	[4]={id=4; name="world_name_4"; bg="Background/World/4"; level=100; level_step=5; count=20; process=0; power_inc=0.1; reward=900002; reward_count=100000; rate1=70; random_reward=100001; random_count=1; rate2=30; unlimited=1; finish_reward=900001; finish_reward_count=50; visit_count=0; last_visit_time=0},
}
