/*
 * Lists worlds progressively. ReLoadList adds worlds from WorldCore in order up to and including
 * the first unfinished one, and m_lastIndex records where it stopped. Each row gets a WorldItem on
 * first show, wired to the panel's visit callbacks. When a visit completes the newest shown world,
 * the next world is added and the list moves to its first entry. The header button is "n" while
 * WorldCore reports fast visits available and "g" otherwise. The header text gives the fast-visit
 * interval in hours.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldPanel : PanelManager
{
    static string sys_world_not_time = "sys_world_not_time";
    static string sys_desc_title = "sys_world_desc_title";
    static string sys_desc_info = "sys_world_desc_info";
    static string sys_world_fast_desc = "sys_world_fast_desc";
    static bool s_initedWord;

    public System.Action<WorldInfo> OnWorldProcess;

    UIButton m_visitall;

    void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        sys_world_not_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_not_time);
        sys_desc_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_title);
        sys_desc_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_info);
        sys_world_fast_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_fast_desc);

    }
    /// <summary>
    /// Serves as both the show and refresh handler. The WorldItem is added and wired only when the
    /// row lacks one, so reused rows just receive new data through SetInfo.
    /// </summary>
    private void m_onShowItem(XScrollItem item)
    {
        var info = item.Data as WorldInfo;
        var rect = item.UI;
        var world = rect.GetComponent<WorldItem>();
        if (world == null)
        {
            world = item.UI.gameObject.SafeAddComponent<WorldItem>();
            world.Init();
            world.VisitSuccessAction += m_visitSuccessAction;
            world.VisitProcessAction += m_visitProcessAction;
            world.VisitFaildAction += m_visitFaildAction;
        }
        world.SetInfo(info);
    }

    void OnFastVisitCD()
    {
        if (m_visitall != null)
        {
            m_visitall.CurState = "n";
        }
    }

    /// <summary>
    /// Infos holds every world. m_lastIndex is the index of the last one added to the list.
    /// </summary>
    WorldInfo[] Infos;
    int m_lastIndex;

    void m_visitProcessAction(WorldItem e)
    {
        // Only the newest shown world reaching exactly Count reveals the next one, for example
        // Process 10 of Count 10.
        if (e.Info.ID == Infos[m_lastIndex].ID && e.Info.Process == e.Info.Count)
        {
            int addIndex = m_lastIndex + 1;
            // When that was the final world, the method returns here, so OnWorldProcess is not
            // raised.
            if (addIndex >= Infos.Length) return;
            m_listView.Add(Infos[addIndex], 0);
            m_listView.ToFirst();
            m_lastIndex = addIndex;

            m_checkFastVist();
        }
        if (OnWorldProcess != null) OnWorldProcess(e.Info);
    }
    void m_visitSuccessAction(WorldItem e)
    {
    }
    void m_visitFaildAction(WorldItem e)
    {

    }

    void m_fastDesc()
    {
        var t = this.transform.GetChild<Text>("Head/Desc");
        if (t != null)
        {
            long millSec = WorldCore.Instance.FastVisitDeltaTime;
            // Converts milliseconds to hours. For example, 7200000 / 3600000 gives 2, shown as
            // "2.0".
            float h = millSec / (1000 * 60 * (float)60);
            t.text = string.Format(sys_world_fast_desc, h.ToString("f1"));
        }
    }

    void m_checkFastVist()
    {
        if (m_visitall != null)
        {
            int count = WorldCore.Instance.GetFastVisitCount();
            if (count > 0)
            {
                m_visitall.CurState = "n";
            }
            else
            {
                m_visitall.CurState = "g";
            }
        }
    }

    protected override void m_initList()
    {
        m_initWord();
        var infoBtn = this.transform.GetChild<Button>("Head/Info");
        if (infoBtn != null)
        {
            infoBtn.onClick.RemoveAllListeners();
            infoBtn.onClick.AddListener(() =>
            {
                WindowsRoot.Open<UISystemDesc>(sys_desc_info, sys_desc_title);
            });
        }

        // Both callbacks use the same handler, so a refresh re-applies data the same way as a
        // first show.
        m_listView.OnShow = m_onShowItem;
        m_listView.OnRefresh = m_onShowItem;

        ReLoadList();

        m_visitall = this.transform.GetChild<UIButton>("Head/UIButton");
        if( m_visitall != null )
        {
            m_checkFastVist();

            m_visitall.ClickAction = (s) =>
            {
                // In state "g", the click only shows a bubble on UIMain, and only when that window
                // is open.
                if (s == "g")
                {
                    var win = WindowsRoot.GetOpened<UIMain>();
                    if (win != null)
                    {
                        win.RoleBubble(sys_world_not_time);
                    }
                }
                else
                {
                    WorldCore.Instance.FastVisitAll();
                    // The button state is re-checked after visiting all, since the available count
                    // may have changed.
                    m_checkFastVist();
                }
            };
        }

        m_fastDesc();
    }

    public override void ReLoadList()
    {
        m_listView.Clear();
        Infos = WorldCore.Instance.GetAllWorldInfo();
        for (int i = 0; i < Infos.Length; i++)
        {
            m_listView.Add(Infos[i], 0);
            m_lastIndex = i;
            // Stops after adding the first unfinished world. With progress [done, done, 3/10,
            // 0/10], three worlds are added and m_lastIndex is 2.
            if (Infos[i].Process < Infos[i].Count) break;
        }
        m_fastDesc();
    }

    protected override void OnRefresh()
    {
        base.OnRefresh();
        // Every WorldItem under the panel redraws itself, which also restarts any cooldown timers.
        var worlds = this.gameObject.GetComponentsInChildren<WorldItem>();
        for (int i = 0; i < worlds.Length; i++)
        {
            worlds[i].Refresh();
        }
        m_fastDesc();
    }
}
