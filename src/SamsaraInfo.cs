using UnityEngine.EventSystems;

public class SamsaraInfo
{
    /// <summary>
    /// 当前层数
    /// </summary>
    public long Level = 1;

    /// <summary>
    /// 取得的道韵
    /// </summary>
    public XNumber Dao = 0;
    public float AllPowerInc;
    public int LevelImmortalReward;
    public int MeridianImmortalReward;
    public float NoHurtImmortalInc;//未受伤时重修仙元奖励加成
    public XNumber BasePower = 1;

    /// <summary>
    /// 当前体修等级
    /// </summary>
    public long BodyLevel = 1;

    /// <summary>
    /// 体修经验
    /// </summary>
    public float BodyExp;
    /// <summary>
    /// 存活的时间
    /// </summary>
    public long Alive = 1;
    /// <summary>
    /// 渡天劫的无损轮回
    /// </summary>
    public bool IsHurt { get { return NoHurtImmortalInc == 0; } }
    /// <summary>
    /// 重修所得仙元
    /// </summary>
    public int TotalImmortalReward { get { return (int)((this.LevelImmortalReward + this.MeridianImmortalReward) * (1.0f + this.NoHurtImmortalInc)); } }
    /// <summary>
    /// 体修 天劫防御减免
    /// </summary>
    public XNumber BodyThunderDef = 0f;
}
