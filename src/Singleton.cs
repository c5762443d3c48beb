/// <summary>
/// A plain class with one instance, created on first use of Instance. Init(param) runs OnInit once.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
    private static T s_instance = null;
    private bool m_inited = false;

    public static T Instance
    {
        get
        {
            if (s_instance == null) s_instance = new T();
            return s_instance;
        }
    }

    public bool Inited
    {
        get { return m_inited; }
    }

    public bool Init(object param)
    {
        if (!m_inited)
        {
            m_inited = OnInit(param);
        }
        return m_inited;
    }

    public void Uninit()
    {
        if (!m_inited) return;
        m_inited = false;
        OnUninit();
    }

    protected virtual bool OnInit(object param)
    {
        return true;
    }

    protected virtual void OnUninit()
    {
    }
}
