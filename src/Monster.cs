/// <summary>
/// 
/// 
/// 去掉了Entity层，这样GameObject层就为空，创建游戏对象的代码层次少一层，便于单步调试。
/// Entity和GameObject合并为Entity，保留3个对象
/// Entity
/// Role
/// NPC和Monster
/// 
/// 属性：
/// 菩提（Bodhi)
/// 力量
/// 智慧
/// 体质
/// 速度
/// 
/// 资源：
/// 银子
/// 灵石
/// 熵
/// 经验值（菩提膜拜）
/// 
/// 基础框架:
/// 地图：划分格子
/// 战斗：格子参战（一齐进行出招判定）
/// 出招：单功技能
/// 出招：组合技能
/// 伤害判定
/// 属性规则
/// 
/// 成功欲望：
/// 
/// 生存规则:
/// 洞府：
/// 地图：
/// 生存：
///     生命值
///     送回洞府
/// </summary>
public class Monster : Role
{
	/// <summary>
	/// Level is set before BodyExp and the attribute set are computed, because both read it;
	/// RaceType comes from the base constructor.
	/// </summary>
	public Monster(long sceneid, MonsterConfig cfg, long level)
		: base(sceneid, cfg)
	{
		int q = cfg.Get<int>("quality");

		Level = level;
		// A "quality" number that does not map to GoodsQuality falls back to White.
		m_quality = Utils.NumToEnum<GoodsQuality, int>(q, GoodsQuality.White);
		BodyExp = GetMonsterBodyExpReward(Level,m_quality);
		string droprule = cfg.Get<string>("drop");
		NormalDrop = RewardAgent.Perser(droprule);
		m_attrSet = new BattleAttributeSetMonster();
		m_attrSet.CalcAttrByLevel(m_quality, Level, RaceType);
		// Power is read only after CalcAttrByLevel has filled the attribute set.
		Power = m_attrSet.GetPower();
	}
	BattleAttributeSetMonster m_attrSet;
	/// <summary>
	/// 根据Monster的基础配置生成对象
	/// </summary>
	/// <param name="sceneid"></param>
	/// <param name="ID"></param>
	/// <param name="level"></param>
	/// <returns></returns>
	public static Monster CreateMonster(int sceneid, long ID, long level)
	{
		// Returns null for an unknown ID instead of building a monster.
		MonsterConfig cfg = Configs<MonsterConfigs, MonsterConfig>.Instance.Get(ID);
		if (cfg == null)
		{
			return null;
		}

		return new Monster(sceneid, cfg, level);
	}

    /// <summary>
    /// Indexed by the integer value of GoodsQuality, so value 0 scales by 0.8 and value 6 by 10;
    /// any value outside 0..6 scales by 1. All three reward methods share this table.
    /// </summary>
    static double[] m_bodyExpQFactor = new double[] { 0.8, 1, 1.5, 2, 4, 6, 10 };

    public static XNumber GetMonsterBodyExpReward(long lv, GoodsQuality q = GoodsQuality.White)
    {
        // Integer division makes the multiplier step every 10 levels: lv 5 gives 45+5*1*5=70, and
        // lv 20 gives 45+20*3*5=345, which becomes 276 at quality value 0.
        XNumber exp = (XNumber)  (45 + lv * (lv/10 + 1)*5);
        int iq = (int)q;
        double qf = 1;
        if (iq >= 0 && iq < m_bodyExpQFactor.Length)
        {
            qf = m_bodyExpQFactor[iq];
        }
        exp = exp * (XNumber)qf;
        return exp;
    }

    public static XNumber GetMonsterSliverReward(long lv, GoodsQuality q = GoodsQuality.White)
    {
        // Grows linearly: lv 20 gives 40+200=240 before the quality factor.
        XNumber exp = (XNumber)(40 + lv * 10);
        int iq = (int)q;
        double qf = 1;
        if (iq >= 0 && iq < m_bodyExpQFactor.Length)
        {
            qf = m_bodyExpQFactor[iq];
        }
        exp = exp * (XNumber)qf;
        return exp;
    }


    public static XNumber GetMonsterBodyDaoReward(long lv, GoodsQuality q = GoodsQuality.White)
    {
        // Uses five times the monster level as the formula's level.
        XNumber exp = GameFormula.Level_BaseDao(lv*5);
        int iq = (int)q;
        double qf = 1;
        if (iq >= 0 && iq < m_bodyExpQFactor.Length)
        {
            qf = m_bodyExpQFactor[iq];
        }
        exp = exp * (XNumber)qf;
        return exp;
    }

	public XNumber BodyExp { get; private set; }
	public RewardConfigItem[] NormalDrop { get; private set; }

	/// <summary>
	/// 应为Monster的基础信息是配置好的，所以这里把IConfig代理重载为MonsterConfig用于专用操作
	/// </summary>
	public MonsterConfig Config
	{
		get	// 没有setter
		{
			// Null if m_config is not a MonsterConfig.
			return m_config as MonsterConfig;
		}
	}

	// 战斗力
	public XNumber Power { get; private set; }

	/// <summary>
	/// 包含目标函数重载
	/// </summary>
	/// <returns></returns>
	public override BattleRole GetBattleRole()
	{
		// Each call builds a new BattleMonster, but all of them share the one m_attrSet computed
		// in the constructor.
		return new BattleMonster(this, Level, m_attrSet);
	}
}
