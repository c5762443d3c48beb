/*
 * Shows the current player's body panel: levels, experience, power, race, model, equipment slots
 * and an attribute list. OnInit binds the widgets and builds every equipment slot. That covers six
 * single armor slots, five weapon slots and ten jewelry slots cloned from a hidden template.
 * OnRefresh pushes Player.Current and PlayerBodyCore.Instance data through the write-only
 * properties, then rebuilds the slots from the core's equipment, weapon and jewelry lists. Each
 * slot remembers the EquipInfo it shows. Clicking an empty slot opens equipment selection for that
 * slot's type and index, and clicking a filled slot opens that item's details.
 */
using System.Collections.Generic;
using PowerType = BattleAttributeIDS;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPlayerBody : Window
{
    RectTransform m_modeRoot;
    Text m_bodyLevel;
    Text m_soulLevel;    
    Text m_exp;
    Text m_power;
    Text m_bodyClass;
    Text m_attackType;
    Image m_expFill;
    Image m_raceType;
    UIButton m_btnAttrInfo;
    UIButton m_btnEquipInfo;


    /// <summary>
    /// EquipIcon pairs a slot's widget with the equipment it currently shows. A null Equip marks
    /// the slot as empty for m_clickEquip.
    /// </summary>
    class EquipIcon
    {
        public UIIcon Icon;
        public EquipInfo Equip;
    }
    /// <summary>
    /// m_e2 to m_e7 are the single armor slots. Their types are set in OnInit as inner upper and
    /// lower, hand, outer upper and lower, and shoes.
    /// </summary>
    EquipIcon m_e2 = new EquipIcon();
    EquipIcon m_e3 = new EquipIcon();
    EquipIcon m_e4 = new EquipIcon();
    EquipIcon m_e5 = new EquipIcon();
    EquipIcon m_e6 = new EquipIcon();
    EquipIcon m_e7 = new EquipIcon();
    /// <summary>
    /// m_wList holds 5 weapon slots and m_e8List holds 10 jewelry slots. Their array index is the
    /// slot index passed to WareEquip and UIEquipInfo.
    /// </summary>
    EquipIcon[] m_wList = new EquipIcon[5];
    EquipIcon[] m_e8List = new EquipIcon[10];

    UnityEngine.UI.Button m_attrPanel;
    XScrollView m_attrList;

    protected override bool OnInit()
    {
        m_modeRoot = transform.GetChild<RectTransform>("Root/Mode");
        m_bodyLevel = transform.GetChild<Text>("Root/Info/Level/Num");
        m_soulLevel = transform.GetChild<Text>("Root/Info/LevelSoul/Num");
        m_bodyClass = transform.GetChild<Text>("Root/Info/BodyClass/Num");
        m_attackType = transform.GetChild<Text>("Root/Info/AttackType/Num");
        m_exp = transform.GetChild<Text>("Root/Info/ExpBar/Num");
        m_power = transform.GetChild<Text>("Root/Power/Num");     
        m_expFill = transform.GetChild<Image>("Root/Info/ExpBar/Fill");
        m_raceType = transform.GetChild<Image>("Root/Info/Type");
        m_btnAttrInfo = transform.GetChild<UIButton>("TableButton/Attr");
        m_btnEquipInfo = transform.GetChild<UIButton>("TableButton/Equip");
        m_e2.Icon = transform.GetChild<UIIcon>("Root/Weapon/E2");
        m_e3.Icon = transform.GetChild<UIIcon>("Root/Weapon/E3");
        m_e4.Icon = transform.GetChild<UIIcon>("Root/Weapon/E4");
        m_e5.Icon = transform.GetChild<UIIcon>("Root/Weapon/E5");
        m_e6.Icon = transform.GetChild<UIIcon>("Root/Weapon/E6");
        m_e7.Icon = transform.GetChild<UIIcon>("Root/Weapon/E7");
        for (int i = 0; i < 5; ++i)
        {
            m_wList[i] = new EquipIcon();
        }        
        m_wList[0].Icon = transform.GetChild<UIIcon>("Root/Weapon/W1");
        m_wList[1].Icon = transform.GetChild<UIIcon>("Root/Weapon/W2");
        m_wList[2].Icon = transform.GetChild<UIIcon>("Root/Weapon/W3");
        m_wList[3].Icon = transform.GetChild<UIIcon>("Root/Weapon/W4");
        m_wList[4].Icon = transform.GetChild<UIIcon>("Root/Weapon/W5");

        m_initEquipIcon(m_e2, EquipType.Armer_in_up);
        m_initEquipIcon(m_e3, EquipType.Armer_in_down);
        m_initEquipIcon(m_e4, EquipType.Hand);
        m_initEquipIcon(m_e5, EquipType.Armer_out_up);
        m_initEquipIcon(m_e6, EquipType.Armer_out_down);
        m_initEquipIcon(m_e7, EquipType.Shoose);
        m_initEquipIcon(m_wList[0], EquipType.Wepon,0);
        m_initEquipIcon(m_wList[1], EquipType.Wepon, 1);
        m_initEquipIcon(m_wList[2], EquipType.Wepon, 2);
        m_initEquipIcon(m_wList[3], EquipType.Wepon, 3);
        m_initEquipIcon(m_wList[4], EquipType.Wepon, 4);

        // The template is cloned ten times under its own parent, and each clone is made visible.
        // The template itself is then hidden so that only the clones appear.
        UIIcon temp = transform.GetChild<UIIcon>("Root/Weapon/E8View/List/temp");
        for (int i = 0; i < 10; ++i)
        {
            m_e8List[i] = new EquipIcon();
            UIIcon icon = Instantiate(temp, temp.transform.parent);
            icon.Init();
            icon.gameObject.SetActive(true);            
            m_e8List[i].Icon = icon; 
            
            // Each jewelry clone gets its loop index as its slot index.
            m_initEquipIcon(m_e8List[i], EquipType.Jewelry, i);
        }
        temp.gameObject.SetActive(false);

        Button btnClose = transform.GetChild<Button>("TableButton/Close");
        if (btnClose != null)
        {
            btnClose.onClick.AddListener(Close);
        }

        m_attrList = transform.GetChild<XScrollView>("AttrPanel/View/List");
        if (m_attrList != null)
        {
            m_attrList.OnShow = m_showAttrItem;
        }
        // The attribute panel starts hidden. Clicking anywhere on it hides it again and empties
        // its list.
        m_attrPanel = transform.GetChild<Button>("AttrPanel");
        if (m_attrPanel != null)
        {
            m_attrPanel.gameObject.SetActive(false);
            m_attrPanel.onClick.AddListener(() => {
                if (m_attrPanel != null)
                {
                    m_attrPanel.gameObject.SetActive(false);
                }
                if (m_attrList != null)
                {
                    m_attrList.Clear();
                }
            });
        }
        Button btnAttr = transform.GetChild<Button>("TableButton/Attr");
        if (btnAttr != null)
        {
            // This button opens the separate role info window with the player and the total
            // attributes, not the local attribute panel.
            btnAttr.onClick.AddListener(() => {
                WindowsRoot.Open<UIBattleRoleInfo>(Player.Current, PlayerBodyCore.Instance.TotalAttr);
            });
        }

        return base.OnInit();
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// The display properties are write-only. Each setter skips its work when its widget was not
    /// found in OnInit.
    /// </summary>
    public long BodyLevel
    {
        set
        {
            if (m_bodyLevel != null)
            {
                string txt = string.Format("金身等级{0}", value);                
                m_bodyLevel.text = txt;
            }
        }
    }
    public long SoulLevel
    {
        set
        {
            if (m_soulLevel != null)
            {
                string txt = string.Format("元神等级{0}", value);
                m_soulLevel.text = txt;
            }
        }
    }

    /// <summary>
    /// Assigning a model attaches it under m_modeRoot through AddToUI. OnRefresh assigns it on
    /// every refresh.
    /// </summary>
    public RoleModeView Mode
    {
        set {
            if (value == null || m_modeRoot == null)
            {
                return;
            }
            value.AddToUI(m_modeRoot);
        }
    }

    public void SetExp(XNumber cur, XNumber max)
    {
        if (m_exp != null)
        {
            m_exp.text = string.Format("金身修为 {0}/{1}", ShowNumber.ToString(cur, true), ShowNumber.ToString(max, true));
        }
        if (m_expFill != null)
        {
            // The fill is the ratio cur / max, computed as an XNumber and then cast to float. For
            // example, 30 of 120 gives a fill of 0.25.
            float pct = (float)(cur / max);
            m_expFill.fillAmount = pct;
        }
    }

    public RaceType Race
    {
        set
        {
            // When no config exists for the race, the sprite is set to null, which clears the
            // image.
            RaceTypeConfig config = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get((long)value);
            Sprite icon = null;
            if (config != null)
            {
                icon = ResourceMgr.Load<Sprite>(config.Icon);
            }
            m_raceType.sprite = icon;
        }
    }
    public string BodyClass
    {
        set
        {
            if (m_bodyClass != null)
            {
                m_bodyClass.text = value;
            }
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

    public XNumber Power
    {
        set
        {
            if (m_power != null)
            {
                // The value is floored first, so a power of 1234.7 is shown from 1234.
                m_power.text = string.Format("战力{0}", ShowNumber.ToString((XNumber)XNumber.Floor(value), true));
            }
        }
    }

    

    void m_clickEquip(EquipIcon icon, EquipType eType,int index = 0)
    {
        // An empty slot opens selection filtered by eType. The callback equips the chosen item's
        // ID into this slot's index.
        if (icon.Equip == null)
        {
            System.Action<EquipInfo> select = (einfo) => {
                PlayerBodyCore.Instance.WareEquip((int)einfo.ID, index);
            };
            WindowsRoot.Open<UISelectEquip>(eType, select);
        }
        else {
            //info            
            WindowsRoot.Open<UIEquipInfo>(icon.Equip, index);
        }
    }
    /// <summary>
    /// Each slot starts empty, showing its type name. The click lambda captures this slot's icon,
    /// type and index.
    /// </summary>
    void m_initEquipIcon(EquipIcon icon, EquipType eType, int index = 0)
    {
        if (icon.Icon == null)
        {
            return;
        }
        
        icon.Icon.Init();
        icon.Icon.Set(null, -1);
        icon.Icon.Name = string.Empty;

        icon.Icon.OnClick = () => {
            m_clickEquip(icon, eType, index);
        };

        Text txtName = icon.Icon.transform.GetChild<Text>("BG/TypeName");
        if (txtName != null)
        {
            txtName.text = EquipTypeName.Name(eType);
        }
    }
    void m_setIcon(EquipIcon icon, EquipInfo info)
    {
        if (icon.Icon == null)
        {
            return;
        }
        // Clearing resets the icon, count, quality and name, drops the Equip reference and shows
        // the type name again.
        if (info == null)
        {
            icon.Icon.Icon = null;            
            icon.Icon.Count = -1;
            icon.Icon.Quality = 1;
            icon.Icon.Name = null;
            icon.Equip = null;

            Text txtName = icon.Icon.transform.GetChild<Text>("BG/TypeName");
            if (txtName != null)
            {
                txtName.gameObject.SetActive(true);
            }

        }
        else
        {
            icon.Icon.Set(info);            
            //property
            if (info.strength == 0)
            {
                icon.Icon.SetCountText(null);
            }
            else
            {
                icon.Icon.SetCountText(string.Format("+{0}", info.strength));
                icon.Icon.CountColor = Color.green;
            }
            icon.Equip = info;

            Text txtName = icon.Icon.transform.GetChild<Text>("BG/TypeName");
            if (txtName != null)
            {
                txtName.gameObject.SetActive(false);
            }
        }
    }

    void m_refreshEquipIcon()
    {
        // All armor slots are cleared first, so gear that is no longer in the list does not stay
        // on screen.
        EquipInfo[] eList = PlayerBodyCore.Instance.EquipList;
        m_setIcon(m_e2, null);
        m_setIcon(m_e3, null);
        m_setIcon(m_e4, null);
        m_setIcon(m_e5, null);
        m_setIcon(m_e6, null);
        m_setIcon(m_e7, null);
        if (eList != null && eList.Length > 0)
        {
            // Armor is placed by type, so when two items share a type, the later one in the list
            // wins. Other types in EquipList are not placed.
            for (int i = 0; i < eList.Length; ++i)
            {
                EquipInfo ei = eList[i];
                if (ei.Type == EquipType.Armer_in_up)
                {
                    m_setIcon(m_e2, ei);
                }
                else if (ei.Type == EquipType.Armer_in_down)
                {
                    m_setIcon(m_e3, ei);
                }
                else if (ei.Type == EquipType.Hand)
                {
                    m_setIcon(m_e4, ei);
                }
                else if (ei.Type == EquipType.Armer_out_up)
                {
                    m_setIcon(m_e5, ei);
                }
                else if (ei.Type == EquipType.Armer_out_down)
                {
                    m_setIcon(m_e6, ei);
                }
                else if (ei.Type == EquipType.Shoose)
                {
                    m_setIcon(m_e7, ei);
                }
            }
        }

        m_setIcon(m_wList[0], null);
        m_setIcon(m_wList[1], null);
        m_setIcon(m_wList[2], null);
        m_setIcon(m_wList[3], null);
        m_setIcon(m_wList[4], null);

        EquipInfo[] wList = PlayerBodyCore.Instance.WeaponList;
        if (wList != null && wList.Length > 0)
        {
            // Weapons are placed by position, and entries beyond the five slots are ignored. The
            // jewelry loop below works the same way with its ten slots.
            for (int i = 0; i < wList.Length && i < m_wList.Length; ++i)
            {
                EquipInfo ei = wList[i];
                m_setIcon(m_wList[i], ei);
            }
        }

        for (int i = 0; i < 10; ++i)
        {
            m_setIcon(m_e8List[i], null);
        }
        EquipInfo[] wList2 = PlayerBodyCore.Instance.JewelryList;
        if (wList2 != null && wList2.Length > 0)
        {
            for (int i = 0; i < wList2.Length && i < m_e8List.Length; ++i)
            {
                EquipInfo ei = wList2[i];
                m_setIcon(m_e8List[i], ei);
            }
        }
    }

    protected override void OnRefresh()
    {
        base.OnRefresh();

        
        Player player = Player.Current;
        PlayerBodyCore core = PlayerBodyCore.Instance;
        // When either source is missing, the refresh stops and earlier values stay shown.
        if (player == null || core == null)
        {
            return;
        }
        
        SoulLevel = player.Level;
        BodyLevel = core.Level;
        Mode = player.Mode;
        Race = player.RaceType;
        BodyClass = "肉体凡胎";
        AttackType = BattleActionAttack.GetRaceDamageType(player.RaceType);
        Power = core.Power;

        SetExp(core.Exp, core.MaxExp);
        
        m_refreshEquipIcon();
    }

    struct AttrInfo
    {
        public string desc;
        public string name;
        public XNumber value;
    }
    

    /// <summary>
    /// The order of this array sets the order of the attribute rows.
    /// </summary>
    PowerType[] firstAttrs = new PowerType[] { PowerType.hp_max
        , PowerType.hp_body
        , PowerType.hp_soul
        , PowerType.mp_max                
        , PowerType.at_body
        , PowerType.at_soul
        , PowerType.df_body
        , PowerType.df_soul
        , PowerType.act_speed
        , PowerType.hit
        , PowerType.doge
        , PowerType.crit
        , PowerType.crit_def};
    BattleAttributeDesc[] firsAttrDesc;
    void m_showAttrItem(XScrollItem item)
    {
        AttrInfo info = (AttrInfo)item.Data;
        RectTransform ui = item.UI;
        Text txtName = ui.GetChild<Text>("Name");
        if (txtName != null)
        {
            txtName.text = string.Format("{0}  {1}", info.name, ShowNumber.ToString(info.value,true));
        }
        Text txtDesc = ui.GetChild<Text>("Desc");
        if (txtDesc != null)
        {
            txtDesc.text = info.desc;
        }
    }

    void m_showAttrPanel()
    {
        if (m_attrPanel == null || m_attrList == null)
        {
            return;
        }
        m_attrPanel.gameObject.SetActive(true);
        m_attrList.Clear();

        // Descriptions are looked up once, on the first display, and reused after that.
        if (firsAttrDesc == null)
        {
            firsAttrDesc = new BattleAttributeDesc[firstAttrs.Length];
            for (int i = 0; i < firstAttrs.Length; ++i)
            {
                firsAttrDesc[i] = BattleAttributeDesc.GetEffectDesc(firstAttrs[i]);
            }
        }

        BattleAttributeSetPlayer attribute = PlayerBodyCore.Instance.TotalAttr;
        for (int i = 0; i < firstAttrs.Length; ++i)
        {
            AttrInfo info;                        
            info = new AttrInfo();
            info.name = firsAttrDesc[i].Name;
            // Each row reads its value from the core's total attribute set. m_showAttrItem then
            // formats the name and value onto one line.
            info.value = attribute.Get(firstAttrs[i]);

            m_attrList.Add(info);
        }
    }
}
