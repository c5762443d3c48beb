/*
 * Adds nothing to EntityConfig; RoleConfig derives from it.
 */
using SLua;
using UnityEngine;

public class FightEntityConfig : EntityConfig
{
    public FightEntityConfig()
    {
    }

    
}
