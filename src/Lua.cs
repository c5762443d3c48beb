/*
 * Wraps an SLua server as a singleton. OnInit creates and initialises the server and routes script
 * file loads to ResourceMgr.LoadLua; after that, DoString runs code on the main state. ToArray
 * copies a table's values into a typed array through ValueConvert, and the other array helpers
 * build on it. Script errors are logged and turned into null or a default value rather than
 * thrown.
 */
using UnityEngine;
using System.Collections.Generic;

using SLua;

public class Lua : Singleton<Lua>
{
    LuaSvr m_lua = null;

    /// <summary>
    /// Reads the static main state rather than m_lua, so it does not depend on this instance's
    /// field.
    /// </summary>
    public SLua.LuaState LuaState
    {
        get
        {
            return LuaSvr.mainState;
        }
    }

    protected override bool OnInit(object param)
    {
        m_lua = new LuaSvr();
        // param is cast with as, so anything other than an Action gives a null callback.
        m_lua.init(null, param as System.Action, SLua.LuaSvrFlag.LSF_BASIC | LuaSvrFlag.LSF_DEBUG);
        LuaState.loaderDelegate = OnLoadFile;
        return base.OnInit(param);
    }

    /// <summary>
    /// absoluteFn is left unchanged; only the bytes are supplied.
    /// </summary>
    static byte[] OnLoadFile(string fileName, ref string absoluteFn)
    {
        return ResourceMgr.LoadLua(fileName);
    }

    protected override void OnUninit()
    {
        m_lua = null;
        Debug.Log("Lua.OnUninit---");
    }

    public object DoString(string script)
    {
        try
        {
            // m_lua is null before OnInit and after OnUninit, so a script then returns null
            // without running.
            if (m_lua == null)
            {
                return null;
            }
            return LuaState.doString(script);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public T DoString<T>(string script, T def)
    {
        var return_value = DoString(script);
        if (return_value == null)
        {
            return def;
        }

        // A null result, from Lua nil or a caught error, yields def; a non-null result of another
        // type throws on this cast.
        return (T)return_value;
    }


    /// <summary>
    /// 获取字符串数组
    /// </summary>
    /// <param name="tb"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public string[] GetStrArray(LuaTable tb, string key, string def = "")
    {
        if (tb == null || string.IsNullOrEmpty(key))
        {
            return null;
        }
        if (LuaState == null)
        {
            return null;
        }

        try
        {
            // A value that is not a table throws here and is logged below.
            tb = (LuaTable)tb[key];
            if (tb == null)
            {
                return null;
            }

            return ToArray<string>(tb, def);
        }
        catch (System.Exception ex)
        {
            Debug.LogErrorFormat("Get key {0} value exception:{1}", key, ex.Message);
            return null;
        }
    }
    /// <summary>
    /// Reused buffer, cleared at the start of each ToArray call.
    /// </summary>
    static List<object> s_objList = new List<object>(8);
    public static T[] ToArray<T>(LuaTable tb, T def)
    {
        try
        {
            if (tb == null)
            {
                return null;
            }

            s_objList.Clear();
            foreach (var val in tb)
            {
                s_objList.Add(val.value);
            }

            T[] array = new T[s_objList.Count];
            for (int i = 0; i < s_objList.Count; i++)
            {
                T v;

                // An element that fails conversion becomes def, so the array length equals the
                // entry count.
                if (ValueConvert.Convert<T>(s_objList[i], out v))
                {
                    array[i] = v;
                }
                else
                {
                    array[i] = def;
                }
            }

            return array;
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public static T[] ToArray<T>(LuaTable tb)
    {
        return ToArray<T>(tb, default(T));
    }

    public static int[] ToIntArray(LuaTable tb)
    {
        return ToArray<int>(tb, 0);
    }

    public static float[] ToFloatArray(LuaTable tb)
    {
        return ToArray<float>(tb, 0.0f);
    }

    public static long[] ToLongArray(LuaTable tb)
    {
        return ToArray<long>(tb, 0L);
    }

    public static double[] ToDoubleArray(LuaTable tb)
    {
        return ToArray<double>(tb, 0);
    }
}
