/*
 * Shows the details of one ImmortalInfo passed in when the window opens, and lets the player level
 * it up, set it as the current mode, open the grow-up, star-up and battle-info windows, or compose
 * it from fragments while it is still locked. OnInit runs first and looks up child widgets by path
 * and wires their click handlers, so every later method skips any widget that was not found.
 * OnOpen translates the shared language keys once, stores the info and calls m_updateInfo.
 * m_updateInfo rebuilds the view from m_info and the current Player: type, description, level,
 * button states, cost, tiger and growth. The click handlers call it again after each action so the
 * view stays current.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class UIImmortalInfomation : Window
{
    /// <summary>
    /// Shared by every instance because the string fields below are static; once they hold
    /// translated text, a second pass would look up that text as if it were a key.
    /// </summary>
    private static bool s_initedWord = false;
    //Info
    //ImmortalItem
    private ImmortalInfo m_info;
    /// <summary>
    /// The card widget; m_setType also copies its icon sprite, so it must be set up before
    /// m_updateInfo runs.
    /// </summary>
    private ImmortalItem m_item;
    /// <summary>
    /// Parent of the level-up, grow-up, star-up and set-mode buttons; shown only when the immortal
    /// is unlocked, the opposite of m_composeRoot.
    /// </summary>
    private Transform m_btnRoot;
    private UIButton m_btnLevelUp;
    private UIButton m_setMode;
    private UIButton m_growUp;
    private UIButton m_starUp;
    private Button m_showButtleInfo;
    /// <summary>
    /// Fragment panel shown only while the immortal is locked; m_setCompose fills in its goods
    /// icon, count and progress bar.
    /// </summary>
    private UIIcon m_composeRoot;
    private UIButton m_compose;
    /// <summary>
    /// Label under BattleInfo that SetTiger writes its current/max text into.
    /// </summary>
    private Text m_tiger;


    /// <summary>
    /// Replaces each static key field with its text from LanguageConfigs, in place; OnOpen calls it
    /// before anything is formatted with these strings.
    /// </summary>
    private void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        // The flag is set before the lookups, so if one of them throws, the rest are not retried
        // on the next open.
        s_initedWord = true;
        sys_imm_label_level_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_label_level_desc);
        sys_imm_lebel_max_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_lebel_max_level);
        comm_txt_get_max_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(comm_txt_get_max_level);
        sys_imm_tips_imm_no_count = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_tips_imm_no_count);
        tips_imm_up = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_imm_up);
        sys_set_tips_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_ok);
        sys_imm_setmode_tips_lock = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_setmode_tips_lock);
        sys_imm_btn_setmode_n = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_btn_setmode_n);
        sys_imm_btn_setmode_g = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_btn_setmode_g);
        com_label_imm_tiger_name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_label_imm_tiger_name);
        sys_imm_tips_compose_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_imm_tips_compose_no_cost);
    }

    /// <summary>
    /// Finds each widget by its path under this transform and attaches its handler. Every handler
    /// checks m_info itself, because clicks can come before OnOpen has set it.
    /// </summary>
    protected override bool OnInit()
    {
        m_tiger = UnityEx.GetChild<Text>(transform, "BattleInfo/Tiger");

        m_item = UnityEx.GetChild<ImmortalItem>(transform, "Card");
        if (m_item != null)
        {
            m_item.Init();
        }
        m_btnRoot = UnityEx.GetChild<Transform>(transform, "Buttons");
        m_btnLevelUp = UnityEx.GetChild<UIButton>(transform, "Buttons/LevelUp");
        if (m_btnLevelUp != null)
        {
            // The handler gets the button's current state: "n" when m_updateInfo found the
            // immortal unlocked and LevelUpCost within ImmortalPoint, "g" otherwise.
            m_btnLevelUp.ClickAction = (string s) => {
                if (m_info == null)
                {
                    return;
                }
                if (s == "n")
                {
                    // Asks for one level; the card refresh, view update and green tip run only in
                    // the callback, after the level-up has finished.
                    ImmortalCore.Instance.LevelUp(m_info.ID, 1,()=> {
                        if(m_item != null)
                        {
                            m_item.Refresh();
                        }
                    m_updateInfo();
                        UIFlyTips.ShowTips(string.Format(tips_imm_up, m_info.Name), Color.green);
                    });                    
                }
                else
                {
                    // Any state other than "n" shows only the red tip; no level-up request is
                    // sent.
                    UIFlyTips.ShowTips(sys_imm_tips_imm_no_count, Color.red);
                }
            };
        }
        m_growUp = UnityEx.GetChild<UIButton>(transform, "Buttons/GrowUp");
        if(m_growUp != null)
        {
            m_growUp.ClickAction = (string s) => {
                if (m_info == null)
                {
                    return;
                }
                WindowsRoot.Open<UIImmortalGrowUp>(m_info);
            };
            // Grow-up and star-up are always left in state "n", and their handlers ignore the
            // state string; they just open their windows with m_info.
            m_growUp.CurState = "n";
        }
        //进阶
        m_starUp = UnityEx.GetChild<UIButton>(transform, "Buttons/StarUp");
        if (m_starUp != null)
        {
            m_starUp.ClickAction = (string s) => {
                if (m_info == null)
                {
                    return;
                }
                WindowsRoot.Open<UIImmortalStarUp>(m_info);
            };
            m_starUp.CurState = "n";
        }
        //Set
        m_setMode = UnityEx.GetChild<UIButton>(transform, "Buttons/SetMode");
        if (m_setMode != null)
        {
            // Acts only in state "n" on an unlocked immortal whose mode differs from the player's;
            // clicking in that state when the mode already matches does nothing.
            m_setMode.ClickAction = (string s) => {
                if (m_info == null)
                {
                    return;
                }
                if (s == "n")
                {
                    if(!m_info.IsLock)
                    {
                        // Modes are compared by id, so a different object with the same id counts
                        // as already set.
                        if(Player.Current.Mode.id != m_info.Mode.id)
                        {
                            Player.Current.Mode = m_info.Mode;
                            // The scene view is updated only when the current scene is a
                            // MainScene; in any other scene only Player.Current.Mode changes.
                            MainScene mainScene = SceneMgr.Instance.Current as MainScene;
                            if (mainScene != null)
                            {
                                MainSceneView view = mainScene.SceneView;
                                view.SetPlayerMode(m_info.Mode);
                            }
                            UIFlyTips.ShowTips(sys_set_tips_ok);
                            m_updateInfo();
                        }
                    }
                }
                else
                {
                    // In state "g" a tip appears only for a locked immortal; the "g" shown for an
                    // already active mode stays silent.
                    if (m_info.IsLock)
                    {
                        UIFlyTips.ShowTips(sys_imm_setmode_tips_lock);
                    }
                }
            };
        }
        m_showButtleInfo = UnityEx.GetChild<Button>(transform, "ShowBattleInfo");
        if(m_showButtleInfo != null)
        {
            // Unlike the others this is a plain Unity Button, so it uses onClick and has no state
            // string.
            m_showButtleInfo.onClick.AddListener(delegate() {
                if (m_info == null)
                {
                    return;
                }
                WindowsRoot.Open<UIBattleRoleInfo>(m_info, m_info.BattleAttr);
            });
        }
       


        //Compose
        m_composeRoot = UnityEx.GetChild<UIIcon>(transform, "Compose");
        if (m_composeRoot != null)
        {
            m_composeRoot.Init();
        }
        m_compose = UnityEx.GetChild<UIButton>(transform, "Compose/Compose");
        if (m_compose != null)
        {
            // Composing applies only while the immortal is locked; once it is obtained the click
            // is ignored.
            m_compose.ClickAction = (string s) => {
                if (m_info == null)
                {
                    return;
                }
                //检查是否已经获得该灵妖
                if (!m_info.IsLock)
                {
                    return;
                }
                //检查材料是否足够
                long count = (long)Player.Current.Warehouse.Count(m_info.ComposeGoodsID);
                long need = m_info.ComposeGoodsCount;
                // Compares the warehouse count of the fragment goods with ComposeGoodsCount, e.g.
                // 7 held and 10 needed shows the red tip and sends no request.
                if (count < need)
                {
                    UIFlyTips.ShowTips(sys_imm_tips_compose_no_cost, Color.red);
                }
                else
                {
                    // Once the compose finishes, the callback opens the reward window with the
                    // same info and then calls Refresh.
                    ImmortalCore.Instance.Compose(m_info.ID, () =>
                    {
                        WindowsRoot.Open<UIGetImmortal>(m_info);
                        Refresh();
                    });
                }
            };
        }

        return base.OnInit();
    }

    /// <summary>
    /// Expects the ImmortalInfo as param 0; anything else leaves m_info null, and m_updateInfo and
    /// every handler then return early.
    /// </summary>
    protected override bool OnOpen(params object[] param)
    {
        m_initWord();
        m_info = GetParamAt(param,0) as ImmortalInfo;
        if (m_item != null)
            m_item.SetInfo(m_info);

        m_updateInfo();

        return true;
    }

    /// <summary>
    /// The back action simply closes this window.
    /// </summary>
    protected override void OnBack()
    {
        Close();
    }

    //更新
    protected override void OnRefresh()
    {
        if (m_item != null)
        {
            m_item.Refresh();
        }
        m_updateInfo();
    }

    //显示灵妖当前信息
    private void m_updateInfo()
    {
        if(m_info == null)
        {
            return;
        }
        // Type, description and level are drawn first; the visibility and button-state steps after
        // them use the same m_info.
        m_setType();
        m_setDesc();
        m_setLevel();
        //按钮状态
        //已经获得
        if (m_btnRoot != null)
        {
            // Buttons and compose panel are toggled by IsLock in opposite directions, so exactly
            // one of the two is visible when both are found.
            m_btnRoot.gameObject.SetActive(!m_info.IsLock);
        }
        //未获得
        if (m_composeRoot != null)
        {
            m_composeRoot.gameObject.SetActive(m_info.IsLock);
        }

        // Fragment data is drawn only while locked, because only then is the compose panel shown.
        if (m_info.IsLock) //隐藏
        {
            m_setCompose();
        }

        //按钮状态变化
        //升级按钮
        if (m_btnLevelUp != null)
        {
            // For example, a cost of 500 with 300 points gives state "g"; the level-up handler
            // then shows the no-count tip.
            if (!m_info.IsLock && m_info.LevelUpCost <= Player.Current.ImmortalPoint)
            {
                m_btnLevelUp.CurState = "n";
            }
            else
            {
                m_btnLevelUp.CurState = "g";
            }
        }
        //设定模式
        if (m_setMode != null)
        {
            Text text = UnityEx.GetChild<Text>(m_setMode.transform, "Text");
            // Three cases: locked shows "g" with the set label, the active mode shows "g" with the
            // already-set label, and anything else shows "n" with the set label.
            if (m_info.IsLock)
            {
                m_setMode.CurState = "g";
                if (text != null)
                {
                    text.text = sys_imm_btn_setmode_n;
                }
            }
            else if(Player.Current.Mode.id == m_info.Mode.id)
            {
                m_setMode.CurState = "g";
                if (text != null)
                {
                    text.text = sys_imm_btn_setmode_g;
                }
            }
            else  //其他情况
            {
                m_setMode.CurState = "n";
                if (text != null)
                {
                    text.text = sys_imm_btn_setmode_n;
                }
            }

            // The Attr text under the set-mode button is always cleared here.
            Text attrText = UnityEx.GetChild<Text>(m_setMode.transform, "Attr");
            if (attrText != null)
            {
                attrText.text = string.Empty;
            }
        }
        //消耗
        if (m_info.CostGoods != null)
        {
            SetCostIcon(m_info.CostGoods.Icon);
        }
        // Runs even when CostGoods is null, in which case the cost icon keeps its previous sprite.
        SetCostNum((XNumber)m_info.LevelUpCost);

        //战斗信息
        SetTiger(m_info.Tiger, m_info.MaxTiger);
        // Growth bars are scaled against MaxGrowValue, which SetGrow reads from m_info.
        SetGrow(m_info.BattleAttr.GrowFactor);
    }

    //设置种族类型信息
    private void m_setType()
    {
        if (m_info == null)
        {
            return;
        }
        Image icon = UnityEx.GetChild<Image>(transform,"Info/Icon");
        if(icon == null)
        {
            return;
        }
        // Cleared first so the type icon is left empty, not showing an earlier immortal, when the
        // card icon cannot be found.
        icon.sprite = null;
        //先拷贝图标，再修改文字
        if(m_item != null)
        {
            Image icom = UnityEx.GetChild<Image>(m_item.transform, "Card/Icon");
            if (icom != null)
            {
                icon.sprite = icom.sprite;
            }
        }

        // If no race config is found for Type, the type text keeps whatever it showed before.
        RaceTypeConfig desc = RaceTypeConfigs.Instance.Get(m_info.Type);
        Text text = UnityEx.GetChild<Text>(transform, "Info/Type");
        if (text != null && desc != null)
        {
            text.text = desc.Name;
        }
    }

    //设置碎片数据
    private void m_setCompose()
    {
        if (m_info == null)
        {
            return;
        }
        if (m_composeRoot == null)
        {
            return;
        }
        // Draws the fragment goods, held/needed count and progress bar, and sets the compose
        // button to "n" only when enough fragments are held.
        GoodsItem material = GoodsManager.Instance.Get(m_info.ComposeGoodsID);
        m_composeRoot.Set(material);
        Image image = UnityEx.GetChild<Image>(m_composeRoot.transform,"Process/Image");
        long have = (long)Player.Current.Warehouse.Count(m_info.ComposeGoodsID);
        long need = m_info.ComposeGoodsCount;
        // Floating-point ratio for the fill, e.g. 3 held of 10 needed gives 0.3; holding more than
        // needed gives a value above 1.
        float process = have*1f / need;
        if (image != null)
        {
            image.fillAmount = process;
        }
        m_composeRoot.SetCount(have, need);
        if (m_compose != null)
        {
            // Uses the same have >= need test as the compose click handler, so the button state
            // matches what a click will do.
            if(have >= need)
            {
                m_compose.CurState = "n";
            }
            else
            {
                m_compose.CurState = "g";
            }
        }
    }

    /// <summary>
    /// Copies the immortal's description into Info/Desc; returns early if that text is absent.
    /// </summary>
    private void m_setDesc()
    {
        if (m_info == null)
        {
            return;
        }
        Text txt = UnityEx.GetChild<Text>(transform, "Info/Desc");
        if (txt == null)
        {
            return;
        }
        txt.text = m_info.Desc;
    }
    //设置等级信息
    private void m_setLevel()
    {
        if (m_info == null)
        {
            return;
        }
        // Fills the level labels, then the current and next power and effect values from two
        // EffectDesc formatters.
        Text txt = UnityEx.GetChild<Text>(transform, "Level/Now");
        if (txt != null)
        {
            txt.text = string.Format(sys_imm_label_level_desc, m_info.Level);
        }
        txt = UnityEx.GetChild<Text>(transform, "Level/Max");

        if (txt != null)
        {
            // A MaxLevel of 0 hides the max label instead of showing a zero.
            if (m_info.MaxLevel == 0)
            {
                txt.gameObject.SetActive(false);
            }
            else
            {
                txt.gameObject.SetActive(true);
                txt.text = string.Format(sys_imm_lebel_max_level, m_info.MaxLevel);
            }
        }
        //根据炼气因子不同，设置当前能力值表现。
        EffectDesc desc_all_power = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_All_POWER);
        // One formatter is the fixed all-power effect and the other is chosen by the immortal's
        // EffectID, so the two value pairs can be formatted differently.
        EffectDesc time_property = EffectDesc.GetEffectDesc(m_info.EffectID);
        txt = UnityEx.GetChild<Text>(transform, "Level/Power");
        if (txt != null)
        {
            txt.text = desc_all_power.ValueDesc(m_info.NowPowerIncValue);
        }
        
        txt = UnityEx.GetChild<Text>(transform,"Level/Effect");
        if(txt != null)
        {
            txt.text = time_property.ValueDesc(m_info.NowEffValue);
        }
        txt = UnityEx.GetChild<Text>(transform,"Level/NextPower");
        if(txt != null)
        {
            // The next-level values use ValueString with true for power and false for effect,
            // while the current values use ValueDesc.
            txt.text = desc_all_power.ValueString(m_info.LevelPowerIncValue,true);
            txt.color = Color.green;
        }
        txt = UnityEx.GetChild<Text>(transform,"Level/NextEffect");
        if(txt != null)
        {
            // At max level the next-effect label shows the max-level text in red in place of a
            // next value.
            if (m_info.IsMax) //满级时
            {
                txt.text = comm_txt_get_max_level;
                txt.color = Color.red;
            }
            else
            {
                txt.text = time_property.ValueString(m_info.NextEffValue, false);
                txt.color = Color.green;
                txt.gameObject.SetActive(true);
            }
            
        }
        
    }
    /// <summary>
    /// Loads the cost sprite by the given name onto the level-up button's CostIcon, leaving the old
    /// sprite if the load returns null.
    /// </summary>
    public void SetCostIcon(string icon)
    {
        if (m_btnLevelUp == null)
        {
            return;
        }
        Image im = UnityEx.GetChild<Image>(m_btnLevelUp.transform, "CostIcon");
        if (im == null)
        {
            return;
        }
        Sprite sp = ResourceMgr.Load<Sprite>(icon);
        if(sp == null)
        {
            return;
        }
        im.sprite = sp;

    }

    /// <summary>
    /// Writes the cost onto the level-up button's CostNum through ShowNumber.ToString with its flag
    /// set to true.
    /// </summary>
    public void SetCostNum(XNumber c)
    {
        if (m_btnLevelUp == null)
        {
            return;
        }
        Text txt = UnityEx.GetChild<Text>(m_btnLevelUp.transform, "CostNum");
        if (txt == null)
        {
            return;
        }
        txt.text = ShowNumber.ToString(c, true);
    }
    /// <summary>
    /// Formats as label, space, current/max; for example 3 and 5 give the tiger label followed by
    /// 3/5.
    /// </summary>
    public void SetTiger(int cur,int max)
    {
        if (m_tiger == null)
        {
            return;
        }
        m_tiger.text = string.Format("{0} {1}/{2}",com_label_imm_tiger_name,cur, max);
    }
    /// <summary>
    /// Fills one growth row: name from the attribute description, a whole-number percent and a bar
    /// scaled against max.
    /// </summary>
    private void m_showGrowValue(Transform t, BattleAttributeDesc name, float v,float max)
    {
        if (t == null || name == null)
        {
            return;
        }
        Text desc = UnityEx.GetChild<Text>(t, "Desc");
        Text val = UnityEx.GetChild<Text>(t, "Value");
        Image img = UnityEx.GetChild<Image>(t, "Image");

        if (desc != null)
        {
            desc.text = name.Name;
        }
        if (val != null)
        {
            // The growth value is shown as a truncated percentage, e.g. 1.456 becomes 145.
            val.text = string.Format("{0}", (int)(v * 100));
        }
        if(img !=null)
        {
            // Fill is the raw value over max; with max 2.0, a value of 1.5 fills 0.75 of the bar.
            float f = v /max;
            img.fillAmount = f;
        }
    }
    /// <summary>
    /// Draws six growth rows, soul and body hit points, attack and defence, all on the same scale.
    /// </summary>
    public void SetGrow(BaseAttributeGrow grow)
    {
        if (m_info == null)
        {
            return;
        }

        Transform shp = UnityEx.GetChild<Transform>(transform, "Grow/SHP");
        Transform sat = UnityEx.GetChild<Transform>(transform, "Grow/SAT");
        Transform sdf = UnityEx.GetChild<Transform>(transform, "Grow/SDF");

        Transform bhp = UnityEx.GetChild<Transform>(transform, "Grow/BHP");
        Transform bat = UnityEx.GetChild<Transform>(transform, "Grow/BAT");
        Transform bdf = UnityEx.GetChild<Transform>(transform, "Grow/BDF");

        //成长上限
        float max =m_info. MaxGrowValue * 0.01f;
        // max is MaxGrowValue read as a percentage, e.g. 200 becomes 2.0, matching the raw growth
        // values that m_showGrowValue shows multiplied by 100.
        m_showGrowValue(shp, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.hp_soul_add), grow.SoulHP,max );
        m_showGrowValue(sat, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.at_soul_add), grow.SoulAT, max);
        m_showGrowValue(sdf, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.df_soul_add), grow.SoulDF, max);

        m_showGrowValue(bhp, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.hp_body_add), grow.BodyHP, max);
        m_showGrowValue(bat, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.at_body_add), grow.BodyAT, max);
        m_showGrowValue(bdf, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.df_body_add), grow.BodyDF, max);

    }

    /// <summary>
    /// 多语言
    /// </summary>
    private static String sys_imm_label_level_desc = "sys_imm_label_level_desc";
    /// <summary>
    /// Each field starts as a language key and m_initWord overwrites it with translated text;
    /// tips_imm_up holds the key sys_imm_tips_imm_up despite its shorter name.
    /// </summary>
    private static String sys_imm_lebel_max_level = "sys_imm_lebel_max_level";
    private static String comm_txt_get_max_level = "comm_txt_get_max_level";
    private static String tips_imm_up = "sys_imm_tips_imm_up";
    private static String sys_imm_tips_imm_no_count = "sys_imm_tips_imm_no_count";
    private static String sys_set_tips_ok = "sys_set_tips_ok";
    private static String sys_imm_setmode_tips_lock = "sys_imm_setmode_tips_lock";
    private static String sys_imm_btn_setmode_n = "sys_imm_btn_setmode_n";
    private static String sys_imm_btn_setmode_g = "sys_imm_btn_setmode_g";
    private static String com_label_imm_tiger_name = "com_label_imm_tiger_name";
    private static String sys_imm_tips_compose_no_cost = "sys_imm_tips_compose_no_cost";
}
