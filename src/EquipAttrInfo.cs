/// <summary>
/// One attribute of an equipment piece: which attribute, the colour it rolled and its value.
/// A value type: callers copy an entry, change it and store it back.
/// </summary>
public struct EquipAttrInfo
{
    public BattleAttributeIDS AttrID;
    public GoodsQuality Qualiy;
    public XNumber Value;
}
