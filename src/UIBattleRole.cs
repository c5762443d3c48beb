using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One place of a side in UIBattle: the fighter's icon, name and life, the words that fly off it,
/// and its attack / hit moves (short timed moves whose end calls back). Tapping it calls OnClick.
/// </summary>
public class UIBattleRole : MonoBehaviour, IPointerClickHandler
{
    public BattleRole Role { get; private set; }
    public Action<UIBattleRole> OnClick;

    UIBattle m_root;
    XNumber m_hp;
    Image m_icon;
    Text m_name;
    Text m_hpNum;
    Image m_hpBar;
    Text m_fly;

    public void Init()
    {
        m_icon = transform.GetChild<Image>("Icon");
        m_name = transform.GetChild<Text>("Name");
        m_hpNum = transform.GetChild<Text>("HP/Num");
        m_hpBar = transform.GetChild<Image>("HP/Bar");
        m_fly = transform.GetChild<Text>("Fly");
    }

    public void Reset()
    {
        Role = null;
        OnClick = null;
        if (m_fly != null) m_fly.text = string.Empty;
    }

    /// <summary>
    /// Shows r here (its life as it is now), or hides the place for null.
    /// </summary>
    public void SetRole(UIBattle root, BattleRole r = null)
    {
        m_root = root;
        Role = r;
        gameObject.SetActive(r != null);
        if (r == null)
        {
            return;
        }
        if (m_name != null) m_name.text = r.RoleInfo.Name;
        if (m_icon != null) m_icon.sprite = ResourceMgr.Load<Sprite>(r.RoleInfo.Icon);
        if (m_fly != null) m_fly.text = string.Empty;
        m_hp = r.HP;
        m_showHp();
    }

    /// <summary>
    /// The shown life falls by dmg (the battle has already settled the whole round).
    /// </summary>
    public void UpdateHp(XNumber dmg)
    {
        m_hp = m_hp - dmg;
        if (m_hp < 0) m_hp = 0;
        m_showHp();
    }

    void m_showHp()
    {
        XNumber max = Role.MaxHP;
        if (m_hpNum != null) m_hpNum.text = string.Format("{0}/{1}", ShowNumber.ToString(m_hp, true), ShowNumber.ToString(max, true));
        if (m_hpBar != null) m_hpBar.fillAmount = max > 0 ? (float)(m_hp / max) : 0;
    }

    public void FlyWold(string words, Color c)
    {
        if (m_fly == null) return;
        m_fly.text = words;
        m_fly.color = c;
    }

    public void PlayAttactAni(Action cb)
    {
        m_move(new Vector3(0, Role != null && Role.side == BattleSide.A ? 20 : -20, 0), cb);
    }

    public void PlayUnderAttactAni(Action cb)
    {
        m_move(new Vector3(10, 0, 0), cb);
    }

    // steps off by offset and back within 0.3 s (shortened by the play speed), then calls cb
    void m_move(Vector3 offset, Action cb)
    {
        XTimeToDoBehaviour timer = XTimeToDoBehaviour.Attach(gameObject);
        Vector3 home = transform.localPosition;
        timer.TimeAction((info) =>
        {
            transform.localPosition = home + offset * Mathf.Sin(Mathf.Clamp01(info.Rate) * Mathf.PI);
            if (info.Rate >= 1)
            {
                timer.Stop(info.ID);
                transform.localPosition = home;
                if (cb != null) cb();
            }
        }, 0, 0, 0.3f / (m_root != null ? m_root.XPlayScale : 1));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null && Role != null) OnClick(this);
    }
}
