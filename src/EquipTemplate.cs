/// <summary>
/// Equipment template (EquipConfig "c"); with the EquipType it keys weapon_part_temp
/// (template*100 + type) and weapon_item_temp (EquipInfoTempConfigs.CalcID).
/// </summary>
public enum EquipTemplate
{
    Temp0 = 0,
    Temp1 = 1,
    Temp2 = 2,
    Temp3 = 3,
}
