/// <summary>
/// An additional attribute with its roll rules: growth per level, the quality it belongs to,
/// the item it costs, its weight and the equipment types (index EquipType - 1) it may appear on.
/// </summary>
public class BaseEquipAdditionAttribute
{
    public EquipAdditionAttribute AttributeInfo;
    public float _max_grow_percent;
    public int _quality_limit;
    public long _item_id;
    public long _item_count;
    public long _weight;
    public bool[] _equipType;
}
