/*
 * Drives the monthly VIP card panel: it shows when the card was taken and how many days remain,
 * offers buttons to buy the monthly and yearly cards, and lists five daily rewards that can be
 * claimed. OnInit looks up the child widgets and wires each reward button to a VipCore request,
 * and OnRefresh recomputes each shown button's text, color and CurState from VipCore data. When a
 * request fails, the click handlers read CurState to choose a warning tip, so they rely on
 * OnRefresh having run first. The localized strings live in static fields shared by all instances
 * and are filled in once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIVipMoon : UIActivityPanelBase {
    /// <summary>
    /// Each of these fields starts as a language key and is overwritten with its localized text by
    /// m_initWord; several are format strings that receive a day count, a date or a VIP level.
    /// </summary>
    static string sys_vipmoon_title = "sys_vipmoon_title";
    static string sys_vipmoon_desc = "sys_vipmoon_desc";
    static string sys_vipmoon_desc1 = "sys_vipmoon_desc1";

    static string sys_vipmoon_get_time = "sys_vipmoon_get_time";
    static string sys_vipmoon_left_time = "sys_vipmoon_left_time";
    static string sys_vipmoon_over_time = "sys_vipmoon_over_time";
    static string sys_vipmoon_max_time = "sys_vipmoon_max_time";
    static string sys_vipmoon_no_get = "sys_vipmoon_no_get";
    static string sys_vipmoon_no_level = "sys_vipmoon_no_level";
    static string sys_vipmoon_no_year = "sys_vipmoon_no_year";

    static string sys_vipmoon_can_get_reward = "sys_vipmoon_can_get_reward";
    static string sys_vipmoon_reward_done = "sys_vipmoon_reward_done";

    static string sys_vipmoon_tips_done = "sys_vipmoon_tips_done";
    static string sys_vipmoon_tips_nolevel = "sys_vipmoon_tips_nolevel";

    static string sys_tips_need_network = "sys_tips_need_network";
    static string UICharge_CantCharge = "UICharge_CantCharge";

    /// <summary>
    /// Shared by all instances, so the keys are translated only once per run even when the panel is
    /// built again.
    /// </summary>
    static bool s_initedWord = false;

    UnityEngine.UI.Text m_desc1;
    UnityEngine.UI.Text m_desc2;

    UnityEngine.UI.Text m_getTime;
    UnityEngine.UI.Text m_leftTime;

    /// <summary>
    /// Colors for a reward description: m_rewardDone once claimed today, m_rewardGet while it can
    /// be claimed, m_rewardNo when the card or VIP requirement is not met.
    /// </summary>
    Color m_rewardDone = new Color(0.15f, 0.15f, 0.15f);
    Color m_rewardGet = new Color(0.0f, 0.8f, 0.15f);
    Color m_rewardNo = new Color(0.6f, 0f, 0f);

    /// <summary>
    /// Reward buttons; OnRefresh stores not, done or normal in each CurState, and the click
    /// handlers read it when a request fails.
    /// </summary>
    UIButton m_gold;
    UIButton m_Imm;
    UIButton m_gift1;
    UIButton m_gift2;
    UIButton m_giftYear;

    /// <summary>
    /// Purchase buttons for the monthly and yearly cards, which OnRefresh shows or hides.
    /// </summary>
    UnityEngine.UI.Button m_buy;
    UnityEngine.UI.Button m_buyYear;

    void m_initWord() {
        if (s_initedWord) {
            return;
        }
        s_initedWord = true;
        sys_vipmoon_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_title);
        sys_vipmoon_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_desc);
        sys_vipmoon_desc1 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_desc1);

        sys_vipmoon_get_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_get_time);
        sys_vipmoon_left_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_left_time);
        sys_vipmoon_over_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_over_time);
        sys_vipmoon_max_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_max_time);
        sys_vipmoon_no_get = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_no_get);
        sys_vipmoon_no_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_no_level);

        sys_vipmoon_can_get_reward = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_can_get_reward);
        sys_vipmoon_reward_done = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_reward_done);
        sys_vipmoon_tips_done = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_tips_done);
        sys_vipmoon_tips_nolevel = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_tips_nolevel);

        sys_tips_need_network = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_tips_need_network);
        UICharge_CantCharge = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(UICharge_CantCharge);

        sys_vipmoon_no_year = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vipmoon_no_year);

        // The description uses | as a line separator, which is turned into line breaks once, after
        // localization.
        sys_vipmoon_desc1 = sys_vipmoon_desc1.Replace("|", "\n");
    }

    /// <summary>
    /// Finds the widgets by child path and wires the reward and buy buttons; each button lookup is
    /// null-checked, so a layout without one of them just leaves that feature out.
    /// </summary>
    protected override bool OnInit() {
        m_initWord();

        m_desc1 = transform.GetChild<UnityEngine.UI.Text>("Right/Title");
        m_desc2 = transform.GetChild<UnityEngine.UI.Text>("Right/Desc");

        m_getTime = transform.GetChild<UnityEngine.UI.Text>("BuyTime");
        m_leftTime = transform.GetChild<UnityEngine.UI.Text>("LeftTime");

        // On success the panel is refreshed and a reward window shows the gold amount read from
        // VipCore at that moment; on failure a tip is chosen from the button's CurState, and the
        // gold item's info window opens.
        m_gold = transform.GetChild<UIButton>("Gold");
        if (m_gold != null) {
            m_gold.ClickAction = delegate (string s) {
                VipCore.Instance.GetMoonGold(delegate (bool sucess) {
                    if (sucess) {
                        Refresh();
                        RewardItem reward = new RewardItem();
                        reward.item = GoodsManager.Instance.Gold;
                        reward.count = VipCore.Instance.MoonGold;
                        WindowsRoot.Open<UIReward>(new RewardItem[] { reward });
                    } else {
                        m_showTips(m_gold.CurState);
                        WindowsRoot.Open<UIDefItemInfo>(new object[] { GoodsManager.Instance.Gold });
                    }
                });
            };
        }

        // Same flow as the gold button, using the immortal item and VipCore's MoonImmortal count.
        m_Imm = transform.GetChild<UIButton>("Immortal");
        if (m_Imm != null) {
            m_Imm.ClickAction = delegate (string s) {
                VipCore.Instance.GetMoonImmort(delegate (bool sucess) {
                    if (sucess) {
                        Refresh();
                        RewardItem reward = new RewardItem();
                        reward.item = GoodsManager.Instance.Immortal;
                        reward.count = VipCore.Instance.MoonImmortal;
                        WindowsRoot.Open<UIReward>(new RewardItem[] { reward });
                    } else {
                        m_showTips(m_Imm.CurState);
                        WindowsRoot.Open<UIDefItemInfo>(new object[] { GoodsManager.Instance.Immortal });
                    }
                });
            };
        }

        m_gift1 = transform.GetChild<UIButton>("Gift1");
        if (m_gift1 != null) {
            // The gift item is resolved once here and captured by the handler, while OnRefresh
            // looks it up again on every refresh to decide whether the button is shown.
            GoodsItem gift = GoodsManager.Instance.Get(VipCore.Instance.MoonGifID1);
            m_gift1.ClickAction = delegate (string s) {
                VipCore.Instance.GetMoonGift1(delegate (bool sucess) {
                    if (sucess) {
                        Refresh();
                        RewardItem reward = new RewardItem();
                        reward.item = gift;
                        // Gifts are reported as one item each, unlike gold and immortal, whose
                        // counts come from VipCore.
                        reward.count = 1;
                        WindowsRoot.Open<UIReward>(new RewardItem[] { reward });
                    } else {
                        m_showTips(m_gift1.CurState);
                        WindowsRoot.Open<UIDefItemInfo>(new object[] { gift });
                    }
                });
            };
        }

        // Same pattern as the first gift, using MoonGifID2 and GetMoonGift2.
        m_gift2 = transform.GetChild<UIButton>("Gift2");
        if (m_gift2 != null) {
            GoodsItem gift = GoodsManager.Instance.Get(VipCore.Instance.MoonGifID2);
            m_gift2.ClickAction = delegate (string s) {
                VipCore.Instance.GetMoonGift2(delegate (bool sucess) {
                    if (sucess) {
                        Refresh();
                        RewardItem reward = new RewardItem();
                        reward.item = gift;
                        reward.count = 1;
                        WindowsRoot.Open<UIReward>(new RewardItem[] { reward });
                    } else {
                        m_showTips(m_gift2.CurState);
                        WindowsRoot.Open<UIDefItemInfo>(new object[] { gift });
                    }
                });
            };
        }

        m_giftYear = transform.GetChild<UIButton>("GiftYear");
        if (m_giftYear != null) {
            // Same pattern again for the yearly gift, with its own failure tip below.
            GoodsItem gift = GoodsManager.Instance.Get(VipCore.Instance.MoonGifIDYear);
            m_giftYear.ClickAction = delegate (string s) {
                VipCore.Instance.GetMoonGiftYear(delegate (bool sucess) {
                    if (sucess) {
                        Refresh();
                        RewardItem reward = new RewardItem();
                        reward.item = gift;
                        reward.count = 1;
                        WindowsRoot.Open<UIReward>(new RewardItem[] { reward });
                    } else {
                        // A not state without yearly VIP gets the year-card tip; a not state
                        // caused only by an expired monthly card falls through to m_showTips,
                        // which then reports that nothing can be claimed.
                        if (m_giftYear.CurState == "not" && !VipCore.Instance.IsYearVip) {
                            UIFlyTips.ShowTips(sys_vipmoon_no_year, Color.red);
                        } else {
                            m_showTips(m_giftYear.CurState);
                        }
                        WindowsRoot.Open<UIDefItemInfo>(new object[] { gift });
                    }
                });
            };
        }

        // Charge returns false when the purchase cannot start, and that shows the cannot-charge
        // box; otherwise the callback opens the success window and refreshes, but only when the
        // purchase succeeds.
        m_buy = transform.GetChild<UnityEngine.UI.Button>("Buy");
        if (m_buy != null) {
            m_buy.onClick.AddListener(delegate () {
                if (!ChargeCore.Instance.Charge("item2", delegate (bool sucess, ChargeItem item) {
                    if (sucess) {
                        WindowsRoot.Open<UIChargeSuccess>(new object[] { item });
                        Refresh();
                    }
                })) {
                    UIMessageBox.Message(UICharge_CantCharge);
                }
            });
        }

        m_buyYear = transform.GetChild<UnityEngine.UI.Button>("BuyYear");
        if (m_buyYear != null) {
            m_buyYear.onClick.AddListener(delegate () {
                if (!ChargeCore.Instance.Charge("item7", delegate (bool sucess, ChargeItem item) {
                    if (sucess) {
                        WindowsRoot.Open<UIChargeSuccess>(new object[] { item });
                        Refresh();
                    }
                })) {
                    UIMessageBox.Message(UICharge_CantCharge);
                }
            });
        }
        return true;
    }

    /// <summary>
    /// Maps a failed request's CurState to a red floating tip: done means already claimed today,
    /// and not means the card has no days left or, with days left, the VIP level is too low; normal
    /// or any other state shows no tip.
    /// </summary>
    void m_showTips(string s) {
        if (s == "done") {
            UIFlyTips.ShowTips(sys_vipmoon_tips_done, Color.red);
        } else if (s == "not") {
            if (VipCore.Instance.MoonLeftDay <= 0) {
                UIFlyTips.ShowTips(sys_vipmoon_no_get, Color.red);
            } else {
                UIFlyTips.ShowTips(sys_vipmoon_tips_nolevel, Color.red);
            }
        }
    }

    /// <summary>
    /// Fills the description texts and the inherited m_title each time the panel opens; OnInit has
    /// already localized these strings.
    /// </summary>
    protected override void OnOpen() {
        m_desc1.text = sys_vipmoon_desc;
        m_desc2.text = sys_vipmoon_desc1;

        m_title = sys_vipmoon_title;
    }

    /// <summary>
    /// Reads the card timestamp and the remaining days once and uses that day count for every
    /// button below, while the left-time text reads MoonLeftDay again.
    /// </summary>
    protected override void OnRefresh() {
        long time = VipCore.Instance.MoonTS;
        int day = VipCore.Instance.MoonLeftDay;
        // The monthly buy button appears only when no days are left, and the yearly one only while
        // the player is not a yearly VIP.
        if (m_buy != null) {
            m_buy.gameObject.SetActive(day <= 0);
        }

        if (m_buyYear != null) {
            m_buyYear.gameObject.SetActive(!VipCore.Instance.IsYearVip);
        }

        // Three cases: a timestamp of 0, an expired card with a stored timestamp, and an active
        // card. The first two need web time, and without it the network tip replaces the date
        // text; in both, the left-time line shows the max-time text filled with MoonKeepDay.
        if (time == 0) {
            m_getTime.text = DateTimeManager.IsWebDateTime ? sys_vipmoon_no_get : sys_tips_need_network;
            m_leftTime.text = string.Format(sys_vipmoon_max_time, VipCore.Instance.MoonKeepDay);
        } else if (day <= 0) {
            // The day count passed to the over-time text is 1 - day, so day 0 shows 1 and day -2
            // shows 3, followed by the date of MoonTS as yyyy/MM/dd.
            m_getTime.text = DateTimeManager.IsWebDateTime ?
                string.Format(sys_vipmoon_over_time, (day * -1 + 1), DateTimeManager.Ts2DateTime(time).ToString("yyyy/MM/dd")) :
                sys_tips_need_network;
            m_leftTime.text = string.Format(sys_vipmoon_max_time, VipCore.Instance.MoonKeepDay);
        } else {
            // The active case formats the date without checking web time and shows the remaining
            // days.
            m_getTime.text = string.Format(sys_vipmoon_get_time, DateTimeManager.Ts2DateTime(time).ToString("yyyy/MM/dd"));
            m_leftTime.text = string.Format(sys_vipmoon_left_time, VipCore.Instance.MoonLeftDay);
        }

        // Each reward block fills its name, icon and description, then sets CurState with the same
        // order of checks: unavailable first, then done when its claim timestamp is at or after
        // DateTimeManager.Today, else normal, so a timestamp from before today leaves it
        // claimable.
        if (m_gold != null) {
            GoodsItem gift = GoodsManager.Instance.Gold;
            UnityEngine.UI.Text t;
            t = m_gold.transform.GetChild<UnityEngine.UI.Text>("Name");
            if (t != null) {
                // The name shows the item name directly followed by the daily amount from VipCore.
                t.text = gift.Name + VipCore.Instance.MoonGold.ToString();
            }
            UnityEngine.UI.Image icon;
            icon = m_gold.transform.GetChild<UnityEngine.UI.Image>("Icon");
            if (icon != null) {
                Sprite sp = ResourceMgr.Load<Sprite>(gift.Icon);
                icon.sprite = sp;
            }
            t = m_gold.transform.GetChild<UnityEngine.UI.Text>("Desc");
            if (t != null) {
                long ts = VipCore.Instance.MoonGoldTS;
                // Gold needs only an active card; there is no VIP level requirement.
                if (day <= 0) {
                    t.text = sys_vipmoon_no_get;
                    t.color = m_rewardNo;
                    m_gold.CurState = "not";
                } else if (ts >= DateTimeManager.Today) {
                    t.text = sys_vipmoon_reward_done;
                    t.color = m_rewardDone;
                    m_gold.CurState = "done";
                } else {
                    t.text = sys_vipmoon_can_get_reward;
                    t.color = m_rewardGet;
                    m_gold.CurState = "normal";
                }
            }
        }

        if (m_Imm != null) {
            GoodsItem gift = GoodsManager.Instance.Immortal;
            UnityEngine.UI.Text t;
            t = m_Imm.transform.GetChild<UnityEngine.UI.Text>("Name");
            if (t != null) {
                t.text = gift.Name + VipCore.Instance.MoonImmortal.ToString();
            }
            UnityEngine.UI.Image icon;
            icon = m_Imm.transform.GetChild<UnityEngine.UI.Image>("Icon");
            if (icon != null) {
                Sprite sp = ResourceMgr.Load<Sprite>(gift.Icon);
                icon.sprite = sp;
            }
            t = m_Imm.transform.GetChild<UnityEngine.UI.Text>("Desc");
            if (t != null) {
                long ts = VipCore.Instance.MoonImmTS;
                int needVip = VipCore.Instance.MoonImmVip;
                int nowVip = VipCore.Instance.Level;
                // Immortal also requires the VIP level from MoonImmVip; the same no-level text,
                // with the required level, is shown whether the cause is the level or an expired
                // card.
                if (needVip > nowVip || day <= 0) {
                    t.text = string.Format(sys_vipmoon_no_level, needVip);
                    t.color = m_rewardNo;
                    m_Imm.CurState = "not";
                } else if (ts >= DateTimeManager.Today) {
                    t.text = sys_vipmoon_reward_done;
                    t.color = m_rewardDone;
                    m_Imm.CurState = "done";
                } else {
                    t.text = sys_vipmoon_can_get_reward;
                    t.color = m_rewardGet;
                    m_Imm.CurState = "normal";
                }
            }
        }

        // Unlike gold and immortal, gift buttons are hidden when their configured item cannot be
        // found, and shown again once it can be.
        if (m_gift1 != null) {
            GoodsItem gift = GoodsManager.Instance.Get(VipCore.Instance.MoonGifID1);
            if (gift == null) {
                m_gift1.gameObject.SetActive(false);
            } else {
                m_gift1.gameObject.SetActive(true);
                UnityEngine.UI.Text t;
                t = m_gift1.transform.GetChild<UnityEngine.UI.Text>("Name");
                if (t != null) {
                    t.text = gift.Name;
                }
                UnityEngine.UI.Image icon;
                icon = m_gift1.transform.GetChild<UnityEngine.UI.Image>("Icon");
                if (icon != null) {
                    Sprite sp = ResourceMgr.Load<Sprite>(gift.Icon);
                    icon.sprite = sp;
                }
                t = m_gift1.transform.GetChild<UnityEngine.UI.Text>("Desc");
                if (t != null) {
                    long ts = VipCore.Instance.MoonGift1TS;
                    int needVip = VipCore.Instance.MoonGift1Vip;
                    int nowVip = VipCore.Instance.Level;
                    // Same availability rule as immortal, with MoonGift1Vip as the required level.
                    if (needVip > nowVip || day <= 0) {
                        t.text = string.Format(sys_vipmoon_no_level, needVip);
                        t.color = m_rewardNo;
                        m_gift1.CurState = "not";
                    } else if (ts >= DateTimeManager.Today) {
                        t.text = sys_vipmoon_reward_done;
                        t.color = m_rewardDone;
                        m_gift1.CurState = "done";
                    } else {
                        t.text = sys_vipmoon_can_get_reward;
                        t.color = m_rewardGet;
                        m_gift1.CurState = "normal";
                    }
                }
            }
        }

        if (m_gift2 != null) {
            GoodsItem gift = GoodsManager.Instance.Get(VipCore.Instance.MoonGifID2);
            if (gift == null) {
                m_gift2.gameObject.SetActive(false);
            } else {
                m_gift2.gameObject.SetActive(true);
                UnityEngine.UI.Text t;
                t = m_gift2.transform.GetChild<UnityEngine.UI.Text>("Name");
                if (t != null) {
                    t.text = gift.Name;
                }
                UnityEngine.UI.Image icon;
                icon = m_gift2.transform.GetChild<UnityEngine.UI.Image>("Icon");
                if (icon != null) {
                    Sprite sp = ResourceMgr.Load<Sprite>(gift.Icon);
                    icon.sprite = sp;
                }
                t = m_gift2.transform.GetChild<UnityEngine.UI.Text>("Desc");
                if (t != null) {
                    long ts = VipCore.Instance.MoonGift2TS;
                    int needVip = VipCore.Instance.MoonGift2Vip;
                    int nowVip = VipCore.Instance.Level;
                    // Same rule for the second gift, with MoonGift2Vip.
                    if (needVip > nowVip || day <= 0) {
                        t.text = string.Format(sys_vipmoon_no_level, needVip);
                        t.color = m_rewardNo;
                        m_gift2.CurState = "not";
                    } else if (ts >= DateTimeManager.Today) {
                        t.text = sys_vipmoon_reward_done;
                        t.color = m_rewardDone;
                        m_gift2.CurState = "done";
                    } else {
                        t.text = sys_vipmoon_can_get_reward;
                        t.color = m_rewardGet;
                        m_gift2.CurState = "normal";
                    }
                }
            }
        }

        if (m_giftYear != null) {
            GoodsItem gift = GoodsManager.Instance.Get(VipCore.Instance.MoonGifIDYear);
            if (gift == null) {
                m_giftYear.gameObject.SetActive(false);
            } else {
                m_giftYear.gameObject.SetActive(true);
                UnityEngine.UI.Text t;
                t = m_giftYear.transform.GetChild<UnityEngine.UI.Text>("Name");
                if (t != null) {
                    t.text = gift.Name;
                }
                UnityEngine.UI.Image icon;
                icon = m_giftYear.transform.GetChild<UnityEngine.UI.Image>("Icon");
                if (icon != null) {
                    Sprite sp = ResourceMgr.Load<Sprite>(gift.Icon);
                    icon.sprite = sp;
                }
                t = m_giftYear.transform.GetChild<UnityEngine.UI.Text>("Desc");
                if (t != null) {
                    long ts = VipCore.Instance.MoonGiftYearTS;
                    bool isYearvip = VipCore.Instance.IsYearVip;
                    // The yearly gift has no level requirement; it needs yearly VIP status plus an
                    // active monthly card, and shows the no-year text when either one is missing.
                    if (!isYearvip || day <= 0) {
                        t.text = sys_vipmoon_no_year;
                        t.color = m_rewardNo;
                        m_giftYear.CurState = "not";
                    } else if (ts >= DateTimeManager.Today) {
                        t.text = sys_vipmoon_reward_done;
                        t.color = m_rewardDone;
                        m_giftYear.CurState = "done";
                    } else {
                        t.text = sys_vipmoon_can_get_reward;
                        t.color = m_rewardGet;
                        m_giftYear.CurState = "normal";
                    }
                }
            }
        }
    }
}
