using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[Collection("Engine")]
public class EffectTests
{
    static void m_newGame()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "effect-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        LanguageConfigs.LanguageType = "zh_CN";
        DateTimeManager.Start();
        if (GameObject.Find("XTimer") == null)
            new GameObject("XTimer").AddComponent<XTimer>();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Player.Current.LoadWarehouse();
    }

    // Each attribute effect the configs name adds its value to the attribute it names on every Do;
    // UnDo takes off all it added.
    [Theory]
    [InlineData("EFFECT_ATTR_All_POWER", "all_power_inc")]
    [InlineData("EFFECT_ATTR_BODY_EXP_INC", "body_exp_inc")]
    [InlineData("EFFECT_ATTR_DAO_REWARD_INC", "dao_reward_inc")]
    [InlineData("EFFECT_ATTR_EXP", "practice_power_inc")]
    [InlineData("EFFECT_ATTR_INC_BASE_POWER", "base_power_add")]
    [InlineData("EFFECT_ATTR_MAXLIFE_ADD", "max_life_add")]
    [InlineData("EFFECT_ATTR_MERIDIAN_POWER_ADD", "meridian_power_add")]
    [InlineData("EFFECT_ATTR_MERIDIAN_POWER_INC", "meridian_power_inc")]
    [InlineData("EFFECT_ATTR_TREASURE_TIME", "treasure_time")]
    public void DoThenUnDoLeavesTheAttribute(string effect, string attr)
    {
        m_newGame();
        AttributeGroup attrs = Player.Current.AttributeSet;
        XNumber before = attrs.Get(attr);
        EffectAgent agent = EffectManager.GetAgent(effect);
        Assert.NotSame(agent, EffectManager.GetAgent(effect));
        agent.SetValue(0.5);
        Assert.Null(agent.Do());
        Assert.Null(agent.Do());
        Assert.Equal((double)(before + 1), (double)attrs.Get(attr), 6);
        agent.UnDo();
        Assert.Equal((double)before, (double)attrs.Get(attr), 6);
    }

    // A phase's battle effect changes the fight attribute its BattleAttributeIDS names, and back.
    [Fact]
    public void BattleAttrEffectDoThenUnDo()
    {
        m_newGame();
        AttributeGroup attrs = Player.Current.AttributeSet;
        XNumber before = attrs.Get("fight_attr_at_inc");
        var agent = new EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS.EFFECT_CHANGE_BATTLE_ATTR, BattleAttributeIDS.at_soul_inc);
        agent.SetValue(0.25);
        agent.Do();
        Assert.Equal((double)before + 0.25, (double)attrs.Get("fight_attr_at_inc"), 6);
        agent.UnDo();
        Assert.Equal((double)before, (double)attrs.Get("fight_attr_at_inc"), 6);
    }

    // The pill of buff 1 doubles the practice power while its buff runs.
    [Fact]
    public void ExperiencePillDoublesPracticePower()
    {
        m_newGame();
        BuffCore.Instance.loadSaveString(null);
        XNumber power = Player.Current.AttributeSet.Get("practice_power");
        XNumber count = Player.Current.Warehouse.Count(100004);
        Player.Current.Warehouse.Add(100004, 1);
        string err;
        Assert.Equal(1, (long)Player.Current.Warehouse.Use(100004, 1, out err));
        Assert.Equal((double)power * 2, (double)Player.Current.AttributeSet.Get("practice_power"), 6);
        Assert.Equal((long)count, (long)Player.Current.Warehouse.Count(100004));
        BuffCore.Instance.loadSaveString(null);
        Assert.Equal((double)power, (double)Player.Current.AttributeSet.Get("practice_power"), 6);
    }

    // A buff runs from its start for its effect_time on the engine clock, then BuffCore ends it
    // and says so.
    [Fact]
    public void BuffEndsAtItsTime()
    {
        m_newGame();
        BuffCore core = BuffCore.Instance;
        core.loadSaveString(null);
        Engine.Frame(1f);
        int ended = 0;
        core.OnBuffStop += b => ended++;

        Assert.Null(core.Start(3));
        BuffInfo buff = core.GetAllBuffInfo()[0];
        Assert.Equal(3600000, buff.KeepTime);
        Assert.True(core.ExistEffect(EFFECTIDS.EFFECT_ATTR_SKILL_ALL_CD));

        Engine.Frame(3590f);
        Assert.Single(core.GetAllBuffInfo());
        Engine.Frame(12f);
        Engine.Frame(1f);
        Assert.Empty(core.GetAllBuffInfo());
        Assert.False(core.ExistEffect(EFFECTIDS.EFFECT_ATTR_SKILL_ALL_CD));
        Assert.Equal(1, ended);
    }

    // Buying more than the gold pays for is refused: neither the gold nor the goods change.
    [Fact]
    public void PurchaseWithoutEnoughGoldChangesNothing()
    {
        m_newGame();
        ShopItem pill = ShopCore.Instance.AllItems()[5];
        Player.Current.AddGold(pill.Price * 2 - 1, this, "TEST");
        XNumber gold = Player.Current.Gold;
        XNumber count = Player.Current.Warehouse.Count(pill.Goods.ID);
        Assert.False(ShopCore.Instance.Buy(pill.ID, (int)((double)gold / pill.Price) + 1));
        Assert.Equal((double)gold, (double)Player.Current.Gold);
        Assert.Equal((double)count, (double)Player.Current.Warehouse.Count(pill.Goods.ID));
        Assert.True(ShopCore.Instance.Buy(pill.ID, 1));
        Assert.Equal((double)(gold - pill.Price), (double)Player.Current.Gold);
    }

    // From the host: buy two of the practice pill with gold, try to buy more than the gold pays
    // for, use one (its buff doubles the base power and shows its icon and its time), and after
    // its time the buff is gone.
    [Fact]
    public void PillShopFromTheHost()
    {
        string[] shows = HostRun.Run(HostRun.NewDataDir(),
            "click PlayerInfo/Head\nclick Root/TablePanel/Soul/Setting\n" +
            "type TablePanel/Archive/InputField @g#1000@\nclick TablePanel/Archive/OK\nclick Close\nclick Root/TableButton/Close\n" +
            "click Shop\nclick DanPanel/Items/Item(Clone)#6/UIButton\nslide BuyInfo/Slider 2\nclick Button/OK\nwait 1\nshow\n" +
            "click DanPanel/Items/Item(Clone)#3/UIButton\nclick BuyInfo/Add\nclick Button/OK\nwait 1\nshow\n" +
            "click DanPanel/Items/Item(Clone)#6/UIButton\nclick Frame/UIClose\nclick BuffIcons/Icons/0\nshow\n" +
            "click Frame/UIClose\nwait 1801\nshow\nquit\n").Split("== UIMain");
        Assert.Equal(5, shows.Length);
        Assert.Contains("Gold/Num: 800", shows[1]);
        Assert.Contains("Item(Clone)#6/Count: 拥有2", shows[1]);
        Assert.Contains("Gold/Num: 800", shows[2]);
        Assert.Contains("元宝不足", shows[2]);
        Assert.Contains("Item(Clone)#3/Count: 拥有0", shows[2]);
        Assert.Contains("PowerInfo/Base/Num: 6", shows[3]);
        Assert.Contains("[BuffIcons/Icons/0]", shows[3]);
        Assert.Contains("== UIBuffList", shows[3]);
        Assert.Contains("Items/Item(Clone)/Name: 悟道", shows[3]);
        Assert.Contains("Items/Item(Clone)/Time: 00:29:59", shows[3]);
        Assert.Contains("PowerInfo/Base/Num: 3", shows[4]);
        Assert.DoesNotContain("BuffIcons", shows[4]);
    }
}
