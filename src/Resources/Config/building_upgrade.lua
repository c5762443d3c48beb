return {
	-- per-level rows of the buildings ("id_level"), merged into the building when it reaches the level
	{id=1001; level=2; max_durable=150; power=20; upgrade_items="200001;40|900004;400"},
	{id=1001; level=3; max_durable=200; power=30; upgrade_items="200002;20|900004;800"},
	{id=1002; level=2; max_durable=150; power=20; upgrade_items="200001;20|900004;200"},
	{id=1003; level=2; max_durable=150; power=10; upgrade_items="200001;20|900004;200"},
	{id=1005; level=2; max_durable=150; power=10; upgrade_items="200001;20|900004;200"},
}
