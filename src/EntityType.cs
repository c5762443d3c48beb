/// <summary>
/// Kind of world entity; the name is the entity's class name (Entity.Type) and 1..6 are the
/// layers of the world view (XueYuWorldView.EntityRoot).
/// </summary>
public enum EntityType
{
    Player = 1,
    NPC = 2,
    Monster = 3,
    Building = 4,
    Mine = 5,
    Maze = 6,
    Max = 7,
}
