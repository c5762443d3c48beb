return {
	[1]={id=1; target=900005; source1=300002; count1=5},
	[2]={id=2; target=100101; source1=200001; count1=2},
}
