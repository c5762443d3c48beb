/// <summary>
/// A Water mine: produces its goods over the world's clock (see Mine).
/// </summary>
public class MineWater : Mine
{
    public MineWater(int sceneid, MineConfig cfg) : base(sceneid, cfg)
    {
    }
}
