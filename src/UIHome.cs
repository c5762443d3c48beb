/*
 * Drives the home window. Its tab buttons either open other windows or show a "not open" tip, its
 * header shows the player's Dao, gold, immortal points, home level and power bonus, and it lists
 * stored goods in an XScrollView. OnRefresh pushes the header values and rebuilds the list through
 * m_refreshShowGoods, which reads the filter held in m_curShowType. The four filter buttons change
 * that filter through m_showGoods. The scroll view's OnShow and OnRefresh callbacks go to
 * m_showWarehouseInfo, which casts row data by the same m_curShowType, so the list and the filter
 * must be rebuilt together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIHome : Window
{
    //---init window---------------------

    enum showGoodsType
    {
        all,
        dan,
        equip,
        canuse,
    }

    public UIHome()
        : base()
    {
        
    }


    #region 配置

    /// <summary>
    /// These fields start out holding configuration keys. m_initWord overwrites them with the
    /// looked-up text, and after that they act as format strings or tip text, not keys.
    /// </summary>
    private static string sys_home_label_level = "sys_home_label_level";
    private static string sys_home_label_power = "sys_home_label_power";
    private static string sys_not_open = "sys_not_open";

    #endregion

    UIButton m_btn_duanzao;
    UIButton m_btn_diandan;

    UIButton m_btn_fazhen;
    UIButton m_btn_levelup;

    UIButton m_goodsType_all;
    UIButton m_goodsType_dan;
    UIButton m_goodsType_equip;
    UIButton m_goodsType_canuse;


    /// <summary>
    /// The flag is shared by every UIHome instance because the fields above are static. The lookup
    /// must run only once, or the already translated text would be looked up again as a key.
    /// </summary>
    static bool s_initedWord = false;
    XScrollView m_panel_warehouse;
    void m_initWord()
    {
        if (s_initedWord == true)
            return;
        s_initedWord = true;

        sys_home_label_level = Configs.Instance.Text(sys_home_label_level);
        sys_home_label_power = Configs.Instance.Text(sys_home_label_power);
        sys_not_open = Configs.Instance.Text(sys_not_open);
    }

    protected override bool OnInit()
    {
        m_initWord();
        // The warehouse list is optional. If this child is missing, the filter buttons still
        // change state, but m_refreshShowGoods stops before filling anything.
        m_panel_warehouse = transform.GetChild<XScrollView>("Root/Warehouse/List");
        if(m_panel_warehouse != null)
        {
            m_panel_warehouse.OnShow = m_showWarehouseInfo;
            m_panel_warehouse.OnRefresh = m_showWarehouseInfo;
        }

        var closebtn = transform.GetChild<Button>("Root/Close");
        if (closebtn != null)
        {
            closebtn.onClick.AddListener(() =>
                {
                    Close();
                });
        }

        m_btn_duanzao = transform.GetChild<UIButton>("Root/TableButton/DuanZao");
        if (m_btn_duanzao != null)
        {
            m_btn_duanzao.ClickAction = (s) =>
            {
                WindowsRoot.Open<UIDuanZao>();
            };
        }
        m_btn_diandan = transform.GetChild<UIButton>("Root/TableButton/LianDan");
        if (m_btn_diandan != null)
        {
            m_btn_diandan.ClickAction = (s) =>
            {
                WindowsRoot.Open<UILianJin>();
            };
        }
        m_btn_fazhen = transform.GetChild<UIButton>("Root/TableButton/FaZhen");
        if (m_btn_fazhen != null)
        {
            // FaZhen and LevelUp only show the "not open" tip.
            m_btn_fazhen.ClickAction = (s) =>
            {
                UIFlyTips.ShowTips(sys_not_open);
            };
        }
        m_btn_levelup = transform.GetChild<UIButton>("Root/TableButton/LevelUp");
        if (m_btn_levelup != null)
        {
            m_btn_levelup.ClickAction = (s) =>
            {
                UIFlyTips.ShowTips(sys_not_open);
            };
        }

        m_goodsType_all = transform.GetChild<UIButton>("Root/Warehouse/TypeButton/All");
        if (m_goodsType_all != null)
        {
            // The handler acts only when called with "n". m_refreshShowGoods gives "n" to every
            // filter button except the selected one, which gets "s", so clicking the current
            // filter does not rebuild the list.
            m_goodsType_all.ClickAction = (s)=>
            {
                if (s == "n")
                {
                    m_showGoods(showGoodsType.all);
                }
            };
        }
        m_goodsType_dan = transform.GetChild<UIButton>("Root/Warehouse/TypeButton/Dan");
        if (m_goodsType_dan != null)
        {
            m_goodsType_dan.ClickAction = (s)=>
            {
                if (s == "n")
                {
                    m_showGoods(showGoodsType.dan);
                }
            };
        }
        m_goodsType_equip = transform.GetChild<UIButton>("Root/Warehouse/TypeButton/Equip");
        if (m_goodsType_equip != null)
        {
            m_goodsType_equip.ClickAction = (s)=>
            {
                if (s == "n")
                {
                    m_showGoods(showGoodsType.equip);
                }
            };
        }
        m_goodsType_canuse = transform.GetChild<UIButton>("Root/Warehouse/TypeButton/CanUse");
        if (m_goodsType_canuse != null)
        {
            m_goodsType_canuse.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    m_showGoods(showGoodsType.canuse);
                }
            };
        }

        FullWindow = true;
        return base.OnInit();
    }

    protected override void OnBack()
    {
        Close();
    }

    showGoodsType m_curShowType;
    /// <summary>
    /// Stores the filter and rebuilds at once. The list is not cached per filter.
    /// </summary>
    void m_showGoods(showGoodsType showType)
    {
        m_curShowType = showType;
        m_refreshShowGoods();
    }

    void m_refreshShowGoods()
    {
        // Button states are set before any early return, so they match the filter even when the
        // list is missing or the equip data is null.
        if (m_goodsType_all != null)
        {
            m_goodsType_all.CurState = (m_curShowType == showGoodsType.all)?"s":"n";
        }
        if (m_goodsType_dan != null)
        {
            m_goodsType_dan.CurState = (m_curShowType == showGoodsType.dan) ? "s" : "n";
        }
        if (m_goodsType_equip != null)
        {
            m_goodsType_equip.CurState = (m_curShowType == showGoodsType.equip) ? "s" : "n";
        }
        if (m_goodsType_canuse != null)
        {
            m_goodsType_canuse.CurState = (m_curShowType == showGoodsType.canuse) ? "s" : "n";
        }

        if (m_panel_warehouse == null)
            return;
        // The list is cleared before the branch, so every later return leaves it empty rather than
        // showing rows from the previous filter.
        m_panel_warehouse.Clear();

        // The equip filter reads EquipManager instead of the warehouse and leaves out pieces that
        // are currently equipped.
        if (m_curShowType == showGoodsType.equip)
        {
            var data = EquipManager.Instance.GetAll();
            if (data == null)
                return;

            
            List<EquipInfo> goodslst = new List<EquipInfo>();

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].IsEquiped)
                    continue;
                goodslst.Add(data[i]);
            }
            // Sorts by quality descending, then by power descending. For e1 quality 3 and e2
            // quality 5, 5-3=2, so e1 sorts after e2. At equal quality, e1 power 120 against e2
            // power 80 returns -1, so e1 comes first.
            goodslst.Sort((e1, e2) =>
                {
                    int q1 = (int)e1.Quality;
                    int q2 = (int)e2.Quality;

                    if (q1 == q2)
                    {
                        if (e1.Power > e2.Power)
                            return -1;
                        return 1;
                    }

                    return q2 - q1;
                });

            for (int i = 0; i < goodslst.Count; i++)
                m_panel_warehouse.Add(goodslst[i]);
        }
        else
        {
            // Every other filter uses the player's warehouse. Entries with a count below 1 are
            // skipped, so emptied stacks are not listed.
            var data = Player.Current.Warehouse.All;

            List<WarehouseItem> goodslst = new List<WarehouseItem>();

            for (int i = 0; i < data.Count; ++i)
            {
                var warehouseitem = data[i];
                if (warehouseitem.Count < 1)
                    continue;

                // dan keeps only GoodsDan. canuse keeps goods that are not GoodsDan and report
                // CanUse. all adds no type test. Every entry then also has to pass
                // m_showInWarehouse.
                if (m_curShowType == showGoodsType.dan)
                {
                    if (!(warehouseitem.Goods is GoodsDan))
                        continue;
                }
                else if (m_curShowType == showGoodsType.canuse)
                {
                    if (warehouseitem.Goods is GoodsDan || !warehouseitem.Goods.CanUse)
                        continue;
                }

                if (m_showInWarehouse(data[i]))
                    goodslst.Add(data[i]);
            }

            // Warehouse items sort by quality only, highest first, with no secondary key.
            goodslst.Sort((e1, e2) =>
                {
                    int q1 = (int)e1.Quality;
                    int q2 = (int)e2.Quality;

                    return q2 - q1;
                });

            for (int i = 0; i < goodslst.Count; i++)
                m_panel_warehouse.Add(goodslst[i]);
        }
    }

    /// <summary>
    /// Runs for each row the scroll view shows or refreshes. The cast follows m_curShowType, which
    /// matches the row data because any filter change clears and refills the list. A row whose UI
    /// has no UIIcon is left as it is.
    /// </summary>
    void m_showWarehouseInfo(XScrollItem item)
    {
        var icontrans = item.UI;
        var icon = icontrans.GetComponent<UIIcon>();
        if (icon == null)
            return;

        if (m_curShowType == showGoodsType.equip)
        {
            var equipInfo = item.Data as EquipInfo;
            icon.Set(equipInfo);

            icon.OnClick = () =>
                {
                    WindowsRoot.Open<UIEquipInfo>(equipInfo);
                };
        }
        else
        {
            var witem = item.Data as WarehouseItem;
            // Warehouse rows pass their stack count to the icon; equip rows pass none.
            icon.Set(witem, witem.Count);

            icon.OnClick = () =>
                {
                    WindowsRoot.Open<UIWarehouseItemInfo>(witem);
                };
        }
    }

    /// <summary>
    /// Keeps the RMB, Gold, Dao and Immortal goods types out of the list. OnRefresh shows Dao, gold
    /// and immortal points as numbers in the header.
    /// </summary>
    bool m_showInWarehouse(WarehouseItem wi)
    {
        var type = wi.Goods.Type;
        if (type == GoodsType.RMB)
            return false;
        if (type == GoodsType.Gold)
            return false;
        if (type == GoodsType.Dao)
            return false;
        if (type == GoodsType.Immortal)
            return false;

        return true;
    }

    /// <summary>
    /// Header values come from Player.Current and HomeCore.Instance. The list is rebuilt with the
    /// stored filter, so a refresh keeps the user's selection.
    /// </summary>
    protected override void OnRefresh()
    {
        base.OnRefresh();

        var wr = Player.Current.Warehouse;

        DaoNum = Player.Current.CurDao;
        GoldNum = Player.Current.Gold;
        ImmortalNum = Player.Current.ImmortalPoint;
        Level = HomeCore.Instance.Level;
        PowerInc = (XNumber)HomeCore.Instance.TotalPowerValue;

        m_refreshShowGoods();
    }

    /// <summary>
    /// Write-only properties. Each setter finds its Text child on every assignment and does nothing
    /// if that child is missing.
    /// </summary>
    public XNumber DaoNum
    {
        set
        {
            var num = transform.GetChild<Text>("Root/Info/Dao/Num");
            if (num != null)
            {
                num.text = ShowNumber.ToString(value);
            }
        }
    }

    public XNumber GoldNum
    {
        set
        {
            var num = transform.GetChild<Text>("Root/Info/Gold/Num");
            if (num != null)
            {
                num.text = ShowNumber.ToString(value);
            }
        }
    }

    public XNumber ImmortalNum
    {
        set
        {
            var num = transform.GetChild<Text>("Root/Info/Immortal/Num");
            if (num != null)
            {
                num.text = ShowNumber.ToString(value);
            }
        }
    }

    public int Level
    {
        set
        {
            var num = transform.GetChild<Text>("Root/Info/Level/Desc");
            if (num != null)
            {
                // The configured level text is used as a format string, with the level as argument
                // 0.
                num.text = string.Format(sys_home_label_level, value);
            }
        }
    }

    public XNumber PowerInc
    {
        set
        {
            var num = transform.GetChild<Text>("Root/Info/PowerInc/Desc");
            if (num != null)
            {
                // The power value is multiplied by 100 before formatting, so 0.25 is passed on as
                // 25.
                num.text = string.Format(sys_home_label_power, ShowNumber.ToString(value * 100));
            }
        }
    }
}
