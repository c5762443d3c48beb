/*
 * Reads "time_value" rows keyed by the integer of a TimeMeasurement value, each row holding a desc
 * and an Int64 value.
 */
using System;
using SLua;
using UnityEngine;

public class TimeValueConfigs : Configs<TimeValueConfigs, TimeValueConfig>
{
	public override string GetConfigName()
	{
		return "time_value";
	}

	protected override string getID(LuaTable cfg)
	{
		// The id text is parsed to TimeMeasurement with TimeMeasurement.Max as the fallback, and
		// its integer becomes the key. Lookups therefore use the enum's number, not the original
		// text.
		string id = cfg.GetStr("id", null);
		TimeMeasurement val = Utils.StrToEnum<TimeMeasurement>(id, TimeMeasurement.Max, true);
		return ((int)val).ToString();
	}
}



[Serializable] 	
public class TimeValueConfig : Config
{
	public TimeValueConfig()
	{
		this.Define<string>("desc");
        this.Define<Int64>("value");
	}


}
