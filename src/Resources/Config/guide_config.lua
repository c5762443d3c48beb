return {
	-- id is the GuideType number: UIMain=1 XueyuNewer=2; state 0 = not started
	[1]={id=1; state=0},
	[2]={id=2; state=0},
}
