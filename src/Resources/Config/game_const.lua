return {
	[1]={id=1; vs=1;
		dao_to_power_factor=1; level_dao_multiplier=1; level_dao_slope=1;
		level_exp_base1=1.2; level_exp_base2=1.1;
		level_exp_2_dao_base=0.02; level_exp_2_dao_grow=0.00045; level_exp_2_dao_grow_max_level=120;
		level_dao_base=5; level_exp_level_off=200; level_exp_multiplier=20;
		level_max_process=10; level_choke_params="1;1;1;1;1;1;1;1;1;1.5";
		level_thunder_delay=3; level_thunder_power_base=1.2;
		player_skill_cost_base=1.5; player_skill_main_base=1.1;
		meridian_cost_base=1.15; meridian_value_base=1.05;
		meridian_index_inefficiency_factor=0.9; meridian_index_inefficiency_max=0.5;
		meridian_evolve_cost_multiplier=10; meridian_evolve_inefficiency_factor=0.8;
		meridian_evolve_level=100; meridian_recover_hour=24; meridian_recover_cost_hour=12;
		practice_to_meridian_run_speed=1;
		crit_chance_base=0.05; crit_value_base=2;
		samsara_level=100;
		immortal_free_hour=24; immortal_get_cost=100; immortal_get_cost10=900; immortal_get_cost100=8000;
		thunder_defand_goods_phase_1=100101; thunder_defand_goods_phase_2=100102; thunder_defand_goods_phase_3=100103;
		thunder_defand_goods_phase_4=100104; thunder_defand_goods_phase_5=100105;
		feature_main_world_open_level=10; feature_main_Immortal_open_level=20;
		weapon_value_base=1;
		bbs_url="";
		web_time_url="http://127.0.0.1:8012/time5a.pr?a=1"; web_time_hosts="127.0.0.1:8013";
		offline_gold_factor=2; offline_gold_cost=50;
		offline_dan_lowid=100001; offline_dan_hightid=100002;
		load_savedgame_count=3;
		SHA1_a1=""; SHA1_a2=""; SHA1_win="";
		equip_addition_max=10000; equip_addition_color="2000;4000;6000;8000;10000"; equip_addition_color_factor="1;1.2;1.5;2;3";
	},
}
