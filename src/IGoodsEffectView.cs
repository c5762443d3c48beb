/// <summary>
/// Shows the use of a good: plays its effect's view, then calls cb.
/// </summary>
public interface IGoodsEffectView
{
    void Play(GoodsItem goods, EffectInfo eff, System.Action cb);
}
