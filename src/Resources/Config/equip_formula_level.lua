return {
	-- cN: chance (per mille) of quality N
	[1]={id=1; exp=100; c2=100; c3=20; c4=0; c5=0},
	[2]={id=2; exp=500; c2=200; c3=50; c4=10; c5=0},
	[3]={id=3; exp=2000; c2=300; c3=100; c4=30; c5=5},
}
