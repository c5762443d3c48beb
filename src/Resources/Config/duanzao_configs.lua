return {
	-- the forging state a new game starts from (DuanZaoConfigs.Data(), row 1): level, exp, learned equip_formula ids
	[1]={id=1; level=1; exp=0; formula="1;2"},
}
