using System.Collections.Generic;

/// <summary>
/// 雪狱: the worlds of Config/SceneConfigs. Each world's visits, level and workshop time are kept
/// in its config row, which is what is saved; a world is built and initialised the first time it
/// is asked for.
/// </summary>
public class XueYuCore : Singleton<XueYuCore>, IArchive
{
    SceneConfig[] m_configs = new SceneConfig[0];
    Dictionary<string, XueYuWorld> m_worlds = new Dictionary<string, XueYuWorld>();
    int m_saveVersion = -1;

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "XueYu";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        // The rows themselves, not clones: a clone goes through text, which drops eventsGroup.
        m_configs = Configs<SceneConfigs, SceneConfig>.Instance.GetAll() ?? new SceneConfig[0];
        CoreArchive.Load(m_configs, data);
        m_worlds.Clear();
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    /// <summary>
    /// Player level at which 雪狱 opens: the level limit of its first world.
    /// </summary>
    public long OpenLevel
    {
        get
        {
            SceneConfig cfg = GetConfig("XueYuScene");
            return cfg == null ? 0 : cfg.Get<long>("levelLimit");
        }
    }

    public SceneConfig GetConfig(string id)
    {
        for (int i = 0; i < m_configs.Length; i++)
        {
            if (m_configs[i].SID == id)
                return m_configs[i];
        }
        return null;
    }

    public XueYuWorld GetWorld(string id)
    {
        XueYuWorld world;
        if (!m_worlds.TryGetValue(id, out world))
        {
            SceneConfig cfg = GetConfig(id);
            if (cfg == null)
                return null;
            world = new XueYuWorld(cfg);
            m_worlds[id] = world;
            world.Init();
        }
        return world;
    }

    /// <summary>
    /// The entity made from the config id, in whichever built world holds it.
    /// </summary>
    public void GetEntity(long configID, out Entity entity, out XueYuWorld world)
    {
        foreach (XueYuWorld w in m_worlds.Values)
        {
            Entity e = w.Inited ? w.GetEntity(configID, true) : null;
            if (e != null)
            {
                entity = e;
                world = w;
                return;
            }
        }
        entity = null;
        world = null;
    }
}
