/*
 * Victory window that lists reward icons and an optional power gain. Init finds the title, power
 * text and icon grid, and loads a UIIcon resource to clone. Open takes the param array itself as
 * the reward list, clears the grid and adds one clone per reward. Title and PowerInc are
 * write-only setters used after opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFightWin : Window {

    UIIcon m_icon;
    GridLayoutGroup m_iconsGroup;
    Text m_title;
    Text m_power;
    public UIFightWin()
    {
    }

    /// <summary>
    /// Ignored when no Title child was found.
    /// </summary>
    public string Title { set { if (m_title != null) m_title.text = value; } }

    protected override bool OnInit()
    {
        base.OnInit();
        m_title = UnityEx.GetChild<Text>(transform, "Title");
        m_power = UnityEx.GetChild<Text>(transform, "PowerInc");
        m_iconsGroup = UnityEx.GetChild<GridLayoutGroup>(transform, "Icons");
        // A failed load makes init fail, while missing text or grid nodes don't.
        m_icon = ResourceMgr.Instantiate<UIIcon>("UIElement/Icon");
        if (m_icon == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parents the clone under the grid without keeping world position and moves it last, so
    /// rewards appear in input order. It also resets scale. A null reward adds nothing. This relies
    /// on the Icons grid having been found in OnInit.
    /// </summary>
    protected bool AddIcon(RewardItem reward)
    {
        if (reward == null)
        {
            return false;
        }
        UIIcon ui = GameObject.Instantiate(m_icon);
        ui.Set(reward.item, reward.count);
        Transform trans = ui.transform;
        trans.SetParent(m_iconsGroup.transform, false);
        trans.SetAsLastSibling();
        trans.localScale = Vector3.one;
        ui.gameObject.SetActive(true);
        return true;
    }

    /// <summary>
    /// The whole param array is cast to RewardItem[], so it must be passed as that array type.
    /// Anything else leaves the grid unchanged, and the window still opens.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        RewardItem[] items = null;
        if (param != null)
        {
            items = param as RewardItem[];
        }
        if (items != null)
        {
            if (m_iconsGroup != null)
            {
                UnityEx.RemoveChilds(m_iconsGroup.transform);
            }
            for (int i = 0; i < items.Length; ++i)
            {
                AddIcon(items[i]);
            }
        }
        return true;
    }

    /// <summary>
    /// A positive value is formatted through the all-attribute power effect description and shown.
    /// Zero or negative hides the text.
    /// </summary>
    public double PowerInc
    {
        set
        {
            if (m_power != null)
            {
                if (value > 0)
                {
                    EffectDesc desc = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_All_POWER);
                    m_power.text = desc.ValueDesc(value);
                    m_power.gameObject.SetActive(true);
                }
                else
                {
                    m_power.gameObject.SetActive(false);
                }
            }
        }
    }
}
