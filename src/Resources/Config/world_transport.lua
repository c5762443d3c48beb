return {
	-- destinations of each post (by its building config id): the world and the body level it needs
	[1004]={id=1004; items={[1]={id=1; world="XueYuScene2"; unlock=20}}},
	[1006]={id=1006; items={[1]={id=1; world="XueYuScene"; unlock=1}}},
}
