/*
 * Presents one ImmortalInfo on a card transform and reports clicks on it. The constructor stores
 * the info, a State code and the select callback. Show binds the transform, replaces the button's
 * listeners with m_onclick, and fills the name and quality colors, type icon, level, model, stars,
 * level-up hint, effect text, power and state panel. State 0 passes the info to the callback,
 * while 1, 2 and 3 each show a fixed message, both as a tip on click and in the card's TipsPanel.
 * The public setters use the transform field, so Show must run before them.
 */
using UnityEngine;
using UnityEngine.UI;

class m_immortalItem
{
    ImmortalInfo m_info;

    Transform transform;

    /// <summary>
    /// 0 means selectable, and 1 to 3 each block selection with their own message. Any other
    /// nonzero value does nothing on click but still shows the tips panel with its text unchanged.
    /// </summary>
    public int State;

    System.Action<ImmortalInfo> OnSelect;

    public m_immortalItem(int state, ImmortalInfo info, System.Action<ImmortalInfo> Select)
    {
        m_info = info;
        State = state;
        OnSelect = Select;
    }

    public ImmortalInfo Info { get { return m_info; } }

    void m_onclick()
    {
        if (State == 0)
        {
            if (OnSelect != null)
            {
                OnSelect(m_info);
            }
        }
        else if (State == 1)
        {
            UIFlyTips.ShowTips("已召唤过");
        }
        else if (State == 2)
        {
            UIFlyTips.ShowTips("仙力不足");
        }
        else if (State == 3)
        {
            UIFlyTips.ShowTips("未获得该仙缘");
        }
    }

    public void Show(Transform t)
    {
        // Without info nothing is bound, so transform stays unset.
        if (m_info == null) { return; }

        transform = t;

        Button btn = transform.GetComponent<Button>();
        if (btn != null)
        {
            // Clearing first lets the same card be shown again without stacking click handlers.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(m_onclick);
        }

        SetName(m_info.Name, m_info.Color);
        SetTypeIcon(m_info.Type);
        SetLevel(m_info.Level);
        SetMode();
        SetStar(m_info.Star);

        // The level-up hint is hidden first. It is shown only for an unlocked card below MaxLevel
        // (0 means no cap) whose LevelUpCost the player's ImmortalPoint covers.
        ShowTips(false);
        if (!m_info.IsLock)
        {
            if (m_info.MaxLevel == 0 || m_info.Level < m_info.MaxLevel)
            {
                if (m_info.LevelUpCost <= Player.Current.ImmortalPoint)
                {
                    ShowTips(true);
                }
            }
        }

        EffectDesc eff = EffectDesc.GetEffectDesc(m_info.EffectID);
        // Locked cards show the next effect value; unlocked ones show the current one.
        if (m_info.IsLock)
        {
            SetEffDesc(eff.ValueDesc(m_info.NextEffValue));
        }
        else
        {
            SetEffDesc(eff.ValueDesc(m_info.NowEffValue));
        }

        SetPower(m_info.Power);

        SetStateTips();
    }

    void SetStateTips()
    {
        Transform tTips = transform.GetChild<Transform>("Card/TipsPanel");
        if (tTips == null)
        {
            return;
        }

        // The panel is visible for any nonzero state, but its text is set only for states 1 to 3.
        tTips.gameObject.SetActive((State != 0));

        Text text = tTips.GetChild<Text>("Text");
        if (text == null)
        {
            return;
        }

        if (State == 1)
        {
            text.text = "已召唤过";
        }
        else if (State == 2)
        {
            text.text = "仙力不足";
        }
        else if (State == 3)
        {
            text.text = "未获得该仙缘";
        }
    }

    public void SetMode()
    {
        RectTransform t = transform.GetChild<RectTransform>("Card/Image");
        if (t == null)
        {
            return;
        }

        RoleModeView view = m_info.Mode;

        if (view != null)
        {
            Image image = view.AddToUI(t);
            // Locked cards tint the model image black; unlocked ones leave it white.
            if (m_info.IsLock)
            {
                image.color = Color.black;
            }
            else
            {
                image.color = Color.white;
            }
        }
    }

    public void SetTypeIcon(int type)
    {
        UIButton ubtn = transform.GetChild<UIButton>("Card/Icon");
        if (ubtn == null)
        {
            return;
        }

        // The icon's state name is the type number as text, so type 2 selects state "2".
        ubtn.CurState = type.ToString();
    }

    public void SetName(string name, int q)
    {
        Text text = transform.GetChild<Text>("Card/Name");
        // The quality color tints both the name and the WenLi image, and the FG button switches to
        // the state named after the quality number.
        Color color = GoodsQualityColor.ToColor(q);

        if (text != null)
        {
            text.text = name;
            text.color = color;
        }

        UIButton bt = transform.GetChild<UIButton>("Card/FG");
        if (bt != null)
        {
            bt.CurState = q.ToString();
        }

        Image qImage = transform.GetChild<Image>("Card/WenLi");
        if (qImage != null)
        {
            qImage.color = color;
        }
    }

    void SetPower(XNumber p)
    {
        Text text = transform.GetChild<Text>("Card/Power");
        if (text == null)
        {
            return;
        }

        text.text = string.Format("战力{0}", ShowNumber.ToString(p, true));
    }

    public void SetLevel(long lv)
    {
        Text text = transform.GetChild<Text>("Card/Level/Num");
        if (text == null)
        {
            return;
        }

        text.color = Color.white;

        text.text = "LV" + lv.ToString();
    }

    public void SetEffDesc(string desc)
    {
        Text text = transform.GetChild<Text>("Card/EffDesc");
        if (text == null)
        {
            return;
        }

        text.text = desc;
    }

    void SetStar(int c)
    {
        RectTransform stars = transform.GetChild<RectTransform>("Card/Stars");
        if (stars == null)
        {
            return;
        }

        for (int i = 0; i < stars.childCount; i++)
        {
            Transform star = stars.GetChild(i);

            // Children with an index below c are shown, so c = 3 shows the first three stars.
            star.gameObject.SetActive(i < c);
        }

        Vector2 size = stars.sizeDelta;

        // Width is 1.2 times the height per star, so 3 stars at height 20 give 72.
        size.x = (c * size.y) * 1.2f;

        stars.sizeDelta = size;
    }

    void ShowTips(bool bshow)
    {
        Transform tTips = transform.GetChild<Transform>("Card/LvUpTips");
        if (tTips != null)
        {
            tTips.gameObject.SetActive(bshow);
        }
    }
}
