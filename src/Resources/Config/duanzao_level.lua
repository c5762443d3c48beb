return {
	-- forging (and alchemy, LianJinLevelConfigs) level: exp needed to reach the next level
	[1]={id=1; exp=100}, [2]={id=2; exp=300}, [3]={id=3; exp=800}, [4]={id=4; exp=2000}, [5]={id=5; exp=5000},
}
