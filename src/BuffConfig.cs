/*
 * Defines buff entries under the config name buff_configs, each with a type, a parameter, a
 * localized name and description, an icon and effect settings. Name and desc text are looked up in
 * LanguageConfigs when parsed, and the type goes through its own parser and formatter.
 */
using System;

public class BuffConfigs : Configs<BuffConfigs, BuffConfig>
{
    public BuffConfigs()
    {

    }
    public override string GetConfigName()
    {
        return "buff_configs";
    }
}

[Serializable]
public class BuffConfig : Config
{
    static ConfigValue.PerserValueHandle mNameParser = delegate(object v)
    {
        return LanguageConfigs.Instance.Text(v.ToString());
    };

    static ConfigValue.PerserValueHandle mDescParser = delegate(object v)
    {
        return LanguageConfigs.Instance.Text(v.ToString());
    };

    public BuffConfig()
    {
        this.Define<long>("use_ts", 2);
        // If the text is not an integer, the Type already held is returned unchanged; otherwise
        // NumToEnum maps it, with BuffType.Other passed as the default. The formatter writes the
        // enum back as its integer.
        this.Define<BuffType>("type", delegate(object v) 
        {
            int iv;
            if (int.TryParse(v.ToString(), out iv))
            {
                Type = Utils.NumToEnum<BuffType, int>(iv, BuffType.Other);
            }            
            return Type;
        }, delegate(object v)
        {
            return ((int)Type).ToString();
        });
        this.Define<string>("param", 2);
        this.Define<string>("name", mNameParser);
        this.Define<string>("desc", mDescParser);
        this.Define<string>("icon");
        this.Define<string>("effect_id");
        this.Define<string>("effect_value");
        this.Define<long>("effect_time");
        this.Define<bool>("same_effect_add");        
    }

    public BuffType Type
    {
        get
        {
            return this.Get<BuffType>("type");
        }
        set
        {
            this.Set<BuffType>("type", value);
        }
    }

    
}
