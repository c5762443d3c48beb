/*
 * Shows a details window for one meridian: its name, description, icon, current effect value and a
 * scrolling list of its skills followed by one extra evolve entry. OnInit wires the close button
 * and hands m_showItem to the scroll view as its per-item renderer. OnOpen stores the MeridianInfo
 * passed as the first parameter, then fills the header and rebuilds the list. The scroll view
 * later calls m_showItem for each entry. A null entry stands for the evolve step and is drawn from
 * the stored meridian rather than from item data.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMeridianInfomation : Window
{
    private Button m_close;
    private MeridianInfo m_meridian;

    private XScrollView m_list;

    /// <summary>
    /// Shared by every instance, so the lookup in m_initWord runs once per process no matter how
    /// many windows are created.
    /// </summary>
    private static bool s_initedWord = false;

    /// <summary>
    /// Each field first holds a language key and is overwritten in place with the localized text,
    /// so after m_initWord runs it no longer holds the key.
    /// </summary>
    private static string sys_mrd_evolve_desc = "sys_mrd_evolve_desc";
    private static string sys_mrd_evolve_name = "sys_mrd_evolve_name";
    private void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        s_initedWord = true;
        sys_mrd_evolve_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_mrd_evolve_desc);
        sys_mrd_evolve_name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_mrd_evolve_name);
    }

    /// <summary>
    /// Returns false when no XScrollView child exists, so initialization fails rather than leaving
    /// m_list null for m_setSkills.
    /// </summary>
    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        m_close = UnityEx.GetChild<Button>(transform, "Close");
        m_close.onClick.AddListener(Close);

        m_list = GetComponentInChildren<XScrollView>();
        if (m_list == null)
        {
            return false;
        }
        // The scroll view calls this back per entry, passing the item whose Data is either a
        // MeridianSkillInfo or null.
        m_list.OnShow = m_showItem;
        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        // A missing or wrongly typed parameter leaves m_meridian null, and the name, description
        // and effect setters then return without changing anything.
        m_meridian = GetParamAt(param, 0) as MeridianInfo;
        m_setName();
        m_setDesc();
        m_setIcon();
        m_setEffectDesc();
        m_setSkills();
        return true;
    }

    private void m_setName()
    {
        if (m_meridian == null)
        {
            return;
        }
        Text text = UnityEx.GetChild<Text>(transform, "Head/Name");
        if (text == null)
        {
            return;
        }
        text.text = m_meridian.Name;
    }

    private void m_setDesc()
    {
        if (m_meridian == null)
        {
            return;
        }
        Text text = UnityEx.GetChild<Text>(transform, "Head/Desc");
        if (text == null)
        {
            return;
        }
        text.text = m_meridian.Desc;
    }

    private void m_setEffectDesc()
    {
        if (m_meridian == null)
        {
            return;
        }
        Text text = UnityEx.GetChild<Text>(transform, "Head/EffectDesc");
        if (text == null)
        {
            return;
        }
        // The effect text comes from the meridian power-add effect's formatter applied to the
        // meridian's current value, not from a string on the meridian itself.
        EffectDesc desc = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_MERIDIAN_POWER_ADD);
        text.text = desc.ValueDesc(m_meridian.NowEffValue);
    }

    private void m_setIcon()
    {
        Image img = UnityEx.GetChild<Image>(transform, "Head/Icon");
        if (img == null)
        {
            return;
        }
        Sprite sp = ResourceMgr.Load<Sprite>(m_meridian.Icon);
        if (sp == null)
        {
            return;
        }
        img.sprite = sp;
    }

    /// <summary>
    /// Renders one list row: skill rows are filled from their MeridianSkillInfo, and the trailing
    /// null row is treated as the evolve entry using the localized evolve name and description.
    /// </summary>
    private void m_showItem(XScrollItem item)
    {
        MeridianSkillInfo skillInfo = item.Data as MeridianSkillInfo;
        RectTransform ui = item.UI;
        if (skillInfo != null)
        {
            Image img = UnityEx.GetChild<Image>(ui, "Icon");
            if (img != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(skillInfo.Icon);
                if (sp != null)
                {
                    img.sprite = sp;
                }
            }

            Text text = UnityEx.GetChild<Text>(ui, "Effect");
            if (text != null)
            {
                text.text = skillInfo.Desc;
            }

            text = UnityEx.GetChild<Text>(ui, "Name");
            if (text != null)
            {
                text.text = skillInfo.Name;
            }

            Image bg2 = UnityEx.GetChild<Image>(ui, "BG/bg2");
            // A locked skill shows its unlock level in the Level badge and tints bg2 to grey (0.8,
            // 0.8, 0.8); an unlocked one hides the badge and resets bg2 to white, because rows may
            // be reused.
            if (skillInfo.IsLock)
            {
                text = UnityEx.GetChild<Text>(ui, "Level/Text");
                if (text != null)
                {
                    text.text = skillInfo.UnlockLevel.ToString();
                    text.transform.parent.gameObject.SetActive(true);
                }

                if (bg2 != null)
                {
                    bg2.color = new UnityEngine.Color(0.8f, 0.8f, 0.8f);
                }
            }
            else
            {
                Transform tranc = ui.Find("Level");
                if (tranc != null)
                {
                    tranc.gameObject.SetActive(false);
                }

                if (bg2 != null)
                {
                    bg2.color = UnityEngine.Color.white;
                }
            }
        }
        else
        {
            Image img = UnityEx.GetChild<Image>(ui, "Icon");
            if (img != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>("");
                if (sp != null)
                {
                    img.sprite = sp;
                }
            }

            Text text = UnityEx.GetChild<Text>(ui, "Effect");
            if (text != null)
            {
                text.text = sys_mrd_evolve_desc;
            }

            text = UnityEx.GetChild<Text>(ui, "Name");
            if (text != null)
            {
                text.text = sys_mrd_evolve_name;
            }

            Image bg2 = UnityEx.GetChild<Image>(ui, "BG/bg2");
            // The evolve entry counts as locked until the meridian reaches EvolveLevel; for
            // example, Level 3 with EvolveLevel 5 shows a badge reading 5 on a dimmed background.
            if (m_meridian.Level < m_meridian.EvolveLevel)
            {
                text = UnityEx.GetChild<Text>(ui, "Level/Text");
                if (text != null)
                {
                    text.text = m_meridian.EvolveLevel.ToString();
                    text.transform.parent.gameObject.SetActive(true);
                }

                if (bg2 != null)
                {
                    bg2.color = new UnityEngine.Color(0.8f, 0.8f, 0.8f);
                }
            }
            else
            {
                Transform tranc = ui.Find("Level");
                if (tranc != null)
                {
                    tranc.gameObject.SetActive(false);
                }

                if (bg2 != null)
                {
                    bg2.color = UnityEngine.Color.white;
                }
            }
        }
    }

    private void m_setSkills()
    {
        m_list.Clear();
        for (int i = 0; i < m_meridian.Skills.Count; i++)
        {
            MeridianSkillInfo info = m_meridian.Skills[i];
            m_list.Add(info);
        }

        // Appends the null entry after all skills, so the evolve row is always last and m_showItem
        // draws it through its null branch.
        m_list.Add(null);
    }
}
