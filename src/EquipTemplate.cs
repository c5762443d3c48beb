/// <summary>
/// Equipment template (class), the number from the equipment configs.
/// </summary>
public enum EquipTemplate
{
    None = 0,
}
