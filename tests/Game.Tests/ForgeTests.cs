using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[Collection("Engine")]
public class ForgeTests
{
    static PlayerWarehouse m_start()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "forge-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        DateTimeManager.Start();
        // The game moves the day on every frame; earlier tests may have run the clock days ahead.
        while (DateTimeManager.Now >= DateTimeManager.Tomorrow)
            DateTimeManager.Update();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Archive.LoadData(EquipManager.Instance);
        Player.Current.LoadWarehouse();
        DuanZaoCore.Instance.loadSaveString(null);
        LianJinCore.Instance.loadSaveString(null);
        DailySuanguaCore.Instance.loadSaveString(null);
        return Player.Current.Warehouse;
    }

    // A strike is graded by how near the mark stops to the middle; forging needs the formula's
    // strikes and its materials, takes the materials, and the quality stays within 1..5. All
    // normal strikes and no luck make only quality 1; all perfect ones never less.
    [Fact]
    public void ForgeQualityRollStaysInBounds()
    {
        PlayerWarehouse wh = m_start();
        DuanZaoCore core = DuanZaoCore.Instance;
        Assert.Equal(4, core.Strike(0.5f));
        Assert.Equal(3, core.Strike(0.6f));
        Assert.Equal(2, core.Strike(0.75f));
        Assert.Equal(1, core.Strike(0f));
        core.ClearStrikes();

        EquipFormula f = core.Formulas[0];
        long mat = f.Source[0].id;
        long need = (long)f.Source[0].count;
        wh.Del(mat, wh.Count(mat));
        for (int i = 0; i < f.Count; i++)
            core.Strike(0.5f);
        Assert.Null(core.Forge(f));
        Assert.Equal(f.Count, core.StrikeCount);

        Assert.Equal(0f, DailySuanguaCore.Instance.LuckDayValue);
        wh.Add(mat, need * 40);
        for (int i = 0; i < 20; i++)
        {
            core.ClearStrikes();
            for (int s = 0; s < f.Count; s++)
                core.Strike(0f);
            EquipInfo e = core.Forge(f);
            Assert.NotNull(e);
            Assert.Equal(1, e.Quality);
            Assert.Equal(0, core.StrikeCount);
        }
        Assert.Equal(need * 20, (long)wh.Count(mat));
        for (int i = 0; i < 20; i++)
        {
            for (int s = 0; s < f.Count; s++)
                core.Strike(0.5f);
            EquipInfo e = core.Forge(f);
            Assert.InRange(e.Quality, 1, 5);
        }
        Assert.Equal(0L, (long)wh.Count(mat));
        Assert.True(core.Exp > 0 || core.Level > 1);
        // the formula's proficiency is saved: after a restart (the row read anew) it comes back
        int cexp = f.CurExp;
        string save = core.getSaveString();
        EquipFormulaConfigs.Instance.Get(f.ID).Set<int>("cexp", 0);
        core.loadSaveString(save);
        Assert.Equal(cexp, core.Formulas[0].CurExp);
    }

    // The success rate is the formula's rate plus its level rate for each alchemy level above the
    // formula's, at most 100%; the materials go in at once, the product comes only after the
    // formula's time, with its exp; the brew under way is saved.
    [Fact]
    public void AlchemySucceedsByRateAfterItsTime()
    {
        PlayerWarehouse wh = m_start();
        LianJinCore core = LianJinCore.Instance;
        LianJinFormula f = core.Formulas[0];
        Assert.Equal(f.Rate, core.SuccessRate(f));
        core.AddExp(core.MaxExp);
        Assert.Equal(2, core.Level);
        Assert.Equal(f.Rate + f.LevelRate, core.SuccessRate(f));
        while (core.SuccessRate(f) < 10000)
            core.AddExp(core.MaxExp);
        core.AddExp(core.MaxExp);
        Assert.Equal(10000, core.SuccessRate(f));

        long mat = f.Source[0].id;
        wh.Del(mat, wh.Count(mat));
        Assert.Equal(3, core.Brew(f));
        wh.Add(mat, f.Source[0].count);
        XNumber had = wh.Count(f.Target.id);
        long exp = core.Exp;
        Assert.Equal(0, core.Brew(f));
        Assert.Equal(0L, (long)wh.Count(mat));
        Assert.Equal(1, core.Brew(f));
        core.loadSaveString(core.getSaveString());
        Assert.Equal(f.ID, core.Brewing.ID);

        Engine.Frame(f.Time / 1000f - 1f);
        Assert.Equal(-1, core.Collect());
        Engine.Frame(2f);
        Assert.Equal(1, core.Collect());
        Assert.Null(core.Brewing);
        Assert.Equal((long)had + 1, (long)wh.Count(f.Target.id));
        Assert.True(core.Exp > exp || core.MaxExp == long.MaxValue);
    }

    // Recasting the weapon worn in W2 puts the new piece in W2; W1's weapon stays on.
    [Fact]
    public void RecastKeepsTheWornSlots()
    {
        m_start();
        Archive.LoadData(PlayerBodyCore.Instance);
        EquipManager em = EquipManager.Instance;
        PlayerBodyCore body = PlayerBodyCore.Instance;
        EquipInfo w1 = em.AddEquip(EquipType.Wepon, GoodsQuality.Green, 1, EquipTemplate.Temp0);
        EquipInfo w2 = em.AddEquip(EquipType.Wepon, GoodsQuality.Green, 1, EquipTemplate.Temp0);
        body.WareEquip(w1.ID, 0);
        body.WareEquip(w2.ID, 1);
        EquipInfo[] cost = Enumerable.Range(0, 4).Select((i) => em.AddEquip(EquipType.Wepon, GoodsQuality.Green, 1, EquipTemplate.Temp0)).ToArray();
        EquipInfo made = null;
        Assert.Equal(0, em.Recast(w2.ID, cost, (e) => made = e));
        Assert.True(w1.IsEquiped);
        Assert.Equal(new[] { w1.ID, made.ID }, body.WeaponList.Select((e) => e.ID));
    }

    // The login gift is claimed once a day, the free divination is used once, then the paid ones
    // cost gold; the next day gives the gift, the free one and the count back.
    [Fact]
    public void DailyGiftAndDivinationResetByTheDay()
    {
        m_start();
        DailySuanguaCore core = DailySuanguaCore.Instance;
        RewardItem[] rwd;
        Assert.False(core.TodayDone);
        Assert.Equal(0, core.GetDailyGift(out rwd));
        Assert.NotEmpty(rwd);
        Assert.Equal(1, core.GetDailyGift(out rwd));
        Assert.Equal(1, core.TotalDays);

        int left = core.SuanguaLeft;
        Assert.Equal(0, core.SuanguaCost);
        Assert.Equal(0, core.Suangua(out rwd));
        Assert.InRange(core.LuckDayValue, 1f, 100f);
        Assert.False(core.FreeSuangua);
        Assert.Equal(left, core.SuanguaLeft);
        int cost = core.SuanguaCost;
        Assert.True(cost > 0);
        Player.Current.AddGold(cost, this, "test");
        Assert.Equal(0, core.Suangua(out rwd));
        Assert.Equal(left - 1, core.SuanguaLeft);

        Engine.Frame(24 * 3600f);
        DateTimeManager.Update();
        Assert.False(core.TodayDone);
        Assert.True(core.FreeSuangua);
        Assert.Equal(left, core.SuanguaLeft);
        Assert.Equal(0f, core.LuckDayValue);
        Assert.Equal(0, core.GetDailyGift(out rwd));
        Assert.Equal(2, core.TotalDays);
    }

    // From the host: 玄铁 bought in the pill shop forges a piece; refining it takes a refine stone
    // (GM-given here; decompose and divination give them) and raises its level by one.
    [Fact]
    public void AForgedPieceIsRefinedFromTheHost()
    {
        var cmd = new System.Text.StringBuilder("click PlayerInfo/Head\n");
        foreach (string code in new[] { "@g#5000@", "@goods#900008#20@" })
            cmd.Append("click Root/TablePanel/Soul/Setting\ntype TablePanel/Archive/InputField " + code + "\nclick TablePanel/Archive/OK\n");
        cmd.Append("click Root/TableButton/Close\nclick Shop\nclick DanPanel/Items/Item(Clone)#5/UIButton\nclick Button/OK\nclick CloseBG\n");
        cmd.Append("click Home\nclick Root/TableButton/DuanZao\nclick Root/Panel/DuanZao/BtnStrike\nclick Root/Panel/DuanZao/BtnDuanZao\n");
        cmd.Append("click Root/TableButton/Refine\nclick Root/Panel/Refine/Target\nclick Root/Panel/Refine/EquipList/EquipList/Item(Clone)\nshow\n");
        string[] s = HostRun.Run(HostRun.NewDataDir(), cmd + "click Root/Panel/Refine/BtnRefine\nshow\nquit\n").Split("== UIDuanZao").Skip(1).ToArray();
        const string level = "AttrList/Item(Clone)/CurValue: ";
        // The strike's grade (random) sets the piece's quality, and so the stones a refine takes.
        var cost = System.Text.RegularExpressions.Regex.Match(s[0], @"Refine/Cost/Count/Num: 20/(\d+)\n");
        Assert.True(cost.Success);
        Assert.Contains(level + "1\n", s[0]);
        Assert.Contains("Refine/Cost/Count/Num: " + (20 - int.Parse(cost.Groups[1].Value)) + "/", s[1]);
        Assert.Contains(level + "2\n", s[1]);
    }
}
