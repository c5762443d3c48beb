return {
	-- gift pack contents: rows with the same id form one pack; type 0 = weighted draw
	{id=1; type=0; goods=900001; count=50; weight=50; param=""},
	{id=1; type=0; goods=900002; count=5000; weight=30; param=""},
	{id=1; type=0; goods=100002; count=1; weight=20; param=""},
}
