return {
	-- meridians: ids 1-20 sit in the low ring, 21-33 the middle ring, 34+ the outer ring (MeridianView); skills = meridian_skills ids joined by '|'
	[1]={id=1; name="mrd_name_1"; desc="mrd_desc_1"; icon="Icon/Meridian/1"; DPS=1; base_cost=10; time=1; skills="101|102"},
	[2]={id=2; name="mrd_name_2"; desc="mrd_desc_2"; icon="Icon/Meridian/2"; DPS=5; base_cost=100; time=2; skills="201|202"},
	[3]={id=3; name="mrd_name_3"; desc="mrd_desc_3"; icon="Icon/Meridian/3"; DPS=25; base_cost=1000; time=3; skills="301|302"},
	[4]={id=4; name="mrd_name_4"; desc="mrd_desc_4"; icon="Icon/Meridian/4"; DPS=120; base_cost=10000; time=4; skills="401|402"},
	[5]={id=5; name="mrd_name_5"; desc="mrd_desc_5"; icon="Icon/Meridian/5"; DPS=600; base_cost=100000; time=5; skills="501|502"},
	[6]={id=6; name="mrd_name_6"; desc="mrd_desc_6"; icon="Icon/Meridian/6"; DPS=3000; base_cost=1000000; time=6; skills="601|602"},
}
