/// <summary>
/// A panel that adds nothing to PanelManager's behavior.
/// </summary>
public class ElixirPanel : PanelManager
{

}
