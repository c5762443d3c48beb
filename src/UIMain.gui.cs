/*
 * Declares the references and state shared by the HUD code: the panel root, the button list, the
 * skill bar, the scene view used for retry and cancel, the guide, the open panel and thunder
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;

partial class UIMain
{
    private Transform m_functionalPanel;
    private Transform m_functionalButtons;

    private SkillButtonList m_skillButtons;

    //特效
    PracticeExpFly m_expFly;

    //主场景的view
    public MainSceneView MainSceneView;

    private Button m_btnHome;

    #region 充值相关
    // 充值
    private Button m_btnCharge;
    // VIP
    private UIButton m_vip;
    //排行榜按钮
    private Button m_btnLeaderboard;
    //每日元宝按钮
    private Button m_btnDailySuangua;

    private Button m_Gold;
    #endregion

    #region Spells
    private RectTransform m_spellsPanel;
    #endregion
    
    #region 道行界面
    private RectTransform m_collectDaoPanel;
    private Guide4UIMain m_guide;
    #endregion

    /// <summary>
    /// The single open functional panel, or null when none is open. m_showPanel sets it and
    /// m_closeCurPanel clears it.
    /// </summary>
    private PanelManager m_currentPanel;
    // 增加下一个雷劫
    private int m_nextThunderIndex = 0;
    private Image m_thunderIconTemp;
}
