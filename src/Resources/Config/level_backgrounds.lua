return {
	[1]={id=1; icon="Background/Level/1"; boss_icon="Background/Level/1_boss"; type=1; min_level=0; max_level=50},
	[2]={id=2; icon="Background/Level/2"; boss_icon="Background/Level/2_boss"; type=1; min_level=51; max_level=0},
}
