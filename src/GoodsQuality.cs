/// <summary>
/// Item quality; the numbers index GoodsQualityColor's colours and names (0..6). Equipment is
/// made White..Yellow (EquipFormula) and recast up to Red.
/// </summary>
public enum GoodsQuality
{
    Gray = 0,
    White = 1,
    Green = 2,
    Blue = 3,
    Purple = 4,
    Yellow = 5,
    Red = 6,
    max = 7,
}
