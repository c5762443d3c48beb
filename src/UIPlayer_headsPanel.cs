/*
 * Lets the player pick a portrait mode from a scrolling list, unlock it with gold, clear the
 * change cooldown and rename. m_showIcon draws list items and routes clicks through m_selectIcon
 * into m_setMode. m_setMode owns m_select, chooses between the OK button, an unlock button and a
 * cooldown-clear button, and fills the effect list that m_showEffectAttr draws. Update recomputes
 * the cooldown cd every frame from the last change time. OnOK applies the selection and the name
 * to Player.Current.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class UIPlayer_headsPanel : UIPlayer_PanelBase
{
    /// <summary>
    /// Holds the pending name from the input field. An empty value means OnOK does no rename.
    /// </summary>
    string m_name = string.Empty;
    InputField m_input;
    UIChatBubble m_bubble;
    PlayerModeInfo m_select;
    XScrollView m_scrollView;
    //功能属性
    XScrollView m_scrollViewAttr;
    RectTransform m_mode;
    Button m_pay;
    Button m_ok;
    PlayerModeInfo[] m_icons;
    /// <summary>
    /// 172800000 equals two days counted in milliseconds. cd compares it with DateTimeManager.Now
    /// in the same unit.
    /// </summary>
    long m_setIconCD = 172800000L;   //2天
    /// <summary>
    /// Remaining cooldown: positive while a change is blocked, zero or negative once it has passed.
    /// </summary>
    long cd;
    /// <summary>
    /// The list item whose border is green. m_selectIcon sets it back to white when another item is
    /// clicked.
    /// </summary>
    RectTransform m_curSelectItem;
    Text m_loginDays;

    protected override bool OnInit()
    {
        // Loads the localized texts first. The static guard inside makes later instances skip the
        // lookup.
        m_initWord();
        base.OnInit();

        m_input = transform.GetChild<InputField>("Name/InputField");
        // Without the input field, initialisation fails and nothing else is wired.
        if (m_input == null)
        {
            return false;
        }
        // Both end-edit and every keystroke validate the text, so m_name follows it as it is
        // typed.
        m_input.onEndEdit.AddListener(m_checkName);
        m_input.onValueChanged.AddListener(m_checkName);

        m_scrollView = transform.GetChild<XScrollView>("Icons");
        m_mode = transform.GetChild<RectTransform>("Mode");
        if(m_scrollView != null)
        {
            m_scrollView.OnShow = m_showIcon;
        }
        m_bubble = transform.GetChild<UIChatBubble>("UIChatBubble");
        m_scrollViewAttr = transform.GetChild<XScrollView>("Attr");
        if(m_scrollViewAttr != null)
        {
            m_scrollViewAttr.OnShow = m_showEffectAttr;
        }
        m_pay = transform.GetChild<Button>("Buttons/Pay");
        if(m_pay != null)
        {
            m_pay.onClick.AddListener(m_payAction);
        }
        m_ok = transform.GetChild<Button>("Buttons/OK");
        if(m_ok != null)
        {
            m_ok.onClick.AddListener(OnOK);
        }
        // The mode list is fetched once here and reused by every OnShow.
        m_icons = PlayerModeCore.Instance.GetAllModeInfo();

        m_loginDays = transform.GetChild<Text>("LoginDays");
        return true;
    }
    
    void m_showEffectAttr(XScrollItem xitem)
    {
        if (xitem.UI != null)
        {
            EffectInfo ed = xitem.Data as EffectInfo;
            if (ed == null)
                return;
            EffectDesc effect = EffectDesc.GetEffectDesc(ed);

            Text tdesc = xitem.UI.GetChild<Text>("Desc");
            if (tdesc != null)
            {
                tdesc.text = effect.Name;

                // Green marks the effects of an unlocked mode. This relies on m_setMode assigning
                // m_select before it refills the effect list.
                if (m_select.unLock)
                {
                    tdesc.color = Color.green;
                }
                else
                {
                    tdesc.color = Color.black;
                }
            }
            Text tvalue = xitem.UI.GetChild<Text>("Value");
            if (tvalue != null)
            {
                tvalue.text = effect.ValueString(ed.Value, true);
                if (m_select.unLock)
                {
                    tvalue.color = Color.green;
                }
                else
                {
                    tvalue.color = Color.black;
                }
            }
        }
    }
    void m_payAction()
    {
        // A locked selection goes to purchase. Only an unlocked selection with cooldown left goes
        // to clearing the cooldown.
        if (m_select != null && !m_select.unLock)
        {
            if (PlayerModeCore.Instance.Unlock(m_select.id))
            {
                // Redraws the bought item so its lock overlay disappears and its icon turns white.
                m_updateIcon(m_select, m_curSelectItem);
                m_setMode(m_select);
                UIFlyTips.ShowTips(sys_set_tips_role_new);
            }
            else
            {
                UIFlyTips.ShowTips(sys_set_tips_no_cost);
            }
        }
        else if (cd > 0)
        {
            if (PlayerModeCore.Instance.ClearCD())
            {
                // Zeroing cd lets the redraw below take the OK branch of m_setMode.
                cd = 0;
                UIFlyTips.ShowTips(sys_set_tips_cd_clear);
            }
            else
            {
                UIFlyTips.ShowTips(sys_set_tips_no_cost);
            }
        }
        // m_select is cleared first so m_setMode redraws the buttons and bubble for the same look.
        PlayerModeInfo selected = m_select;
        m_select = null;
        m_setMode(selected);
    }
    private void Update()
    {
        // Example: with cur at 1000 and Now at 2000, cd = 1000 + 172800000 - 2000 = 172799000, so
        // the cooldown is still running.
        long cur = Player.Current.LastSetIconTS;
        cd = cur + m_setIconCD - DateTimeManager.Now;

        // Once the cooldown has passed, nothing is redrawn here. cd stays negative, which
        // m_setMode treats as no cooldown.
        if (cd < 0)
        {
            return;
        }
        m_setMode(m_select);
    }
    
    void m_showIcon(XScrollItem item)
    {
        if (item.UI == null)
            return;
        PlayerModeInfo idata = item.Data as PlayerModeInfo;
        if (idata == null)
            return;
        var tbutton = item.UI.GetComponent<Button>();
        if (tbutton == null)
            return;
        // Clears earlier handlers so drawing the same item UI again does not stack clicks. The
        // closure binds this item's data and UI.
        tbutton.onClick.RemoveAllListeners();
        tbutton.onClick.AddListener(() => { m_selectIcon(idata, item.UI); });

        m_updateIcon(idata, item.UI);
    }
    void m_updateIcon(PlayerModeInfo idata, RectTransform ui)
    {
        if (idata == null || ui == null)
            return;
        Image border = ui.GetChild<Image>("Border");
        Image icon = ui.GetChild<Image>("Icon");
        Image islock = ui.GetChild<Image>("Lock");
        UIButton type = ui.GetChild<UIButton>("Type");
        if (border != null)
        {
            // A match also records this item as m_curSelectItem, so the selected item stays
            // tracked whenever its UI is drawn.
            if (m_select != null && idata.id == m_select.id)
            {
                border.color = Color.green;
                m_curSelectItem = ui;
            }
            else
            {
                border.color = Color.white;
            }
        }
        if (islock != null)
        {
            islock.gameObject.SetActive(!idata.unLock);
        }
        var image = ResourceMgr.Load<Sprite>(idata.icon);
        if (icon != null && image != null)
        {
            icon.sprite = image;
            if (!idata.unLock)
            {
                icon.color = Color.gray;
            }
            else
            {
                icon.color = Color.white;
            }
        }
        if (type != null)
        {
            type.Init();
            // The Type button's state name is the mode type as text.
            type.CurState = idata.type.ToString();
        }
    }
    protected override void OnShow()
    {
        int modeid = Player.Current.Mode.id;
        m_name = Player.Current.Name;
        m_input.text = m_name;

        m_loginDays.text = string.Format(sys_set_txt_login_days, Player.Current.LoginDays);

        // The selection is cleared and both buttons hidden before the list is rebuilt. The
        // player's current mode is then selected when the loop reaches it.
        m_scrollView.Clear();
        m_select = null;
        m_setMode(null);
        for (int i = 0; i < m_icons.Length; i++)
        {
            PlayerModeInfo pmi = m_icons[i];
            if(modeid == pmi.id)
            {
                m_setMode(pmi);
            }
            m_scrollView.Add(pmi);
        }
    }
    void OnOK()
    {
        // Only an unlocked selection can be applied. Otherwise a failure tip shows and the name is
        // not saved either.
        if(m_select == null || !m_select.unLock)
        {
            UIFlyTips.ShowTips(sys_set_tips_faild);
            return;
        }
        int id = m_select.id;
        if (Player.Current.Mode.id != id)
        {
            Player.Current.Mode = m_select;
            // Stamping the time starts the cooldown that Update turns into cd.
            Player.Current.LastSetIconTS = DateTimeManager.Now;
            // The scene view is updated only when the current scene is a MainScene.
            var mainScene = SceneMgr.Instance.Current as MainScene;
            if (mainScene != null)
            {
                MainSceneView mainSceneView = mainScene.SceneView;
                mainSceneView.SetPlayerMode(m_select);
            }
            UIFlyTips.ShowTips(sys_set_tips_ok);
        }

        // The name is handled apart from the mode, so a rename works even when the mode is
        // unchanged.
        if (!string.IsNullOrEmpty(m_name) &&  string.Compare(Player.Current.Name, m_name) != 0)
        {
            Player.Current.Name = m_name;
            UIFlyTips.ShowTips(sys_set_tips_name_ok);
        }
    }

    /// <summary>
    /// Draws the mode into m_mode and picks one button state. A locked mode shows the unlock price,
    /// an unlocked mode with cd above zero shows the clear-cooldown price, and any other mode shows
    /// OK. Passing null hides both buttons and returns. Passing the current m_select returns
    /// without redrawing.
    /// </summary>
    void m_setMode(PlayerModeInfo idata)
    {
        Image icon = null;
        if (idata == null)
        {
            if (m_ok != null)
            {
                m_ok.gameObject.SetActive(false);
            }
            if (m_pay != null)
            {
                m_pay.gameObject.SetActive(false);
            }
        }
        if (m_mode != null && idata != null && idata != m_select)
        {
            icon = idata.AddToUI(m_mode);
        }
        else
        {
            return;
        }
        // m_select is set before the branches and the effect list, because both read it.
        m_select = idata;
        if (!m_select.unLock)
        {
            if (m_ok != null)
            {
                m_ok.gameObject.SetActive(false);
            }
            if (m_pay != null)
            {
                m_pay.gameObject.SetActive(true);
            }
            Text tcost = m_pay.transform.GetChild<Text>("Cost");
            if(tcost != null)
            {
                tcost.text = PlayerModeCore.Instance.GoldUnlockCost.ToString();
            }
            Text ttext = m_pay.transform.GetChild<Text>("Text");
            ttext.text = sys_set_btn_unlock;

            if (icon != null)
            {
                icon.color = Color.gray;
            }
            if(m_select.LockCondition != null)
            {
                m_bubble.Text = idata.word + "\n" + string.Format(sys_set_tips_need,m_select.LockCondition.Desc);
            }
            else
            {
                m_bubble.Text = sys_set_tips_lock;
            }
            
        }
        else if(cd > 0)
        {
            if (m_ok != null)
            {
                m_ok.gameObject.SetActive(false);
            }
            if (m_pay != null)
            {
                m_pay.gameObject.SetActive(true);
            }
            Text tcost = m_pay.transform.GetChild<Text>("Cost");
            if (tcost != null)
            {
                tcost.text = PlayerModeCore.Instance.ClearCDCost.ToString();
            }
            Text ttext = m_pay.transform.GetChild<Text>("Text");
            ttext.text = sys_set_btn_cd_clear;
            if (icon != null)
            {
                icon.color = Color.white;
            }
            // Utils.DataTime formats the remaining cd for the cooldown tip.
            m_bubble.Text = string.Format(sys_set_tips_cd, idata.word, Utils.DataTime(cd));
        }
        else
        {
            if (m_ok != null)
            {
                m_ok.gameObject.SetActive(true);
            }
            if (m_pay != null)
            {
                m_pay.gameObject.SetActive(false);
            }
            if (icon != null)
            {
                icon.color = Color.white;
            }
            m_bubble.Text = idata.word;
        }
        if (m_scrollViewAttr != null)
        {
            m_scrollViewAttr.Clear();
            if(m_select.Effects != null)
            {
                for(int i = 0; i < m_select.Effects.Length; i++)
                {
                    EffectInfo info = m_select.Effects[i];
                    m_scrollViewAttr.Add(info);
                }
            }
        }
    }

    /// <summary>
    /// Clicking the item that is already selected, with the same data, does nothing. Otherwise the
    /// old border turns white, the new one turns green, and m_setMode redraws.
    /// </summary>
    void m_selectIcon(PlayerModeInfo idata, RectTransform rtransform)
    {
        Image border = null;
        if (m_curSelectItem != null && m_curSelectItem != rtransform)
        {
            border = m_curSelectItem.GetChild<Image>("Border");
            if (border != null)
            {
                border.color = Color.white;
            }
        }
        else if (m_curSelectItem == rtransform && m_select == idata)
        {
            return;
        }
        m_curSelectItem = rtransform;
        border = m_curSelectItem.GetChild<Image>("Border");
        if (border != null)
        {
            border.color = Color.green;
        }
        m_setMode(idata);
    }

    void m_checkName(string name)
    {
        Debug.Log(name);
        if (string.IsNullOrEmpty(name))
            return;
        // Names over six characters clear m_name. Typing "Abcdefg" (7 characters) leaves it empty,
        // so OnOK keeps the old name. An empty field returns early and keeps the last valid name.
        if (name.Length > 6)
        {
            m_name = string.Empty;
        }
        else
        {
            m_name = name;
        }
    }
    /// <summary>
    /// These fields are static so the lookup happens once for all instances. Each field starts as
    /// its language key and is replaced by the translated text.
    /// </summary>
    static bool s_initedWord = false;
    static string sys_set_tips_cd_clear = "sys_set_tips_cd_clear";
    static string sys_set_tips_no_cost = "sys_set_tips_no_cost";
    static string sys_set_tips_role_new = "sys_set_tips_role_new";
    static string sys_set_tips_faild = "sys_set_tips_faild";
    static string sys_set_tips_ok = "sys_set_tips_ok";
    static string sys_set_tips_name_ok = "sys_set_tips_name_ok";
    static string sys_set_tips_need = "sys_set_tips_need";
    static string sys_set_tips_lock = "sys_set_tips_lock";
    static string sys_set_tips_cd = "sys_set_tips_cd";
    static string sys_set_btn_unlock = "sys_set_btn_unlock";
    static string sys_set_btn_cd_clear = "sys_set_btn_cd_clear";
    static string sys_set_txt_login_days = "sys_set_txt_login_days";
    void m_initWord()
    {
        // After the first run the fields hold translated text, so looking them up again would use
        // that text as keys.
        if (s_initedWord)
            return;
        s_initedWord = true;

        sys_set_tips_cd_clear = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_cd_clear);
        sys_set_tips_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_no_cost);
        sys_set_tips_role_new = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_role_new);
        sys_set_tips_faild = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_faild);
        sys_set_tips_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_ok);
        sys_set_tips_name_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_name_ok);
        sys_set_tips_need = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_need);
        sys_set_tips_lock = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_lock);
        sys_set_tips_cd = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_tips_cd);
        sys_set_btn_unlock = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_btn_unlock);
        sys_set_btn_cd_clear = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_btn_cd_clear);
        sys_set_txt_login_days = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_set_txt_login_days);

    }
}
