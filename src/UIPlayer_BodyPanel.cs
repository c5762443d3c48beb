/// <summary>
/// UIPlayer1's Body tab: the body screen UIPlayerBody sits on the same object and does the work;
/// each show (the tab opened, or UIPlayer1 on top again after UISelectEquip) refreshes it.
/// </summary>
public class UIPlayer_BodyPanel : UIPlayer_PanelBase
{
    UIPlayerBody m_body;

    protected override bool OnInit()
    {
        m_body = GetComponent<UIPlayerBody>();
        return m_body != null && m_body.Init() && base.OnInit();
    }

    protected override void OnShow()
    {
        m_body.Refresh();
    }
}
