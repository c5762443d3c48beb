using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Layer names and numbers (Unity's built-in layers first; a new name takes the next number) and
/// setting a layer on an object tree.
/// </summary>
public static class Layer
{
    static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

    static int NameToLayer(string name)
    {
        int layer = s_names.IndexOf(name);
        if (layer < 0)
        {
            s_names.Add(name);
            layer = s_names.Count - 1;
        }
        return layer;
    }

    /// <summary>
    /// Sets the layer on obj and all its children.
    /// </summary>
    public static void SetLayer(GameObject obj, string layerName)
    {
        if (obj == null) return;
        int layer = NameToLayer(layerName);
        foreach (var t in obj.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }
}
