/*
 * Draws one world entry. SetInfo stores a WorldInfo, and Refresh draws its name, level,
 * background, power bonus, progress, rewards and button. The button's state string routes clicks:
 * "visit" and "fast" call WorldCore.Visit and then raise one of the three visit callbacks. Any
 * other state either warns that the player's level is too low or opens the clear-cooldown window.
 * When progress is full and the player is close enough in level, Refresh starts a timer. Update
 * checks that timer every half second and shows the remaining cooldown until it reaches zero, at
 * which point the button turns to "fast".
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldItem : ToBehaviour
{
    /// <summary>
    /// Stays null until SetInfo is called. Refresh and Update do nothing while it is null.
    /// </summary>
    WorldInfo m_info;
    GoodsItem m_costGoods;
    UIButton m_btn;

    static string sys_world_not_time = "sys_world_not_time";
    static string sys_world_btn_fast = "sys_world_btn_fast";
    static string sys_world_btn_visit = "sys_world_btn_visit";
    static string sys_world_level = "sys_world_level";
    static string sys_world_cd_clear = "sys_world_cd_clear";
    static string sys_world_btn_nolv = "sys_world_btn_nolv";
    static string sys_world_msg_nolv = "sys_world_msg_nolv";

    static bool s_initedWord;

    /// <summary>
    /// This is the all-power effect description. Refresh uses it to format PowerInc as the entry's
    /// effect text.
    /// </summary>
    EffectDesc m_effDesc;

    public WorldInfo Info
    {
        get { return m_info; }
    }

    void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        sys_world_not_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_not_time);
        sys_world_btn_fast = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_btn_fast);
        sys_world_btn_visit = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_btn_visit);
        sys_world_cd_clear = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_cd_clear);
        sys_world_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_level);
        sys_world_btn_nolv = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_btn_nolv);
        sys_world_msg_nolv = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_world_msg_nolv);
    }
    protected override bool OnInit()
    {
        m_initWord();
        m_btn = this.transform.GetChild<UIButton>("UIButton");
        if (m_btn != null)
        {
            m_btn.ClickAction = (state) =>
            {
                if (state == "visit" || state == "fast")
                {
                    if (m_info != null)
                    {
                        // The item refreshes first, so listeners see the updated progress. A
                        // failure raises VisitFaildAction. A success with bProcess raises
                        // VisitProcessAction, and any other success raises VisitSuccessAction.
                        WorldCore.Instance.Visit(m_info.ID, (success, bProcess) =>
                        {
                            Refresh();
                            if (!success)
                            {
                                if (VisitFaildAction != null) VisitFaildAction(this);
                            }
                            else
                            {
                                if (bProcess)
                                {
                                    if (VisitProcessAction != null) VisitProcessAction(this);
                                }
                                else if (VisitSuccessAction != null) VisitSuccessAction(this);
                            }
                        });
                    }
                }
                else
                {
                    // This is the level gate. The world is blocked when its level exceeds the
                    // player's by more than 30. For a level 20 player, a level 51 world is blocked
                    // (50 < 51), but a level 50 world opens the cooldown window.
                    if (Player.Current.Level + 30 < m_info.Level)
                    {
                        UIMessageBox.Message(sys_world_msg_nolv);
                    }
                    else
                    {
                        m_showCDUI();
                    }
                }
            };
        }

        m_effDesc = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_All_POWER);

        return true;
    }

    public System.Action<WorldItem> VisitSuccessAction;
    public System.Action<WorldItem> VisitProcessAction;
    public System.Action<WorldItem> VisitFaildAction;
    /// <summary>
    /// Raised by Update once, when the fast-visit cooldown reaches zero.
    /// </summary>
    public System.Action OnFastVistCD;

    /// <summary>
    /// Opens UIClearCD with the world name, the cooldown item ID and both prices. The item path
    /// passes 1 and the gold path passes 0 to ClearVisitCD. Both paths refresh and then show a tip
    /// naming the world.
    /// </summary>
    void m_showCDUI()
    {
        var win = WindowsRoot.Open<UIClearCD>();
        if (win != null)
        {
            win.SetInfo(m_info.Name, WorldCore.Instance.CDDanID, WorldCore.Instance.GetClearCDDanCost(), WorldCore.Instance.GetClearCDGoldCost());
            win.OnDanClickAction = () =>
              {
                  WorldCore.Instance.ClearVisitCD(1, m_info.ID, (b) =>
                  {
                      Refresh();
                      UIFlyTips.ShowTips(string.Format(sys_world_cd_clear, m_info.Name), Color.green);
                  });
              };
            win.OnGoldClickAction = () =>
            {
                WorldCore.Instance.ClearVisitCD(0, m_info.ID, (b) =>
                {
                    Refresh();
                    UIFlyTips.ShowTips(string.Format(sys_world_cd_clear, m_info.Name), Color.green);
                });
            };
        }
    }

    /// <summary>
    /// These fields throttle the cooldown countdown. They use real time, so Time.timeScale does not
    /// slow them.
    /// </summary>
    float m_lastUpdateTime;
    bool m_bneedTimer;
    float m_UpdateDeltaTime = 0.5f;

    void Update()
    {
        if (m_info == null) return;
        // The countdown is recomputed at most once every 0.5 seconds, and only while Refresh has
        // enabled the timer.
        if (m_bneedTimer && Time.realtimeSinceStartup > m_lastUpdateTime + m_UpdateDeltaTime)
        {
            m_lastUpdateTime = Time.realtimeSinceStartup;
            // Remaining time is FastVisitDeltaTime minus the time elapsed since the last visit, in
            // the same units. For example, 3600000 minus 3000000 elapsed leaves 600000 shown on
            // the button.
            var cd = WorldCore.Instance.FastVisitDeltaTime - (DateTimeManager.Now - m_info.LastVisitTime);
            if (cd <= 0)
            {
                SetButtonName(sys_world_btn_fast);
                m_btn.CurState = "fast";
                // Turning the timer off here makes OnFastVistCD fire once per Refresh cycle.
                m_bneedTimer = false;

                if (OnFastVistCD != null) OnFastVistCD();
            }
            else
            {
                m_btn.CurState = "gray";
                SetButtonName(cd.DataTime());
            }
        }
    }

    public void Refresh()
    {
        if (m_info == null) return;
        SetName(m_info.Name);
        SetLevel(m_info.Level);
        SetBG(m_info.BG);
        SetEffect(m_effDesc.ValueDesc(m_info.PowerInc));
        // The timer is cleared on every redraw and re-enabled only in the full-progress,
        // level-allowed branch below.
        m_bneedTimer = false;
        m_btn.gameObject.SetActive(true);
        // Progress is shown as a fraction; for example, 3 of 4 gives 0.75.
        SetProcess((float)m_info.Process / (float)m_info.Count);
        if (m_info.Process < m_info.Count)
        {
            // visit
            SetButtonName(sys_world_btn_visit);
            m_btn.CurState = "visit";
        }
        else
        {
            // A finished world with a level more than 30 above the player's gets a grey "no level"
            // button instead of a countdown.
            if (Player.Current.Level + 30 < m_info.Level)
            {
                SetButtonName(sys_world_btn_nolv);
                m_btn.CurState = "gray";
            }
            else
                m_bneedTimer = true;
        }
        // The finish reward's count is shown only once Process reaches Count.
        SetReward(m_info.Rewards, m_info.FinishReward, m_info.Process >= m_info.Count);
    }

    public void SetInfo(WorldInfo info)
    {
        m_info = info;
        Refresh();
    }

    public void SetName(string name)
    {
        var t = this.transform.GetChild<Text>("Name");
        if (t == null) return;
        t.text = name;
    }

    public void SetLevel(int lv)
    {
        var t = this.transform.GetChild<Text>("Level");
        if (t == null) return;
        t.text = string.Format(sys_world_level, lv);
    }

    public void SetEffect(string effect)
    {
        var t = this.transform.GetChild<Text>("Effect");
        if (t == null) return;
        t.text = effect;
    }

    public void SetButtonName(string name)
    {
        var t = this.transform.GetChild<Text>("UIButton/Name");
        if (t == null) return;
        t.text = name;
    }

    public void SetProcess(float p)
    {
        var image = this.transform.GetChild<Image>("Process/Fill");
        if (image != null)
        {
            image.fillAmount = p;
        }
        var num = this.transform.GetChild<Text>("Process/Num");
        if (num != null)
        {
            // The cast truncates, so 0.999 displays as 99%.
            num.text = string.Format("{0}%", (int)(p * 100));
        }
    }

    /// <summary>
    /// Fills the children of "Reward" in order: first one slot for each reward whose goods exist,
    /// then the finish reward, then the remaining slots are hidden. Rewards with unknown goods use
    /// no slot, and filling stops once the children run out.
    /// </summary>
    public void SetReward(RewardConfigItem[] rewards, RewardConfigItem finish, bool isFinish)
    {
        var root = this.transform.Find("Reward");
        if (root == null) return;
        int count = root.childCount;
        int index = 0;
        if (rewards != null)
        {
            for (int i = 0; i < rewards.Length && index < count; i++)
            {
                var goods = GoodsManager.Instance.Get(rewards[i].id);
                if (goods != null)
                {
                    var t = root.GetChild(index++);
                    var icon = t.GetComponent<UIIcon>();
                    if (icon == null)
                    {
                        t.gameObject.SetActive(false);
                    }
                    else
                    {
                        icon.Init();
                        icon.Set(goods, rewards[i].count);
                        icon.Name = null;
                        t.gameObject.SetActive(true);
                    }
                }
            }
        }
        if (index < count && finish != null)
        {
            var t = root.GetChild(index++);
            var icon = t.GetComponent<UIIcon>();
            if (icon == null)
            {
                t.gameObject.SetActive(false);
                return;
            }
            icon.Init();
            var goods = GoodsManager.Instance.Get(finish.id);
            if (goods != null)
            {
                if (isFinish)
                {
                    icon.Set(goods, finish.count);
                    icon.Name = null;
                }
                else
                {
                    // Before the world is finished, the finish reward is shown without a count and
                    // labelled "100%" in red.
                    icon.Set(goods);
                    icon.Name = "100%";
                    icon.NameColor = Color.red;
                }
                t.gameObject.SetActive(true);
            }
        }
        for (int i = index; i < count; i++)
        {
            var t = root.GetChild(i);
            t.gameObject.SetActive(false);
        }
    }

    public void SetBG(string bg)
    {
        var image = this.transform.GetChild<Image>("BG/image");
        if (image == null) return;
        // If the sprite fails to load, the previous background stays.
        var sp = ResourceMgr.Load<Sprite>(bg);
        if (sp == null) return;
        image.sprite = sp;
    }
}
