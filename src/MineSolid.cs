/// <summary>
/// A Solid mine: produces its goods over the world's clock (see Mine).
/// </summary>
public class MineSolid : Mine
{
    public MineSolid(int sceneid, MineConfig cfg) : base(sceneid, cfg)
    {
    }
}
