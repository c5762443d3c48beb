using UnityEngine;

/// <summary>
/// A tab panel of UIDuanZao: Show inits it once, shows it and calls OnShow; Refresh shows its
/// data again; Close hides it and calls OnClose.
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

    public void Show()
    {
        if (!Init())
            return;
        setActive(true);
        OnShow();
    }

    public void Refresh()
    {
        if (Inited && gameObject.activeSelf)
            OnShow();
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
