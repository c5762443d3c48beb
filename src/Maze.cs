/*
 * A maze works through numbered stages kept in its config: index holds the current stage, starting
 * at 1, and items holds each stage's settings. The current stage's config, monsters and their
 * summed power are cached and rebuilt after each win. Fighting a stage or searching a cleared one
 * costs food from the player's warehouse. A win advances index, and a search pays out the previous
 * stage's reward after a cooldown.
 */
using UnityEngine;using System.Collections.Generic;using System;using System.Linq;using System.Text;

public class Maze : Entity
{
	MazeIndexConfig m_indexConfig;
	GiftConfig m_reward;
	public Maze(int sceneid, MazeConfig cfg) : base(sceneid,cfg){
		m_getIndexConfig();
	}

	/// <summary>
	/// With no stage list the count is int.MaxValue, so StartBattle's stage check never stops a
	/// battle.
	/// </summary>
	public int MaxProcess{
		get{
			if (Config == null) {return int.MaxValue;}
			var arr = Config.Get<MazeIndexConfigs>("items");
			if (arr == null) { return int.MaxValue; }
			int c = arr.Count;
			if (c == 0) { return int.MaxValue;}
			return c;
		}
	}

	public int CurProcess{
		get{
			int p = (Config == null)?(1):(Config.Get<int>("index",1));
			if (p < 1) {p = 1;}
			return p;
		}
	}
		
	/// <summary>
	/// Fills up to five slots from monster0 to monster4, leaving a slot empty when its id is 0 or
	/// less. m_indexConfig is set before the loop, so the Level read inside returns the cache
	/// instead of recursing.
	/// </summary>
	private MazeIndexConfig m_getIndexConfig(){
		if (m_indexConfig != null) {
			return m_indexConfig;
		}
		if (Config == null) {return null;}
		var arr = Config.Get<MazeIndexConfigs>("items");
		if (arr == null) { return null;}
	
		m_indexConfig = arr.Get(CurProcess);
		if (m_indexConfig != null) {
			
			XNumber power = 0;
			for (int i = 0; i < 5; ++i) {
				long id = m_indexConfig.Get<long>("monster"+i);
				if (id <= 0) {
					m_battleRoles [i] = null;
				} else {
					var monster = Monster.CreateMonster(0, id, this.Level);
					m_battleRoles [i] = monster;
					power += monster.Power;
				}
			}
			Power = power;
		} else {
			for (int i = 0; i < 5; ++i) {
				m_battleRoles [i] = null;
			}
		}
		return m_indexConfig;
	}

	/// <summary>
	/// Hides Entity.Level and returns the current stage's level.
	/// </summary>
	public int Level{
		get{
			var indexCfg = m_getIndexConfig();
			if (indexCfg == null) {
				return 0;
			}
			return indexCfg.Get<int>("level");
		}
	}

	public int Cost{
		get{
			var indexCfg = m_getIndexConfig();
			if (indexCfg == null) {
				return 0;
			}
			return indexCfg.Get<int>("cost");
		}
	}
		
	protected MazeConfig Config{
		get{
			return m_config as MazeConfig;
		}
	}

	public XNumber Power{ 
		get;
		private set;
	}

	private Monster[] m_battleRoles = new Monster[5];
	public IBattleRole[] BattleRoles{
		get{return m_battleRoles;}
	}

	public override EntityType Type{
		get{
			return EntityType.Maze;
		}
	}

	public GiftConfig Reward{
		get{
			if (m_reward != null) { return m_reward;}
			var indexCfg = m_getIndexConfig();
			if (indexCfg == null) {
				return null;
			}
			long rewardID = indexCfg.Get<long>("reward");
			m_reward = Configs<MazeRewardConfig,GiftConfig>.Instance.Get(rewardID);
			return m_reward;
		}
	}

	private RewardItem[] getRewards(){
		if (Reward == null) { return null;}
		return Reward.Open(1);
	}

	public void StartBattle(Action<bool> callback){

		// Battles stop once the current stage passes the stage count, so the last stage is still
		// fought.
		if (CurProcess > MaxProcess) {
			return ;
		}

		// Food is taken before the battle opens and is not returned on a loss.
		if(!Player.Current.Warehouse.Del(GoodsManager.Instance.FoodID, Cost)) {
			return ;
		}

		var battleArr = BattleRoles;
		if (battleArr != null && battleArr.Length > 0) {
			var f = BattleCore.BattleWithPlayer(BattleCore.Type.Normal, battleArr);
			f.OnRewardAction = getRewards;
			var win = WindowsRoot.Open<UIBattle>(f);
			win.OnCloseAction += () => {
				if (f.Result == 1) {
					// A win advances the index by one and clears both caches, so the next stage's
					// monsters and reward load at once.
					if (Config != null && CurProcess <= MaxProcess) {
						Config.Set<long>("win_ts", DateTimeManager.Now);
						Config.Set<long>("index", this.CurProcess + 1);
						m_indexConfig = null;
						m_reward = null;
						m_getIndexConfig();
					}
					if (callback != null) {callback(true);}
				}else {
					if (callback != null) {callback(false);}
				}
			};
		}
	}

	public long NextSerchTime{
		get{
			// Before the first stage is cleared, no search time is ever reached.
			if (CurProcess <= 1) {
				return long.MaxValue;
			}
			var sch_end = Config.Get<long>("sch_ts");
			return (sch_end + 14400000);
		}
	}

	public void Serch(Action cb){
		if (CurProcess <= 1) {
			return;
		}
		if (NextSerchTime > DateTimeManager.Now) {
			return;
		}
		var arr = Config.Get<MazeIndexConfigs>("items");
		if (arr == null) { return ;}
		// The reward comes from the last cleared stage, one below the current index, while the
		// food cost uses the current stage's Cost.
		var indexCfg = arr.Get(CurProcess-1);
		if (indexCfg == null) {
			return ;
		}
		long giftID = indexCfg.Get<long>("reward");
		GiftConfig gift = Configs<MazeRewardConfig,GiftConfig>.Instance.Get(giftID);
		if (gift == null) {
			return;
		}
		if(!Player.Current.Warehouse.Del(GoodsManager.Instance.FoodID, Cost)) {
			return ;
		}

		var rewards = gift.Open(1);
		if (rewards == null) { return; }
		// The cooldown restarts only when the gift yields rewards.
		Config.Set<long>("sch_ts",DateTimeManager.Now);
		WindowsRoot.Open<UIReward>(rewards);
		if (cb != null) {cb();}
	}
	/// <summary>
	/// Returns false, so Entity.Visit never registers a maze with the think agent manager.
	/// </summary>
	protected override bool OnPreVisit(){
		WindowsRoot.Open<UIMazeInfo>(this);
		return false;
	}
}
