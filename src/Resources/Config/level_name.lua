return {
	-- realm stages by level range; title = realm, name = stage; the last level of each realm calls down thunder
	[1]={id=1; min_level=1; max_level=3; thunder_count=0; phase_value=0; title="lv_title_1"; name="lv_name_early"; choke_desc="lv_choke"},
	[2]={id=2; min_level=4; max_level=6; thunder_count=0; phase_value=0; title="lv_title_1"; name="lv_name_mid"; choke_desc="lv_choke"},
	[3]={id=3; min_level=7; max_level=9; thunder_count=0; phase_value=0; title="lv_title_1"; name="lv_name_late"; choke_desc="lv_choke"},
	[4]={id=4; min_level=10; max_level=10; thunder_count=3; phase_value=0; title="lv_title_1"; name="lv_name_peak"; choke_desc="lv_choke_thunder"},
	[5]={id=5; min_level=11; max_level=13; thunder_count=0; phase_value=0; title="lv_title_2"; name="lv_name_early"; choke_desc="lv_choke"},
	[6]={id=6; min_level=14; max_level=16; thunder_count=0; phase_value=0; title="lv_title_2"; name="lv_name_mid"; choke_desc="lv_choke"},
	[7]={id=7; min_level=17; max_level=19; thunder_count=0; phase_value=0; title="lv_title_2"; name="lv_name_late"; choke_desc="lv_choke"},
	[8]={id=8; min_level=20; max_level=20; thunder_count=5; phase_value=0; title="lv_title_2"; name="lv_name_peak"; choke_desc="lv_choke_thunder"},
	[9]={id=9; min_level=21; max_level=29; thunder_count=0; phase_value=0; title="lv_title_3"; name="lv_name_early"; choke_desc="lv_choke"},
	[10]={id=10; min_level=30; max_level=30; thunder_count=7; phase_value=0; title="lv_title_3"; name="lv_name_peak"; choke_desc="lv_choke_thunder"},
	[11]={id=11; min_level=31; max_level=49; thunder_count=0; phase_value=0; title="lv_title_4"; name="lv_name_early"; choke_desc="lv_choke"},
	[12]={id=12; min_level=50; max_level=50; thunder_count=9; phase_value=0; title="lv_title_4"; name="lv_name_peak"; choke_desc="lv_choke_thunder"},
	[13]={id=13; min_level=51; max_level=99; thunder_count=0; phase_value=0; title="lv_title_5"; name="lv_name_early"; choke_desc="lv_choke"},
	[14]={id=14; min_level=100; max_level=100; thunder_count=12; phase_value=0; title="lv_title_5"; name="lv_name_peak"; choke_desc="lv_choke_thunder"},
	[15]={id=15; min_level=101; max_level=999999; thunder_count=0; phase_value=0; title="lv_title_6"; name="lv_name_early"; choke_desc="lv_choke"},
}
