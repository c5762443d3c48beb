return {
	-- forging formulas: target goods from up to five sources
	[1]={id=1; level=1; count=1; exp=10; target=600101; source1=200001; count1=5},
	[2]={id=2; level=1; count=1; exp=10; target=600102; source1=200001; count1=5},
	[3]={id=3; level=2; count=1; exp=30; target=600201; source1=200001; count1=10; source2=200002; count2=5},
}
