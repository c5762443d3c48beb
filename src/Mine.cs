/*
 * A mine produces goods over world time into its own store, capped by WarehouseCapacity, and the
 * player or a building collects them. Its production figures come from a per-level config merged
 * into the mine's config on each level change. The last production time is saved, so time that
 * passed before a reload still produces.
 */
using UnityEngine;
using System;

public abstract class Mine : ConstructionEntity
{
	private bool m_firstPrepare;
	protected long m_productTime;
	/// <summary>
	/// The base constructor has already run this class's setLevel, so the level config is merged
	/// before these reads.
	/// </summary>
	public Mine(int sceneid, MineConfig cfg) : base(sceneid, cfg)
	{
		var pid = cfg.Get<long>("production");
		Production = GoodsManager.Instance.Get(pid);

		mineType = cfg.Get<MineType>("type");

		m_updateInfo();
		ProductionCount = Config.Get<double>("p_count");

		m_productTime = Config.Get<long>("product_tiem");
		// A stored time of 0 marks a mine never repaired; a future time is pulled back to now.
		m_firstPrepare = (m_productTime == 0);
		if (m_productTime == 0 || m_productTime > (long)WorldClock.Instance.Now) {
			m_productTime = WorldClock.Instance.Now.Value;
		}
	}

	private void m_updateInfo(){
		int rate = Config.Get<int>("production_rate");
		ProductionRate = rate;

		ProductionCount = Config.Get<double>("p_count");
		ProductionOnceCount = Config.Get<double>("product_once_count");
	}

	public override EntityType Type
	{
		get{
			return EntityType.Mine;
		}
	}

	public MineType mineType { get; protected set; }

	protected MineConfig Config{
		get{
			return m_config as MineConfig;
		}
	}

	public GoodsItem Production{get; protected set;}

	public int ProductionRate{get; protected set;}

	public double ProductionCount{get; protected set;}

	public double ProductionOnceCount{get; protected set;}

	protected override bool setLevel(long lv){
		if (lv > MaxLevel) {
			lv = MaxLevel;
		}
        Level = lv;

		// Level settings are copied over the mine's config through FromString; a missing level
		// config logs and returns false, so LevelUp fails.
		var cfg = Configs<MineLevelConfigs,MineLevelConfig>.Instance.Get(ConfigId,lv);
		if (cfg == null) {
			Debug.LogError("can not find level config " + ID + "  level:" + lv);
			return false;
		}

		Config.FromString(cfg.ToString());
		m_updateInfo();
		return base.setLevel(lv);
	}

	/// <summary>
	/// A full store ignores new output; the add that reaches capacity clamps the count and sends
	/// the full message.
	/// </summary>
	private void m_addProduction(double c){
		if (ProductionCount >= WarehouseCapacity) {
			return ;
		}
		ProductionCount += c;
		Config.Set<double>("p_count",ProductionCount);
		if (ProductionCount >= WarehouseCapacity) {
			ProductionCount = WarehouseCapacity;
			MessageCenter.Instance.SendMessage(this, "XueYu_MineFull");
		}
	}

	protected override void OnClock (WorldTime time)
	{
		if (State == ConstructionState.Destroy || State == ConstructionState.Invasion) { return; }
		base.OnClock (time);
			
		// Counts whole cycles of ProductionRate hours; e.g. rate 2 after 5 hours gives 2 cycles,
		// and the time moves 4 hours so the extra hour carries over.
		long cnt = ((long)WorldClock.Instance.Now - this.m_productTime) / ProductionRate / WorldClock.OneHour;
		if (cnt > 0) {
			var pc = cnt * ProductionOnceCount;
			m_addProduction(pc);

			m_productTime += cnt * ProductionRate * WorldClock.OneHour;
			Config.Set<long>("product_tiem", m_productTime);
		}
	}
		
	public RewardItem GetProcdutionToBuilding(Building b){
		Warehouse w = Player.Current.Warehouse;
		if (b != null) {
			w = b.Warehouse;
		}
		// Only when Add returns more than 0 is the count zeroed and the production clock
		// restarted.
		if (w != null && w.Add(Production, (XNumber)ProductionCount ) > 0) {
			double cnt = ProductionCount;
			ProductionCount = 0;
			Config.Set<double>("p_count",ProductionCount);
			Config.Set<long>("product_tiem", (long)WorldClock.Instance.Now);
			MessageCenter.Instance.SendMessage(this, "XueYu_GetMineProduction", cnt, b);
			return new RewardItem(){ item = Production, count = (XNumber)cnt };
		}
		return null;
	}

	protected override bool OnPrepair ()
	{
		if (base.OnPrepair ()) {
			// The first successful repair fills the store to capacity, once.
			if (m_firstPrepare) {
				m_addProduction(WarehouseCapacity);
				m_productTime = WorldClock.Instance.Now.Value;
				Config.Set<long>("product_tiem", m_productTime);
				m_firstPrepare = false;
			}
			return true;
		}
		return false;
	}
}
