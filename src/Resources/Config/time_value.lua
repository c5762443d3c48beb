-- id is the TimeMeasurement name (Hour=1 ... KalpaYang=7); value is world seconds in one unit
return {
	{id="Hour"; desc="time_hour"; value=60},
	{id="Day"; desc="time_day"; value=720},
	{id="Month"; desc="time_month"; value=21600},
	{id="Year"; desc="time_year"; value=259200},
	{id="Century"; desc="time_century"; value=25920000},
	{id="KalpaYin"; desc="time_kalpa_yin"; value=259200000},
	{id="KalpaYang"; desc="time_kalpa_yang"; value=518400000},
}
