return {
	[1]={id=1; level=1; exp=10; formula="1|2"},
	[2]={id=2; level=2; exp=20; formula="3"},
}
