using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class XueYuTests
{
    static void m_newGame()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "xueyu-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        LanguageConfigs.LanguageType = "zh_CN";
        DateTimeManager.Start();
        Singleton<GameCommands>.Instance.Init(null);
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Player.Current.LoadWarehouse();
        Archive.LoadData(PlayerBodyCore.Instance);
        Archive.LoadData(WorkshopManager.Instance);
        WorldClock.Instance.Begin(1000 * WorldClock.OneYear);
    }

    static T m_entity<T>(long id, out EntityConfig cfg) where T : Entity
    {
        bool mine = typeof(Mine).IsAssignableFrom(typeof(T));
        EntityConfig template = mine ? (EntityConfig)Configs<MineConfigs, MineConfig>.Instance.Get(id) : Configs<BuildingConfigs, BuildingConfig>.Instance.Get(id);
        cfg = EntityFactory.createEntityConfig(mine ? EntityType.Mine : EntityType.Building);
        template.CloneTo(cfg);
        return (T)EntityFactory.createEntity(1, mine ? EntityType.Mine : EntityType.Building, cfg);
    }

    static T m_entity<T>(long id) where T : Entity
    {
        EntityConfig cfg;
        return m_entity<T>(id, out cfg);
    }

    const string GM = "click PlayerInfo/Head\nclick Root/TablePanel/Soul/Setting\n" +
        "type TablePanel/Archive/InputField @l#50@\nclick TablePanel/Archive/OK\nclick Close\nclick Root/TableButton/Close\nquit\n";

    // Enter, the guide's task dialog, accepted; the smithy tapped (its card), its head tapped for
    // the guide, and "Go": the player walks there and the smithy's think agent speaks.
    const string Enter = "click FunctionalList/XueYu\nwait 1\nshow\nclick Content/Dialog\nwait 1\nclick Actions/List/Item(Clone)\nwait 2\n" +
        "tap 360 640\nwait 1\nshow\ntap 360 640\nwait 1\nclick Go\nwait 5\nshow\nclick Actions/List/Item(Clone)\nwait 1\n" +
        "tap 462 640\nwait 1\nclick Go\nwait 3\nshow\n";

    /// <summary>
    /// A new player (level 50 by the GM code) enters XueYu: the guide's task M001 is accepted,
    /// the smithy is tapped and visited; its repair costs 10 of the guide's 100 food and leaves it
    /// normal; its owner the blacksmith takes M001 (200 silver, once) and gives M002, and the
    /// task bar shows it.
    /// </summary>
    [Fact]
    public void TheNewcomerRepairsTheSmithyForItsTask()
    {
        string dir = HostRun.NewDataDir();
        HostRun.Run(dir, GM);
        string screen = HostRun.Run(dir, Enter +
            "click Actions/List/Item(Clone)\nwait 1\nshow\nclick UIButton\nwait 1\nshow\n" +
            "click Actions/List/Item(Clone)#2\nwait 1\nshow\nclick Actions/List/Item(Clone)\nwait 1\n" +
            "click Actions/List/Item(Clone)#2\nwait 1\nshow\nclick Actions/List/Item(Clone)\nwait 1\nclick Title/Close\nwait 2\nshow\n" +
            "click Task/List/Item(Clone)\nwait 1\nshow\nquit\n");

        Assert.Contains("Content/Dialog/Text: 这雪域荒无人烟，只有一座荒废的铁匠铺。", screen);
        Assert.Contains("== UIEntityInfo\n  Head/Name: 铁匠铺", screen);
        Assert.Contains("Content/Dialog/Text: 铁匠铺还没修好。", screen);
        Assert.Contains("Actions/List/Item(Clone)/Text: 维修", screen);
        Assert.Matches(@"Icons/Item\(Clone\)/Name: 辟谷丹\n  Icons/Item\(Clone\)/Count/Num: \d+/10", screen);
        Assert.Contains("Info/Durable/Value: 100/100\n  Info/Power/Value: 10\n  Info/State/Value: 正常", screen);
        Assert.Contains("Content/Dialog/Text: 铁匠：多谢！枯井下面藏着些食物，钥匙给你。", screen);
        Assert.Contains("Content/Dialog/Text: 去看看那口枯井。", screen);
        Assert.Contains("Task/List/Item(Clone)/Text: <color=#ffffffff>主·修好枯井 0/1</color>", screen);
        Assert.Contains("Info/Sliver/Num: 200\n", screen);
        Assert.DoesNotContain("Info/Sliver/Num: 400", screen);
    }

    /// <summary>
    /// Fog: a tile of a hidden group is fogged until the player's sight reaches it; clearing it
    /// counts down the fog left and widens the camera's bounds.
    /// </summary>
    [Fact]
    public void SightClearsTheFog()
    {
        m_newGame();
        Archive.LoadData(XueYuCore.Instance);
        SceneConfig cfg = XueYuCore.Instance.GetConfig("XueYuScene");
        GroundData g = new GroundData(12, 12, 20, cfg);
        Assert.True(g.Init());
        Assert.True(g.isVisible(2, 2));
        Assert.False(g.isVisible(8, 8));
        long left = g.FogLeft;
        int right = g.ViewRect.xMax;

        g.DisperseFogAround(new GroundPoint(8, 8), 1);

        Assert.True(g.isVisible(8, 8) && g.isVisible(9, 9) && g.isVisible(7, 7));
        Assert.False(g.isVisible(10, 10));
        Assert.True(g.FogLeft < left);
        Assert.True(g.ViewRect.xMax > right);
    }

    /// <summary>
    /// A ruin's repair costs a tenth of its upgrade goods, less as it is less damaged, at least
    /// one; it refills durability and makes it normal. The upgrade pays the whole list and takes
    /// the next level's row, whose goods the next upgrade asks.
    /// </summary>
    [Fact]
    public void RepairAndUpgradeCosts()
    {
        m_newGame();
        PlayerWarehouse wh = Player.Current.Warehouse;
        long food = GoodsManager.Instance.FoodID;
        EntityConfig cfg;
        BuildingBlacksmith smithy = m_entity<BuildingBlacksmith>(1002, out cfg);
        Assert.Equal(0, smithy.Durable);
        Assert.Equal(10, (long)smithy.GetPrepairItems()[0].count);
        cfg.Set<int>("durable", 50);
        Assert.Equal(5, (long)smithy.GetPrepairItems()[0].count);
        cfg.Set<int>("durable", 99);
        Assert.Equal(1, (long)smithy.GetPrepairItems()[0].count);
        cfg.Set<int>("durable", 0);

        Assert.False(smithy.Prepair());
        wh.Add(food, 150);
        Assert.True(smithy.Prepair());
        Assert.Equal(140, (long)wh.Count(food));
        Assert.Equal(ConstructionState.Normal, smithy.State);
        Assert.Equal(100, smithy.Durable);

        Assert.Equal(100, (long)smithy.GetUpdateItems()[0].count);
        Assert.True(smithy.LevelUp());
        Assert.Equal(40, (long)wh.Count(food));
        Assert.Equal(2, smithy.Level);
        Assert.Equal(150, smithy.MaxDurable);
        GoodsGroup[] up = smithy.GetUpdateItems();
        Assert.Equal(new[] { "200001;20", "900004;200" }, Array.ConvertAll(up, (g) => g.id + ";" + (long)g.count));
        Assert.False(smithy.LevelUp());
    }

    /// <summary>
    /// The dry well's first repair fills its store (10 spring water); it then makes 1 every 2
    /// hours up to the store; collecting hands the store to the player's warehouse.
    /// </summary>
    [Fact]
    public void AMineProducesAndIsCollected()
    {
        m_newGame();
        PlayerWarehouse wh = Player.Current.Warehouse;
        wh.Add(200001, 1);
        wh.Add(GoodsManager.Instance.SilverID, 5);
        MineWater well = m_entity<MineWater>(2001);
        BuildingHome home = m_entity<BuildingHome>(1001);
        Assert.True(well.Prepair());
        Assert.Equal(10, well.ProductionCount);

        RewardItem got = well.GetProcdutionToBuilding(home);
        Assert.Equal(10, (long)got.count);
        Assert.Equal(10, (long)wh.Count(300002));
        Assert.Equal(0, well.ProductionCount);

        WorldClock.Instance.Pass(5 * WorldClock.OneHour);
        typeof(Mine).GetMethod("OnClock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(well, new object[] { WorldClock.Instance.Now });
        Assert.Equal(2, well.ProductionCount);
    }

    /// <summary>
    /// A repaired workshop works its level-1 productions; a worker on 辟谷丹 (5 spring water
    /// each) makes one a minute while the water lasts.
    /// </summary>
    [Fact]
    public void TheWorkshopProducesOverTime()
    {
        m_newGame();
        PlayerWarehouse wh = Player.Current.Warehouse;
        wh.Add(200001, 1);
        wh.Add(GoodsManager.Instance.SilverID, 10);
        wh.Add(300002, 12);
        wh.Add(800001, 1);
        Assert.Equal(1, WorkshopManager.Instance.PeopleIdleCount);
        BuildingWorkshop ws = m_entity<BuildingWorkshop>(1005);
        Assert.True(ws.Prepair());
        Assert.True(ws.BUnlock);
        WorkshopProductionAgent food = Array.Find(WorkshopManager.Instance.GetProductions(1005), (a) => a.Formula.Target.id == GoodsManager.Instance.FoodID);
        Assert.True(food.isWorking);
        Assert.True(food.AddPeople(1));
        Assert.Equal(0, WorkshopManager.Instance.PeopleIdleCount);
        long before = (long)wh.Count(GoodsManager.Instance.FoodID);

        for (int i = 0; i < 3; i++)
        {
            UnityEngine.Host.Engine.Frame(61);
            WorkshopManager.Instance.Update();
        }

        Assert.Equal(before + 2, (long)wh.Count(GoodsManager.Instance.FoodID));
        Assert.Equal(2, (long)wh.Count(300002));
    }

    /// <summary>
    /// One attack that hits and does not crit: (attack - defence) times (1 + damage bonus - damage
    /// cut + race bonus), floored, comes off the target's life.
    /// </summary>
    [Fact]
    public void OneAttacksDamage()
    {
        m_newGame();
        Monster wolf = Monster.CreateMonster(0, 1, 1);
        BattleCore battle = BattleCore.BattleWithPlayer(BattleCore.Type.Normal, new IBattleRole[] { wolf });
        BattleRole me = battle.RoleManager.SideRoles(BattleSide.A)[0];
        BattleRole it = battle.RoleManager.SideRoles(BattleSide.B)[0];
        bool body = BattleActionAttack.GetRaceDamageType(me.RoleInfo.RaceType) == DamageType.Body;
        BattleAttributeSet sa = me.FightAttr, ta = it.FightAttr;
        sa.Set("hit", 10);
        ta.Set("doge", 1);
        sa.Set("crit", 0);
        sa.Set(body ? "at_body" : "at_soul", 1000);
        ta.Set(body ? "df_body" : "df_soul", 300);
        sa.Set("damage_plus_add", 0.5);
        ta.Set("damage_sub_add", 0.25);
        sa.Set("race_damage_add" + (int)it.RoleInfo.RaceType, 0.1);
        XNumber hpBefore = body ? it.BodyMaxHP - it.BodyDamage : it.SoulMaxHP - it.SoulDamage;

        BattleAction a = BattleActionFactory.Create(battle, me, BattleActionType.Attack, it.BID);
        a.Init();
        a.Do();

        BattleActionAttackResult r = (BattleActionAttackResult)a.Result;
        Assert.True(r.bhit);
        Assert.False(r.bcrit);
        Assert.Equal(945L, (long)r.damage);
        Assert.Equal((long)hpBefore - 945, (long)(body ? it.BodyMaxHP - it.BodyDamage : it.SoulMaxHP - it.SoulDamage));
    }

    /// <summary>
    /// A strong player (always hits, never crits, 10 times the wolf's life as attack) against a
    /// level-1 snow wolf that never hits: the rounds run by themselves until the wolf falls, the
    /// fight ends with Result 1 and the player unhurt; the wolf's rewards (its silver among them)
    /// reach the warehouse once.
    /// </summary>
    [Fact]
    public void AWonBattleGivesItsRewardsOnce()
    {
        m_newGame();
        Monster wolf = Monster.CreateMonster(0, 1, 1);
        BattleCore battle = BattleCore.BattleWithPlayer(BattleCore.Type.Normal, new IBattleRole[] { wolf });
        int ended = 0, rounds = 0;
        battle.OnFightStart += () => { };
        battle.OnRoundStart += () => rounds++;
        battle.OnRoundEnd += () => { };
        battle.OnWaitingAction += () => { };
        battle.OnRoleAction += (a) => { };
        battle.OnFightEnd += (r) => ended++;
        BattleRole it = battle.RoleManager.SideRoles(BattleSide.B)[0];
        it.FightAttr.Set("hit", 0);
        it.FightAttr.Set("doge", 1);
        XNumber life = it.HP;
        foreach (BattleRole me in battle.RoleManager.SideRoles(BattleSide.A))
        {
            if (me == null) continue;
            me.ActionByGame = true;
            me.FightAttr.Set("hit", 10);
            me.FightAttr.Set("crit", 0);
            me.FightAttr.Set("doge", 1);
            me.FightAttr.Set("at_body", life);
            me.FightAttr.Set("at_soul", life);
        }
        BattleRole player = battle.RoleManager.SideRoles(BattleSide.A)[0];
        XNumber playerHP = player.HP;
        PlayerWarehouse wh = Player.Current.Warehouse;
        long silver = GoodsManager.Instance.SilverID;
        XNumber before = wh.Count(silver);

        Assert.True(battle.Start());
        while (!battle.bEnd && rounds < 100)
        {
            battle.Round();
        }

        Assert.Equal(1, battle.Result);
        Assert.Equal(1, ended);
        Assert.True(rounds >= 1);
        Assert.True(it.IsDead);
        Assert.Equal((long)playerHP, (long)player.HP);
        RewardItem[] got = battle.Rewards();
        RewardItem s = Array.Find(got, (r) => r.item.ID == silver);
        Assert.True(s.count > 0);
        Assert.Equal((long)(before + s.count), (long)wh.Count(silver));
    }
}
