-- shop rows: goods_id sold for price (buy_cost currency gold), count per purchase
return {
	[1]={id=1; goods_id=100001; price=50; count=1; buy_cost=900001; auto_use=0},
	[2]={id=2; goods_id=100002; price=200; count=1; buy_cost=900001; auto_use=0},
	[3]={id=3; goods_id=100003; price=500; count=1; buy_cost=900001; auto_use=0},
	[4]={id=4; goods_id=900005; price=20; count=10; buy_cost=900001; auto_use=0},
	[5]={id=5; goods_id=200001; price=20; count=10; buy_cost=900001; auto_use=0},
}
