/*
 * Hosts four tab panels and their tab buttons in one window and shows one panel at a time. OnInit
 * finds the panels and buttons by path and wires each button to m_showPanel with its tab index.
 * OnOpen picks the starting tab from its first argument. m_showPanel is the one place that sets
 * the button states and swaps m_curPanel, which OnRefresh shows again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayer1 : Window
{
    UIButton m_btn_soul;
    UIButton m_btn_body;
    UIButton m_btn_weapon;
    UIButton m_btn_heads;

    UIPlayer_SoulPanel m_soulPanel;
    UIPlayer_BodyPanel m_bodyPanel;
    UIPlayer_WeaponPanel m_weaponPanel;
    UIPlayer_headsPanel m_headsPanel;


    UIPlayer_PanelBase m_curPanel;//当前面板
    protected override bool OnInit()
    {
        m_soulPanel = transform.GetChild<UIPlayer_SoulPanel>("Root/TablePanel/Soul");
        m_bodyPanel = transform.GetChild<UIPlayer_BodyPanel>("Root/TablePanel/Body");
        m_weaponPanel = transform.GetChild<UIPlayer_WeaponPanel>("Root/TablePanel/Weapon");
        m_headsPanel = transform.GetChild<UIPlayer_headsPanel>("Root/TablePanel/Heads");

        m_btn_soul = transform.GetChild<UIButton>("Root/TableButton/Soul");
        if (m_btn_soul != null)
        {
            // The callback receives the button's state. Only "n" switches tabs, so clicking the
            // tab that m_showPanel has already marked "s" does nothing.
            m_btn_soul.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    m_showPanel(0);
                }
            };
        }
        m_btn_body = transform.GetChild<UIButton>("Root/TableButton/Body");
        if (m_btn_body != null)
        {
            m_btn_body.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    m_showPanel(1);
                }
            };
        }
        m_btn_weapon = transform.GetChild<UIButton>("Root/TableButton/Weapon");
        if (m_btn_weapon != null)
        {
            m_btn_weapon.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    m_showPanel(2);
                }
            };
        }
        m_btn_heads = transform.GetChild<UIButton>("Root/TableButton/Heads");
        if (m_btn_heads != null)
        {
            m_btn_heads.ClickAction = (s) =>
            {
                if(s == "n")
                {
                    m_showPanel(3);
                }
            };
        }
        var tclose = transform.GetChild<Button>("Root/TableButton/Close");
        if(tclose != null)
        {
            tclose.onClick.AddListener(() => { Close(); });
        }
        FullWindow = true;
        return base.OnInit();
    }
    
    protected override void OnBack()
    {
        Close();
    }

    protected override bool OnOpen(params object[] param)
    {
        int type = 0;
        if (param != null && param.Length > 0)
        {
            // If parsing fails, TryParse sets type to 0, so a bad argument opens the soul tab. An
            // argument of "2" opens the weapon tab, and no argument also gives 0.
            int.TryParse(param[0].ToString(), out type);
        }
        m_showPanel(type);
        return true;
    }

    /// <summary>
    /// Resets every tab to "n", closes the previous panel, then marks the chosen tab "s" and shows
    /// its panel. An index outside 0 to 3 leaves every tab unselected and m_curPanel null.
    /// </summary>
    void m_showPanel(int type)
    {
        m_btn_soul.CurState = "n";
        m_btn_body.CurState = "n";
        m_btn_weapon.CurState = "n";
        m_btn_heads.CurState = "n";
        // Closing before showing keeps at most one panel open.
        if (m_curPanel != null)
        {
            m_curPanel.Close();
            m_curPanel = null;
        }
        if (type == 0)
        {
            m_btn_soul.CurState = "s";
            if (m_soulPanel != null)
            {
                m_soulPanel.Show();
                m_curPanel = m_soulPanel;
            }
        }
        else if (type == 1)
        {
            m_btn_body.CurState = "s";
            if (m_bodyPanel != null)
            {
                m_bodyPanel.Show();
                m_curPanel = m_bodyPanel;
            }
        }
        else if (type == 2)
        {
            m_btn_weapon.CurState = "s";
            if (m_weaponPanel != null)
            {
                m_weaponPanel.Show();
                m_curPanel = m_weaponPanel;
            }
        }
        else if (type == 3)
        {
            m_btn_heads.CurState = "s";
            if (m_headsPanel != null)
            {
                m_headsPanel.Show();
                m_curPanel = m_headsPanel;
            }
        }
    }
    /// <summary>
    /// Shows the active panel again so it redraws with current data.
    /// </summary>
    protected override void OnRefresh()
    {
        if (m_curPanel != null)
        {
            m_curPanel.Show();
        }
    }

}
