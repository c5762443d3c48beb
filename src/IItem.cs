/// <summary>
/// Anything shown as an item (goods, equipment, warehouse items).
/// </summary>
public interface IItem
{
    long ID { get; }
    string Name { get; }
    string Icon { get; }
    string Desc { get; }
    int Quality { get; }
}
