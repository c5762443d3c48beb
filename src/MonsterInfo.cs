/// <summary>
/// A monster an area of a scene can meet: its id, draw weight, how many at most, lowest level.
/// </summary>
public class MonsterInfo
{
    public int id;
    public int Weight;
    public int MaxCount;
    public int MinLevel;
}
