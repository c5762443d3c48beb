return {
	-- maze loot: rows with the same id form one pack; type 1 = always given, else a weighted draw
	{id=1; type=1; goods=900004; count=50; weight=0; param=""},
	{id=1; type=0; goods=200001; count=2; weight=50; param=""},
	{id=1; type=0; goods=300002; count=2; weight=50; param=""},
	{id=2; type=1; goods=900004; count=100; weight=0; param=""},
	{id=2; type=0; goods=200002; count=1; weight=100; param=""},
}
