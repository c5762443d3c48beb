/*
 * Exchanges five goods of one chosen quality for a reward, in two modes chosen by tabs: mode 0
 * (Imm) and mode 1 (Yu). A tab click calls m_setType, which adjusts the quality buttons and runs
 * one of their handlers. That handler calls m_selectColor, which stores m_color and resets the
 * source and target icons. The Add button and each successful exchange call m_addSource, which
 * asks ImmortalCore for goods IDs. OK sends m_color, the All flag and those IDs to ImmortalCore,
 * and OnOpen starts the chain by running the Imm tab's handler.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIImmortalExchage : Window
{
    public UIImmortalExchage()
        : base()
    {

    }

    #region 配置

    /// <summary>
    /// These hold configuration keys until m_initWord replaces them with the looked-up descriptions
    /// for mode 0 and mode 1.
    /// </summary>
    private static string UIImmortalExchage_Root_Desc = "UIImmortalExchage_Root_Desc";
    private static string UIImmortalExchage_Root_Desc1 = "UIImmortalExchage_Root_Desc1";

    #endregion

    /// <summary>
    /// Static because the text fields are static. A second lookup would treat the translated text
    /// as a key.
    /// </summary>
    static bool s_initedWord = false;

    UIButton m_btnToImm;
    UIButton m_btnToYu;
    UnityEngine.UI.Button m_btnAdd;
    UnityEngine.UI.Button m_btnOK;
    UIButton m_color2;
    UIButton m_color3;
    UIButton m_color4;
    UIButton m_color5;
    UIButton m_all;
    UIIcon m_target;
    /// <summary>
    /// Display items whose icons come from GoodsManager's GoodsSelect and GoodsRandom.
    /// m_selectColor sets their quality, and they fill the source slots and the target slot
    /// whenever no real goods are chosen.
    /// </summary>
    ItemBase m_itemSelect;
    ItemBase m_ItemRandom;

    Text m_desc;

    /// <summary>
    /// 0 for the Imm tab and 1 for the Yu tab. The OK button sends nothing for any other value.
    /// </summary>
    int m_exchageType;
    /// <summary>
    /// Number of the chosen quality button, 2 to 5. It stays zero until a quality is chosen.
    /// </summary>
    int m_color;
    bool m_bAll;

    /// <summary>
    /// Five source slots, one per SourceN child. An entry stays null when its child is missing.
    /// </summary>
    UIIcon[] m_sources = new UIIcon[5];

    /// <summary>
    /// IDs sent with an exchange. m_selectColor zeroes them, and m_addSource replaces the whole
    /// array with the one ImmortalCore returns.
    /// </summary>
    long[] m_selectGoodsID = new long[5];
    

    void m_initWord()
    {
        if (s_initedWord == true)
            return;
        s_initedWord = true;

        UIImmortalExchage_Root_Desc = Configs.Instance.Text(UIImmortalExchage_Root_Desc);
        UIImmortalExchage_Root_Desc1 = Configs.Instance.Text(UIImmortalExchage_Root_Desc1);
    }

    protected override bool OnInit()
    {
        m_initWord();

        var itemselect = GoodsManager.Instance.GoodsSelect;
        m_itemSelect = new ItemBase();
        if (itemselect != null)
        {
            m_itemSelect.Icon = itemselect.Icon;
        }

        var itemrandom = GoodsManager.Instance.GoodsRandom;
        m_ItemRandom = new ItemBase();
        if (itemrandom != null)
        {
            m_ItemRandom.Icon = itemrandom.Icon;
        }

        m_desc = transform.GetChild<Text>("Root/Desc");

        m_btnToImm = transform.GetChild<UIButton>("Root/Tap/Imm");
        if (m_btnToImm != null)
        {
            // Handlers read the button fields when clicked, not when created, so this one can use
            // m_btnToYu even though it is looked up afterwards.
            m_btnToImm.ClickAction = (s) =>
            {
                // Returns when called with "s", the state this handler gives its own tab, so
                // reselecting a tab does not reset the quality choice.
                if (s == "s")
                    return;

                if (m_btnToImm != null)
                    m_btnToImm.CurState = "s";
                if (m_btnToYu != null)
                    m_btnToYu.CurState = "n";

                m_setType(0);
            };
            // Both tabs start as "n". OnOpen then selects Imm.
            m_btnToImm.CurState = "n";
        }
        m_btnToYu = transform.GetChild<UIButton>("Root/Tap/Yu");
        if (m_btnToYu != null)
        {
            m_btnToYu.ClickAction = (s) =>
            {
                if (s == "s")
                    return;

                if (m_btnToImm != null)
                    m_btnToImm.CurState = "n";
                if (m_btnToYu != null)
                    m_btnToYu.CurState = "s";

                m_setType(1);
            };
            m_btnToYu.CurState = "n";
        }


        m_btnOK = transform.GetChild<UnityEngine.UI.Button>("Root/Buttons/OK");
        if (m_btnOK != null)
        {
            m_btnOK.onClick.AddListener(() =>
            {
                // Mode 0 passes m_color-1 and mode 1 passes m_color, the same values m_addSource
                // uses for its quick selection. After the reward window opens, sources are chosen
                // again for the next exchange.
                if (m_exchageType == 0)
                {
                    ImmortalCore.Instance.ExchageToImm(m_color-1, m_bAll, m_selectGoodsID, (reward) =>
                        {
                            WindowsRoot.Open<UIReward>(reward);

                            m_addSource();
                        });
                }
                else if (m_exchageType == 1)
                {
                    ImmortalCore.Instance.ExchageToYu(m_color, m_bAll, m_selectGoodsID, (reward) =>
                        {
                            WindowsRoot.Open<UIReward>(reward);

                            m_addSource();
                        });
                }
            });
        }

        m_btnAdd = transform.GetChild<UnityEngine.UI.Button>("Root/Buttons/Add");
        if (m_btnAdd != null)
        {
            m_btnAdd.onClick.AddListener(() =>
            {
                m_addSource();
            });
        }

        m_target = transform.GetChild<UIIcon>("Root/Icons/Target");
        if (m_target != null)
        {
            m_target.Init();
        }

        for (int i = 0; i < 5; ++i)
        {
            UIIcon sr = transform.GetChild<UIIcon>("Root/Icons/Source" + (i + 1).ToString());
            if (sr != null)
            {
                sr.Init();

                // i is copied into index so each click handler keeps its own slot number instead
                // of the loop's final value.
                int index = i;
                sr.OnClick = () =>
                {
                    m_selectSource(sr, index);
                };
            }
            m_sources[i] = sr;
        }

        m_color2 = transform.GetChild<UIButton>("Root/Color/Color2");
        if (m_color2 != null)
        {
            // Radio group: each quality handler marks itself "s" and the other three "n" before
            // calling m_selectColor with its number.
            m_color2.ClickAction = (s) =>
            {
                if (s == "s")
                    return;

                if (m_color2 != null)
                    m_color2.CurState = "s";
                if (m_color3 != null)
                    m_color3.CurState = "n";
                if (m_color4 != null)
                    m_color4.CurState = "n";
                if (m_color5 != null)
                    m_color5.CurState = "n";

                m_selectColor(2);
            };
            m_color2.CurState = "n";
        }
        m_color3 = transform.GetChild<UIButton>("Root/Color/Color3");
        if (m_color3 != null)
        {
            m_color3.ClickAction = (s) =>
            {
                if (s == "s")
                    return;

                if (m_color2 != null)
                    m_color2.CurState = "n";
                if (m_color3 != null)
                    m_color3.CurState = "s";
                if (m_color4 != null)
                    m_color4.CurState = "n";
                if (m_color5 != null)
                    m_color5.CurState = "n";
                m_selectColor(3);
            };
            m_color3.CurState = "n";
        }
        m_color4 = transform.GetChild<UIButton>("Root/Color/Color4");
        if (m_color4 != null)
        {
            m_color4.ClickAction = (s) =>
            {
                if (s == "s")
                    return;

                if (m_color2 != null)
                    m_color2.CurState = "n";
                if (m_color3 != null)
                    m_color3.CurState = "n";
                if (m_color4 != null)
                    m_color4.CurState = "s";
                if (m_color5 != null)
                    m_color5.CurState = "n";

                m_selectColor(4);
            };
            m_color4.CurState = "n";
        }
        m_color5 = transform.GetChild<UIButton>("Root/Color/Color5");
        if (m_color5 != null)
        {
            m_color5.ClickAction = (s) =>
            {
                if (s == "s")
                    return;

                if (m_color2 != null)
                    m_color2.CurState = "n";
                if (m_color3 != null)
                    m_color3.CurState = "n";
                if (m_color4 != null)
                    m_color4.CurState = "n";
                if (m_color5 != null)
                    m_color5.CurState = "s";

                m_selectColor(5);
            };
            m_color5.CurState = "n";
        }


        m_all = transform.GetChild<UIButton>("Root/Buttons/All");
        if (m_all != null)
        {
            // Toggle: the state passed in decides the new state, and m_bAll follows it. OnOpen
            // later syncs the button to m_bAll.
            m_all.ClickAction = (s) =>
                {
                    if (s == "n")
                    {
                        m_all.CurState = "s";
                        m_setAll(true);
                    }
                    else
                    {
                        m_all.CurState = "n";
                        m_setAll(false);
                    }
                };
            m_all.CurState = "n";
        }

        var closebtn = transform.GetChild<UnityEngine.UI.Button>("Close");
        if (closebtn != null)
        {
            closebtn.onClick.AddListener(Close);
        }
        return base.OnInit();
    }

    /// <summary>
    /// Mode 0 hides quality 2 and selects quality 3 by setting it to "n" and calling its handler
    /// directly. Mode 1 shows quality 2 and selects it the same way. Because the handler calls
    /// m_selectColor, every mode change also resets the sources.
    /// </summary>
    void m_setType(int t)
    {
        m_exchageType = t;
        if (t == 0)
        {
            if (m_color2 != null)
            {
                m_color2.gameObject.SetActive(false);
            }
            if (m_color3 != null)
            {
                m_color3.CurState = "n";
                m_color3.ClickAction("n");
            }
            if (m_desc != null)
            {
                m_desc.text = UIImmortalExchage_Root_Desc;
            }
        }
        else
        {
            if (m_color2 != null)
            {
                m_color2.gameObject.SetActive(true);
                m_color2.CurState = "n";
                m_color2.ClickAction("n");
            }
            if (m_desc != null)
            {
                m_desc.text = UIImmortalExchage_Root_Desc1;
            }
        }
    }

    void m_selectSource(UIIcon icon, int index)
    {
    }

    /// <summary>
    /// Sources get a quality one below the chosen one in mode 0 and equal to it in mode 1. The
    /// target always gets the chosen quality. For example, mode 0 with quality 3 gives quality 2
    /// sources and a quality 3 target.
    /// </summary>
    void m_selectColor(int c)
    {
        m_color = c;
        if (m_exchageType == 0)
        {
            m_itemSelect.Quality = c-1;
        }
        else
        {
            m_itemSelect.Quality = c;
        }
        m_ItemRandom.Quality = c;

        // Clears the chosen IDs and shows the m_itemSelect icon in all five slots.
        for (int i = 0; i < 5; ++i)
        {
            m_selectGoodsID[i] = 0;
            var icon = m_sources[i];
            icon.Set(m_itemSelect);
        }
        m_target.Set(m_ItemRandom);
    }

    /// <summary>
    /// Mode 0 asks FastSelectToImm for quality m_color-1, and mode 1 asks FastSelectToYu for
    /// m_color. A null result shows a red tip and puts the m_itemSelect icon back in every slot.
    /// </summary>
    void m_addSource()
    {
        long[] selectIDs = null;
        if (m_exchageType == 0)
        {
            selectIDs = ImmortalCore.Instance.FastSelectToImm(m_color-1);
        }
        else
        {
            selectIDs = ImmortalCore.Instance.FastSelectToYu(m_color);
        }

        if (selectIDs == null)
        {
            //搞不定，供选择
            UIFlyTips.ShowTips("所需信物不足", Color.red);
            for (int i = 0; i < 5; ++i)
            {
                var icon = m_sources[i];
                icon.Set(m_itemSelect);
            }
            return;
        }

        // The returned array must hold at least five IDs, since each slot reads its own index from
        // it.
        m_selectGoodsID = selectIDs;
        for (int i = 0; i < 5; ++i)
        {
            var goodsitem = GoodsManager.Instance.Get(selectIDs[i]);
            var icon = m_sources[i];
            icon.Set(goodsitem);
        }
    }

    void m_setAll(bool all)
    {
        m_bAll = all;
    }

    protected override void OnRefresh()
    {
        
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// Restores the All button from m_bAll, which keeps its value between openings. It then resets
    /// the Imm tab and calls its handler, which selects mode 0 and then quality 3 through
    /// m_setType. Each opening therefore starts with m_color 3 and quality 2 sources.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        if (m_all != null)
        {
            if (m_bAll)
            {
                m_all.CurState = "s";
            }
            else
            {
                m_all.CurState = "n";
            }
        }

        if (m_btnToImm != null)
        {
            m_btnToImm.CurState = "n";
            m_btnToImm.ClickAction("n");
        }

        return true;
    }
}
