/*
 * Stores battle formations per id. Each PlayerBattlePositionConfig keeps a nested collection in
 * its rlst column, with one row per slot holding a role id and role type. SaveGet creates the
 * formation on first access. The nested collection is created lazily, with slot 0 seeded as the
 * player, so reads and writes go through m_RoleConfig and see the same stored instance.
 */
using System.Collections.Generic;
using UnityEngine;
using SLua;

/// <summary>
/// Each row's ID is the slot number; t holds a BattlePositionRoleType number and rid the role id.
/// </summary>
internal class m_PlayerBattlePositionRoleConfigs : Configs<m_PlayerBattlePositionRoleConfigs,m_PlayerBattlePositionRoleConfig>
{
    /// <summary>
    /// Builds one info per row, with pos taken from the row ID, and drops rows whose t maps to Non,
    /// including numbers with no enum member.
    /// </summary>
    public PlayerBattlePositionRoleInfo[] GetPostionList()
    {
        List<PlayerBattlePositionRoleInfo> list = new List<PlayerBattlePositionRoleInfo>();
        for (int i = 0; i < m_configs.Count; i++)
        {
            m_PlayerBattlePositionRoleConfig cfg = m_configs[i] as m_PlayerBattlePositionRoleConfig;
            PlayerBattlePositionRoleInfo info = new PlayerBattlePositionRoleInfo();
            info.pos = (int)cfg.ID;
            info.id = cfg.Get<long>("rid");
            int type = cfg.Get<int>("t");
            BattlePositionRoleType tType = Utils.NumToEnum<BattlePositionRoleType,int>(type,BattlePositionRoleType.Non);
            info.type = tType;
            if (tType != BattlePositionRoleType.Non)
            {
                list.Add(info);
            }
        }        
        return list.ToArray();
    }

    /// <summary>
    /// Setting type Non deletes the slot; any other type creates the slot row if absent and
    /// overwrites rid and t.
    /// </summary>
    public void SetPositionInfo(int pos, long rid, BattlePositionRoleType type)
    {
        if (type == BattlePositionRoleType.Non)
        {
            Del(pos);
        }
        else
        {
            m_PlayerBattlePositionRoleConfig cfg = Get(pos);
            if (cfg == null)
            {
                cfg = new m_PlayerBattlePositionRoleConfig();
                cfg.ID = pos;
                Add(cfg);
            }
            cfg.Set("rid",rid);
            cfg.Set("t",(int)type);
        }
    }
}

internal class m_PlayerBattlePositionRoleConfig : Config
{
    public m_PlayerBattlePositionRoleConfig()
    {
        //0 空 1 人类 2 宠物
        Define<int>("t", GetOnly);
        //角色id
        Define<long>("rid", GetOnly);
    }
}

public class PlayerBattlePositionConfigs : Configs<PlayerBattlePositionConfigs, PlayerBattlePositionConfig>
{
    public PlayerBattlePositionRoleInfo[] GetPostionList(long id)
    {
        PlayerBattlePositionConfig cfg = SaveGet(id);
        return cfg.RoleList;
    }

    /// <summary>
    /// Never returns null: a missing id gets a fresh config added under that id.
    /// </summary>
    public PlayerBattlePositionConfig SaveGet(long id )
    {
        PlayerBattlePositionConfig cfg = Get(id);
        if (cfg == null)
        {
            cfg = new PlayerBattlePositionConfig();
            cfg.ID = id;
            Add(cfg);
        }
        return cfg;
    }
}

public class PlayerBattlePositionConfig : Config
{
    public PlayerBattlePositionConfig()
    {
        ConfigValue positions= null;
        // The formatter reads positions when it runs, after Define has returned and the variable
        // is assigned. The parser loads the nested table into a new collection, and the formatter
        // serializes it with this definition's ToStringFlag.
        positions =Define<m_PlayerBattlePositionRoleConfigs>("rlst", (v)=>
        {
            LuaTable lua = v as LuaTable;
            m_PlayerBattlePositionRoleConfigs cfgs = new m_PlayerBattlePositionRoleConfigs();
            cfgs.LoadLua(lua);
            return cfgs;
        }, (v)=>{
            m_PlayerBattlePositionRoleConfigs pCfgs = v as m_PlayerBattlePositionRoleConfigs;
            if (pCfgs == null)
                return null;
            return pCfgs.ToString(positions.ToStringFlag, null);
        }, GetOnly);
    }

    /// <summary>
    /// When rlst is empty, it creates a collection with slot 0 set to the player with rid 0 and
    /// stores it, so later calls reuse it.
    /// </summary>
    private m_PlayerBattlePositionRoleConfigs m_RoleConfig
    {
        get
        {
            m_PlayerBattlePositionRoleConfigs cfgs = Get<m_PlayerBattlePositionRoleConfigs>("rlst");
            if (cfgs == null)
            {
                cfgs = new m_PlayerBattlePositionRoleConfigs();
                cfgs.SetPositionInfo(0, 0, BattlePositionRoleType.Player);
                Set("rlst", cfgs);
            }
            return cfgs;
        }
    }

    public PlayerBattlePositionRoleInfo[] RoleList
    {
        get
        {
            m_PlayerBattlePositionRoleConfigs cfgs =m_RoleConfig;
            if (cfgs != null)
            {
                return cfgs.GetPostionList();
            }
            return null;
        }
    }

    public void SetPositionInfo(int pos, long rid,BattlePositionRoleType type)
    {
        m_PlayerBattlePositionRoleConfigs cfgs = m_RoleConfig;
        if (cfgs != null)
        {
            cfgs.SetPositionInfo(pos, rid, type);
        }
        
    }
}
