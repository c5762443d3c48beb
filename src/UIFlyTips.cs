/*
 * Shows short text messages that rise and fade, using a pool of 30 Text objects built at init.
 * AddMessage takes the next slot in ring order, places it one text height below the previous
 * message but never above the start height, and marks it shown. While any message is in flight,
 * Update moves each shown text up at constant speed and fades it from the halfway point. It frees
 * the slot at the top. The static ShowTips helpers get the window through WindowsRoot and forward
 * the message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIFlyTips : Window
{
    Text m_text;
    float m_flyTime = 2;
    float m_flyDis = 100;

    Text[] m_textList;
    bool[] m_showIndex;
    int m_index = -1;
    float m_textHeight;
    Vector2 m_startPos;

    float m_deltaMoveY;
    float m_deltaFade;

    public UIFlyTips()
    {

    }

    protected override bool OnInit()
    {
        base.OnInit();
        RectTransform rootTransform = UnityEx.GetChild<RectTransform>(transform, "Root");
        m_text = UnityEx.GetChild<Text>(transform, "Root/Message");
        m_startPos = m_text.rectTransform.anchoredPosition;
        
        // The fly distance becomes the Root height, replacing the field default. This is the
        // height at which Update frees a text.
        m_flyDis = rootTransform.sizeDelta.y;

        // Both rates are per second. For example, a 200-unit root over 2 s moves 100 units per
        // second and fades alpha by 1 per second. With a start height of 0, fading from 100 to 200
        // takes the last second and reaches alpha 0.
        m_deltaMoveY = m_flyDis / m_flyTime;
        m_deltaFade = 2 / m_flyTime;
        m_textHeight = m_text.rectTransform.rect.size.y;

        // Slot 0 is the template itself and slots 1 to 29 are clones under Root. All of them start
        // hidden.
        int count = 30;
        m_textList = new Text[count];
        m_showIndex = new bool[count];
        for(int i = 1;i < count; ++i)
        {
            Text text = UnityEngine.Object.Instantiate(m_text, rootTransform);
            text.gameObject.SetActive(false);
            text.name = i.ToString();
            m_textList[i] = text;
            m_showIndex[i] = false;
        }
        m_showIndex[0] = false;
        m_textList[0] = m_text;
        m_text.gameObject.SetActive(false);
        return true;
    }

    public void AddMessage(string message,Color color)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        Vector2 startPos = Vector2.zero;
        // m_index is -1 before the first message, so that message starts at the template's height.
        // x is always 0 here.
        if (m_index >= 0 && m_index < m_textList.Length)
        {
            Text preText = m_textList[m_index];
            startPos = preText.rectTransform.anchoredPosition;
            // Stacks below the previous text. For example, with height 30, a previous text at
            // start height 0 puts the new one at -30, while a previous text that has risen to 80
            // would give 50, which is capped back to the start height.
            startPos.y -= m_textHeight;
            if(startPos.y > m_startPos.y)
            {
                startPos.y = m_startPos.y;
            }
        }
        else
        {
            startPos.y = m_startPos.y;
        }

        // After 30 messages, slot 0 is reused even if it is still flying.
        m_index++;
        m_index = m_index % m_textList.Length;
        Text text = m_textList[m_index];
        text.text = message;
        text.rectTransform.anchoredPosition = startPos;
        // Alpha is reset because Update fades by lowering it.
        color.a = 1;
        text.color = color;
        text.transform.SetAsLastSibling();
        if(m_index >= 0 && m_index < m_showIndex.Length)
        {
            m_showIndex[m_index] = true;
        }
        // Wakes Update, which otherwise returns immediately.
        m_needUpdate = true;
    }

    bool m_needUpdate = false;
    void Update()
    {
        if (!m_needUpdate)
        {
            return;
        }
        int num = 0;
        for(int i = 0;i < m_textList.Length; ++i)
        {
            if (m_showIndex[i])
            {
                Text text = m_textList[i];
                Vector2 pos = text.rectTransform.anchoredPosition;
                // A text at or above the fly distance is hidden and its slot freed.
                if(pos.y >= m_flyDis)
                {
                    text.gameObject.SetActive(false);
                    m_showIndex[i] = false;
                }
                else
                {
                    // Texts still at or below the start line stay hidden. Stacked messages
                    // therefore appear one after another as they cross it.
                    if(pos.y <= m_startPos.y)
                    {
                        text.gameObject.SetActive(false);
                    }
                    else
                    {
                        text.gameObject.SetActive(true);
                    }

                    if (pos.y >= m_flyDis / 2)
                    {
                        Color color = text.color;
                        color.a -= m_deltaFade * Time.deltaTime;
                        text.color = color;
                    }
                    pos.y += m_deltaMoveY * Time.deltaTime;
                    text.rectTransform.anchoredPosition = pos;

                    ++num;
                }
            }
        }
        // Polling stops once no text is still moving.
        if(num > 0)
        {
            m_needUpdate = true;
        }
        else
        {
            m_needUpdate = false;
        }
    }

    /// <summary>
    /// Asks WindowsRoot for the tips window on every call. Empty messages and a null window are
    /// ignored.
    /// </summary>
    public static void ShowTips(string message, Color c)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        UIFlyTips tips = WindowsRoot.Open<UIFlyTips>();
        if (tips == null)
        {
            return;
        }
        tips.AddMessage(message, c);
    }

    public static void ShowTips(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        UIFlyTips tips = WindowsRoot.Open<UIFlyTips>();
        if (tips == null)
        {
            return;
        }
        // Default tint: a pale cyan at full alpha.
        Color c = new Color(0.8f, 1, 1, 1);
        tips.AddMessage(message, c);
    }
}
