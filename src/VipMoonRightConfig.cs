/*
 * Defines the "vip_moon_right" config on LuaConfig rather than Configs. Each of its nine fields is
 * defined with 1 as its last argument and read through a typed getter.
 */
using System;
using UnityEngine;
using SLua;

public class VipMoonRightConfig : LuaConfig<VipMoonRightConfig>
{
    public VipMoonRightConfig()
    {
        this.Define<int>("gold", 1);
        this.Define<int>("immortal", 1);
        this.Define<Int64>("gift1", 1);
        this.Define<Int64>("gift2", 1);
        this.Define<Int64>("gift_year", 1);
        this.Define<int>("keep_day", 1);
        this.Define<int>("get_imm_vip", 1);
        this.Define<int>("get_gift1_vip", 1);
        this.Define<int>("get_gift2_vip", 1);
    }
    public override string GetConfigName()
    {
        return "vip_moon_right";
    }

    public int Gold { get { return this.Get<int>("gold"); }}
    public int Immortal{get { return this.Get<int>("immortal"); } } 
    public Int64 Gift1{get { return this.Get<Int64>("gift1"); } } 
    public Int64 Gift2{get { return this.Get<Int64>("gift2"); } } 
    public Int64 GiftYear{get { return this.Get<Int64>("gift_year"); } } 
    public int KeepDay{get { return this.Get<int>("keep_day"); } }
    /// <summary>
    /// These three getters pass 99 as the second argument to Get; the other getters pass none.
    /// </summary>
    public int ImmortalVip { get { return this.Get<int>("get_imm_vip",99); } }
    public int Gift1Vip { get { return this.Get<int>("get_gift1_vip", 99); } }
    public int Gift2Vip { get { return this.Get<int>("get_gift2_vip", 99); } }
}
