/*
 * Stores the player's settings in the "setting" config and exposes them as properties whose
 * getters supply defaults and whose setters keep related values consistent. Both audio volumes
 * depend on the BAudioOn switch, which falls back to the current player's setting while the game
 * runs.
 */
using SLua;

/// <summary>
/// 玩家全局设置配置
/// </summary>
public class GameSettingConfig : LuaConfig<GameSettingConfig>
{
	public GameSettingConfig()
	{
        this.Define<string>("language", 2);
        this.Define<bool>("show_no_dao_msg", 2);
        this.Define<int>("audio_onoff", 2);
        this.Define<float>("audio_bg", 2);
        this.Define<float>("audio_other", 2);
        this.Define<int>("save_time", 2);
        this.Define<int>("immortal_new_noask", 2);
	}

    #region LuaConifg

	public override string GetConfigName()
    {
        return "setting";
    }
    #endregion

	/// <summary>
	/// 语言
	/// </summary>
	public string Language
    {
        get
        {
            return this.Get<string>("language", "zh_CN");
        }
        set
        {
            this.Set<string>("language", value);
        }
    }


    public float AudioBG
    {
        get
        {
            // A switch of 0 makes both volumes read as 0 without touching their stored values.
            if(BAudioOn == 0)
            {
                return 0;
            }
            return this.Get<float>("audio_bg", 0.5f);
        }
        set
        {
            this.Set<float>("audio_bg", value);
            // Raising a volume above 0 turns the switch back on, while setting 0 leaves the switch
            // as it was; with the switch at 0, setting 0.3 makes AudioBG read 0.3.
            if(value > 0)
            {
                BAudioOn = 1;
            }
        }
    }

    public float AudioOther
    {
        get
        {
			if(BAudioOn == 0)
			{
				return 0;
			}
            return this.Get<float>("audio_other", 0.5f);
        }
        set
        {
            this.Set<float>("audio_other", value);
			if(value > 0)
			{
				BAudioOn = 1;
			}
        }
    }

    public int SaveTime
    {
        get
        {
            return this.Get<int>("save_time", 1);
        }
        set
        {
            // Values below 1 are stored as 1, so setting 0 or -5 saves 1.
            this.Set<int>("save_time", value < 1 ? 1 : value);
        }
    }

    public bool BShowNoDaoMsg
    {
        get
        {
            return this.Get<bool>("show_no_dao_msg", true);
        }
        set
        {
            this.Set<bool>("show_no_dao_msg", value);
        }
    }

    public int BAudioOn
    {
        get
        {
            // Falls back to 1 before the game runs, and to Player.Current.AudioOnOff once it does;
            // the fallback is passed to Get as its default.
            int ison = 1;
            if(Game.Instance.IsRunning)
            {
                ison = Player.Current.AudioOnOff;
            }
            return this.Get<int>("audio_onoff", ison);
        }
        set
        {
            this.Set<int>("audio_onoff", value);
        }
    }

    public bool BNoImmortalNewAsk
    {
        get
        {
            return this.Get<bool>("immortal_new_noask", false);
        }
        set
        {
            this.Set<bool>("immortal_new_noask", value);
        }
    }
}
