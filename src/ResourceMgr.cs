using System;
using UnityEngine;

/// <summary>
/// Maps the game's resource names to paths under Resources:
/// configs "Config/NAME" (text), windows "UI/&lt;type name&gt;", prefabs "Package/Prefabs/&lt;name&gt;",
/// package paths "Package/&lt;path&gt;", other paths as given.
/// </summary>
public static class ResourceMgr
{
    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path)) return null;
        return Resources.Load<T>(path);
    }

    /// <summary>
    /// The Lua text of a config ("Config/NAME"), or null when there is none.
    /// </summary>
    public static string LoadLuaStr(string name)
    {
        var text = Load<TextAsset>(name);
        return text != null ? text.text : null;
    }

    /// <summary>
    /// The bytes of a Lua file for require, or null when there is none.
    /// </summary>
    public static byte[] LoadLua(string file)
    {
        var text = Load<TextAsset>(file);
        return text != null ? text.bytes : null;
    }

    /// <summary>
    /// The window component (of the type named typeName) on the view "UI/typeName", or null.
    /// </summary>
    public static UnityEngine.Object LoadUI(string typeName)
    {
        var type = Type.GetType(typeName);
        var view = Load<GameObject>("UI/" + typeName);
        if (type == null || view == null) return null;
        return view.GetComponent(type);
    }

    public static T LoadPrefab<T>(string name) where T : UnityEngine.Object
    {
        return Load<T>("Package/Prefabs/" + name);
    }

    public static T LoadPackage<T>(string path) where T : UnityEngine.Object
    {
        return Load<T>("Package/" + path);
    }

    /// <summary>
    /// A new copy of the prefab name ("Package/Prefabs/name"), or null when there is none.
    /// </summary>
    public static T Instantiate<T>(string name) where T : UnityEngine.Object
    {
        var prefab = LoadPrefab<T>(name);
        return prefab != null ? UnityEngine.Object.Instantiate(prefab) : null;
    }
}
