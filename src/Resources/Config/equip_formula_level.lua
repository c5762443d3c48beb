return {
	-- cN: chance in % of quality N, scaled by the hammer strikes (EquipFormula.OnProduction); exp: proficiency to the next level
	[1]={id=1; exp=100; c2=40; c3=15; c4=5; c5=1},
	[2]={id=2; exp=500; c2=50; c3=20; c4=10; c5=2},
	[3]={id=3; exp=2000; c2=60; c3=30; c4=15; c5=5},
}
