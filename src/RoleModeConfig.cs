/*
 * Reads "role_mode" into RoleModeConfig entries of icon, mode and sex. GetMode wraps an entry in a
 * RoleModeView and keeps the view in m_modes, so each found id's view is built once and then
 * reused.
 */
using System.Collections.Generic;
using SLua;
using UnityEngine;

public class RoleModeConfigs : Configs<RoleModeConfigs, RoleModeConfig>
{
    List<RoleModeView> m_modes = new List<RoleModeView>();
    public override string GetConfigName()
    {
        return "role_mode";
    }

    public RoleModeView GetMode(int id)
    {
        for (int i = 0; i < m_modes.Count; i++)
        {
            if (m_modes[i].id == id)
            {
                return m_modes[i];
            }
        }
        // Only found ids are cached. An unknown id returns null and is looked up again on every
        // call.
        RoleModeConfig co = this.Get(id);
        if (co == null)
        {
            return null;
        }
        RoleModeView model = new RoleModeView(co);
        m_modes.Add(model);
        
        return model;
    }
}


public class RoleModeConfig : Config
{
    public RoleModeConfig()
    {
        this.Define<string>("icon");
        this.Define<string>("mode");
        this.Define<int>("sex");
    }
}
