/// <summary>
/// A Iron mine: produces its goods over the world's clock (see Mine).
/// </summary>
public class MineIron : Mine
{
    public MineIron(int sceneid, MineConfig cfg) : base(sceneid, cfg)
    {
    }
}
