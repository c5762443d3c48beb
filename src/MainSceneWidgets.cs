/*
 * Two widgets for the practice screen: a floating label that shows the exp a tap gained, and a
 * scrolling row of skill buttons with countdowns for cooldown and active time. PracticeExpFly
 * reuses one label. Add sets its text, colour, position and scale and shows it, and Update shrinks
 * it each frame until it hides. SkillButtonList fills an XScrollView with the player's skills,
 * leaving out main skills, and gives each shown item a SkillButton whose SetInfo wires its click
 * and draws its state. A skill's state change or a finished cooldown clear redraws every button in
 * the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

/// <summary>
/// Floating exp label built on a transform whose "Num" child is the template text. The constructor
/// must run before Add or Update.
/// </summary>
public class PracticeExpFly
{
    RectTransform transform;
    Text m_text;
    Text[] m_textList;
    Vector2 m_startPos;
    int m_index;
    float m_flyTime = 1f;
    float m_flyDis = 100f;
    float m_deltaMoveY;
    float m_deltaFade;

    static bool s_initedWord = false;
    static string sys_main_fly_exp = "sys_main_fly_exp";
    static string sys_main_fly_exp1 = "sys_main_fly_exp1";
    static string sys_main_fly_exp2 = "sys_main_fly_exp2";
    static string sys_main_fly_exp3 = "sys_main_fly_exp3";

    bool m_needUpdate = false;
    public PracticeExpFly(Transform t)
    {
        m_initWord();
        transform = t as RectTransform;
        m_text = UnityEx.GetChild<Text>(t, "Num");
        m_startPos = m_text.rectTransform.anchoredPosition;
        m_flyDis = transform.sizeDelta.y;
        m_deltaMoveY = m_flyDis / m_flyTime;
        m_deltaFade = m_flyTime * 3f;

        // With aNum at 1 the loop makes no copies, so the list holds only the template label.
        int aNum = 1;
        m_textList = new Text[aNum];
        for (int i = 1; i < aNum; ++i)
        {
            Text ave = UnityEngine.Object.Instantiate<Text>(m_text, t);
            ave.gameObject.SetActive(false);
            ave.name = i.ToString();
            m_textList[i] = ave;
        }
        m_textList[0] = m_text;
        m_text.gameObject.SetActive(false);
    }

    /// <summary>
    /// The four format strings start as language keys. The first construction replaces them with
    /// their localized text, once for all instances, because the flag is static.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }

        s_initedWord = true;
        sys_main_fly_exp = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_fly_exp);
        sys_main_fly_exp1 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_fly_exp1);
        sys_main_fly_exp2 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_fly_exp2);
        sys_main_fly_exp3 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_fly_exp3);
    }

    /// <summary>
    /// A ctype of 3, 2 or 1 picks the matching crit format and MainSceneView colour. Any other
    /// value uses the plain format in green. Each call restarts the label at its start position and
    /// full scale.
    /// </summary>
    public void Add(XNumber dao, int ctype)
    {
        // The index wraps into the list, which has one entry, so every call reuses the same label.
        m_index = m_index % m_textList.Length;
        Text dv = m_textList[m_index];
        if (ctype == 3)
        {
            dv.text = string.Format(sys_main_fly_exp3, ShowNumber.ToString(dao, true));
            dv.color = MainSceneView.CritExpColor3;
        }
        else if (ctype == 2)
        {
            dv.text = string.Format(sys_main_fly_exp2, ShowNumber.ToString(dao, true));
            dv.color = MainSceneView.CritExpColor2;
        }
        else if (ctype == 1)
        {
            dv.text = string.Format(sys_main_fly_exp1, ShowNumber.ToString(dao, true));
            dv.color = MainSceneView.CritExpColor1;
        }
        else
        {
            dv.text = string.Format(sys_main_fly_exp, ShowNumber.ToString(dao, true));
            dv.color = Color.green;
        }
        dv.rectTransform.anchoredPosition = m_startPos;
        dv.transform.localScale = Vector3.one;
        dv.rectTransform.localScale = Vector3.one;
        dv.gameObject.SetActive(true);
        m_needUpdate = true;
    }

    /// <summary>
    /// An active label's scale drops by 0.25 per second. Starting from 1 it reaches 0.9 after about
    /// 0.4 s, then it hides and updates stop until the next Add.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (!m_needUpdate)
        {
            return;
        }
        for (int i = 0; i < m_textList.Length; ++i)
        {
            Text dv = m_textList[i];
            if (!dv.gameObject.activeSelf) continue;

            Vector3 pos = dv.transform.localScale;
            pos.x -= (Time.deltaTime * 0.25f);
            pos.y -= (Time.deltaTime * 0.25f);

            if (pos.x <= 0.9f || pos.y <= 0.9f)
            {
                m_needUpdate = false;
                dv.gameObject.SetActive(false);
            }
            else
            {
                dv.transform.localScale = pos;
            }
        }
    }
}

/// <summary>
/// Button for one skill. Its "Root" child holds the Icon, CD, BG, Text and Text_BG parts, and each
/// part is looked up on first use and then cached.
/// </summary>
public class SkillButton : UpdateBehaviour
{
    /// <summary>
    /// SetInfo calls this every time. Removing the click listeners first keeps a single listener
    /// however often the button is reused.
    /// </summary>
    bool OnInit()
    {
        m_root = this.transform.Find("Root");
        if (m_root == null)
        {
            return false;
        }

        Button btn = m_root.GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(m_clickAction);
        }

        return true;
    }

    /// <summary>
    /// The callback gets the info set at click time, so a reused button reports the skill it shows
    /// now.
    /// </summary>
    void m_clickAction()
    {
        if (ClickCallback != null)
        {
            ClickCallback(m_info);
        }
    }

    public void Refresh()
    {
        if (m_info == null)
        {
            return;
        }

        // Skills not learned yet hide the whole button; an idle one shows, and a click activates it.
        if (m_info.State == SkillState.Lock)
        {
            m_root.gameObject.SetActive(false);
            return;
        }

        // The CD state draws the overlay red, while the Active state keeps it white.
        Color cdColor = Color.white;

        // The remaining time starts as a DateTimeManager difference, is capped at the full
        // duration and is divided by 1000. Example: a CD of 60000 with 15000 elapsed leaves 45,
        // and the fill is 1 - 45/60 = 0.25.
        m_cdTime = 0;
        if (m_info.State == SkillState.CD)
        {
            m_cdTime = m_info.CD + m_info.CDTS - DateTimeManager.Now;
            if (m_cdTime > m_info.CD)
            {
                m_cdTime = m_info.CD;
            }
            m_cdTime /= 1000;
            m_cdAll = m_info.CD / 1000;
            cdColor = Color.red;
        }
        else if (m_info.State == SkillState.Active)
        {
            m_cdTime = m_info.ActiveTime + m_info.ActiveTS - DateTimeManager.Now;
            if (m_cdTime > m_info.ActiveTime)
            {
                m_cdTime = m_info.ActiveTime;
            }
            m_cdTime /= 1000;
            m_cdAll = m_info.ActiveTime / 1000;
        }

        // When no time is left, the label and overlay are cleared and m_cdTime stays at 0 or
        // below, so OnUpdate does nothing.
        if (m_cdTime <= 0)
        {
            SetTime(0);
            SetCD(0);
        }
        else
        {
            SetTime(m_cdTime);
            SetCD(1.0f - m_cdTime / m_cdAll);
            m_cdTime += Time.realtimeSinceStartup; // 设置结束时间
        }

        SetIcon(m_info.Icon);
        SetCDColor(cdColor);
        m_root.gameObject.SetActive(true);
    }

    /// <summary>
    /// A value above 0 is an end time on the realtimeSinceStartup clock. While that end is still
    /// ahead, each frame calls Refresh, which recomputes the remaining time from
    /// DateTimeManager.Now and stores a new end.
    /// </summary>
    protected override void OnUpdate(float deltaTime)
    {
        if (m_cdTime <= 0)
        {
            return;
        }

        if (m_cdTime <= Time.realtimeSinceStartup)
        {
            float time = m_cdTime - Time.realtimeSinceStartup;
            SetTime(time);
            SetCD(1.0f - time / m_cdAll);
            if (m_cdTime <= 0)
            {
                this.Refresh(); // 结束后刷新处理
            }
        }
        else
        {
            this.Refresh(); // 结束后刷新处理
        }
    }

    Transform m_root;
    PlayerSkillInfo m_info;
    public Action<PlayerSkillInfo> ClickCallback;
    public PlayerSkillInfo Info { get { return m_info; } }

    /// <summary>
    /// This must run before any Set* method, because those methods read m_root, which OnInit finds.
    /// </summary>
    public void SetInfo(PlayerSkillInfo info)
    {
        m_info = info;
        OnInit();
        Refresh();
    }

    float m_cdTime = 0;
    float m_cdAll = 0;
    Image m_icon;
    public void SetIcon(string icon)
    {
        if (m_icon == null)
        {
            m_icon = m_root.GetChild<Image>("Icon");
        }

        if (m_icon == null)
        {
            return;
        }

        // If the sprite fails to load, the icon keeps its current sprite.
        Sprite s = ResourceMgr.Load<Sprite>(icon);
        if (s == null)
        {
            return;
        }
        m_icon.sprite = s;
    }

    public void SetIconColor(Color c)
    {
        if (m_icon == null)
        {
            m_icon = m_root.GetChild<Image>("Icon");
        }

        if (m_icon != null)
        {
            m_icon.color = c;
        }

    }

    Image m_cd;
    public void SetCD(float percent)
    {
        if (m_cd == null)
        {
            m_cd = m_root.GetChild<Image>("CD");
        }

        if (m_cd != null)
        {
            // Clamping keeps the fill within 0 to 1 even when the computed elapsed fraction goes
            // past either end.
            m_cd.fillAmount = Mathf.Clamp01(percent);
        }
    }

    public void SetCDColor(Color c)
    {
        if (m_cd == null)
        {
            m_cd = m_root.GetChild<Image>("CD");
        }

        if (m_cd != null)
        {
            m_cd.color = c;
        }
    }

    Image m_bg;
    public void SetBGColor(Color c)
    {
        if (m_bg == null)
        {
            m_bg = m_root.GetChild<Image>("BG");
        }

        if (m_bg != null)
        {
            m_bg.color = c;
        }
    }

    Text m_time;
    Image m_timeBG;
    public void SetTime(float time)
    {
        if (m_time == null)
        {
            m_time = m_root.GetChild<Text>("Text");
        }

        if (m_timeBG == null)
        {
            m_timeBG = m_root.GetChild<Image>("Text_BG");
        }

        if (time <= 0)
        {
            if (m_time != null)
            {
                m_time.gameObject.SetActive(false);
            }

            if (m_timeBG != null)
            {
                m_timeBG.gameObject.SetActive(false);
            }
        }
        else
        {
            if (m_time != null)
            {
                m_time.gameObject.SetActive(true);
                // The first field is whole minutes and the second is seconds, rounded up from .6.
                // Example: 125.7 shows "02:06".
                int sec = (int)time / 60;
                int min = ((int)(time + 0.4f)) % 60;
                m_time.text = string.Format("{0:D2}:{1:D2}", sec, min);
            }

            if (m_timeBG != null)
            {
                m_timeBG.gameObject.SetActive(true);
            }
        }
    }
}

/// <summary>
/// Scrolling list of skill buttons, fed from PlayerSkillCore and kept in step with its state
/// changes.
/// </summary>
public class SkillButtonList : ToBehaviour
{
    XScrollView m_view;
    protected override bool OnInit()
    {
        m_initWord();

        m_view = UnityEx.SafeAddComponent<XScrollView>(this.gameObject);
        if (m_view == null)
        {
            return false;
        }

        // The scroll view calls m_showItem for each item it shows, and passes the skill as
        // item.Data.
        m_view.OnShow = m_showItem;

        // Subscribed once in OnInit, so any skill's state change redraws all buttons.
        PlayerSkillCore.Instance.OnStateChange += m_skillStateChange;

        return true;
    }

    void m_skillStateChange(PlayerSkillInfo skill)
    {
        Refresh();
    }

    static bool s_initedWord = false;
    static string sys_skill_cd_clear = "sys_skill_cd_clear";
    void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }

        s_initedWord = true;
        sys_skill_cd_clear = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_skill_cd_clear);
    }

    /// <summary>
    /// Items may be reused. The SkillButton and its click callback are added only the first time,
    /// and SetInfo then redraws the button for the item's current skill.
    /// </summary>
    void m_showItem(XScrollItem item)
    {
        SkillButton sk = item.UI.GetComponent<SkillButton>();
        if (sk == null)
        {
            sk = item.UI.gameObject.AddComponent<SkillButton>();
            sk.ClickCallback = delegate (PlayerSkillInfo skill)
            {
                // An idle skill is activated, and its own button is redrawn when that finishes. A
                // skill in CD opens UIClearCD, which offers to clear the cooldown with the
                // ClearCDDan item or with gold.
                if (skill.State == SkillState.Idle)
                {
                    PlayerSkillCore.Instance.Active(skill.ID, sk.Refresh);
                }
                else if (skill.State == SkillState.CD)
                {
                    UIClearCD ui = WindowsRoot.Open<UIClearCD>();
                    if (ui != null)
                    {
                        ui.SetInfo(skill.Name, PlayerSkillCore.Instance.ClearCDDan.ID,
                            PlayerSkillCore.Instance.getClearCDDanCost(skill.ID),
                            PlayerSkillCore.Instance.GetClearCDGoldCost(skill.ID));
                        ui.OnDanClickAction = delegate ()
                        {
                            // The dan button passes 1 and the gold button passes 0. Either way,
                            // completion shows a tip naming the skill and redraws the whole list.
                            PlayerSkillCore.Instance.ClearCD(skill.ID, 1, delegate ()
                            {
                                UIFlyTips.ShowTips(string.Format(sys_skill_cd_clear, skill.Name), Color.green);
                                this.Refresh();
                            });
                        };
                        ui.OnGoldClickAction = delegate ()
                        {
                            PlayerSkillCore.Instance.ClearCD(skill.ID, 0, delegate ()
                            {
                                UIFlyTips.ShowTips(string.Format(sys_skill_cd_clear, skill.Name), Color.green);
                                this.Refresh();
                            });
                        };
                    }
                }
            };
        }

        PlayerSkillInfo si = item.Data as PlayerSkillInfo;
        sk.SetInfo(si);
    }

    public void AddSkill(PlayerSkillInfo skillInfo)
    {
        if (skillInfo == null || skillInfo.IsMainSkill)
        {
            // 自动攻击的技能跳过
            return;
        }

        m_view.Add(skillInfo);
    }

    public void Refresh()
    {
        // Called without includeInactive, this finds only buttons on objects that are active in
        // the hierarchy.
        SkillButton[] ibtn = GetComponentsInChildren<SkillButton>();
        for (int i = 0; i < ibtn.Length; ++i)
        {
            ibtn[i].Refresh();
        }
    }

    /// <summary>
    /// Clears the view and refills it from all skills. AddSkill drops null and main skills.
    /// </summary>
    public void ReLoad()
    {
        m_view.Clear();
        PlayerSkillInfo[] skInfo = PlayerSkillCore.Instance.GetAllSkillInfo();
        for (int i = 0; i < skInfo.Length; ++i)
        {
            AddSkill(skInfo[i]);
        }
    }
}
