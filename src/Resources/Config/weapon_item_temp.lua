-- id = class*100 + type (EquipInfoTempConfigs.CalcID); type is the EquipType number: Wepon=0 Armer_in_up=1 Armer_in_down=2 Hand=3 Armer_out_up=4 Armer_out_down=5 Shoose=6 Jewelry=7
return {
	[100]={id=100; class=1; type=0; goods_id=600101},
	[101]={id=101; class=1; type=1; goods_id=600102},
	[102]={id=102; class=1; type=2; goods_id=600102},
	[103]={id=103; class=1; type=3; goods_id=600102},
	[104]={id=104; class=1; type=4; goods_id=600102},
	[105]={id=105; class=1; type=5; goods_id=600102},
	[106]={id=106; class=1; type=6; goods_id=600102},
	[107]={id=107; class=1; type=7; goods_id=600103},
	[200]={id=200; class=2; type=0; goods_id=600201},
	[201]={id=201; class=2; type=1; goods_id=600202},
	[202]={id=202; class=2; type=2; goods_id=600202},
	[203]={id=203; class=2; type=3; goods_id=600202},
	[204]={id=204; class=2; type=4; goods_id=600202},
	[205]={id=205; class=2; type=5; goods_id=600202},
	[206]={id=206; class=2; type=6; goods_id=600202},
	[207]={id=207; class=2; type=7; goods_id=600203},
}
