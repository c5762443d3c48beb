return {
	-- XueYu mines: type names a Mine* class; production = goods made, product_once_count of them every production_rate hours, up to warehouse_capacity
	[2001]={id=2001; name="枯井"; desc="一口废弃的井"; key_word="井"; type="Water"; level=1; max_level=3; durable=0; max_durable=100; state=0; power=5; production=300002; production_rate=2; product_once_count=1; warehouse_capacity=10; upgrade_items="200001;10|900004;50"},
	[2002]={id=2002; name="林场"; desc="雪松成林"; key_word="木"; type="Wood"; level=1; max_level=3; durable=0; max_durable=100; state=0; power=5; production=200001; production_rate=1; product_once_count=2; warehouse_capacity=20; upgrade_items="200001;5|900004;100"},
	[2003]={id=2003; name="铁矿"; desc="露出地面的铁矿"; key_word="铁"; type="Iron"; level=1; max_level=3; durable=0; max_durable=100; state=0; power=5; production=200002; production_rate=3; product_once_count=1; warehouse_capacity=10; upgrade_items="200001;20|900004;200"},
}
