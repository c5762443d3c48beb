using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CharacterTests
{
    static void m_newGame()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "char-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        LanguageConfigs.LanguageType = "zh_CN";
        DateTimeManager.Start();
        if (GameObject.Find("XTimer") == null)
            new GameObject("XTimer").AddComponent<XTimer>();
        // The data folder is the process's first one (FileUtils keeps it): start from no save.
        ChargeTests.m_deleteSaves();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Archive.LoadData(EquipManager.Instance);
        Archive.LoadData(PlayerBodyCore.Instance);
        Archive.LoadData(MeridianCore.Instance);
        Archive.LoadData(PlayerSkillCore.Instance);
    }

    // From the host: UIPlayer1 opens on its Soul tab alone; on the Body tab a weapon from goods
    // 600001 is worn from UISelectEquip and taken off, and the power shown follows.
    [Fact]
    public void BodyTabEquipsFromTheHost()
    {
        string[] shows = HostRun.Run(HostRun.NewDataDir(), "click PlayerInfo/Head\nshow\n" +
            "click Root/TablePanel/Soul/Setting\ntype TablePanel/Archive/InputField @goods#600001#1@\nclick TablePanel/Archive/OK\n" +
            "click Root/TableButton/Body\nshow\nclick Root/TablePanel/Body/Root/Weapon/W1\nclick Root/List/Item(Clone)/Select\nshow\n" +
            "click Root/TablePanel/Body/Root/Weapon/W1\nclick Root/Buttons/PutOff\nshow\nquit\n").Split("== UIPlayer1");
        Assert.Equal(5, shows.Length);
        Assert.Contains("Soul/PlayerInfo/Level: 等级：1", shows[1]);
        Assert.DoesNotContain("TablePanel/Body", shows[1]);
        Assert.DoesNotContain("TablePanel/Soul", shows[2]);
        Assert.Contains("Body/Root/Info/Level/Num: 金身等级1", shows[2]);
        Assert.Contains("Body/Root/Power/Num: 战力0", shows[2]);
        Assert.Contains("Weapon/W1/Name: 青锋剑 10级", shows[3]);
        Assert.Contains("Body/Root/Power/Num: 战力1048", shows[3]);
        Assert.Contains("Body/Root/Power/Num: 战力0", shows[4]);
    }

    // The race rolled for a new game is saved with it: a restart brings the same race back.
    [Fact]
    public void RaceSurvivesARestart()
    {
        m_newGame();
        RaceType race = Player.Current.RaceType;
        Archive.SaveAll(false);
        Player.Current.Clear();
        Archive.StartLocalSavedGame(null);
        Archive.LoadData(Player.Current);
        Assert.Equal(race, Player.Current.Config.Race);
        Assert.Equal(race, Player.Current.RaceType);
    }

    // Dead of old age 15 years past his life, the player buys life: false and still dead without
    // the gold; with it one purchase revives him, with BuyLifeYears of life left.
    [Fact]
    public void BuyingLifeRevivesTheDeadPlayer()
    {
        m_newGame();
        WorldClock.Instance.Begin(1000 * WorldClock.OneYear);
        Player p = Player.Current;
        p.Config.Set<long>("birthday", WorldClock.Instance.Now.Value - p.Life.Value - 15 * WorldClock.OneYear);
        p.CheckLife();
        Assert.True(p.IsDead);
        Assert.False(SamsaraCore.Instance.BuyLife());
        Assert.True(p.IsDead);
        p.AddGold(SamsaraCore.BuyLifeGold, this, "TEST");
        Assert.True(SamsaraCore.Instance.BuyLife());
        Assert.False(p.IsDead);
        Assert.Equal(SamsaraCore.BuyLifeYears, (p.Life.Value - p.Age.Value) / WorldClock.OneYear);
    }

    // A full bar of body exp is a body level; what is left over stays as exp.
    [Fact]
    public void BodyExpFillsLevels()
    {
        m_newGame();
        PlayerBodyCore body = PlayerBodyCore.Instance;
        Assert.Equal(1, body.Level);
        body.AddExp(GameFormula.Body_levelExp(1) + GameFormula.Body_levelExp(2) + 7);
        Assert.Equal(3, body.Level);
        Assert.Equal(7, (long)body.Exp);
        Assert.Equal(GameFormula.Body_levelExp(3), body.MaxExp);
    }

    // A piece worn goes into the body's list and its power counts; taken off, both go back.
    [Fact]
    public void EquipAndUnequip()
    {
        m_newGame();
        PlayerBodyCore body = PlayerBodyCore.Instance;
        EquipInfo e = EquipManager.Instance.AddEquip(EquipType.Hand, GoodsQuality.Green, 1, EquipTemplate.Temp0);
        XNumber before = body.Power;
        body.WareEquip((int)e.ID, 0);
        Assert.True(e.IsEquiped);
        Assert.Contains(body.EquipList, x => x.ID == e.ID);
        Assert.Equal(before + e.Power, body.Power);
        body.PutOffEquip(e, 0);
        Assert.False(e.IsEquiped);
        Assert.Empty(body.EquipList);
        Assert.Equal(before, body.Power);
    }

    // A worn weapon's attack goes into the body attack of the battle attributes; taken off, it goes.
    [Fact]
    public void WornPieceRaisesTheBattleAttributes()
    {
        m_newGame();
        PlayerBodyCore body = PlayerBodyCore.Instance;
        EquipInfo e = EquipManager.Instance.AddEquip(EquipType.Wepon, GoodsQuality.Green, 1, EquipTemplate.Temp0);
        Assert.Equal(BattleAttributeIDS.at_body_add, e.BaseAttr[0].AttrID);
        XNumber before = body.TotalAttr.Get(BattleAttributeIDS.at_body);
        body.WareEquip((int)e.ID, 0);
        Assert.Equal(XNumber.Floor(before + e.BaseAttr[0].Value), body.TotalAttr.Get(BattleAttributeIDS.at_body));
        body.PutOffEquip(e, 0);
        Assert.Equal(before, body.TotalAttr.Get(BattleAttributeIDS.at_body));
    }

    // Below the samsara level a rebirth is refused; at it the level falls back to 1, the immortal
    // points rise by the SamsaraInfo amount, the count rises and "Samsara" is sent.
    [Fact]
    public void SamsaraResetsTheLevelAndAwardsImmortalPoints()
    {
        m_newGame();
        Player p = Player.Current;
        SamsaraCore core = SamsaraCore.Instance;
        p.Level = core.NeedLevel - 1;
        Assert.False(core.CanSamsara());
        core.Samsara(0, null);
        Assert.Equal(core.NeedLevel - 1, p.Level);

        p.Level = core.NeedLevel + 20;
        PlayerBodyCore.Instance.AddExp(GameFormula.Body_levelExp(1));
        Assert.True(core.CanSamsara());
        SamsaraInfo preview = core.GetInfo(0);
        XNumber immortal = p.ImmortalPoint;
        long count = p.SamsaraCount;
        int sent = 0;
        MessageCenter.MessageHandle h = msg => sent++;
        MessageCenter.Instance.AddListener("Samsara", h);
        SamsaraInfo got = null;
        core.Samsara(0, info => got = info);
        MessageCenter.Instance.RemoveListener("Samsara", h);

        Assert.NotNull(got);
        Assert.Equal(1, p.Level);
        Assert.Equal(core.NeedLevel + 19, preview.LevelImmortalReward);
        Assert.True(preview.TotalImmortalReward >= preview.LevelImmortalReward);
        Assert.Equal(immortal + preview.TotalImmortalReward, p.ImmortalPoint);
        Assert.Equal(count + 1, p.SamsaraCount);
        Assert.Equal(1, PlayerBodyCore.Instance.Level);
        Assert.Equal(1, sent);
        // the time the old life lasted is the next one's span
        Assert.Equal(preview.Alive, p.Config.Get<long>("pre_life"));
    }
}
