/*
 * Lets a single Config subclass serve as its own lazily loaded singleton: the first Instance
 * access creates T and fills it from the Lua text at Config/<GetConfigName()>.
 */
using UnityEngine;
using System;
using SLua;


/// <summary>
/// 配置表的基类
/// </summary>
public class LuaConfig<T> : Config, IConfigs
    where T : IConfigs, new() //这个泛型约束，其实是用来约束子类的
{
    static T s_instance = default(T);
    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = System.Activator.CreateInstance<T>();
                s_instance.loadConfig();
            }
            return s_instance;
        }
    }


    public void loadConfig()
    {
        string cfgFile = GetLuaFileName();
        string str = ResourceMgr.LoadLuaStr(cfgFile);
        if (str == null)
        {
            Debug.LogError(string.Format("无法获得配置：{0}", cfgFile));
            return;
        }

        string tt = str;
        this.FromString(tt);
    }

    //派生类必须重写这个
    public virtual string GetConfigName()
    {
        return typeof(T).Name;
    }

    string GetLuaFileName()
    {
        return string.Format("Config/{0}", GetConfigName());
    }


    /// <summary>
    /// Drops the singleton, so the next Instance access creates and loads a fresh one.
    /// </summary>
    public void Clear()
    {
        s_instance = default(T);
    }
}
