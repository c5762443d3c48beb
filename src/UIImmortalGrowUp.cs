/*
 * Shows a window for growing an immortal's attributes. OnOpen takes an ImmortalInfo parameter,
 * caches its battle attributes and fills the card, cost icon and attack type. The Random button
 * spends the growth item through ImmortalCore to roll a pending change. That change is held in
 * m_growChg and drawn as green or red deltas on six bars until the OK button commits it and resets
 * it to zero. m_bgrowOK records whether a rolled change still awaits confirmation, and m_close
 * reads it to ask before closing. Localized texts are looked up once per process and shared by
 * every instance.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIImmortalGrowUp : Window
{
    /// <summary>
    /// Static, so the key-to-text swap in m_initWord happens once per process, not once per window.
    /// </summary>
    static bool s_initedWord = false;

    /// <summary>
    /// Each field starts as a language key and is overwritten with its translated text by
    /// m_initWord.
    /// </summary>
    static string ui_imm_grow_tips_max_value = "ui_imm_grow_tips_max_value";
    static string ui_imm_grow_tips_no_cost = "ui_imm_grow_tips_no_cost";
    static string ui_imm_grow_tips_no_grow = "ui_imm_grow_tips_no_grow";
    static string ui_imm_grow_msg_close = "ui_imm_grow_msg_close";
    static string ui_imm_grow_msg_close_title = "ui_imm_grow_msg_close_title";
    static string ui_imm_grow_msg_close_btn_cancel = "ui_imm_grow_msg_close_btn_cancel";
    
    /// <summary>
    /// The guard matters: a second run would pass already-translated text back to Text() as if it
    /// were a key.
    /// </summary>
    void m_initWord()
    { 
        if (s_initedWord) return;
        s_initedWord = true;

        ui_imm_grow_tips_max_value = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_grow_tips_max_value);
        ui_imm_grow_tips_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_grow_tips_no_cost);
        ui_imm_grow_tips_no_grow = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_grow_tips_no_grow);
        ui_imm_grow_msg_close = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_grow_msg_close);
        ui_imm_grow_msg_close_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_grow_msg_close_title);
        ui_imm_grow_msg_close_btn_cancel = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_grow_msg_close_btn_cancel);
    }
    Text m_attackType = null;
    UIGrowPanelCtrl m_grow;
    UIIcon m_icon = null;
    ImmortalItem m_item = null;
    UIButton m_btnRandom = null; 
    UIButton m_btnOK = null;
    ImmortalInfo m_info = null;
    BattleAttributeSet m_attr = null;
    /// <summary>
    /// Pending change from the last roll, added visually on top of the current growth; Zeor means
    /// nothing to confirm.
    /// </summary>
    BaseAttributeGrow m_growChg = BaseAttributeGrow.Zeor;
    /// <summary>
    /// True when no rolled change is pending; the Random callback clears it and the GrowOK callback
    /// sets it again.
    /// </summary>
    bool m_bgrowOK = true;
    public UIImmortalGrowUp() : base() 
    {
    }

    /// <summary>
    /// Children are found by path, and any missing one is simply skipped, which is why later code
    /// null-checks them.
    /// </summary>
    protected override bool OnInit()
    {
        m_initWord();

        m_item = UnityEx.GetChild<ImmortalItem>(this.transform, "Root/Card");
        if (m_item != null) m_item.Init();

        m_attackType = UnityEx.GetChild<Text>(this.transform, "Root/Card/AttackType");
        m_icon = UnityEx.GetChild<UIIcon>(this.transform, "Root/Icon");
        if (m_icon != null) m_icon.Init();

        Transform t = UnityEx.GetChild<Transform>(this.transform, "Root/GrowPanel");
        if (t != null)
        { 
            m_grow = new UIGrowPanelCtrl(t); 
        }
        

        m_btnRandom = UnityEx.GetChild<UIButton>(this.transform, "Root/Buttons/Random");
        if (m_btnRandom != null)
        {
            // Compares the warehouse count with the cost before calling the core, so a player
            // without enough items gets the no-cost tip and no roll.
            m_btnRandom.ClickAction = (s) => 
            {
                if (m_info == null)
                {
                    return;
                }
                
                long has = (long)Player.Current.Warehouse.Count(m_info.GrowUpGoodsID);
                long need = m_info.GrowUpGoddsCount;
                if (has >= need)
                {
                    // The callback stores the rolled change, marks it unconfirmed, redraws and
                    // reveals OK; a return of 2 shows the max-value tip, other codes show nothing
                    // here.
                    int r = ImmortalCore.Instance.RandomGrowValue(m_info.ID, (addv) => 
                    { 
                        m_growChg = addv;
                        m_bgrowOK = false;
                        this.Refresh();
                        if (m_btnOK != null) m_btnOK.gameObject.SetActive(true);
                    });

                    if (r == 2)
                    {
                        UIFlyTips.ShowTips(ui_imm_grow_tips_max_value, Color.red);
                    }
                }
                else
                {
                    UIFlyTips.ShowTips(ui_imm_grow_tips_no_cost, Color.red);
                }
            };
            m_btnRandom.CurState = "n";
        }

        m_btnOK = UnityEx.GetChild<UIButton>(this.transform, "Root/Buttons/OK");
        if (m_btnOK != null)
        {
            m_btnOK.ClickAction = (s) => 
            {
                // On success the callback clears the pending change and redraws; a return of 1
                // shows the no-grow tip.
                int ret = ImmortalCore.Instance.GrowOK(m_info.ID, () => 
                {
                    m_growChg = BaseAttributeGrow.Zeor;
                    m_bgrowOK = true;
                    this.Refresh();
                    
                });
                
                if (ret == 1)
                {
                    UIFlyTips.ShowTips(ui_imm_grow_tips_no_grow, Color.red);
                }

                // OK is hidden after every click, whatever GrowOK returned.
                if (m_btnOK != null) 
                    m_btnOK.gameObject.SetActive(false);
            };
            m_btnOK.CurState = "n";
        }
        
        // Routed through m_close so a pending roll raises a confirmation box; OnBack below closes
        // directly without that check.
        Button buttonRet = UnityEx.GetChild<Button>(this.transform, "Close");
        if (buttonRet != null)
        {
            buttonRet.onClick.AddListener(this.m_close);
        }
        return base.OnInit();
    }
    protected override void OnBack()
    {
        this.Close();
    }

    /// <summary>
    /// Write-only: setting it just writes the damage type's display name into the card label.
    /// </summary>
    public DamageType AttackType
    {
        set 
        {
            if (m_attackType != null)
            {
                m_attackType.text = DamageTypeName.Name(value);
            }
        }
    }

    /// <summary>
    /// Does nothing until OnOpen has set both m_info and m_attr.
    /// </summary>
    protected override void OnRefresh()
    {
        if (m_info == null || m_attr == null) return;

        if (m_grow != null)
        { 
            m_grow.SetGrow(m_attr.GrowFactor, true, true, 3f); 
        }

        if(m_item != null)
            m_item.Refresh();

        // Bars show the current factor plus the pending change, which is Zeor right after open or
        // confirm.
        this.SetGrow(m_attr.GrowFactor, m_growChg);
        
        if (m_icon != null)
        {
            //! 资源
            long has = (long)Player.Current.Warehouse.Count(m_info.GrowUpGoodsID);
            //! 需要
            long need = m_info.GrowUpGoddsCount;
            // Uses the same has >= need test as the Random button, so green means a roll is
            // affordable.
            m_icon.SetCount((XNumber)has, (XNumber)need);
            if (has >= need)
            {
                m_icon.CountColor = Color.green;
            }
            else
            {
                m_icon.CountColor = Color.red;
            }
        }
      
        //! 总属性
        EffectDesc ed = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_All_POWER);
        // Desc shows the current power increase; Add shows the growth increment and is always
        // green.
        Text t = UnityEx.GetChild<Text>(this.transform, "Root/Grow/Power/Desc");
        if (t != null)
        {
            t.text = ed.ValueDesc(m_info.NowPowerIncValue);
        }

        t = UnityEx.GetChild<Text>(this.transform, "Root/Grow/Power/Add");
        if (t != null)
        {
            t.text = ed.ValueString(m_info.GrowPowerIncValue, true);
            t.color = Color.green;
        }
    }

    /// <summary>
    /// Returns false, refusing to open, when the first parameter is missing or has no battle
    /// attributes.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        m_info = GetParamAt(param, 0) as ImmortalInfo;
        if (m_info == null) return false;

        m_attr = m_info.BattleAttr;
        if (m_attr == null) return false;

        if (m_icon != null)
        {
            //! 仙人石
            GoodsItem goods = GoodsManager.Instance.Get(m_info.GrowUpGoodsID);
            m_icon.Set(goods);
           
        }

        if (m_item != null)
        {
            m_item.SetInfo(m_info);
        }

        this.AttackType = BattleActionAttack.GetRaceDamageType(m_info.RaceType);
        
        // OK stays hidden until a roll succeeds.
        if (m_btnOK != null)
        {
            m_btnOK.gameObject.SetActive(false);
        }

        // Reset so a reopened window does not carry a roll from an earlier session.
        m_bgrowOK = true;
        m_growChg = BaseAttributeGrow.Zeor;
        
       
        return base.OnOpen(param);
    }

    /// <summary>
    /// Values are fractions shown times 100 and floored, e.g. v = 0.456, max = 1.2 gives "45/120",
    /// and add = 0.03 gives "+3". Floor rounds negatives down, so -3.5 would show as "-4".
    /// </summary>
    private void m_showGrowValue(Transform t,BattleAttributeDesc name,float v,float add,float max)
    {
        if (t == null || name == null) return;
        Text tdesc = UnityEx.GetChild<Text>(t, "Desc");
        Text tadd = UnityEx.GetChild<Text>(t, "Add");
        Text tvalue = UnityEx.GetChild<Text>(t, "Value");
        Image img = UnityEx.GetChild<Image>(t, "Image");
        Image img2 = UnityEx.GetChild<Image>(t, "NewImage");
        if (tdesc != null) tdesc.text = name.Name;
        if (tvalue != null) tvalue.text = string.Format("{0}/{1}", Mathf.Floor(v*100),Mathf.Floor(max*100));
        if (tadd != null)
        {
            tadd.gameObject.SetActive(add != 0);
            if (add > 0)
            {
                tadd.text = string.Format("+{0}", Mathf.Floor(add * 100));
                tadd.color = Color.green;
            }
            else if(add < 0)
            {
                tadd.text = string.Format("{0}", Mathf.Floor(add * 100));
                tadd.color = Color.red;

            }
        }
        // Both fill amounts are relative to max, e.g. v = 0.5, add = 0.1, max = 1 gives 0.5 old
        // and 0.6 new.
        float percentOld = v/max;
        // The second bar only appears when there is a change to show.
        if (img2 != null) img2.gameObject.SetActive(add!=0);
        float percentNew = (v+add)/max;

        // pos is img's original position moved one unit lower in z; img goes there while img2
        // takes the original spot, so the two bars sit at different depths.
        Vector3 pos = new Vector3(0,0,-1);
        Vector3 pos0 = Vector3.zero;
        if (img != null)
        {
            pos0 = img.transform.localPosition;
            pos = pos0;
            pos.z -= 1;
        }
            

        //! 增加
        if (add > 0)
        {
            if (img != null)
            {
                img.transform.localPosition = pos;
                img.fillAmount = percentOld;
            }
            if(img2 != null)
            {
                img2.transform.localPosition = pos0;
                img2.fillAmount = percentNew;
                img2.color = Color.blue;
            }

        }
        //! 下降
        else if (add < 0)
        {
            if (img != null)
            {
                img.transform.localPosition = pos;
                img.fillAmount = percentNew;

            }
            if (img2 != null)
            {
                img2.transform.localPosition = pos0;
                img2.fillAmount = percentOld;
                img2.color = Color.red;
            }
        }
        else
        {
            if (img != null) img.fillAmount = percentOld;

        }
    }

    /// <summary>
    /// Reads m_info without a null check; OnRefresh reaches it only after its own guard.
    /// </summary>
    public void SetGrow(BaseAttributeGrow grow,BaseAttributeGrow add)
    {
        Transform t = UnityEx.GetChild<Transform>(this.transform, "Root/Grow/SHP");
        Transform t1 = UnityEx.GetChild<Transform>(this.transform, "Root/Grow/SAT");
        Transform t2 = UnityEx.GetChild<Transform>(this.transform, "Root/Grow/SDF");
        Transform t3 = UnityEx.GetChild<Transform>(this.transform, "Root/Grow/BHP");
        Transform t4 = UnityEx.GetChild<Transform>(this.transform, "Root/Grow/BAT");
        Transform t5 = UnityEx.GetChild<Transform>(this.transform, "Root/Grow/BDF");

        //! 最大
        float hpMax = m_info.MaxGrowValue * 0.01f;

        this.m_showGrowValue(t, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.hp_soul_add), grow.SoulHP, add.SoulHP, hpMax);
        this.m_showGrowValue(t1,BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.at_soul_add), grow.SoulAT, add.SoulAT, hpMax);
        this.m_showGrowValue(t2, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.df_soul_add), grow.SoulDF, add.SoulDF, hpMax);
        this.m_showGrowValue(t3, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.hp_body_add), grow.BodyHP, add.BodyHP, hpMax);
        this.m_showGrowValue(t4, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.at_body_add), grow.BodyAT, add.BodyAT, hpMax);
        this.m_showGrowValue(t5, BattleAttributeDesc.GetEffectDesc(BattleAttributeIDS.df_body_add), grow.BodyDF, add.BodyDF, hpMax);
       
    }

    void m_close()
    {
        // Closes at once unless a rolled change is still pending.
        if (m_bgrowOK == true)
        {
            this.Close();
        }
        else
        {
            // The box's confirm callback closes the window; the confirm button reuses the title
            // text as its label.
            UIMessageBox box = UIMessageBox.Message(ui_imm_grow_msg_close, ui_imm_grow_msg_close_title,
                () => 
                {
                    this.Close();
                }, true);

            box.OKButtonText = ui_imm_grow_msg_close_title;
            box.CancelButtonText = ui_imm_grow_msg_close_btn_cancel;
        }
    }
}
