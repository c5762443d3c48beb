/*
 * Holds the translation table and the process-wide current language. Changing LanguageType raises
 * LanguageChange, but only when the code actually changes. Text looks up a row by ID and reads the
 * column named by the language code, falling back to the default language's column.
 */
using System;
using UnityEngine;

public class LanguageConfigs : Configs<LanguageConfigs, LanguageConfig>
{
    //default language
    private static string defLanguage = "zh_CN";
    //current language
    private static string curLanguage = "zh_CN";
    //language change
    public static event System.Action LanguageChange;

    public static string LanguageType
    {
        get { return curLanguage; }
        // Null or empty resets to the default. Example: switching from zh_CN to zh_TW fires the
        // event, while assigning an empty string while already on zh_CN does not.
        set 
        {
            string oldLanguage = curLanguage;
            //验证语言的合法性
            if (!string.IsNullOrEmpty(value))
            {
                curLanguage = value;
            }
            else//上一次的设置非法，回归默认
            {
                curLanguage = defLanguage;
            }
            //如果语言发生了改变，则发送事件
            if (oldLanguage != curLanguage)
            {
                if (LanguageChange != null)
                {
                    LanguageChange();
                }
            }
        }
    }

    public static string LanguageTypeName
    {
        get
        {
            return Configs<LanguageTypeConfigs, LanguageTypeConfig>.Instance.LanguageTypeName(curLanguage);
        }
    }

    public override string GetConfigName()
    {
        return "language";
    }

    public string Text(string ID)
    {
        return Text(ID, LanguageType);
    }

    /// <summary>
    /// An unknown ID is returned as is. An empty cell falls back to the zh_CN column only when the
    /// current language, not the requested one, differs from the default; if that cell is empty
    /// too, the empty result is returned.
    /// </summary>
    public string Text(string ID, string language)
    {
        LanguageConfig cfg = Get(ID);
        if (cfg == null)
        {
            return ID;
        }
        else
        {
            string str = cfg.Get<string>(language);
            if (string.IsNullOrEmpty(str)&&string.Compare(curLanguage,defLanguage)!=0)
                str = cfg.Get<string>(defLanguage);
            return str;
        }
    }

}

public class LanguageConfig : Config
{
    public LanguageConfig()
    {
        // Each column name is a language code; Text uses the code directly as the key.
        Define<string>("zh_CN", Normal);
        Define<string>("zh_TW", Normal);
        Define<string>("zh_HK", Normal);
    }
}
