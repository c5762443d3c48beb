/*
 * Drives a player settings window with a name field, a scrollable list of player modes shown as
 * icons, a preview area with a speech bubble, a pay button, an OK button, an audio toggle and a
 * language button. The pay button either unlocks the selected mode or clears the mode-change
 * cooldown. OnInit wires the child widgets and callbacks, and OnOpen fills the list from the
 * player's current state. Tile clicks go through m_selectIcon into m_setMode, which owns m_select
 * and redraws the preview, bubble and pay button. The cooldown value cd is recomputed every frame
 * in Update from the player's last change time, and it gates both OnOK and what the pay button
 * offers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class UIPlayerSetting : Window
{
    InputField m_input = null;

	UIChatBubble m_bubble = null;
    PlayerModeInfo m_select = null;
    string m_name = string.Empty;
    XScrollView m_scrollView = null;
    RectTransform m_mode = null;
    Button m_pay = null;
    Button m_ok = null;
    Button m_languageSetting = null;
    UIButton m_audio = null;

    /// <summary>
    /// Every mode info from PlayerModeCore, fetched once in OnInit and added to the scroll view
    /// again on each open.
    /// </summary>
    PlayerModeInfo[] m_icons = null;
    Text m_loginDays = null;
    /// <summary>
    /// Shared across instances so the localized lookup in m_initWord runs once per process; after
    /// it runs, the static key fields below hold translated text instead of keys.
    /// </summary>
    static bool s_initedWord = false;

    // 客户端数据单位为毫秒
    long m_setIconCD = 2 * 24 * 60 * 60 * 1000; // 默认换头像限制2天一次
    /// <summary>
    /// Remaining cooldown in milliseconds: positive while a mode change is blocked, zero or
    /// negative when it is allowed. The limit above is 2*24*60*60*1000 = 172,800,000 ms. Update
    /// sets this value, and a successful cooldown purchase zeroes it.
    /// </summary>
    long cd = 0;

    /// <summary>
    /// Replaces each static key field with its localized text. The guard is needed because a second
    /// pass would look up the already translated strings as if they were keys.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord)
            return;

        s_initedWord = true;

        sys_set_tips_cd_clear = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_cd_clear );
        sys_set_tips_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_no_cost );
        sys_set_tips_role_new = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_role_new );
        sys_set_tips_faild = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_faild );
        sys_set_tips_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_ok );
        sys_set_tips_name_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_name_ok );
        sys_set_tips_need = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_need );
        sys_set_tips_lock = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_lock );
        sys_set_tips_cd = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_tips_cd );
        sys_set_btn_unlock = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_btn_unlock );
        sys_set_btn_cd_clear = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_btn_cd_clear );
        sys_set_txt_login_days = Configs<LanguageConfigs, LanguageConfig>.Instance.Text( sys_set_txt_login_days );
    }

    /// <summary>
    /// Tile of the currently highlighted mode in the scroll view; m_selectIcon resets its Border to
    /// white when another tile is clicked.
    /// </summary>
    RectTransform m_curSelectItem = null;

    /// <summary>
    /// Each field starts as its own language key and is overwritten with its translation by
    /// m_initWord; several are later used as string.Format patterns.
    /// </summary>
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

    protected override bool OnInit()
    {
        // Runs before anything reads the text fields, so every tip and label below uses translated
        // strings.
        m_initWord();

        base.OnInit();

        m_input = UnityEx.GetChild<InputField>(transform, "Name/InputField");

        if ( null == m_input )
        {
            // OnOpen writes to m_input without a null check, so a missing name field aborts init.
            return false;
        }
        // Both events go through m_checkName, so m_name follows every keystroke and not only the
        // final edit.
        m_input.onEndEdit.AddListener( m_checkName );
        m_input.onValueChanged.AddListener( m_checkName );
        m_scrollView = UnityEx.GetChild<XScrollView>(transform, "Icons");
        m_mode = UnityEx.GetChild<RectTransform>(transform, "Mode");

        if (null != m_scrollView)
        {
            m_scrollView.OnShow = m_showIcon;
        }

		m_bubble = UnityEx.GetChild<UIChatBubble>(transform, "UIChatBubble");
        Button btn = UnityEx.GetChild<Button>(transform, "Close");

        if (null != btn) {
            btn.onClick.AddListener(Close);
        }

        m_pay = UnityEx.GetChild<Button>(transform, "Pay");
        if ( null != m_pay )
        {
            m_pay.onClick.AddListener( m_payAction );
        }

        m_ok = UnityEx.GetChild<Button>(transform, "OK");

        if ( null != m_ok )
        {
            m_ok.onClick.AddListener( OnOK );
        }
        m_icons = PlayerModeCore.Instance.GetAllModeInfo();
        m_audio = UnityEx.GetChild<UIButton>(transform, "Audio");
        if ( null != m_audio )
        {
            // A missing settings object counts as audio on.
            if ( null == Game.Setting || Game.Setting.BAudioOn > 0 )
            {
                m_audio.CurState = "on";
            }
            else
            {
                m_audio.CurState = "off";
            }

            // The lambda receives the button's state before the click and flips it, setting the
            // global volume scale to 0 or 1 and saving the flag only when Game.Setting exists.
            m_audio.ClickAction = (s) =>
            {
                if ( s == "on" )
                {
                    m_audio.CurState = "off";
                    GameAudioManager.Instance.VolumeScale = 0f;
                    if ( null != Game.Setting )
                        Game.Setting.BAudioOn = 0;
                }
                else
                {
                    m_audio.CurState = "on";
                    GameAudioManager.Instance.VolumeScale = 1.0f;
                    if ( null != Game.Setting )
                        Game.Setting.BAudioOn = 1;
                }
            };
        }

        m_languageSetting = UnityEx.GetChild<Button>(transform, "LanguageSetting");
        if ( null != m_languageSetting )
        {
            m_languageSetting.onClick.AddListener( () =>
            {
                WindowsRoot.Open<UILanguageSetting>();
            } );
        }

        m_loginDays = UnityEx.GetChild<Text>( transform, "LoginDays" );

        return true;
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// Its branch order matches the label chosen in m_setMode: a locked selection is unlocked
    /// first, otherwise a running cooldown is cleared.
    /// </summary>
    void m_payAction()
    {
        if ( null != m_select && false == m_select.unLock ) {
            if( PlayerModeCore.Instance.Unlock( m_select.id ) ) {
                m_updateIcon( m_select, m_curSelectItem );
                m_setMode( m_select );
                UIFlyTips.ShowTips( sys_set_tips_role_new );
            } else {
                UIFlyTips.ShowTips( sys_set_tips_no_cost );
            }
        }
        else if( cd > 0 ){
            if( PlayerModeCore.Instance.ClearCD() ) {
                // Zeroed now so the refresh below shows the plain mode text and hides the button;
                // Update recomputes it on the next frame.
                cd = 0;
                UIFlyTips.ShowTips( sys_set_tips_cd_clear );
            }
            else {
                UIFlyTips.ShowTips( sys_set_tips_no_cost );
            }
        }
        // m_setMode skips a mode equal to m_select, so clearing m_select first forces the preview,
        // bubble and pay button to redraw for the same selection.
        PlayerModeInfo current = m_select;
        m_select = null;
        m_setMode( current );
    }

    void Update()
    {
        long ts = Player.Current.LastSetIconTS;
        // Example: a change made one hour (3,600,000 ms) ago gives cd = 172,800,000 - 3,600,000 =
        // 169,200,000 ms left.
        cd = ts + m_setIconCD - (long)DateTimeManager.Now;

        if ( cd < 0 )
            return;

        m_setMode( m_select );
    }

    /// <summary>
    /// Scroll view callback for one tile. Listeners are removed before adding, so a tile drawn
    /// again keeps only one click handler, bound to its current data.
    /// </summary>
    void m_showIcon(XScrollItem item)
    {
        if ( null == item.UI )
        {
            return;
        }

        PlayerModeInfo idata = item.Data as PlayerModeInfo;

        if ( null == idata )
        {
            return;
        }

        Button btn = item.UI.GetComponent<Button>();

        if ( null == btn )
        {
            return;
        }
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener( () => {
            m_selectIcon( idata, item.UI );
        } );

        m_updateIcon( idata, item.UI );
    }

    /// <summary>
    /// Redraws one tile: a green Border when it holds the selected mode (and records it in
    /// m_curSelectItem), a Lock overlay and gray Icon while locked, and a Type button state from
    /// the mode's type name. Missing children are skipped.
    /// </summary>
    void m_updateIcon( PlayerModeInfo idata, RectTransform ui )
    {
        if ( null == idata || null == ui )
            return;

        Image frame = UnityEx.GetChild<Image>( ui, "Border" );
        Image icon = UnityEx.GetChild<Image>( ui, "Icon" );
        Image mask = UnityEx.GetChild<Image>( ui, "Lock" );
        UIButton type = UnityEx.GetChild<UIButton>( ui, "Type" );

        if ( null != frame ) {
            if ( null != m_select  && idata.id == m_select.id ) {
                frame.color = Color.green;
                m_curSelectItem = ui;
            }
            else {
                frame.color = Color.white;
            }
        }

        if ( null != mask ) {
            mask.gameObject.SetActive( false == idata.unLock );
        }

        Sprite sp = ResourceMgr.Load<Sprite>( idata.icon );

        if ( null != icon && null != sp ) {
            icon.sprite = sp;
            if ( false == idata.unLock ) {
                icon.color = Color.gray;
            }
            else {
                icon.color = Color.white;
            }
        }

        if( null != type ) {
            type.Init();
            type.CurState = idata.type.ToString();
        }
    }

    protected override bool OnOpen(object[] param)
    {
        int curMode = Player.Current.Mode.id;

        m_name = Player.Current.Name;
        m_input.text = m_name;
        m_loginDays.text = string.Format( sys_set_txt_login_days, Player.Current.LoginDays );

        m_scrollView.Clear();

        // Resetting m_select and calling m_setMode(null) hides the pay button and lets the later
        // call for the current mode pass m_setMode's same-selection check.
        m_select = null;
        m_setMode( null );

        for ( int i = 0; i < m_icons.Length; ++i )
        {
            PlayerModeInfo idata = m_icons[i];
            // The current mode is selected before its tile is added, so m_select is already set
            // when m_updateIcon draws that tile.
            if ( curMode == idata.id )
                m_setMode( idata );
            m_scrollView.Add( idata );
        }

        return true;
    }

    /// <summary>
    /// A missing or locked selection aborts the whole OK, including the name change.
    /// </summary>
    void OnOK()
    {
        if ( null == m_select || false == m_select.unLock) {
            UIFlyTips.ShowTips( sys_set_tips_faild );
            return;
        }


        int modeID = m_select.id;

        // A mode change needs an expired cooldown, and stamping LastSetIconTS with now starts the
        // next 172,800,000 ms wait. Confirming the already active mode shows no tip.
        if ( Player.Current.Mode.id != modeID && cd <= 0 ) {
            Player.Current.Mode = m_select;
            Player.Current.LastSetIconTS = DateTimeManager.Now;

            MainScene mainScene = SceneMgr.Instance.Current as MainScene;
            if ( null != mainScene ) {
                var view = mainScene.SceneView as MainSceneView;
                view.SetPlayerMode( m_select );
            }
            UIFlyTips.ShowTips( sys_set_tips_ok );
        } else if ( Player.Current.Mode.id != modeID ) {
            UIFlyTips.ShowTips( sys_set_tips_faild );
        }

        // m_name is empty when the field held more than six characters, so such names are never
        // applied. The comparison is case-sensitive.
        if ( false == string.IsNullOrEmpty( m_name ) && 0 != string.Compare( Player.Current.Name,  m_name ) ) {
            Player.Current.Name = m_name;
            UIFlyTips.ShowTips( sys_set_tips_name_ok );
        }
    }

    /// <summary>
    /// Shows idata in the preview and makes it m_select. Passing null only hides the pay button.
    /// Null input, a missing preview area or the already selected mode all return before anything
    /// is redrawn.
    /// </summary>
    void m_setMode( PlayerModeInfo idata )
    {
        if ( null == idata ) {
            m_pay.gameObject.SetActive( false );
        }


        Image frame = null;
        if ( null != m_mode && null != idata && m_select != idata ) {
            frame = idata.AddToUI( m_mode );
        }
        else {
            return;
        }


        m_select = idata;

        if ( false == idata.unLock ) {
            if ( null != frame ) {
                frame.color = Color.gray;
            }

            if ( null != idata.LockCondition ) {
                // A locked mode shows its line plus the formatted unlock condition, or a generic
                // lock tip when it has no condition.
                m_bubble.Text = idata.word + "\n" + string.Format( sys_set_tips_need, idata.LockCondition.Desc );
            } else {
                m_bubble.Text = sys_set_tips_lock;
            }
        } else {
            if ( null != frame ) {
                frame.color = Color.white;
            }


            // For an unlocked mode with a running cooldown, the tip is formatted from the mode's
            // line and the remaining time in cd.
            if ( cd > 0 ) {
                m_bubble.Text = string.Format( sys_set_tips_cd, idata.word, Utils.DataTime( cd ) );
            } else {
                m_bubble.Text = idata.word;
            }
        }

        // 购买处理
        if ( false == m_select.unLock ) {
            // For a locked selection, the button shows the gold unlock cost and the unlock label,
            // and m_payAction takes its unlock branch.
            m_pay.gameObject.SetActive( true );

            Text cost = UnityEx.GetChild<Text>( m_pay.transform, "Cost" );
            if ( null != cost ) {
                cost.text = PlayerModeCore.Instance.GoldUnlockCost.ToString();
            }

            Text text = UnityEx.GetChild<Text>( m_pay.transform, "Text" );
            text.text = sys_set_btn_unlock;
        }
        else if ( cd > 0 ) { // CD 处理
            // For an unlocked mode that is still cooling down, the same button offers to clear the
            // cooldown at ClearCDCost.
            m_pay.gameObject.SetActive( true );
            Text cost = UnityEx.GetChild<Text>( m_pay.transform, "Cost" );
            if ( null != cost ) {
                cost.text = PlayerModeCore.Instance.ClearCDCost.ToString();
            }

            Text text = UnityEx.GetChild<Text>( m_pay.transform, "Text" );
            text.text = sys_set_btn_cd_clear;
        } else {
            m_pay.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Whitens the previous tile's Border when a different tile is clicked, and does nothing when
    /// the same tile and mode are clicked again. Otherwise it greens the new tile and updates the
    /// preview.
    /// </summary>
    void m_selectIcon( PlayerModeInfo idata, RectTransform rtransform )
    {
        Image frame = null;
        if ( null != m_curSelectItem && m_curSelectItem != rtransform ) {
            frame = UnityEx.GetChild<Image>( m_curSelectItem, "Border" );
            if ( null != frame ) {
                frame.color = Color.white;
            }
        }
        else if ( m_curSelectItem == rtransform && m_select == idata ) {
            return;
        }

        m_curSelectItem = rtransform;
        frame = UnityEx.GetChild<Image>( m_curSelectItem, "Border" );
        if ( null != frame ) {
            frame.color = Color.green;
        }
        m_setMode( idata );
    }

    /// <summary>
    /// Keeps m_name in sync with the field. Empty input leaves the previous m_name, and more than
    /// six characters clears it: "abcdefg" sets m_name to empty until the text is shortened.
    /// </summary>
    void m_checkName( string name )
    {
        Debug.Log( name );
        if ( string.IsNullOrEmpty( name ) )
        {
            return;
        }

        if( name.Length > 6 ) {
            m_name = string.Empty;
            return;
        }

        m_name = name;
    }
}
