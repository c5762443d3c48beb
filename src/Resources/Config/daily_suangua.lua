return { days_gift={900001, 100001, 900001, 100002, 900001, 100003, 400001};
	-- each day: one free divination, then suangua_count paid in gold (suangua_cost, the last repeats)
	suangua_free=1; suangua_count=5; suangua_cost={10, 20, 50, 100, 200};
	suangua_rewards={{id=900001; count=20; weight=30}, {id=900002; count=1000; weight=30}, {id=100001; count=1; weight=20}, {id=100002; count=1; weight=10},
		{id=200001; count=5; weight=30}, {id=200002; count=5; weight=10}, {id=900008; count=10; weight=20}} }
