return {
	-- five phases 1 metal 2 wood 3 water 4 fire 5 earth: kezhi = the phase it overcomes, sheng = the phase it generates
	[1]={id=1; name="phase_name_1"; desc="phase_desc_1"; kezhi=2; sheng=3},
	[2]={id=2; name="phase_name_2"; desc="phase_desc_2"; kezhi=5; sheng=4},
	[3]={id=3; name="phase_name_3"; desc="phase_desc_3"; kezhi=4; sheng=2},
	[4]={id=4; name="phase_name_4"; desc="phase_desc_4"; kezhi=1; sheng=5},
	[5]={id=5; name="phase_name_5"; desc="phase_desc_5"; kezhi=3; sheng=1},
}
