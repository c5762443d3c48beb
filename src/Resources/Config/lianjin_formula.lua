return {
	-- alchemy formulas: res = the materials put in; time in seconds
	[1]={id=1; level=1; rate=100; lv_rate=0; time=60; put_count=1; exp=10; target=100001; res={{id=200001; count=3}}},
	[2]={id=2; level=2; rate=80; lv_rate=5; time=300; put_count=1; exp=30; target=100002; res={{id=200002; count=3}, {id=100001; count=2}}},
}
