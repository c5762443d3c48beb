return { -- the version-update gift: claimable once per cur_version
	name="act_versionfixed_name"; cur_version=1;
	goods1=600001; count1=1; param1=""; goods2=900001; count2=200 }
