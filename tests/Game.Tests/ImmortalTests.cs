/*
 * Each test starts a new game with m_newGame and then drives ImmortalCore directly. Its results
 * are checked against the player's gold, warehouse counts and ImmortalPoint. Expected costs come
 * from the game constants through Const, not fixed numbers, so the tests follow the config.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// 仙缘 through ImmortalCore: the recruit cost and free draw, compose, the exchange amounts.
/// </summary>
public class ImmortalTests
{
    static void m_newGame()
    {
        // A new GUID-named folder is set as GAME_DATA_DIR before the archive starts.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "imm-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        LanguageConfigs.LanguageType = "zh_CN";
        DateTimeManager.Start();
        // The Find check creates only one XTimer object, even when earlier tests in the process
        // already made one.
        if (UnityEngine.GameObject.Find("XTimer") == null)
            new UnityEngine.GameObject("XTimer").AddComponent<XTimer>();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Player.Current.LoadWarehouse();
        // An empty save string resets ImmortalCore to its starting state. The first test relies on
        // this: the first recruit costs 0 and FreeCountUsed counts from 0.
        ImmortalCore.Instance.loadSaveString("");
    }

    static int Const(string key)
    {
        return Player.Current.GameConst.Get<int>(key);
    }

    [Fact]
    public void FirstRecruitIsFreeThenCostsGoldAndIsRefusedWithout()
    {
        m_newGame();
        long gold = (long)Player.Current.Gold;
        Assert.Equal(0, ImmortalCore.Instance.GetNewCost());
        ImmortalInfo got = null;
        ImmortalCore.Instance.GetNew((i) => got = i);
        Assert.NotNull(got);
        Assert.False(got.IsLock);
        Assert.Equal(gold, (long)Player.Current.Gold);
        Assert.Equal(1, ImmortalCore.Instance.FreeCountUsed);
        Assert.True(ImmortalCore.Instance.NextFreeGetTimeLeft() > 0);

        // Once the free draw is used, a single recruit costs immortal_get_cost. The gold added
        // pays for exactly one single and one ten-draw.
        int cost = ImmortalCore.Instance.GetNewCost();
        Assert.Equal(Const("immortal_get_cost"), cost);
        Player.Current.AddGold(cost + Const("immortal_get_cost10"), this, "TEST");
        gold = (long)Player.Current.Gold;
        got = null;
        ImmortalCore.Instance.GetNew((i) => got = i);
        Assert.NotNull(got);
        Assert.Equal(gold - cost, (long)Player.Current.Gold);

        ImmortalInfo[] ten = null;
        ImmortalCore.Instance.GetNew10((i) => ten = i);
        Assert.Equal(10, ten.Length);
        Assert.Equal(gold - cost - Const("immortal_get_cost10"), (long)Player.Current.Gold);
        // The count of 12 is 1 free draw, plus 1 paid draw, plus the 10 from the ten-draw.
        Assert.Equal(12, ImmortalCore.Instance.GetXunFangCount());

        // With no gold left, the recruit is refused: the callback never runs and the count stays
        // at 12.
        Player.Current.CostGold((int)Player.Current.Gold, this, "TEST");
        got = null;
        ImmortalCore.Instance.GetNew((i) => got = i);
        Assert.Null(got);
        Assert.Equal(12, ImmortalCore.Instance.GetXunFangCount());
    }

    [Fact]
    public void ComposeTakesTheTokensOfALockedImmortal()
    {
        m_newGame();
        // Tokens one short of ComposeGoodsCount make Compose answer 1, and the immortal stays
        // locked.
        ImmortalInfo imm = Array.Find(ImmortalCore.Instance.GetAllImmortalInfo(), (i) => i.IsLock);
        Player.Current.Warehouse.Add(imm.ComposeGoodsID, imm.ComposeGoodsCount - 1);
        Assert.Equal(1, ImmortalCore.Instance.Compose(imm.ID, null));
        Assert.True(imm.IsLock);

        Player.Current.Warehouse.Add(imm.ComposeGoodsID, 1);
        bool done = false;
        // The exact count answers 0, runs the callback, unlocks the immortal at level 1 and uses
        // up every token. Composing the same immortal again answers 2.
        Assert.Equal(0, ImmortalCore.Instance.Compose(imm.ID, () => done = true));
        Assert.True(done);
        Assert.False(imm.IsLock);
        Assert.Equal(1, imm.Level);
        Assert.Equal(0, (long)Player.Current.Warehouse.Count(imm.ComposeGoodsID));
        Assert.Equal(2, ImmortalCore.Instance.Compose(imm.ID, null));
    }

    [Fact]
    public void FiveTokensGiveTheRowsYuOrOneTokenOfTheNextColour()
    {
        m_newGame();
        var row2 = Configs<ImmortalExchageConfigs, ImmortalExchageConfig>.Instance.Get(2);
        long token = row2.Source[0];
        Player.Current.Warehouse.Add(token, 7);
        XNumber point = Player.Current.ImmortalPoint;

        // From 7 tokens, the fast selection for row 2 takes five. The exchange pays the row's Yu
        // into ImmortalPoint and leaves 2 tokens, too few for another selection, so it returns
        // null.
        long[] ids = ImmortalCore.Instance.FastSelectToYu(2);
        Assert.Equal(new long[] { token, token, token, token, token }, ids);
        RewardItem[] got = null;
        ImmortalCore.Instance.ExchageToYu(2, false, ids, (r) => got = r);
        Assert.Single(got);
        Assert.Equal(row2.Yu.id, got[0].item.ID);
        Assert.Equal((long)row2.Yu.count, (long)got[0].count);
        Assert.Equal((long)(point + row2.Yu.count), (long)Player.Current.ImmortalPoint);
        Assert.Equal(2, (long)Player.Current.Warehouse.Count(token));
        Assert.Null(ImmortalCore.Instance.FastSelectToYu(2));

        // The 2 tokens left plus 8 make 10, and all ten are exchanged. That gives 10 / 5 = 2
        // tokens of the compose goods of row 3's first immortal.
        Player.Current.Warehouse.Add(token, 8);
        var row3 = Configs<ImmortalExchageConfigs, ImmortalExchageConfig>.Instance.Get(3);
        long next = ImmortalCore.Instance.Get((long)row3.ImmortalList[0].x).ComposeGoodsID;
        got = null;
        ImmortalCore.Instance.ExchageToImm(2, true, ImmortalCore.Instance.FastSelectToImm(2), (r) => got = r);
        Assert.Single(got);
        Assert.Equal(next, got[0].item.ID);
        Assert.Equal(2, (long)got[0].count);
        Assert.Equal(2, (long)Player.Current.Warehouse.Count(next));
        Assert.Equal(0, (long)Player.Current.Warehouse.Count(token));
    }
}
