/*
 * Drives a shared modal message box with a text, an optional title, OK and Cancel buttons, a role
 * portrait and an optional no-ask toggle. At most one box is tracked at a time through a static
 * field. Opening a second box closes the one already open. The static Message helpers open the
 * window, then rely on OnOpen having set that field before they fill the text, title, button
 * labels and callbacks. Every open first resets the box, which hides both buttons and clears the
 * OK callback. A button then appears only when its label is set to a non-empty string.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 给有阴影背景的消息框用的
/// </summary>
public class UIMessageBox : Window
{
    /// <summary>
    /// Points at the open box; it is set in OnOpen and cleared in OnClose, and the static Message
    /// helpers read it right after opening the window.
    /// </summary>
    private static UIMessageBox m_current;

    /// <summary>
    /// The button label keys are localized once per process, and after that these static fields
    /// hold display text rather than keys.
    /// </summary>
    private static bool s_initedWord = false;
    private static string sys_box_ok = "sys_box_ok";
    private static string sys_box_cancel = "sys_box_cancel";
    private void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        s_initedWord = true;
        sys_box_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_box_ok);
        sys_box_cancel = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_box_cancel);
    }

    private UIButton m_noAsk;

    public bool ShowNoAskButton
    {
        set
        {
            if (m_noAsk != null)
            {
                m_noAsk.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// 设置无提示框中btn是否选择 
    /// </summary>
    /// <value><c>true</c> if no ask button select; otherwise, <c>false</c>.</value>
    public bool NoAskButtonSelect
    {
        set
        {
            if (m_noAsk != null)
            {
                // The toggle uses the state strings "s" for selected and "n" for not selected.
                m_noAsk.CurState = value ? "s" : "n";
            }
        }
    }

    public System.Action<bool> OnNoAsk;

    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        Button button = UnityEx.GetChild<Button>(transform, "Button/OK");
        if (button != null)
        {
            button.onClick.AddListener(m_okClick);
        }
        button = UnityEx.GetChild<Button>(transform, "Button/Cancel");
        if (button != null)
        {
            button.onClick.AddListener(m_cancelClick);
        }

        m_noAsk = UnityEx.GetChild<UIButton>(transform, "NoAsk");
        if (m_noAsk != null)
        {
            // Each click flips the toggle and reports the new selection, so a click while it reads
            // "s" sets "n" and passes false to OnNoAsk.
            m_noAsk.ClickAction = (string s) =>
            {
                if (s == "s")
                {
                    m_noAsk.CurState = "n";
                    if (OnNoAsk != null)
                    {
                        OnNoAsk(false);
                    }
                }
                else
                {
                    m_noAsk.CurState = "s";
                    if (OnNoAsk != null)
                    {
                        OnNoAsk(true);
                    }
                }
            };
        }

        m_reset();
        return true;
    }

    public System.Action OnOKClickAction;
    public System.Action OnCancelClickAction;

    /// <summary>
    /// Close is called before the callback runs, for both OK and Cancel.
    /// </summary>
    private void m_okClick()
    {
        Close();
        if (OnOKClickAction != null)
        {
            OnOKClickAction();
        }
    }

    private void m_cancelClick()
    {
        Close();
        if (OnCancelClickAction != null)
        {
            OnCancelClickAction();
        }
    }

    /// <summary>
    /// Returns the box to a blank state: the title is hidden, both buttons are hidden, the OK
    /// callback is cleared and background closing is set to CloseTop. The cancel callback is left
    /// as it was. The current player's role view is added under Head on each reset.
    /// </summary>
    private void m_reset()
    {
        Title = null;
        Text = null;
        OKButtonText = null;
        CancelButtonText = null;
        OnOKClickAction = null;
        this.CloseBg = CloseBgMode.CloseTop;

        RoleModeView role = Player.Current.Mode;
        if (role != null)
        {
            this.RoleImage = role;
        }
    }

    protected override bool OnOpen(object[] param)
    {
        // Closes any other box still open, so only the newest one is tracked and shown.
        if (m_current != null && m_current != this)
        {
            m_current.Close();
            m_current = null;
        }

        m_current = this;
        m_reset();
        // Parameters are read by position as text, title, OK label and OK callback. Any missing
        // trailing ones keep their reset values, and a non-string element in the first three slots
        // throws InvalidCastException.
        if (param != null && param.Length > 0)
        {
            Text = (string)param[0];
        }

        if (param != null && param.Length > 1)
        {
            Title = (string)param[1];
        }

        if (param != null && param.Length > 2)
        {
            OKButtonText = (string)param[2];
        }

        if (param != null && param.Length > 3)
        {
            OnOKClickAction = param[3] as System.Action;
        }

        ShowNoAskButton = false;

        return true;
    }

    protected override void OnClose()
    {
        base.OnClose();
        m_current = null;
    }

    public string Title
    {
        set
        {
            Transform child = UnityEx.GetChild<Transform>(transform, "Title");
            if (child == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                child.gameObject.SetActive(false);
            }
            else
            {
                child.gameObject.SetActive(true);
                Text text = UnityEx.GetChild<Text>(transform, "Title/Text");
                if (text != null)
                {
                    text.text = value;
                }
            }
        }
    }


    public RoleModeView RoleImage
    {
        set
        {
            if (value == null)
            {
                return;
            }
            RectTransform rect = UnityEx.GetChild<RectTransform>(transform, "Head");
            if (rect == null)
            {
                return;
            }
            value.AddToUI(rect);
        }
    }

    public string Text
    {
        set
        {
            Text text = UnityEx.GetChild<Text>(transform, "Text");
            if (text != null)
            {
                text.text = value;
            }
        }
    }

    public string OKButtonText
    {
        set
        {
            Button btn = UnityEx.GetChild<Button>(transform, "Button/OK");
            Text text = UnityEx.GetChild<Text>(transform, "Button/OK/Text");
            if (btn == null)
            {
                return;
            }
            // A non-empty label shows the button and switches background closing to JustBg. The
            // label is ignored entirely when the Text child is missing, and the button stays
            // hidden.
            if (string.IsNullOrEmpty(value))
            {
                btn.gameObject.SetActive(false);
            }
            else
            {
                if (text != null)
                {
                    text.text = value;
                    btn.gameObject.SetActive(true);
                    CloseBg = CloseBgMode.JustBg;
                }
            }
        }
    }

    public string CancelButtonText
    {
        set
        {
            Button btn = UnityEx.GetChild<Button>(transform, "Button/Cancel");
            Text text = UnityEx.GetChild<Text>(transform, "Button/Cancel/Text");
            if (btn == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(value))
            {
                btn.gameObject.SetActive(false);
            }
            else
            {
                if (text != null)
                {
                    text.text = value;
                    btn.gameObject.SetActive(true);
                    CloseBg = CloseBgMode.JustBg;
                }
            }
        }
    }

    public static UIMessageBox Message(string text)
    {
        return Message(text, null, null);
    }

    public static UIMessageBox Message(string text, string title)
    {
        return Message(text, title, null);
    }

    public static UIMessageBox Message(string text, string title, System.Action ok)
    {
        // Opening runs OnOpen, which sets m_current; if it is still null afterwards, the helper
        // returns null and sets nothing.
        WindowsRoot.Open<UIMessageBox>();
        if (m_current == null)
        {
            return null;
        }

        m_current.Text = text;
        m_current.Title = title;
        // The OK button gets a label only when a callback is supplied; otherwise it stays hidden
        // from the reset.
        if (ok != null)
        {
            m_current.OKButtonText = sys_box_ok;
        }
        m_current.OnOKClickAction = ok;
        return m_current;
    }

    public static UIMessageBox Message(string text, string title, System.Action ok, bool showcancel)
    {
        WindowsRoot.Open<UIMessageBox>();
        if (m_current == null)
        {
            return null;
        }

        m_current.Text = text;
        m_current.Title = title;
        // This overload always shows OK and clears any earlier cancel callback, so Cancel just
        // closes the box; Cancel is shown only when showcancel is true.
        m_current.OKButtonText = sys_box_ok;
        m_current.OnOKClickAction = ok;
        m_current.OnCancelClickAction = null;

        if (showcancel)
        {
            m_current.CancelButtonText = sys_box_cancel;
        }

        return m_current;
    }
}
