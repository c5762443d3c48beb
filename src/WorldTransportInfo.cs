/// <summary>
/// One destination of a post (驿站): the world to travel to and the body level it needs.
/// </summary>
public class WorldTransportInfo
{
    public string worldID;
    public long UnlockLevel;
}
