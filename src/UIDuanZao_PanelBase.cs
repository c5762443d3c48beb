using UnityEngine;

/// <summary>
/// A tab panel of UIDuanZao: Show shows it, inits it once and calls OnShow (the tab's first show,
/// which may reset it); Refresh (a window above closed) keeps what is shown;
/// Close hides it and calls OnClose.
/// </summary>
public class UIDuanZao_PanelBase : UIBehaviour
{
    /// <summary>
    /// The tabs start hidden, as in the window's prefab; UIDuanZao shows the chosen one.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shown before its first Init, so the init finds its children active.
    /// </summary>
    public void Show()
    {
        setActive(true);
        if (!Init())
        {
            setActive(false);
            return;
        }
        OnShow();
    }

    public void Refresh()
    {
        // Nothing to redo: each tab redraws as its actions happen, so what it shows is current.
    }

    public void Close()
    {
        if (!gameObject.activeSelf)
            return;
        setActive(false);
        OnClose();
    }

    protected virtual void OnShow() { }
    protected virtual void OnClose() { }
}
