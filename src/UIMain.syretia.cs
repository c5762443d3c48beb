/*
 * Holds the UI element caches that the HUD setters fill the first time they need each one, plus
 * the state for the bubble fade and the experience-number pulse.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIMain
{
    #region 飞行道行



    private Text __tx_curLevel;
    private Text __tx_lvDao;
    private Text __tx_daoName;
    private Text __tx_processName;

    private Text __tx_DaoNum;
    private Text __tx_lvTime;
    private Image __im_expPercent;
    private Image __im_timePercent;

    private Text __tx_basePower;
    private Text __tx_meriPower;
    private UIButton m_retryBtn;

    private Image __daoimg;
    private Text __daoAdd;
    
    #region 角色BUff灯
    RectTransform m_buffIcons;
    #endregion

    #region 经验条上下加的提示
    /// <summary>
    /// Seconds left for the chat bubble, counted down in Update. m_addExpNumScale rests at 1 and is
    /// bumped to 1.2 by AddExp.
    /// </summary>
    private float m_bubbleShowTime;
    private float m_addExpNumScale =1;

    private UIChatBubble m_chatBubble;
    #endregion
    #endregion
}
