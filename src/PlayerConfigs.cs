/*
 * Loads the player table, whose rows extend RoleConfig with the player's saved progress:
 * timestamps, dao and immortal totals, gold, level stage and exp, absorb counts, and profile
 * statistics such as icon, rebirth count, tribulation count, survival records and tap totals. Most
 * fields are flagged GetOnly. The constructor also reflags five keys it does not define itself.
 * Several values are XNumber while counters and timestamps are long or int, so callers must read
 * each key with the type it is defined with here.
 */
using System;

public class PlayerConfigs : Configs<PlayerConfigs, PlayerConfig>
{
    public override string GetConfigName()
    {
        return "player";
    }
}

/// <summary>
///玩家基础配置
/// </summary>
[Serializable]
public class PlayerConfig : RoleConfig
{
    public PlayerConfig()
    {
        // These keys are not defined in this class; the base constructor runs before this body, so
        // the flag changes apply to definitions it made.
        SetKeyFlag("name", GetOnly);
        SetKeyFlag("pre_life", GetOnly);
        SetKeyFlag("level", GetOnly);
        SetKeyFlag("birthday", GetOnly);
        SetKeyFlag("race_type", GetOnly);
        Define<long>("lastPlayWorldTime", GetOnly);
        Define<long>("lastPlayTruthTime", GetOnly);
        Define<long>("firstPlayTruthTime", GetOnly);
        Define<XNumber>("max_dao", GetOnly);
        Define<XNumber>("cur_dao", GetOnly);
        Define<XNumber>("samsara_dao_lost", GetOnly);//丢失的道行
        Define<long>("cur_gold", GetOnly);
        Define<XNumber>("cur_immortal", GetOnly);
        Define<XNumber>("total_immortal", GetOnly);
        //等阶
        Define<int>("Body_level", GetOnly);//阶
        Define<int>("level_phase", GetOnly);//属性 
        Define<int>("level_process", GetOnly);//阶段 
        Define<XNumber>("level_exp", GetOnly);
        Define<XNumber>("body_exp", GetOnly);
        Define<int>("level_faild", GetOnly);
        Define<long>("imm_ft", GetOnly);//最近一次离线收益结算时间（服务器时间）
        Define<int>("xf_c", GetOnly);//吸纳周天次数
        Define<int>("free_xf_c", GetOnly);//免费吸纳次数
        Define<long>("gold", GetOnly);
        //角色信息
        Define<int>("icon_index", GetOnly); //头像信息
        Define<long>("samsara_count", GetOnly); //轮回次数
        Define<int>("max_level", GetOnly); //职位
        Define<int>("dujie_count", GetOnly);  //渡劫次数
        Define<int>("max_alive",GetOnly);     //存活纪录
        Define<int>("total_alive",GetOnly);   //总存活纪录
        Define<long>("tap_count",GetOnly); //点击次数
        Define<long>("total_tap_count",GetOnly);  //总点击次数
        Define<long>("last_set_icon_time", GetOnly); //上次设置头像的时间
        Define<int>("login_days",GetOnly);//最大连续登录天数
        Define<int>("audio_onoff", GetOnly); //1开0关
        Define<long>("act_holiday_get_time", GetOnly);//活动特权获取时间
        Define<long>("act_versionfixed_get_version", GetOnly);//活动全民福利获取版本
        Define<long>("skillcdbuff_end_ts",GetOnly);//技能cdbuff结束时间

        Define<long>("last_timer_treasure_ts",GetOnly);//精英计时宝箱奖励领取时间
        
        Define<int>("time_error", GetOnly);

    }
}
