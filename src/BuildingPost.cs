/// <summary>
/// 驿站: offers a journey to each world of its world_transport row.
/// </summary>
public class BuildingPost : Building
{
    public BuildingPost(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
        // Each transport row names one destination world; a null result leaves the post with no
        // travel commands.
        WorldTransportInfo[] infos = Configs<TranspostConfigs, TranspostConfig>.Instance.GetAllTransport(ConfigId);
        for (int i = 0; infos != null && i < infos.Length; i++)
        {
            // Each destination gets its own clone of the shared goto command, so SetParam sets one
            // world per command; a failed clone skips that world.
            CommandCell cmd = Commands.Clone(Singleton<GameCommands>.Instance._GotoXueYuWorld);
            if (cmd == null)
                continue;
            cmd.SetParam(infos[i].worldID);
            m_travels.Add(cmd);
        }
    }

    System.Collections.Generic.List<CommandCell> m_travels = new System.Collections.Generic.List<CommandCell>();

    public override CommandCell[] GetFunctionalList()
    {
        // Travel is offered only in the Normal or Damage state; in any other state only the base
        // list is returned.
        if (State != ConstructionState.Normal && State != ConstructionState.Damage)
            return base.GetFunctionalList();
        // The list is copied so that adding the base entries never grows m_travels from one call
        // to the next.
        System.Collections.Generic.List<CommandCell> cds = new System.Collections.Generic.List<CommandCell>(m_travels);
        cds.AddRange(base.GetFunctionalList());
        return cds.ToArray();
    }
}
