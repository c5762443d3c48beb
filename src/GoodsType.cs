/// <summary>
/// Kind of goods; the number is the "type" column of the goods table.
/// </summary>
public enum GoodsType
{
    RMB = 1,
    Gold = 2,
    Dao = 3,
    Immortal = 4,
    Dan = 5,
    Mat = 6,
    Goods = 7,
    Formula = 8,
    Formula_Dan = 9,
    Gift = 10,
    Equip = 11,
    Worker = 12,
    BodyExp = 13,
    Max = 14,
}
