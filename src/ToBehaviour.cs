using UnityEngine;

/// <summary>
/// Base of the game's behaviours: Init runs OnInit once (a false result leaves it un-inited so a
/// later Init tries again); Uninit runs OnUninit once after a successful Init.
/// </summary>
public class ToBehaviour : MonoBehaviour
{
    private bool m_inited = false;

    public bool Inited
    {
        get { return m_inited; }
    }

    public bool Init()
    {
        if (!m_inited)
        {
            m_inited = OnInit();
        }
        return m_inited;
    }

    public void Uninit()
    {
        if (!m_inited) return;
        m_inited = false;
        OnUninit();
    }

    protected virtual bool OnInit()
    {
        return true;
    }

    protected virtual void OnUninit()
    {
    }

    /// <summary>
    /// Uninits and destroys the game object.
    /// </summary>
    public void Destroy()
    {
        Uninit();
        Object.Destroy(gameObject);
    }

    public T GetChild<T>(string path) where T : Component
    {
        return UnityEx.GetChild<T>(transform, path);
    }
}
