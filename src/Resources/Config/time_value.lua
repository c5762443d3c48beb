return {
	-- id is the TimeMeasurement name (Hour=1 ... KalpaYang=7); value is world seconds in one unit
	{id="Hour"; desc="时辰"; value=60},
	{id="Day"; desc="日"; value=720},
	{id="Month"; desc="月"; value=21600},
	{id="Year"; desc="年"; value=259200},
	{id="Century"; desc="百年"; value=25920000},
	{id="KalpaYin"; desc="阴劫"; value=259200000},
	{id="KalpaYang"; desc="阳劫"; value=518400000},
}
