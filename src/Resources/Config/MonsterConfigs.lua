return {
	-- XueYu monsters (met at random in the fogged areas); race_type 1..5, quality a GoodsQuality number, mode a role_mode id
	[1]={id=1; name="雪狼"; desc="成群出没的雪狼"; level=1; race_type=1; quality=1; max_level=50; mode=0; speed=40; drop=""},
	[2]={id=2; name="冰熊"; desc="皮糙肉厚的冰熊"; level=5; race_type=2; quality=2; max_level=99; mode=0; speed=30; drop=""},
}
