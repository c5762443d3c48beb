/// <summary>
/// An additional attribute of equipment (a row of equip_addition_attr); ID 0 means none.
/// </summary>
public class EquipAdditionAttribute
{
    public long ID;
    public BattleAttributeIDS AttrID;
    public XNumber MinValue;
    public XNumber MaxValue;
}
