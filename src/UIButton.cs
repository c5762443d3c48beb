using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button with a named state ("n", "s", "gray", "cancel", ...). Every change of CurState goes
/// to OnState, and a click on the Button of the same object hands the current state to
/// ClickAction, which decides what the click means in that state.
/// </summary>
public class UIButton : ToBehaviour
{
    public Action<string> ClickAction;
    public Action<string> OnState;
    [SerializeField] string m_state = string.Empty;

    public string CurState
    {
        get { return m_state; }
        set
        {
            m_state = value;
            if (OnState != null)
            {
                OnState(value);
            }
        }
    }

    /// <summary>
    /// The label: the first Text under the button.
    /// </summary>
    public string Text
    {
        set
        {
            UnityEngine.UI.Text t = GetComponentInChildren<UnityEngine.UI.Text>(true);
            if (t != null)
            {
                t.text = value;
            }
        }
    }

    void Awake()
    {
        Button btn = GetComponent<Button>();
        if (btn == null)
        {
            btn = gameObject.AddComponent<Button>();
        }
        btn.onClick.AddListener(m_onClick);
    }

    void m_onClick()
    {
        if (ClickAction != null)
        {
            ClickAction(m_state);
        }
    }
}
