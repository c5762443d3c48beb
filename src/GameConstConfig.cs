/*
 * Holds the game's global constants as a single row of "game_const", reached through Const, which
 * returns the row with id 1. The keys are grouped by the comments below into level, skill,
 * meridian, weapon, offline, save and web settings, and each one is only defined here. Readers
 * fetch values by key name, so a key renamed here must be renamed at every reader.
 */
using System;

public class GameConstConfigs : Configs<GameConstConfigs, GameConstConfig>
{

    public override string GetConfigName()
    {
        return "game_const";
    }

    /// <summary>
    /// Every read goes through Get(1); nothing is cached here.
    /// </summary>
    public GameConstConfig Const
    {
        get { return Get(1); }
    }
}

[Serializable]
public class GameConstConfig : Config
{
    public GameConstConfig()
    {
        // Every key in this row is defined with 1 and with no parser or formatter, so each is held
        // as the type given here.
        this.Define<int>("vs", 1);
        this.Define<float>("dao_to_power_factor", 1);
        this.Define<float>("level_dao_multiplier", 1);
        this.Define<float>("level_dao_slope", 1);

        this.Define<float>("level_exp_base1", 1);
        this.Define<float>("level_exp_base2", 1);
        this.Define<float>("level_exp_2_dao_base", 1);
        this.Define<float>("level_exp_2_dao_grow", 1);
        this.Define<float>("level_exp_2_dao_grow_max_level", 1);

        this.Define<float>("level_dao_base", 1);
        this.Define<float>("level_exp_level_off", 1);
        this.Define<float>("level_exp_multiplier", 1);

        //level param
        this.Define<float>("level_max_process", 1);
        // Stored as a single string; any structure inside it is left for its readers to take
        // apart.
        this.Define<string>("level_choke_params", 1);
        this.Define<float>("level_thunder_delay", 1);
        this.Define<float>("level_thunder_power_base", 1);

        //skill param
        this.Define<float>("player_skill_cost_base", 1);
        this.Define<float>("player_skill_main_base", 1);

        //meridian param
        this.Define<float>("meridian_cost_base", 1);
        this.Define<float>("meridian_value_base", 1);
        this.Define<float>("meridian_index_inefficiency_factor", 1);
        this.Define<float>("meridian_index_inefficiency_max", 1);
        this.Define<float>("meridian_evolve_cost_multiplier", 1);
        this.Define<float>("meridian_evolve_inefficiency_factor", 1);
        this.Define<int>("meridian_evolve_level", 1);
        this.Define<int>("meridian_recover_hour", 1);
        this.Define<int>("meridian_recover_cost_hour", 1);

        this.Define<float>("practice_to_meridian_run_speed", 1);

        this.Define<float>("crit_chance_base", 1);
        this.Define<float>("crit_value_base", 1);

        this.Define<int>("samsara_level", 1);
        this.Define<int>("immortal_free_hour", 1);
        this.Define<int>("immortal_get_cost", 1);
        this.Define<int>("immortal_get_cost10", 1);
        this.Define<int>("immortal_get_cost100", 1);

        this.Define<int>("thunder_defand_goods_phase_1", 1);
        this.Define<int>("thunder_defand_goods_phase_2", 1);
        this.Define<int>("thunder_defand_goods_phase_3", 1);
        this.Define<int>("thunder_defand_goods_phase_4", 1);
        // The five phase keys are separate ints, so a sixth phase needs a new key here.
        this.Define<int>("thunder_defand_goods_phase_5", 1);

        this.Define<int>("feature_main_world_open_level", 1);
        this.Define<int>("feature_main_Immortal_open_level", 1);

        //weapon param
        this.Define<float>("weapon_value_base", 1);

        //bbs
        this.Define<string>("bbs_url", 1);

        //web time: the time page and the daytime servers ("host:port;host:port")
        this.Define<string>("web_time_url", 1);
        this.Define<string>("web_time_hosts", 1);

        //offline
        this.Define<int>("offline_gold_factor", 1);
        this.Define<int>("offline_gold_cost", 1);
        this.Define<long>("offline_dan_lowid", 1);
        // Both offline_dan ids are long, matching goods ids elsewhere such as
        // GiftItemInfo.goodsid.
        this.Define<long>("offline_dan_hightid", 1);

        //load savedgame count
        this.Define<long>("load_savedgame_count", 1);

        //check savedgame
        this.Define<string>("SHA1_a1", 1);
        this.Define<string>("SHA1_a2", 1);
        // Each SHA1 key is a plain string; this class does no hashing or comparison.
        this.Define<string>("SHA1_win", 1);

        //equip combine
        this.Define<long>("equip_addition_max", 1);
        this.Define<string>("equip_addition_color", 1);
        this.Define<string>("equip_addition_color_factor", 1);
    }
}
