return {
	-- shop rows: goods_id sold for price (buy_cost currency gold), count per purchase
	[1]={id=1; goods_id=100001; price=50; count=1; buy_cost=900001; auto_use=0},
	[2]={id=2; goods_id=100002; price=200; count=1; buy_cost=900001; auto_use=0},
	[3]={id=3; goods_id=100003; price=500; count=1; buy_cost=900001; auto_use=1},
	[4]={id=4; goods_id=900005; price=20; count=10; buy_cost=900001; auto_use=0},
	[5]={id=5; goods_id=200001; price=20; count=10; buy_cost=900001; auto_use=0},
	[6]={id=6; goods_id=100004; price=100; count=1; buy_cost=900001; auto_use=1},
	[7]={id=7; goods_id=100005; price=100; count=1; buy_cost=900001; auto_use=1},
	[8]={id=8; goods_id=100006; price=100; count=1; buy_cost=900001; auto_use=1},
	[9]={id=9; goods_id=100007; price=500; count=1; buy_cost=900001; auto_use=0},
}
