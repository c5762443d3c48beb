/// <summary>
/// A Herb mine: produces its goods over the world's clock (see Mine).
/// </summary>
public class MineHerb : Mine
{
    public MineHerb(int sceneid, MineConfig cfg) : base(sceneid, cfg)
    {
    }
}
