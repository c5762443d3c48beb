/*
 * Closes the Window on the same object after CloseTime seconds and shows the whole seconds left.
 * The count goes either into MessageText or into the tips of the open UICloseBg whose CloseWin is
 * this window. MessageStr is a language key, translated once in Start and then used as a format
 * string with {0} for the count.
 */
using UnityEngine;
using UnityEngine.UI;

class WindowAutoClose : MonoBehaviour
{
    public float CloseTime = 3.05f;
    Window m_win;
    float m_leftTime = 0;
    public Text MessageText;
    public string MessageStr;
    bool m_useUICloseBG;
    void OnEnable()
    {
        // Reset on every enable, so a window shown again gets a full countdown.
        m_leftTime = CloseTime;
    }

    void Start()
    {
        m_win = this.gameObject.GetComponent<Window>();
        if (m_win != null)
        {
            if (MessageText == null && m_win.CloseBg != Window.CloseBgMode.None)
            {
                m_useUICloseBG = true;
            }
            if (!string.IsNullOrEmpty(MessageStr))
            {
                MessageStr = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(MessageStr);
            }
        }
    }

    void LateUpdate()
    {
        if (m_win == null)
        {
            return;
        }
        if (m_useUICloseBG && string.IsNullOrEmpty(MessageStr))//use UICloseBG tips
        {
            UICloseBg bg = WindowsRoot.GetOpened<UICloseBg>();
            if (bg != null && bg.CloseWin == m_win)
            {
                // With no MessageStr of its own, the background's default tips plus "({0})" become
                // the format, so the count appears in brackets.
                MessageStr = bg.DefTips + "({0})";//use CloseBg tips
            }
        }

        if (m_leftTime > 0)
        {
            m_leftTime -= Time.deltaTime;
            if (m_leftTime <= 0)
            {
                if (m_useUICloseBG)
                {
                    UICloseBg bg = WindowsRoot.GetOpened<UICloseBg>();
                    if (bg != null && bg.CloseWin == m_win)
                    {
                        // The default tips are restored before closing so that the countdown text
                        // is not left on the background.
                        bg.Tips = bg.DefTips;
                    }
                }

                m_win.Close();

            }
            else
            {
                if (m_useUICloseBG)
                {
                    UICloseBg bg = WindowsRoot.GetOpened<UICloseBg>();
                    if (bg != null && bg.CloseWin == m_win)
                    {
                        // Seconds are floored, so with CloseTime 3.05 the text reads 3 only for
                        // the first 0.05 seconds, then 2, 1 and 0.
                        string tips = string.Format(MessageStr,Mathf.Floor(m_leftTime));
                        bg.Tips = tips;
                    }
                }
                else if (MessageText != null && !string.IsNullOrEmpty(MessageStr))
                {
                    MessageText.text = string.Format(MessageStr, Mathf.Floor(m_leftTime));
                }
            }
        }
    }
}
