/*
 * Role model view built from a RoleModeConfig. It takes id, icon and sex from the config and
 * either loads the prefab path in its "mode" entry or wraps an already instantiated copy. OnInit
 * locates the Elixir/Up, Elixir/Mid, Elixir/Low and Mouth anchor transforms. AddToScene passes the
 * config along, so each scene copy keeps the same data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RoleModeView : ModeViewBase<RoleModeView>
{
    private RoleModeConfig m_config;
    public RoleModeView(RoleModeConfig cfg)
    {
        m_init(cfg,null);
    }

    private RoleModeView(RoleModeConfig cfg,GameObject ins):base(ins)
    {
        m_init(cfg,ins);
    }

    public Transform ElixirUp{get;private set;}
    public Transform ElixirMid{get;private set;}
    public Transform ElixirLow{get;private set;}
    public Transform Mouth{get;private set;}

    

    private void m_init(RoleModeConfig cfg,GameObject ins)
    {
        if(cfg == null)
            return;
        m_config = cfg;
        id   = (int)cfg.ID;
        icon = cfg.Get<string>("icon");
        if(ins == null)
        {
            mode = cfg.Get<string>("mode");
        }
        else
        {
            // Setting ModePrefab resets the init flag, so initialisation, including OnInit, runs
            // again for the copy.
            ModePrefab = ins;
        }
        sex  = cfg.Get<int>("sex");
    }


    public string icon{get;protected set;}
    public int sex{get;protected set;}
    public int id{get;protected set;}


    protected override bool OnInit()
    {
        if(ModePrefab == null)
            return false;
        Transform root = ModePrefab.transform;
        // Missing anchors stay null, and OnInit still reports success.
        ElixirUp = root.Find("Elixir/Up");
        ElixirMid = root.Find("Elixir/Mid");
        ElixirLow = root.Find("Elixir/Low");
        Mouth = root.Find("Mouth");
        return true;
    }

    public override IModeView AddToScene(Transform parent)
    {
        GameObject go = InstantiatePrefab(parent);
        if(go != null)
        {
            return new RoleModeView(m_config,go);
        }
        return null;
    }

}
