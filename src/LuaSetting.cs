/*
 * Runs a named Lua file through the Lua singleton's state and hands each string-keyed top-level
 * entry of the returned table to a callback. Entries with other keys get a warning and are
 * skipped, and any exception is logged.
 */
using SLua;
using System;
using UnityEngine;

public class LuaSetting
{

    /// <summary>
    /// 加载一些配置
    /// </summary>
    protected static void Load(string settingName, Action<string, object> onValue = null)
    {
        try
        {
            if (string.IsNullOrEmpty(settingName))
            {
                return;
            }

            Lua lua = Singleton<Lua>.Instance;
            LuaState service = lua.LuaState;
            // A result that is not a table ends the call, after the file has already run.
            var table = service.doFile(settingName) as LuaTable;
            if (onValue == null || table == null)
            {
                return;
            }

            foreach (var v in table)
            {
                string key = v.key as string;
                if (key == null)
                {
                    Debug.LogWarningFormat("key:{0} is must be string !", v.key);
                    continue;
                }
                onValue(key, v.value);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
