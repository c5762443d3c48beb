/*
 * Shows a detail window for one battle role and its attributes. OnOpen takes an IRole and a
 * BattleAttributeSet from its first two parameters and refuses to open without both; OnRefresh
 * then pushes role data into widgets through write-only properties, sets up the grow panel and
 * rebuilds the attribute list. The rows follow the fixed order of firstAttrs, with descriptors
 * cached on the first fill, and m_showAttrItem draws each row when the scroll view shows it.
 * OnInit must run first, since it finds the child widgets and wires the close button and row
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIBattleRoleInfo : Window
{
    Text m_bodyLevel;
    Text m_soulLevel;
    Text m_power;
    Text m_attackType;
    Image m_raceType;
    XScrollView m_attrList;
    UIGrowPanelCtrl m_grow;
    UIIcon m_icon;
    IRole m_role;
    BattleAttributeSet m_attr;

    /// <summary>
    /// Looks up widgets by child path; a missing optional widget stays null, and the setters and
    /// refresh then skip it.
    /// </summary>
    protected override bool OnInit()
    {
        m_bodyLevel = transform.GetChild<Text>("Root/BodyLevel/Num");
        m_soulLevel = transform.GetChild<Text>("Root/SoulLevel/Num");
        m_attackType = transform.GetChild<Text>("Root/AttactType/Num");
        m_icon = transform.GetChild<UIIcon>("Root/Icon");
        m_power = transform.GetChild<Text>("Root/Power");
        m_raceType = transform.GetChild<Image>("Root/Type");

        var grow = transform.GetChild<Transform>("Root/GrowPanel");
        if (grow != null)
        {
            m_grow = new UIGrowPanelCtrl(grow);
        }
        var close = transform.GetChild<Button>("Close");
        if (close != null)
        {
            close.onClick.AddListener(Close);
        }
        m_attrList = transform.GetChild<XScrollView>("Root/AttrList");
        if (m_attrList != null)
        {
            m_attrList.OnShow = m_showAttrItem;
        }
        return base.OnInit();
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// The setters are write-only: each formats the value behind a fixed label and does nothing
    /// when its Text was not found.
    /// </summary>
    public long BodyLevel
    {
        set
        {
            if (m_bodyLevel != null)
            {
                string str = string.Format("金身等级{0}", value);
                m_bodyLevel.text = str;
            }
        }
    }

    public long SoulLevel
    {
        set
        {
            if (m_soulLevel != null)
            {
                string str = string.Format("元神等级{0}", value);
                m_soulLevel.text = str;
            }
        }
    }

    /// <summary>
    /// Casts the race to long to look up its config; if no config exists the sprite is set to null,
    /// which clears the icon.
    /// </summary>
    public RaceType Race
    {
        set
        {
            var config = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get((long)value);
            Sprite sp = null;
            if (config != null)
            {
                sp = ResourceMgr.Load<Sprite>(config.Icon);
            }
            m_raceType.sprite = sp;
        }
    }

    public DamageType AttackType
    {
        set
        {
            if (m_attackType != null)
            {
                m_attackType.text = DamageTypeName.Name(value);
            }
        }
    }

    /// <summary>
    /// Floors the value before formatting, so a power of 1234.9 is shown from 1234.
    /// </summary>
    public XNumber Power
    {
        set
        {
            if (m_power != null)
            {
                m_power.text = string.Format("战力{0}", ShowNumber.ToString(XNumber.Floor(value), true));
            }
        }
    }

    /// <summary>
    /// Does nothing until OnOpen has stored both the role and the attribute set.
    /// </summary>
    protected override void OnRefresh()
    {
        if (m_role == null || m_attr == null)
        {
            return;
        }
        if (m_icon != null)
        {
            // Builds a throwaway ItemBase only to feed the icon widget's Set method with icon,
            // name and quality.
            var item = new ItemBase();
            item.Icon = m_role.Icon;
            item.Name = m_role.Name;
            item.Quality = (int)m_role.Quality;
            m_icon.Set(item);
        }
        SoulLevel = m_role.Level;
        BodyLevel = m_role.BodyLevel;
        Race = m_role.RaceType;
        AttackType = BattleActionAttack.GetRaceDamageType(m_role.RaceType);
        Power = m_attr.GetPower();
        // Only the last SetGrow argument differs: 2 for a Player, 3 for any other role.
        if (m_grow != null)
        {
            if (m_role is Player)
            {
                m_grow.SetGrow(m_attr.GrowFactor, true, true, 2);
            }
            else
            {
                m_grow.SetGrow(m_attr.GrowFactor, true, true, 3);
            }
        }
        m_showAttrPanel();

        // The WenLi image is looked up on each refresh and tinted with the role's quality colour.
        var color = GoodsQualityColor.ToColor(m_role.Quality);
        var wenli = transform.GetChild<Image>("Root/WenLi");
        if (wenli != null)
        {
            wenli.color = color;
        }
    }

    /// <summary>
    /// Fails when fewer than two parameters arrive or either has the wrong type; if only the
    /// attribute set is wrong, m_role stays set but OnRefresh still returns early.
    /// </summary>
    protected override bool OnOpen(params object[] param)
    {
        if (param == null || param.Length < 2)
        {
            return false;
        }

        m_role = param[0] as IRole;
        m_attr = param[1] as BattleAttributeSet;

        if (m_role == null || m_attr == null)
        {
            return false;
        }

        return base.OnOpen(param);
    }
    /// <summary>
    /// Fixes which attributes appear and in what order; firsAttrDesc is filled index for index with
    /// these 13 entries.
    /// </summary>
    BattleAttributeIDS[] firstAttrs = new BattleAttributeIDS[]
    {
        BattleAttributeIDS.hp_max,
        BattleAttributeIDS.hp_body,
        BattleAttributeIDS.hp_soul,
        BattleAttributeIDS.mp_max,
        BattleAttributeIDS.at_body,
        BattleAttributeIDS.at_soul,
        BattleAttributeIDS.df_body,
        BattleAttributeIDS.df_soul,
        BattleAttributeIDS.act_speed,
        BattleAttributeIDS.hit,
        BattleAttributeIDS.doge,
        BattleAttributeIDS.crit,
        BattleAttributeIDS.crit_def,
    };
    BattleAttributeDesc[] firsAttrDesc;

    /// <summary>
    /// Unboxes the AttrInfo stored as the item's data and writes name plus formatted value, and the
    /// desc field, into the row.
    /// </summary>
    void m_showAttrItem(XScrollItem item)
    {
        var info = (AttrInfo)item.Data;
        var ui = item.UI;

        var name = ui.GetChild<Text>("Name");
        if (name != null)
        {
            name.text = string.Format("{0}  {1}", info.name, ShowNumber.ToString(info.value, true));
        }
        var desc = ui.GetChild<Text>("Desc");
        if (desc != null)
        {
            desc.text = info.desc;
        }
    }

    void m_showAttrPanel()
    {
        if (m_attr == null || m_attrList == null)
        {
            return;
        }
        // Clearing first keeps repeated refreshes from stacking duplicate rows.
        m_attrList.Clear();

        // Descriptors are built once per window instance and reused on every later refresh.
        if (firsAttrDesc == null)
        {
            firsAttrDesc = new BattleAttributeDesc[firstAttrs.Length];
            for (int i = 0; i < firstAttrs.Length; i++)
            {
                firsAttrDesc[i] = BattleAttributeDesc.GetEffectDesc(firstAttrs[i]);
            }
        }

        for (int i = 0; i < firstAttrs.Length; i++)
        {
            AttrInfo info;
            info = new AttrInfo();
            info.name = firsAttrDesc[i].Name;
            info.value = m_attr.Get(firstAttrs[i]);
            m_attrList.Add(info);
        }
    }

    /// <summary>
    /// A value type, so each Add boxes a copy into the scroll item's data.
    /// </summary>
    struct AttrInfo
    {
        public string name;
        public XNumber value;
        public string desc;
    }
}
