return {
	-- yu: the goods paid (id, count c); imm_lst: immortals offered with weight w; source: goods ids that give yu
	[1]={id=1; yu={id=900003; c=100}; imm_lst={{id=1; w=60}, {id=2; w=30}, {id=3; w=10}}; source={900003}},
}
