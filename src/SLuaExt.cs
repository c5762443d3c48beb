/*
 * Extension methods that call Lua functions and read typed values from Lua tables. They return a
 * caller-supplied default when the function or table is null, the value is missing or a conversion
 * throws, and they log exceptions. Overloads taking an int key add 1, so a zero-based C# index
 * reads Lua's one-based slot. Array readers defer to Lua.ToArray, and ToStringEx writes a table
 * back out as Lua-style text.
 */
using System;
using UnityEngine;

/// <summary>
/// 增加部分extend
/// </summary>
public static class SLuaExt
{

    /// <summary>
    /// 带返回值的函数
    /// </summary>
    /// <typeparam name="RT"></typeparam>
    /// <param name="fn"></param>
    /// <param name="def"></param>
    /// <returns></returns>
    public static RT CallRet<RT>(this SLua.LuaFunction fn, RT def)
    {
        try
        {
            if (fn == null)
            {
                return def;
            }
            // Casting a null result to a value type, or a result of another type, throws and is
            // caught, giving def.
            return (RT)fn.call();
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
            return def;
        }
    }

    /// <summary>
    /// 带返回值的函数
    /// </summary>
    /// <typeparam name="RT"></typeparam>
    /// <param name="fn"></param>
    /// <param name="def"></param>
    /// <returns></returns>
    public static RT CallRet<RT, T0>(this SLua.LuaFunction fn, RT def, T0 param0)
    {
        try
        {
            if (fn == null)
            {
                return def;
            }
            // Same fallback rules as the parameterless overload, with one argument passed to the
            // function.
            return (RT)fn.call(param0);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
            return def;
        }
    }


    /// <summary>
    /// 带返回值的函数
    /// </summary>
    /// <typeparam name="RT"></typeparam>
    /// <param name="fn"></param>
    /// <param name="def"></param>
    /// <returns></returns>
    public static RT CallRet<RT, T0, T1>(this SLua.LuaFunction fn, RT def, T0 param0, T1 param1)
    {
        try
        {
            if (fn == null)
            {
                return def;
            }
            // The two arguments are passed in order; any failure yields def.
            return (RT)fn.call(param0, param1);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
            return def;
        }
    }


    /// <summary>
    /// 带返回值的函数
    /// </summary>
    /// <typeparam name="RT"></typeparam>
    /// <param name="fn"></param>
    /// <param name="def"></param>
    /// <returns></returns>
    public static RT CallRet<RT, T0, T1, T2>(this SLua.LuaFunction fn, RT def, T0 param0, T1 param1, T2 param2)
    {
        try
        {
            if (fn == null)
            {
                return def;
            }
            // The three arguments are passed in order; any failure yields def.
            return (RT)fn.call(param0, param1, param2);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
            return def;
        }
    }

    public static T GetEnum<T>(this SLua.LuaTable table, string key, T def)
    {
        if (table == null)
        {
            return def;
        }

        // The raw value, possibly null, is handed to Utils.ToEnum together with def.
        return Utils.ToEnum<T>(table[key], def);
    }
    public static T GetEnum<T>(this SLua.LuaTable table, int key, T def)
    {
        if (table == null)
        {
            return def;
        }

        // Index 0 reads Lua element [1], and index 2 reads [3].
        key += 1;
        return Utils.ToEnum<T>(table[key], def);
    }

    public static double GetNum(this SLua.LuaTable table, string key, double def = 0)
    {
        try
        {
            if (table == null)
            {
                return def;
            }

            var v = table[key];
            if (v == null)
            {
                return def;
            }
            // This unboxes, so only a stored double succeeds; any other boxed type throws, is
            // logged and gives def.
            return (double)v;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return def;
        }
    }
    /// <summary>
    /// def is an int, widened to double on return.
    /// </summary>
    public static double GetNum(this SLua.LuaTable table, int key, int def = 0)
    {
        try
        {
            if (table == null)
            {
                return def;
            }
            key += 1;
            var v = table[key];
            if (v == null)
            {
                return def;
            }
            return (double)v;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return def;
        }
    }

    public static bool GetBool(this SLua.LuaTable table, string key, bool def = false)
    {
        try
        {
            if (table == null)
            {
                return def;
            }

            // A missing key gives def, so a stored false and a nil differ only when def is true.
            if ((table[key]) == null)
            {
                return def;
            }
            // Indexes the table a second time; a non-bool value throws and falls back to def.
            return (bool)(table[key]);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return def;
        }
    }

    public static bool GetBool(this SLua.LuaTable table, int key, bool def = false)
    {
        try
        {
            if (table == null)
            {
                return def;
            }

            key += 1;
            if ((table[key]) == null)
            {
                return def;
            }
            return (bool)(table[key]);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return def;
        }
    }

    public static string GetStr(this SLua.LuaTable table, string key, string def = null)
    {
        try
        {
            if (table == null)
            {
                return def;
            }

            var v = table[key];
            // Non-string values are turned into text by ToString, so a number also yields a
            // string.
            return v == null ? def : v.ToString();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return def;
        }
    }


    /// <summary>
    /// Same as the string-key overload, with the key shifted up by one.
    /// </summary>
    public static string GetStr(this SLua.LuaTable table, int key, string def = null)
    {
        try
        {
            if (table == null)
            {
                return def;
            }
            key += 1;
            var v = table[key];
            return v == null ? def : v.ToString();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return def;
        }
    }

    public static T[] GetArray<T>(this SLua.LuaTable table, string key)
    {
        try
        {
            if (table == null)
            {
                return null;
            }

            // as gives null for a missing or non-table value, so the result is null rather than an
            // exception.
            SLua.LuaTable subTable = table[key] as SLua.LuaTable;
            // Elements that fail conversion become default(T), for example 0 for int.
            return subTable == null ? null : Lua.ToArray<T>(subTable, default(T));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public static int[] GetIntArray(this SLua.LuaTable table, string key)
    {
        try
        {
            if (table == null)
            {
                return null;
            }

            SLua.LuaTable subTable = table[key] as SLua.LuaTable;
            // Elements that fail conversion become 0.
            return subTable == null ? null : Lua.ToIntArray(subTable);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public static float[] GetFloatArray(this SLua.LuaTable table, string key)
    {
        try
        {
            if (table == null)
            {
                return null;
            }

            SLua.LuaTable subTable = table[key] as SLua.LuaTable;
            // Elements that fail conversion become 0.0f.
            return subTable == null ? null : Lua.ToFloatArray(subTable);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    /// <summary>
    /// Renders the table recursively as {key=value;...}, with a semicolon after every entry
    /// including the last, and skips entries whose key or value is null. A null table makes the
    /// foreach throw, and nothing here catches it.
    /// </summary>
    public static string ToStringEx(this SLua.LuaTable table)
    {
        string resource = "{";
        foreach (var val in table)
        {
            var vv = val.value;
            if (vv == null)
            {
                continue;
            }

            var kk = val.key;
            if (kk == null)
            {
                continue;
            }

            string k = string.Empty;
            string v = string.Empty;
            // Exact type comparison; a nested table recurses into ToStringEx.
            if (vv.GetType() == typeof(SLua.LuaTable))
            {
                v = (vv as SLua.LuaTable).ToStringEx();
            }
            else if (vv.GetType() == typeof(string))
            {
                // A string already wrapped in double quotes is kept as it is; any other string
                // goes through ConfigValue.QuoteStr.
                v = vv.ToString();
                // An empty string value is quoted as well.
                if (v.Length == 0 || v[0] != '"' || v[v.Length - 1] != '"')
                {
                    v = ConfigValue.QuoteStr(vv.ToString());
                }
            }
            else
            {
                v = vv.ToString();
            }

            long x = 0;
            if (kk.GetType() == typeof(SLua.LuaTable))
            {
                k = (kk as SLua.LuaTable).ToStringEx();
            }
            else if (long.TryParse(kk.ToString(), out x))
            {
                k = "[" + x.ToString() + "]";
            }
            else
            {
                k = kk.ToString();
            }
            // Concatenates one entry per pass, building a new string each time.
            resource += k + "=" + v + ";";
        }
        resource += "}";
        return resource;
    }
}
