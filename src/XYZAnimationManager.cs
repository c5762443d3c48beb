using UnityEngine;

/// <summary>
/// Makes a new animation from the prefab at a resource path. Art that is missing comes back as a
/// blank object, which then gets an XYZAnimation without frames, so the result is never null.
/// </summary>
public static class XYZAnimationManager
{
    public static XYZAnimation Get(string path)
    {
        GameObject go = GameObject.Instantiate(ResourceMgr.Load<GameObject>(path)) as GameObject;
        XYZAnimation ani = go.GetComponent<XYZAnimation>();
        return ani != null ? ani : go.AddComponent<XYZAnimation>();
    }
}
