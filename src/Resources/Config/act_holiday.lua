return { -- the holiday gift: start_ts/end_ts in Unix ms (2026-12-24 to 2027-01-03 UTC); goodsN x countN, one claim a day
	name="act_holiday_name"; start_ts=1798070400000; end_ts=1798934400000;
	goods1=900001; count1=100; goods2=100002; count2=2; goods3=900004; count3=1000; goods4=600001; count4=1 }
