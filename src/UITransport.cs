/*
 * Displays one SceneEntity passed at open: its name, dialog, level, durability, state and a
 * scrolling list of its commands. Opening stores the target and subscribes to the game clock and
 * the target's state changes, so OnRefresh reruns on each tick and rebuilds the command list every
 * time. Closing unsubscribes before dropping the target. m_onshowMenu fills each list cell and
 * binds its button to the cell's command. FindCommondCtrlByTag lets other code find a command's
 * button by its tag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITransport : Window
{
    Text                m_title;
    Text                m_roleDialog;
    Button              m_close;
    XScrollView         m_menuRoot;
    UINormalBG          m_titleBG;

    RectTransform       Info_Level;
    RectTransform       Info_MaxLevel;
    RectTransform       Info_Durable;
    RectTransform       Info_State;

    

    public string Title
    {
        set{
            if( m_title != null){m_title.text            = value;}
        }
    }
    public string Dialog
    {
        set{
            if( m_roleDialog != null)m_roleDialog.text   = value;
        }
    }
    /// <summary>
    /// Each info setter looks up its row's Value child on every call and skips missing nodes.
    /// </summary>
    long Level
    {
        set{
            if( Info_Level!= null)
            {
                Text txt  = Info_Level.GetChild<Text>("Value");
                if( txt != null)
                    txt.text = value.ToString();
            }
        }
    }
    long MaxLevel
    {
        set{
            if( Info_MaxLevel != null)
            {
                Text txt  = Info_MaxLevel.GetChild<Text>("Value");
                if( txt != null)
                    txt.text = value.ToString();
            }
        }
    }
    /// <summary>
    /// A max of 0 hides the durability row and the background fill. Otherwise the fill shows
    /// cur/max clamped to 0–1: 10/100 is 0.1 and red, 50/100 is yellow, 90/100 is green. At 0 or
    /// below, the colour from the previous call stays.
    /// </summary>
    void SetDurable( int cur, int max)
    {
        if( max == 0 )
        {
            if( Info_Durable != null)
                Info_Durable.gameObject.SetActive(false);
            m_titleBG.showFillBg(false);
        }
        else
        {
            if( Info_Durable != null)
            {
                Text txt  = Info_Durable.GetChild<Text>("Value");
                if( txt != null)
                    txt.text = string.Format("{0}/{1}", cur, max);

                Info_Durable.gameObject.SetActive(true);
            }
            m_titleBG.showFillBg(true);

            float rate = (float)cur / (float)max;
            if(  rate <= 0)
            {}
            else if ( rate <= 0.15f)
                m_titleBG.setFillColor(Color.red);
            else if ( rate <= 0.8f)
                m_titleBG.setFillColor(Color.yellow);
            else
                m_titleBG.setFillColor(Color.green);
            
            m_titleBG.setFillAmount(Mathf.Clamp01(rate));
        }
    }
    string State
    {
        set{
            if( Info_State != null)
            {
                Text txt  = Info_State.GetChild<Text>("Value");
                if( txt != null)
                    txt.text = value;
            }
        }
    }

    protected override bool OnInit()
    {
        base.OnInit();

        m_title          = this.transform.GetChild<Text>("Title/Text");
        m_close          = this.transform.GetChild<Button>("Title/Close");
        m_titleBG        = this.transform.GetChild<UINormalBG>("Title/BG");
        m_menuRoot       = this.transform.GetChild<XScrollView>("Actions/List");
        if( m_menuRoot != null)
        {
            m_menuRoot.OnShow = m_onshowMenu;
        }

        Info_Level       = this.transform.GetChild<RectTransform>("Info/Level");
        Info_MaxLevel    = this.transform.GetChild<RectTransform>("Info/MaxLevel");
        Info_Durable     = this.transform.GetChild<RectTransform>("Info/Durable");
        Info_State       = this.transform.GetChild<RectTransform>("Info/State");

        m_roleDialog     = this.transform.GetChild<Text>("Dialog/Text");

        m_close.onClick.AddListener(()=>{
            this.Close();
        });

        // A no-op at init, because m_target is still null.
        OnShow(false);
        return true;
    }

    /// <summary>
    /// Called by the scroll view for each shown cell. It writes the command's description and
    /// colours it red when the command is a GotoXueYuWorld whose world LevelLimit exceeds the
    /// player's level. It then binds the button to Execute.
    /// </summary>
    void m_onshowMenu(XScrollItem item)
    {
        CommandCell cmd = item.Data as CommandCell;
        RectTransform cu   = item.UI;

        
        Button  btn        = cu.GetComponent<Button>();
        Text    txt        = cu.GetChild<Text>("Text");

        txt.text           = cmd.Desc;

        GameCommand_GotoXueYuWorld _cmd = cmd as GameCommand_GotoXueYuWorld;
        if( _cmd != null )
        {
            if( _cmd.World.LevelLimit > PlayerBodyCore.Instance.Level)
            {
                txt.color = Color.red;
            }
            else
                txt.color = Color.white;
        }
        else
            txt.color = Color.white;
        
     

        // Clearing first stops a cell shown again from stacking handlers and running several
        // commands per click.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(()=>{
            cmd.Execute();
        });

        cu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Commands that are null or have an empty Desc never enter the list.
    /// </summary>
    protected void AddMenu(CommandCell cmd)
    {
        if( cmd == null || string.IsNullOrEmpty(cmd.Desc) )
            return;

        m_menuRoot.Add(cmd);
    }
    /// <summary>
    /// The list is cleared first, so a null target or a null menu leaves it empty.
    /// </summary>
    void loadMenu()
    {
        m_menuRoot.Clear();

        if( m_target == null )
            return;

        CommandCell[] cmds  = m_target.getMenu();
        if( cmds == null)
            return;
        for( int i = 0; i < cmds.Length; ++i)
            AddMenu(cmds[i]);
    }

    SceneEntity         m_target;
    public SceneEntity Target{get{return m_target;}}

    /// <summary>
    /// Runs on open, on every Game.OnClock tick and on each target state change, and rebuilds the
    /// menu each time.
    /// </summary>
    protected override void OnRefresh()
    {
        if( m_target == null)
            return;

        this.Title      = m_target.Name;
        this.Dialog     = m_target.Dialog;
        this.Level      = m_target.Level;
        this.MaxLevel   = m_target.MaxLevel;
        this.State      = m_target.StateName;
        this.SetDurable(m_target.Durable, m_target.MaxDurable);

        loadMenu();
    }

    void clockRefresh(WorldTime wt)
    {
        Refresh();
    }

    /// <summary>
    /// Adds or removes the clock and state handlers. It returns early without a target, so it has
    /// to run while m_target is still set.
    /// </summary>
    protected void OnShow(bool show)
    {
        if( m_target == null)
            return;
        if( show )
        {
            Game.OnClock      += clockRefresh;
            m_target.OnStateChange += this.Refresh;
        }
        else
        {
            Game.OnClock      -= clockRefresh;
            m_target.OnStateChange -= this.Refresh;
        }
    }

    protected override bool OnOpen(object[] param)
    {
        if( m_menuRoot != null)
            m_menuRoot.transform.RemoveChilds(1);
        // If the parameter isn't a SceneEntity, m_target stays null, so OnShow subscribes nothing
        // and OnRefresh shows nothing.
        m_target = GetParamAt(param, 0) as SceneEntity;

        OnShow(true);

        return true;
    }

    protected override void OnClose()
    {
        // Unsubscribing must come before m_target is cleared, because OnShow returns early once
        // the target is null.
        OnShow(false);
        m_target = null;
    }
    /// <summary>
    /// 根据按钮的tag找到对应的按钮object返回,如果没有找到或者没有展示到当前视图则返回null;自动显示未显示的功能按键
    /// </summary>
    public Transform FindCommondCtrlByTag(string tag, bool bAutoShow = false)
    {
        // Scans items in order and returns the first tag match that is visible and has a UI. With
        // bAutoShow, a hidden match is scrolled to through ShowIndex and its UI returned after
        // that call. Without it, the scan moves on to later matches and ends in null.
        var arrItems = m_menuRoot.GetAllItems();
        if (arrItems == null || arrItems.Length == 0)
        {
            return null;
        }
      
        for (int i = 0; i < arrItems.Length; i++)
        {
            var hscrollItem = arrItems[i];
            var itemCmd = hscrollItem.Data as CommandCell;
            if (itemCmd != null && itemCmd.Tag == tag)
            {
                if (hscrollItem.Visbale && hscrollItem.UI != null)
                {
                    return hscrollItem.UI;
                }
                else if(bAutoShow)  // 未显示的话视情况触发显示
                {
                    m_menuRoot.ShowIndex(hscrollItem.Index);
                    return hscrollItem.UI;
                }
            }
        }
        return null;
    }

    
}
