return {
	-- alchemy formulas: res = the materials put in; rate/lv_rate in 1/10000 (lv_rate for each alchemy level above `level`); time in ms; exp on success
	[1]={id=1; level=1; rate=8000; lv_rate=500; time=60000; put_count=1; exp=10; target=100001; res={{id=200001; count=3}}},
	[2]={id=2; level=2; rate=6000; lv_rate=500; time=300000; put_count=2; exp=30; target=100002; res={{id=200002; count=3}, {id=100001; count=2}}},
}
