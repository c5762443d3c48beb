using UnityEngine;

/// <summary>
/// A tab panel of UIPlayer1: Show inits it once, shows it and calls OnShow; Close hides it.
/// m_win is the window it sits in.
/// </summary>
public class UIPlayer_PanelBase : UIBehaviour
{
    protected Window m_win;

    // A tab starts hidden (as in the window's prefab); Show opens the one chosen.
    void Awake() { gameObject.SetActive(false); }

    protected override bool OnInit()
    {
        for (Transform t = transform.parent; t != null && m_win == null; t = t.parent)
            m_win = t.GetComponent<Window>();
        return base.OnInit();
    }

    public void Show()
    {
        if (!Init())
            return;
        setActive(true);
        OnShow();
    }

    public void Close()
    {
        setActive(false);
        OnClose();
    }

    protected virtual void OnShow() { }
    protected virtual void OnClose() { }
}
