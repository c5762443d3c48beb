using UnityEngine;

/// <summary>
/// Engine helpers used as static calls and as extensions.
/// </summary>
public static class UnityEx
{
    /// <summary>
    /// A position no valid point has; Valid tells it apart.
    /// </summary>
    public static readonly Vector3 InvalidVect3 = new Vector3(float.MinValue, float.MinValue, float.MinValue);

    public static bool Valid(Vector3 v)
    {
        return v != InvalidVect3;
    }

    /// <summary>
    /// The component T on the child at path ("a/b"; "" or null is the root itself); null when the
    /// child or the component is absent.
    /// </summary>
    public static T GetChild<T>(this Transform root, string path) where T : Component
    {
        if (root == null) return null;
        var child = string.IsNullOrEmpty(path) ? root : root.Find(path);
        if (child == null) return null;
        return child.GetComponent<T>();
    }

    /// <summary>
    /// The child named name, created under root when absent.
    /// </summary>
    public static Transform SafeGetChild(this Transform root, string name)
    {
        var child = root.Find(name);
        if (child == null)
        {
            child = new GameObject(name).transform;
            child.SetParent(root, false);
        }
        return child;
    }

    public static T SafeAddComponent<T>(this GameObject obj) where T : Component
    {
        var comp = obj.GetComponent<T>();
        if (comp == null) comp = obj.AddComponent<T>();
        return comp;
    }

    /// <summary>
    /// Destroys the children of root, keeping the first keepCount (templates).
    /// </summary>
    public static void RemoveChilds(this Transform root, int keepCount = 0)
    {
        for (int i = root.childCount - 1; i >= keepCount; --i)
        {
            m_remove(root.GetChild(i));
        }
    }

    /// <summary>
    /// Destroys the children of root except keep.
    /// </summary>
    public static void RemoveChilds(this Transform root, Transform keep)
    {
        for (int i = root.childCount - 1; i >= 0; --i)
        {
            var child = root.GetChild(i);
            if (child != keep) m_remove(child);
        }
    }

    static void m_remove(Transform child)
    {
        // Detached first, so childCount and GetChild see the change at once.
        child.SetParent(null, false);
        UnityEngine.Object.Destroy(child.gameObject);
    }
}
