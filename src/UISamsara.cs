/*
 * Window that previews the outcome of SamsaraCore.Samsara for a chosen count of the SamsaraDanID
 * item and then runs it. OnInit localizes the static label texts and wires the buttons and the
 * slider. OnOpen switches between the dead and alive layouts, stores the callback, resets the
 * count to zero and computes the allowed maximum. Add, Sub and the slider all go through
 * m_setDanCount, which clamps the count, fetches a new SamsaraInfo and refreshes. OnRefresh then
 * pushes each info field through the write-only properties into the matching text nodes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISamsara : Window
{
    /// <summary>
    /// Static, so every instance shares it, and only the first OnInit translates the keys below.
    /// </summary>
    static bool s_initedWord = false;

    /// <summary>
    /// Each of these starts out holding its own language key. m_initWord overwrites it in place
    /// with the localized text, which is later used as a label or a format string.
    /// </summary>
    static string sys_sam_lb_mrd_hurt = "sys_sam_lb_mrd_hurt";
    static string sys_sam_tip_need = "sys_sam_tip_need";
    static string sys_sam_msg_title_sam = "sys_sam_msg_title_sam";
    static string sys_sam_msg_text_sam = "sys_sam_msg_text_sam";
    static string sys_sam_msg_btn_sam = "sys_sam_msg_btn_sam";
    static string sys_player_lb_age = "sys_player_lb_age";

    /// <summary>
    /// Runs once per process. After the first call the statics already hold translated text, so
    /// translating again would look that text up as a key.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord) { return; }
        s_initedWord = true;

        sys_sam_lb_mrd_hurt =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_sam_lb_mrd_hurt);

        sys_sam_tip_need =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_sam_tip_need);

        sys_sam_msg_title_sam =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_sam_msg_title_sam);

        sys_sam_msg_text_sam =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_sam_msg_text_sam);

        sys_sam_msg_btn_sam =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_sam_msg_btn_sam);

        sys_player_lb_age =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_player_lb_age);
    }

    /// <summary>
    /// Taken from the first open parameter and handed to SamsaraCore.Samsara along with the chosen
    /// count.
    /// </summary>
    System.Action<SamsaraInfo> m_callback;

    /// <summary>
    /// Shows the level number through the sys_main_level_num format, followed by the configured
    /// title, and colors it by the chosen count. It returns quietly if the text node or the level's
    /// name config is missing.
    /// </summary>
    long Level
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Samsara/JingJie/Value");
            if (text == null)
            {
                return;
            }

            LevelNameConfig name = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(value);
            if (name == null)
            {
				return;
            }

            string levelName = name.Get<string>("title");

            string valueString = string.Format(
                Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_main_level_num"),
                value);

            // The formatted number goes in parentheses and the title follows with no space between
            // them.
            text.text = string.Format("({0}){1}", valueString, levelName);

            // This test comes before the positive check, so a count at its maximum is red even
            // when both are zero. Counts from 1 up to one below the maximum are green.
            if (m_danCount == m_maxDanCount)
            {
                text.color = Color.red;
            }
            else if (m_danCount > 0)
            {
                text.color = Color.green;
            }
            else
            {
                text.color = Color.white;
            }
        }
    }

    XNumber Dao
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Samsara/Dao/Value");
            if (text == null)
            {
                return;
            }

            text.text = ShowNumber.ToString(value, true);
        }
    }

    XNumber BasePower
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Samsara/GongLi/Value");
            if (text == null)
            {
                return;
            }

            text.text = ShowNumber.ToString(value, true);
        }
    }

    XNumber BasePowerInc
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Samsara/GongLiInc/Value");
            if (text == null)
            {
                return;
            }

            // ToValue converts the XNumber before the P2 format, which multiplies by 100 and keeps
            // two decimals. For example, 0.0525 shows as 5.25 with the culture's percent sign.
            text.text = string.Format("{0:P2}", value.ToValue());
        }
    }

    int JingJiImmortal
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Immortal/JingJie/Value");
            if (text == null)
            {
                return;
            }

            text.text = value.ToString();
        }
    }

    int MeridianImmortal
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Immortal/Meridian/Value");
            if (text == null)
            {
                return;
            }

            text.text = value.ToString();
        }
    }

    float NoHurtImmortal
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Immortal/NoHurt/Value");
            if (text == null)
            {
                return;
            }

            // Zero or negative bonuses show the localized label instead of a percentage. Positive
            // ones get a plus sign, so 0.125 becomes +12.50 with a percent sign.
            if (value <= 0)
            {
                text.text = sys_sam_lb_mrd_hurt;
            }
            else
            {
                text.text = "+" + value.ToString("P2");
            }
        }
    }

    int TotalImmortal
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Immortal/Total/Value");
            if (text == null)
            {
                return;
            }

            text.text = value.ToString();
        }
    }

    long BodyLevel
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Body/Level/Value");
            if (text == null)
            {
                return;
            }

            text.text = value.ToString();
        }
    }

    WorldTime BodyAlive
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Body/PreAlive/Value");
            if (text == null)
            {
                return;
            }

            // sys_player_lb_age is a localized format string, and YearCount fills its first slot.
            text.text = string.Format(
                sys_player_lb_age,
                value.YearCount);
        }
    }

    float BodyExpInc
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Body/PreExp/Value");
            if (text == null)
            {
                return;
            }

            // Formats the raw float, so 0.3 displays as 30.00 with a percent sign.
            text.text = string.Format("{0:P2}", value);
        }
    }

    XNumber BodyThunderDef
    {
        set
        {
            UIText text = base.transform.GetChild<UIText>("Info/Body/ThunderDef/Value");
            if (text == null)
            {
                return;
            }

            text.text = "+" + ShowNumber.ToString(value, true);
        }
    }

    /// <summary>
    /// Upper bound for the chosen count. It is recomputed on each open from the gap between the
    /// player's level and the zero-count preview level.
    /// </summary>
    long m_maxDanCount = 0;

    /// <summary>
    /// Panel shown only while the player is dead; it contains the BuyLife button.
    /// </summary>
    Transform m_death;

    Button m_btnAddCount;
    Button m_btnSubCount;
    Button m_btnBuyDan;
    Slider m_countSlider;

    UIIcon m_danIcon;

    Button close;
    Button buyLife;
    Button cancel;

    /// <summary>
    /// The dead layout hides Close and Cancel, and OnBack refuses as well. A dead player can
    /// therefore leave only through BuyLife or by running samsara.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        if (Player.Current.IsDead)
        {
            if (m_death != null)
            {
                m_death.gameObject.SetActive(true);
            }

            if (close != null)
            {
                close.gameObject.SetActive(false);
            }

            if (cancel != null)
            {
                cancel.gameObject.SetActive(false);
            }
        }
        else
        {
            if (m_death != null)
            {
                m_death.gameObject.SetActive(false);
            }

            if (close != null)
            {
                close.gameObject.SetActive(true);
            }

            if (cancel != null)
            {
                cancel.gameObject.SetActive(true);
            }
        }

        m_callback = GetParamAt(param, 0) as System.Action<SamsaraInfo>;
        
        // The count is reset before the slider is zeroed. If that slider change reaches
        // m_setDanCount, it hits the equal-count return and keeps the zero-count info loaded here.
        m_danCount = 0;
        info = SamsaraCore.Instance.GetInfo(0);
        // Integer division: a player at level 57 with a preview level of 20 may use (57-20)/10 = 3
        // items.
        m_maxDanCount = (Player.Current.Level - info.Level) / 10;

        if (m_danIcon != null)
        {
            m_danIcon.Set(GoodsManager.Instance.Get(SamsaraCore.Instance.SamsaraDanID));
        }

        m_countSlider.value = 0;

        return true;
    }

    /// <summary>
    /// Each handler is attached only if its node is found by path, so a missing node just leaves
    /// that control inert.
    /// </summary>
    protected override bool OnInit()
    {
        m_initWord();

        m_death = base.transform.GetChild<Transform>("Death");

        m_danIcon = base.transform.GetChild<UIIcon>("DanInfo/Icon");
        if (m_danIcon != null)
        {
            m_danIcon.Init();
        }

        buyLife = transform.GetChild<Button>("Death/BuyLife");
        if (buyLife != null)
        {
            // A successful BuyLife closes the window. On failure a fixed red tip appears and the
            // window stays open.
            buyLife.onClick.AddListener(() =>
            {
                if (SamsaraCore.Instance.BuyLife())
                {
                    Close();
                }
                else
                {
                    UIFlyTips.ShowTips("元宝不足", Color.red);
                }
            });
        }

        m_btnBuyDan = base.transform.GetChild<Button>("DanInfo/Buy");
        if (m_btnBuyDan != null)
        {
            // The shop entry is searched once here and captured by the click handler. The first
            // entry whose goods ID matches wins; with no match the button does nothing.
            ShopItem buyItem = null;

            ShopItem[] all = ShopCore.Instance.AllItems();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].Goods.ID == SamsaraCore.Instance.SamsaraDanID)
                {
                    buyItem = all[i];
                    break;
                }
            }

            m_btnBuyDan.onClick.AddListener(() =>
                {
                    if (buyItem != null)
                    {
                        WindowsRoot.Open<UIShopBuyItem>(buyItem);
                    }
                });
        }

        m_btnAddCount = base.transform.GetChild<Button>("DanInfo/Add");
        if (m_btnAddCount != null)
        {
            m_btnAddCount.onClick.AddListener(() =>
                {
                    // Add and Sub pass unclamped values, and m_setDanCount brings them into range.
                    m_setDanCount(1 + m_danCount);
                });
        }

        m_btnSubCount = base.transform.GetChild<Button>("DanInfo/Sub");
        if (m_btnSubCount != null)
        {
            m_btnSubCount.onClick.AddListener(() =>
                {
                    m_setDanCount(m_danCount - 1);
                });
        }
        
        m_countSlider = base.transform.GetChild<Slider>("DanInfo/Slider");
        if (m_countSlider != null)
        {
            m_countSlider.onValueChanged.AddListener((v) =>
                {
                    // The slider value is a float, and the cast truncates it, so 2.7 becomes 2.
                    m_setDanCount((int)v);
                });
        }


        close = transform.GetChild<Button>("Close");
        if (close != null)
        {
            close.onClick.AddListener(() => { Close(); });
        }

        cancel = transform.GetChild<Button>("Cancel");
        if (cancel != null)
        {
            cancel.onClick.AddListener(() => { Close(); });
        }

        Button btn = base.transform.GetChild<Button>("Samsara");
        if (btn != null)
        {
            btn.onClick.AddListener(() =>
                {
                    // If CanSamsara fails, the localized requirement is shown with NeedLevel
                    // filled in.
                    if (SamsaraCore.Instance.CanSamsara())
                    {
                        // A dead player runs samsara at once, while a living one must confirm in a
                        // message box with a relabelled OK button. In both paths the window closes
                        // before Samsara is called with the current count and the stored callback.
                        if (Player.Current.IsDead)
                        {
                            Close();

                            SamsaraCore.Instance.Samsara(m_danCount, m_callback);
                        }
                        else
                        {
                            var msg = UIMessageBox.Message(
                                sys_sam_msg_text_sam,
                                sys_sam_msg_title_sam,
                                () =>
                                {
                                    Close();

                                    // m_danCount is read when OK is pressed, not when the box
                                    // opened.
                                    SamsaraCore.Instance.Samsara(m_danCount, m_callback);
                                },
                                true);

                            msg.OKButtonText = sys_sam_msg_btn_sam;
                        }
                    }
                    else
                    {
                        UIFlyTips.ShowTips(string.Format(
                            sys_sam_tip_need,
                            SamsaraCore.Instance.NeedLevel), Color.red);
                    }
                });
        }

        return true;
    }

    /// <summary>
    /// Back is ignored while the player is dead, matching the hidden Close and Cancel buttons.
    /// </summary>
    protected override void OnBack()
    {
        if (Player.Current.IsDead)
        {
            return;
        }

        Close();
    }

    /// <summary>
    /// Clamps c in order: first to 0, then to m_maxDanCount, then to the owned warehouse count. For
    /// example, with a maximum of 3, 2 owned and a request of 5, the value goes 5 → 3 → 2.
    /// </summary>
    void m_setDanCount(int c)
    {
        if (c < 0)
        {
            c = 0;
        }

        if (c > (int)m_maxDanCount)
        {
            c = (int)m_maxDanCount;
        }

        int canUse = (int)Player.Current.Warehouse.Count(SamsaraCore.Instance.SamsaraDanID);
        if (c > canUse)
        {
            c = canUse;
        }

        // The slider is synced even when the count is unchanged, so an out-of-range drag snaps
        // back. If this raises onValueChanged, the handler re-enters with the same clamped count:
        // whichever pass stores it first refreshes, and the other returns at the equality check.
        if (m_countSlider != null)
        {
            m_countSlider.value = c;
        }

        if (m_danCount == c)
        {
            return;
        }

        m_danCount = c;

        // Fetches a fresh preview for the new count, which OnRefresh reads. Level's coloring also
        // depends on m_danCount being stored just before.
        info = SamsaraCore.Instance.GetInfo(m_danCount);
        Refresh();
    }

    int m_danCount = 0;

    SamsaraInfo info;
    /// <summary>
    /// Does nothing until OnOpen or m_setDanCount has loaded info.
    /// </summary>
    protected override void OnRefresh()
    {
        if (info == null)
        {
            return;
        }

        Level = info.Level;

        Dao = info.Dao;

        BasePower = info.BasePower;
        BasePowerInc = info.AllPowerInc;

        JingJiImmortal = info.LevelImmortalReward;
        MeridianImmortal = info.MeridianImmortalReward;
        NoHurtImmortal = info.NoHurtImmortalInc;
        TotalImmortal = info.TotalImmortalReward;

        BodyLevel = info.BodyLevel;
        BodyAlive = info.Alive;
        BodyExpInc = info.BodyExp;

        BodyThunderDef = info.BodyThunderDef;

        // Owned count of the dan item, used for the slider range and the icon color.
        long macCount = (long)Player.Current.Warehouse.Count(SamsaraCore.Instance.SamsaraDanID);

        if (m_countSlider != null)
        {
            // The slider range is the larger of the level cap and the owned count. With a cap of 3
            // and 5 owned it spans 0 to 5, but m_setDanCount still clamps anything past 3.
            if (m_maxDanCount < macCount)
            {
                m_countSlider.maxValue = macCount;
            }
            else
            {
                m_countSlider.maxValue = m_maxDanCount;
            }
        }

        if (m_danIcon != null)
        {
            m_danIcon.SetCount(m_danCount, Player.Current.Warehouse.Count(SamsaraCore.Instance.SamsaraDanID));

            // The count is drawn red only when more are chosen than are owned.
            if (m_danCount <= macCount)
            {
                m_danIcon.CountColor = Color.white;
            }
            else
            {
                m_danIcon.CountColor = Color.red;
            }
        }
    }
}
