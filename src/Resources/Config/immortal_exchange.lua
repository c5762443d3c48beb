return {
	-- one row a colour (GoodsQuality): source = the tokens of that colour; yu = what five of them give (ExchageToYu);
	-- imm_lst = the immortals of that colour by weight w: five tokens of the colour below give one token of one of them (ExchageToImm)
	[2]={id=2; yu={id=900003; c=50}; imm_lst={{id=1; w=60}, {id=5; w=40}}; source={700001, 700005}},
	[3]={id=3; yu={id=900003; c=150}; imm_lst={{id=2; w=1}}; source={700002}},
	[4]={id=4; yu={id=900003; c=500}; imm_lst={{id=3; w=1}}; source={700003}},
	[5]={id=5; yu={id=900003; c=1500}; imm_lst={{id=4; w=1}}; source={700004}},
}
