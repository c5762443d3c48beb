return {
	-- per-level rows of the mines ("id_level"); every level a mine can have needs its row
	{id=2001; level=1; max_durable=100; production_rate=2; product_once_count=1; warehouse_capacity=10; upgrade_items="200001;10|900004;50"},
	{id=2001; level=2; max_durable=150; production_rate=2; product_once_count=2; warehouse_capacity=20; upgrade_items="200001;20|900004;100"},
	{id=2001; level=3; max_durable=200; production_rate=1; product_once_count=2; warehouse_capacity=40; upgrade_items="200002;10|900004;200"},
	{id=2002; level=1; max_durable=100; production_rate=1; product_once_count=2; warehouse_capacity=20; upgrade_items="200001;5|900004;100"},
	{id=2002; level=2; max_durable=150; production_rate=1; product_once_count=3; warehouse_capacity=40; upgrade_items="200001;10|900004;200"},
	{id=2002; level=3; max_durable=200; production_rate=1; product_once_count=5; warehouse_capacity=80; upgrade_items="200002;10|900004;400"},
	{id=2003; level=1; max_durable=100; production_rate=3; product_once_count=1; warehouse_capacity=10; upgrade_items="200001;20|900004;200"},
	{id=2003; level=2; max_durable=150; production_rate=2; product_once_count=1; warehouse_capacity=20; upgrade_items="200001;40|900004;400"},
	{id=2003; level=3; max_durable=200; production_rate=2; product_once_count=2; warehouse_capacity=30; upgrade_items="200002;20|900004;800"},
}
