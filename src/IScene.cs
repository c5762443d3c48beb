/// <summary>
/// Base scene with empty Open and Close hooks, whose Clear calls Uninit.
/// </summary>
public class IScene : ToBehaviour
{ 
    public IScene() { }

    public virtual void Open() { }
    public virtual void Close() { }

    public virtual void Clear()
    {
        Uninit();
    }
}
