/*
 * Keeps a role's extra attributes keyed by ID, alongside the config collection they come from.
 * Each value is computed by EquipAdditionAttributeManager from the config's "l" and "v" entries.
 * The constructor builds the value table from the given configs. AddAttribute and DelAttribute
 * keep the configs and the value table in step, then raise OnAttributeChange. Attributes whose
 * computed value is zero are never stored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 指定一个Role使用的额外附加属性:ID->Value
/// </summary>
public class EquipAdditionAttributeAgent
{
    /// <summary>
    /// Raised after a successful AddAttribute and after every DelAttribute that passes the
    /// null-config check; the constructor never raises it.
    /// </summary>
    public System.Action OnAttributeChange;

    EquipAdditionAttributeConfigs m_configs = new EquipAdditionAttributeConfigs();
    XDictionary<long, EquipAttrInfo> m_attrValues = new XDictionary<long, EquipAttrInfo>();

    public EquipAdditionAttributeAgent(EquipAdditionAttributeConfigs cfgs)
    {
        // The field initializer is replaced even by a null cfgs, and then AddAttribute and
        // DelAttribute always return false.
        m_configs = cfgs;

        if (cfgs == null)
	    {
		    return;
	    }

        EquipAdditionAttributeConfig[] rets = m_configs.GetAll();
        if (rets == null || rets.Length == 0)
        {
            return;
        }
        for (int i = 0; i < rets.Length; ++i)
        {
            EquipAdditionAttributeConfig config = rets[i];
            if (config != null)
            {
                long lv = config.Get<long>("l");
                long v = config.Get<long>("v");
                EquipAttrInfo ai = EquipAdditionAttributeManager.Instance.GetEquipAttr(config.ID, lv, v);
                // Zero-valued attributes are skipped, so Attribute lists only those with a nonzero
                // value.
                if (ai.Value != (XNumber)0)
                {
                    m_attrValues.Add(config.ID, ai);
                }
            }
        }
    }

    public EquipAttrInfo[] Attribute
    {
        get
        {
            return m_attrValues.Values;
        }
    }

    // 添加一个属性
    public bool AddAttribute(long id, long lv, long value)
    {
		if (m_configs == null)
		{
			return false;
		}

        EquipAdditionAttributeConfig c = m_configs.Get(id);
        if (c != null)
        {
            // An existing ID keeps its value; call DelAttribute first to change it.
            return false;	//保留原值，不修改
        }

        c = new EquipAdditionAttributeConfig();
        c.ID = id;
        c.Set<long>("l", lv);
        c.Set<long>("v", value);
        EquipAttrInfo ai = EquipAdditionAttributeManager.Instance.GetEquipAttr(c.ID, lv, value);
        // The config and the value are stored together or not at all, so a zero value leaves both
        // collections unchanged.
        if (ai.Value != (XNumber)0)
        {
            m_attrValues.Add(id, ai);
            m_configs.Add(c);
        }
        else
        {
            Debug.LogError(string.Format("EquipAdditionAttributeAgent:1111111111 id:{0} l:{1} v:{2}", id, lv, value));
            return false;
        }
        if (OnAttributeChange != null)
        {
            OnAttributeChange();
        }
        return true;
    }

    // 移除一个属性
	public bool DelAttribute(long id)
	{
		if (m_configs == null)
		{
			return false;
		}

        // Returns true and fires the event even if id was not present.
        m_configs.Del(id);
        m_attrValues.Remove(id);

		if (OnAttributeChange != null)
		{
			OnAttributeChange();
		}

		return true;
	}
}
