/// <summary>
/// Warehouse bound to an owner entity: Init rejects a null owner, stores it, then loads its
/// contents from the config through Create.
/// </summary>
public class EntityWarehouse<T> : Warehouse where T : IEntity
{
    public EntityWarehouse():base()
    {

    }
    public T Owner { get; protected set; }

    public bool Init(T owner, WarehouseConfig cfg)
    {
        if (owner == null) return false;

        Owner = owner;

        return Create(cfg);
    }
}
