/// <summary>
/// A Wood mine: produces its goods over the world's clock (see Mine).
/// </summary>
public class MineWood : Mine
{
    public MineWood(int sceneid, MineConfig cfg) : base(sceneid, cfg)
    {
    }
}
