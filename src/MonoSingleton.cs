using UnityEngine;

/// <summary>
/// The one component of type T in the scene. Instance is set when the component awakes (it is
/// never created here, so it is null until then) and cleared when it is destroyed. Init (OnInit)
/// runs at Start, after every object of the first scene has awoken; calling Init earlier is fine.
/// </summary>
public class MonoSingleton<T> : ToBehaviour where T : MonoSingleton<T>
{
    private static T s_instance = null;

    public static T Instance
    {
        get { return s_instance; }
    }

    protected virtual void Awake()
    {
        s_instance = this as T;
    }

    protected virtual void Start()
    {
        Init();
    }

    protected virtual void OnDestroy()
    {
        Uninit();
        if (s_instance == this) s_instance = null;
    }
}
