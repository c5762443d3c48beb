return {
	-- XueYu buildings: type names a Building* class; upgrade_items "goods;count|..." (a repair costs up to a tenth of it); state 0 = a ruin never repaired, 1 = normal; the blacksmith (the newcomer's first repair, task M001) costs food only: a new player has just the 100 food the guide gives; the shop sells the workers (800001) the workshop needs
	[1001]={id=1001; name="洞府"; desc="你在雪域的落脚之处"; key_word="府"; type="Home"; level=1; max_level=5; durable=100; max_durable=100; state=1; power=10; warehouse_capacity=1000; upgrade_items="200001;20|900004;200"},
	[1002]={id=1002; name="铁匠铺"; desc="炉火早已熄灭"; key_word="铁"; type="Blacksmith"; level=1; max_level=5; durable=0; max_durable=100; state=0; power=10; warehouse_capacity=100; upgrade_items="900005;100"},
	[1003]={id=1003; name="杂货铺"; desc="掌柜缩在柜台后面"; key_word="商"; type="Shop"; level=1; max_level=3; durable=0; max_durable=100; state=0; power=5; warehouse_capacity=100; upgrade_items="200001;10|900004;100";
		items={[1]={id=1; level=1; goods=900005; count=50; price=10}, [2]={id=2; level=1; goods=300002; count=5; price=50}, [3]={id=3; level=2; goods=200002; count=10; price=100}, [4]={id=4; level=1; goods=800001; count=5; price=100}}},
	[1004]={id=1004; name="驿站"; desc="往来各地的驿马在此歇脚"; key_word="驿"; type="Post"; level=1; max_level=1; durable=100; max_durable=100; state=1; power=5; warehouse_capacity=100; upgrade_items="900004;100"},
	[1005]={id=1005; name="工坊"; desc="可以派人在此做工"; key_word="工"; type="Workshop"; level=1; max_level=3; durable=0; max_durable=100; state=0; power=5; warehouse_capacity=100; upgrade_items="200001;10|900004;100"},
	[1006]={id=1006; name="驿站"; desc="冰原上的驿站"; key_word="驿"; type="Post"; level=1; max_level=1; durable=100; max_durable=100; state=1; power=5; warehouse_capacity=100; upgrade_items="900004;100"},
}
