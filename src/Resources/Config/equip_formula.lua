return {
	[1]={id=1; level=1; count=1; exp=10; target=600101; source1=200001; count1=5; param="t=1;c=0;q=1;l=1;r=0.5"},
	[2]={id=2; level=2; count=1; exp=30; target=600201; source1=200002; count1=5; param="t=1;c=0;q=1;l=100;r=0.5"},
	[3]={id=3; level=3; count=1; exp=60; target=600202; source1=200003; count1=5; param="t=2;c=0;q=1;l=10;r=0.5"},
}
