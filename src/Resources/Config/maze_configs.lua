return {
	-- mazes: floors (items) by index, each a fight against up to five MonsterConfigs (monster0..4) at its level for cost food; reward = a maze_rewards id (the win's loot, and a later search of the floor)
	[1]={id=1; name="冰窟"; desc="冰层下的迷宫"; items={
		[1]={id=1; level=1; cost=5; reward=1; monster0=1; monster1=1},
		[2]={id=2; level=3; cost=5; reward=2; monster0=1; monster1=2},
		[3]={id=3; level=5; cost=10; reward=2; monster0=2; monster1=2; monster2=2},
	}},
}
