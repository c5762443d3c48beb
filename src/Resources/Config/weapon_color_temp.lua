return {
	-- id = GoodsQuality number
	[0]={id=0; attr_factor=1; attr_count=0; grow_cost_factor=1; price=10},
	[1]={id=1; attr_factor=1.2; attr_count=1; grow_cost_factor=1.25; price=30},
	[2]={id=2; attr_factor=1.5; attr_count=1; grow_cost_factor=1.5; price=80},
	[3]={id=3; attr_factor=2; attr_count=2; grow_cost_factor=2; price=200},
	[4]={id=4; attr_factor=3; attr_count=2; grow_cost_factor=3; price=500},
	[5]={id=5; attr_factor=4; attr_count=3; grow_cost_factor=4; price=1200},
	[6]={id=6; attr_factor=6; attr_count=3; grow_cost_factor=6; price=3000},
}
