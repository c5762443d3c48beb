/// <summary>
/// Checks the player's level against a target level read from the first parameter. The description
/// adds the level's title from LevelNameConfigs when one exists. OnVerify reads
/// Player.Current.Level, while the listener takes the new level straight from the Level_Up message.
/// </summary>
public class Condition_PlayerLevel : ConditionBase
{
    public Condition_PlayerLevel()
    {
        ID = 1;
    }

    protected override void ParseParam(object[] param)
    {
        if (null == param)
        {
            return;
        }
        long level = 0;
        // A non-numeric target returns before MaxProcess or Desc are set.
        if (!long.TryParse(param[0].ToString(),out level))
        {
            return;
        }
        this.MaxProcess = level;
        LevelNameConfig levelItem = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(level);
        string levelName = string.Empty;
        if (levelItem != null)
        {
            levelName = levelItem.Get<string>("title");
        }
        this.Desc = string.Format("境界达到{0} {1}级", levelName, level);
    }

    protected override bool OnVerify()
    {
        this.CurProcess = Player.Current.Level;
        return CurProcess >= MaxProcess;
    }

    private void m_listener(GameMessage msg)
    {
        if (null == msg || null == msg.Param)
        {
            return;
        }

        int level = 0;
        if (!int.TryParse(msg.Param[0].ToString(), out level))
        {
            return;
        }

        // The message level is compared with MaxProcess directly; CurProcess is not updated here.
        if (level >= MaxProcess)
        {
            this.ListenOK();
            return;
        }
    }

    protected override void OnListen()
    {
        MessageCenter.Instance.AddListener("Level_Up", m_listener);
    }

    protected override void OnCancelListen()
    {
        MessageCenter.Instance.RemoveListener("Level_Up", m_listener);
    }
}
