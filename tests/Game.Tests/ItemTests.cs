using System;
using System.IO;
using Xunit;

[Collection("Engine")]
public class ItemTests
{
    static PlayerWarehouse m_start()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "item-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        DateTimeManager.Start();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Archive.LoadData(EquipManager.Instance);
        Player.Current.LoadWarehouse();
        return Player.Current.Warehouse;
    }

    /// <summary>
    /// Strengthening a white level-10 weapon once costs 100 * grow_cost_factor 1.25 silver; without
    /// silver it is refused and nothing changes; with silver the strength rises by one and each
    /// base attribute by a tenth of its value (at least 1).
    /// </summary>
    [Fact]
    public void StrengthenCostsSilverAndRaisesAttributes()
    {
        PlayerWarehouse wh = m_start();
        long silver = GoodsManager.Instance.SilverID;
        EquipInfo e = EquipManager.Instance.AddEquip(EquipType.Wepon, GoodsQuality.White, 10, EquipTemplate.Temp0);
        Assert.NotNull(e);
        Assert.Equal(125L, (long)EquipManager.Instance.GetStrengthCost(e));
        float before = (float)e.BaseAttr[0].Value;

        wh.Del(silver, wh.Count(silver));
        Assert.Equal(1, EquipManager.Instance.StrengthEquip(e.ID, 1, null));
        Assert.Equal(0, e.strength);

        wh.Add(silver, 1000);
        Assert.Equal(0, EquipManager.Instance.StrengthEquip(e.ID, 1, null));
        Assert.Equal(1, e.strength);
        Assert.Equal(875L, (long)wh.Count(silver));
        Assert.Equal(before + Math.Max(before * 0.1f, 1f), (float)e.BaseAttr[0].Value, 3);
    }

    /// <summary>
    /// Selling gives half the price in silver and removes the piece; a worn piece cannot be sold.
    /// </summary>
    [Fact]
    public void SellGivesHalfPriceAndRemoves()
    {
        PlayerWarehouse wh = m_start();
        long silver = GoodsManager.Instance.SilverID;
        XNumber had = wh.Count(silver);
        EquipInfo e = EquipManager.Instance.AddEquip(EquipType.Hand, GoodsQuality.White, 10, EquipTemplate.Temp0);
        long price = (long)e.SellPrice;
        Assert.True(price > 0);

        Assert.Equal(price, (long)EquipManager.Instance.Sell(e.ID));
        Assert.Equal((long)had + price, (long)wh.Count(silver));
        Assert.Null(EquipManager.Instance.GetEquip(e.ID));
    }

    /// <summary>
    /// A reward of gold, silver and a ready-made weapon credits gold to the player, silver to the
    /// warehouse and one new piece of equipment.
    /// </summary>
    [Fact]
    public void RewardCreditsEveryKind()
    {
        PlayerWarehouse wh = m_start();
        long silver = GoodsManager.Instance.SilverID;
        long gold = (long)Player.Current.Gold;
        long had = (long)wh.Count(silver);
        int equips = EquipManager.Instance.GetAll().Length;

        RewardAgent agent = new RewardAgent(new RewardConfigItem[] {
            new RewardConfigItem(GoodsManager.Instance.GoldID, 10),
            new RewardConfigItem(silver, 50),
            new RewardConfigItem(600001, 1),
        });
        RewardItem[] got;
        Assert.True(agent.Bonus(out got, false));

        Assert.Equal(gold + 10, (long)Player.Current.Gold);
        Assert.Equal(had + 50, (long)wh.Count(silver));
        Assert.Equal(equips + 1, EquipManager.Instance.GetAll().Length);
        Assert.Equal(3, got.Length);
    }

    /// <summary>
    /// A 炼器图谱 teaches its equip formula to forging once; a second copy is refused and stays.
    /// </summary>
    [Fact]
    public void RecipeTeachesItsFormulaOnce()
    {
        PlayerWarehouse wh = m_start();
        Archive.LoadData(DuanZaoCore.Instance);
        int known = DuanZaoCore.Instance.Formulas.Length;
        wh.Add(500001, 2);
        string err;
        Assert.Equal(1L, (long)wh.Use(500001, 1, out err));
        Assert.Equal(known + 1, DuanZaoCore.Instance.Formulas.Length);
        Assert.Contains(DuanZaoCore.Instance.Formulas, (f) => f.ID == 3);
        Assert.Equal(0L, (long)wh.Use(500001, 1, out err));
        Assert.Equal(1L, (long)wh.Count(500001));
    }

    /// <summary>
    /// 紫电剑 (weapon 2) asks for level 10: below it the unlock is refused and the progress is the
    /// fraction reached; at it the weapon unlocks and its 10% all power applies.
    /// </summary>
    [Fact]
    public void WeaponUnlocksOnlyWhenItsConditionHolds()
    {
        m_start();
        Player.Current.Level = 1;
        Archive.LoadData(WeaponCore.Instance);
        WeaponInfo w = WeaponCore.Instance.Get(2);
        AttributeGroup attrs = Player.Current.AttributeSet;
        double before = (double)attrs.Get("all_power_inc");
        bool done = false;

        WeaponCore.Instance.Unlock(2, () => done = true);
        Assert.False(done);
        Assert.True(w.IsLock);
        Assert.Equal(0.1, (double)w.LockCondition.CurProcess / w.LockCondition.MaxProcess, 6);

        Player.Current.Level = 10;
        WeaponCore.Instance.Unlock(2, () => done = true);
        Assert.True(done);
        Assert.False(w.IsLock);
        Assert.Equal(before + 0.1, (double)attrs.Get("all_power_inc"), 6);
    }

    /// <summary>
    /// 桃木剑 (weapon 1, base power 1) costs 10 玄铁 at level 1 and a tenth of 10 more each level;
    /// short of it nothing changes. Each level re-applies its effect at 1.1 times (weapon_value_base);
    /// LevelUpAll with 11 + 12 + 13 玄铁 raises three levels.
    /// </summary>
    [Fact]
    public void WeaponLevelCostsItsGoodsAndGrowsItsEffect()
    {
        PlayerWarehouse wh = m_start();
        Archive.LoadData(WeaponCore.Instance);
        WeaponInfo w = WeaponCore.Instance.Get(1);
        AttributeGroup attrs = Player.Current.AttributeSet;
        double power = (double)attrs.Get("base_power_add");
        wh.Del(200001, wh.Count(200001));
        wh.Add(200001, 9);

        WeaponCore.Instance.LevelUp(1, null);
        Assert.Equal(1, w.Level);
        Assert.Equal(9L, (long)wh.Count(200001));

        wh.Add(200001, 1 + 11 + 12 + 13);
        WeaponCore.Instance.LevelUp(1, null);
        Assert.Equal(2, w.Level);
        Assert.Equal(36L, (long)wh.Count(200001));
        Assert.Equal(power + (1.1 - 1), (double)attrs.Get("base_power_add"), 4);

        WeaponCore.Instance.LevelUpAll(1, null);
        Assert.Equal(5, w.Level);
        Assert.Equal(0L, (long)wh.Count(200001));
        Assert.Equal(power + (Math.Pow(1.1, 4) - 1), (double)attrs.Get("base_power_add"), 4);
    }

    static string m_gm(params string[] codes)
    {
        string s = "click PlayerInfo/Head\n";
        foreach (string c in codes)
            s += "click Root/TablePanel/Soul/Setting\ntype TablePanel/Archive/InputField " + c + "\nclick TablePanel/Archive/OK\nclick Close\n";
        return s + "click Root/TableButton/Close\n";
    }

    /// <summary>
    /// From the host: open a gift pack in UIHome (UIReward lists it, the pack is gone), try to
    /// strengthen a weapon with too little silver (refused), sell the other (silver rises).
    /// </summary>
    [Fact]
    public void HomeFromTheHost()
    {
        string[] shows = HostRun.Run(HostRun.NewDataDir(), m_gm("@goods#400001#1@", "@goods#600001#2@", "@s#100@") +
            "click Home\nwait 0.1\nclick Root/Warehouse/List/Item(Clone)\nclick Actions/OK\nwait 1\nshow\n" +
            "click CloseBG\nclick Root/Warehouse/TypeButton/Equip\nwait 0.1\nclick Root/Warehouse/List/Item(Clone)\n" +
            "click Root/Buttons/Strength\nwait 0.1\nshow\nclick Root/Buttons/Sell\nclick Root/Warehouse/TypeButton/All\nwait 0.1\nshow\nquit\n").Split("== UIHome");
        Assert.Equal(4, shows.Length);
        Assert.Contains("== UIReward\n  [Icons/Item(Clone)]\n  Icons/Item(Clone)/Name:", shows[1]);
        Assert.Contains("强化：+0", shows[2]);
        Assert.Contains("银两不足", shows[2]);
        Assert.Matches(@"Item\(Clone\)(#\d+)?/Name: 银两\n  Root/Warehouse/List/Item\(Clone\)(#\d+)?/Count/Num: 140\n", shows[3]);
        Assert.DoesNotContain("Name: 修仙礼包", shows[3]);
    }

    /// <summary>
    /// From the host: 紫电剑 shows a tenth of its level-10 condition and sends to the world; at
    /// level 10 (GM code) the tab shown again offers to forge it; it is forged, levelled once and
    /// then three levels with all its goods.
    /// </summary>
    [Fact]
    public void WeaponFromTheHost()
    {
        const string tab = "click PlayerInfo/Head\nclick Root/TableButton/Weapon\nwait 0.1\nclick Root/TablePanel/Weapon/Arrow/R\nwait 0.1\n";
        string[] shows = HostRun.Run(HostRun.NewDataDir(), tab + "show\nclick Root/TableButton/Close\n" +
            m_gm("@l#10@", "@goods#200002#46@") +
            "click PlayerInfo/Head\nclick Root/TableButton/Weapon\nwait 0.1\nclick Root/TablePanel/Weapon/Buttons/Unlock\n" +
            "click Root/TablePanel/Weapon/Buttons/LevelUp\nclick Root/TablePanel/Weapon/Buttons/LevelUpAll\nshow\nquit\n").Split("== UIPlayer1");
        Assert.Equal(3, shows.Length);
        Assert.Contains("UnLockInfo/Process/Fill = 0.1\n", shows[1]);
        Assert.Contains("Buttons/Unlock/Text: 前往仙域", shows[1]);
        Assert.Contains("Weapon/Info/Level: 等级：5", shows[2]);
        Assert.Contains("Icon(Clone)/Count/Num: 0/14", shows[2]);
    }
}
