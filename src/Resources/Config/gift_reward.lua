return {
	-- gift pack contents: rows with the same id form one pack; type 0 = weighted draw
	{id=1; type=0; goods=900001; count=50; weight=50; param=""},
	{id=1; type=0; goods=900002; count=5000; weight=30; param=""},
	{id=1; type=0; goods=100002; count=1; weight=20; param=""},
	-- 100000: the timer treasure chest (TimerTreasure)
	{id=100000; type=0; goods=900001; count=10; weight=40; param=""},
	{id=100000; type=0; goods=900002; count=1000; weight=50; param=""},
	{id=100000; type=0; goods=100001; count=1; weight=10; param=""},
}
