using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 金身 (the body): its level and exp and the equipment worn (armour, weapons, jewelry), kept in
/// one PlayerBodyConfig, which is what is saved.
/// </summary>
public class PlayerBodyCore : Singleton<PlayerBodyCore>, IArchive
{
    PlayerBodyConfig m_config = new PlayerBodyConfig();
    int m_saveVersion = -1;
    // the weapon or jewelry slot the last put-off left empty
    int m_freed = -1;

    public PlayerBodyCore()
    {
        MessageCenter.Instance.RegisterMessage("Player_BodyLevelUp");
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "PlayerBody";
    }

    public string getSaveString()
    {
        return m_config.ToString(ConfigValueFlag.CanSave);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, m_config.Version, ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        m_config = new PlayerBodyConfig();
        m_config.FromString(data);
        m_saveVersion = m_config.Version;
        return true;
    }
    //------------------------------------------

    /// <summary>
    /// Life (world time) that the realm level and the body level add: a year for each level.
    /// </summary>
    public static long CalcAliveValue(long level, long bodyLevel)
    {
        return (level + bodyLevel) * WorldClock.OneYear;
    }

    public long Level
    {
        get { return Math.Max(1, m_config.Get<long>("level")); }
    }

    public XNumber Exp
    {
        get { return m_config.Get<XNumber>("exp"); }
    }

    public XNumber MaxExp
    {
        get { return GameFormula.Body_levelExp(Level); }
    }

    public XNumber ThunderDefend
    {
        get { return GameFormula.Body_Thunder_Def(Level); }
    }

    /// <summary>
    /// Power of the equipment worn.
    /// </summary>
    public XNumber Power
    {
        get
        {
            XNumber p = 0;
            m_all().ForEach((e) => p += e.Power);
            return p;
        }
    }

    /// <summary>
    /// Body exp, times the body exp rate (body_exp_rate); each full bar is a body level.
    /// </summary>
    public void AddExp(XNumber exp)
    {
        if (exp <= 0)
            return;
        XNumber cur = Exp + exp * Player.Current.AttributeSet.Get("body_exp_rate");
        long level = Level;
        while (cur >= GameFormula.Body_levelExp(level))
        {
            cur -= GameFormula.Body_levelExp(level);
            level++;
        }
        m_config.Set<XNumber>("exp", cur);
        if (level != Level)
        {
            m_config.Set<long>("level", level);
            MessageCenter.Instance.SendMessage(this, "Player_BodyLevelUp", level);
        }
    }

    /// <summary>
    /// A rebirth: the body starts over at level 1; the equipment stays on.
    /// </summary>
    public void Samsara()
    {
        m_config.Set<long>("level", 1);
        m_config.Set<XNumber>("exp", 0);
    }

    //---------------------------------equipment
    /// <summary>
    /// The pieces of a slot list; with slots, an empty slot (0) is a null at its position.
    /// </summary>
    EquipInfo[] m_list(int[] uids, bool slots = false)
    {
        List<EquipInfo> list = new List<EquipInfo>();
        for (int i = 0; uids != null && i < uids.Length; i++)
        {
            EquipInfo e = EquipManager.Instance.GetEquip(uids[i]);
            if (e != null || slots) list.Add(e);
        }
        return list.ToArray();
    }

    List<EquipInfo> m_all()
    {
        List<EquipInfo> all = new List<EquipInfo>(EquipList);
        all.AddRange(WeaponList);
        all.AddRange(JewelryList);
        all.RemoveAll((e) => e == null);
        return all;
    }

    public EquipInfo[] EquipList { get { return m_list(m_config.EquipList); } }
    public EquipInfo[] WeaponList { get { return m_list(m_config.WeaponList, true); } }
    public EquipInfo[] JewelryList { get { return m_list(m_config.JewelryList, true); } }

    int[] m_slots(EquipType t)
    {
        return t == EquipType.Wepon ? m_config.WeaponList : t == EquipType.Jewelry ? m_config.JewelryList : m_config.EquipList;
    }

    void m_setSlots(EquipType t, List<int> uids)
    {
        if (t == EquipType.Wepon) m_config.WeaponList = uids.ToArray();
        else if (t == EquipType.Jewelry) m_config.JewelryList = uids.ToArray();
        else m_config.EquipList = uids.ToArray();
    }

    /// <summary>
    /// Wears an equipment: armour takes the place of the piece of its type, a weapon or jewelry
    /// goes into the empty slot index; where index holds a piece (a recast puts its source off,
    /// then the new piece on at 0), into the slot the put-off left.
    /// </summary>
    public void WareEquip(long id, int index)
    {
        EquipInfo e = EquipManager.Instance.GetEquip(id);
        if (e == null || e.IsEquiped)
            return;
        List<int> uids = new List<int>(m_slots(e.Type) ?? new int[0]);
        int at = -1;
        if (e.Type == EquipType.Wepon || e.Type == EquipType.Jewelry)
        {
            at = index < uids.Count && uids[index] != 0 ? m_freed : index;
            while (at >= uids.Count) uids.Add(0);
        }
        else
            at = uids.FindIndex((u) => { EquipInfo o = EquipManager.Instance.GetEquip(u); return o != null && o.Type == e.Type; });
        if (EquipManager.Instance.WareEquip(id) == null)
            return;
        if (at >= 0)
        {
            EquipManager.Instance.PutOffEquip(uids[at]);
            uids[at] = (int)id;
        }
        else
        {
            uids.Add((int)id);
        }
        m_setSlots(e.Type, uids);
    }

    public void PutOffEquip(EquipInfo e, int index)
    {
        if (e == null)
            return;
        List<int> uids = new List<int>(m_slots(e.Type) ?? new int[0]);
        // weapons and jewelry keep their slots' positions: the piece leaves its slot empty
        m_freed = uids.IndexOf((int)e.ID);
        if (m_freed >= 0 && (e.Type == EquipType.Wepon || e.Type == EquipType.Jewelry))
            uids[m_freed] = 0;
        else
            uids.Remove((int)e.ID);
        m_setSlots(e.Type, uids);
        EquipManager.Instance.PutOffEquip(e.ID);
    }

    //---------------------------------battle
    /// <summary>
    /// The player's battle attributes: the growth of the player's race, with the base and added
    /// attributes of the equipment worn in their *_add values.
    /// </summary>
    public BattleAttributeSetPlayer TotalAttr
    {
        get
        {
            BattleAttributeSetPlayer attrs = new BattleAttributeSetPlayer();
            foreach (EquipInfo e in m_all())
                foreach (EquipAttrInfo a in e.BaseAttr.Concat(e.Addttr))
                    attrs.Set(a.AttrID.ToString(), attrs.Get(a.AttrID) + a.Value);
            RaceTypeConfig race = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get((long)Player.Current.RaceType);
            attrs.SetGrow(race != null ? race.Grow : attrs.GrowFactor);
            return attrs;
        }
    }

    public BattleRole GetBattleRole()
    {
        return new BattlePlayer(Player.Current, Level, TotalAttr);
    }
}
