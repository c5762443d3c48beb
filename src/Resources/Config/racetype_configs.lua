return {
	[1]={id=1; name="race_name_1"; desc="race_desc_1"; icon="Icon/Race/1"; s_h=1; s_a=1; s_d=1; b_h=1; b_a=1; b_d=1},
	[2]={id=2; name="race_name_2"; desc="race_desc_2"; icon="Icon/Race/2"; s_h=0.8; s_a=1.2; s_d=0.9; b_h=1.2; b_a=1.1; b_d=1},
	[3]={id=3; name="race_name_3"; desc="race_desc_3"; icon="Icon/Race/3"; s_h=1.2; s_a=1.1; s_d=1; b_h=0.8; b_a=1; b_d=0.9},
	[4]={id=4; name="race_name_4"; desc="race_desc_4"; icon="Icon/Race/4"; s_h=1.1; s_a=1; s_d=1.1; b_h=0.9; b_a=1; b_d=1},
	[5]={id=5; name="race_name_5"; desc="race_desc_5"; icon="Icon/Race/5"; s_h=1.3; s_a=1.2; s_d=1.2; b_h=1; b_a=1; b_d=1},
	[6]={id=6; name="race_name_6"; desc="race_desc_6"; icon="Icon/Race/6"; s_h=1.5; s_a=1.3; s_d=1.3; b_h=1.2; b_a=1.2; b_d=1.2},
}
