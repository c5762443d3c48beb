/// <summary>
/// Equipment slot, 1-based; (int)max is the length of 1-based arrays. Max is the same value.
/// </summary>
public enum EquipType
{
    Wepon = 1,
    Armer_in_up = 2,
    Armer_in_down = 3,
    Hand = 4,
    Armer_out_up = 5,
    Armer_out_down = 6,
    Shoose = 7,
    Jewelry = 8,
    max = 9,
    Max = max,
}
