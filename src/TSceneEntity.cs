/// <summary>
/// A SceneEntity whose entity is of type T.
/// </summary>
public class TSceneEntity<T> : SceneEntity where T : Entity
{
    public new T entity
    {
        get { return base.entity as T; }
    }
}
