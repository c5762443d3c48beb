using System;
using System.IO;
using System.Text;
using Xunit;

[Collection("Engine")]
public class WorldTests
{
    const string GM = "click PlayerInfo/Head\nclick Root/TablePanel/Soul/Setting\n" +
        "type TablePanel/Archive/InputField @l#{0}@\nclick TablePanel/Archive/OK\n" +
        "type TablePanel/Archive/InputField @g#1000@\nclick TablePanel/Archive/OK\n" +
        "click Close\nclick Root/TableButton/Close\nwait 3\nclick FunctionalList/World\n";
    const string Visit = "click FunctionalPanel/World/ScrollView/Item(Clone)/UIButton\n";

    static string m_fight()
    {
        var sb = new StringBuilder(Visit);
        for (int i = 0; i < 8; i++) sb.Append("tap 360 900\nwait 0.1\n");
        return sb.Append("wait 2\n").ToString();
    }

    /// <summary>
    /// Below OpenLevel (10) the world button only says where it opens.
    /// </summary>
    [Fact]
    public void BelowOpenLevelTheWorldButtonRefuses()
    {
        string screen = HostRun.Run(HostRun.NewDataDir(), "click FunctionalList/World\nshow\nquit\n");

        Assert.Contains("UIChatBubble/Text: 10级开放仙域", screen);
        Assert.DoesNotContain("FunctionalPanel/World/ScrollView/Item(Clone)/Name", screen);
    }

    /// <summary>
    /// At level 20 the panel lists 青云山; a visit opens the tap fight, taps bring the enemy's life
    /// down, and the win returns to the panel with the area one step on (level 10 + 2).
    /// </summary>
    [Fact]
    public void AWonFightAdvancesTheArea()
    {
        string screen = HostRun.Run(HostRun.NewDataDir(), string.Format(GM, 20) + "show\n" + Visit + "show\n" +
            "tap 360 900\nwait 0.6\nshow\n" + m_fight().Substring(Visit.Length) + "show\nquit\n");

        Assert.Contains("FunctionalPanel/World/ScrollView/Item(Clone)/Name: 青云山", screen);
        Assert.Contains("== UIFight", screen);
        Assert.Contains("Enemy/Hp/Num: 1000", screen);
        Assert.Contains("Enemy/FlyDamage/Damage", screen);
        Assert.Matches(@"Enemy/Hp/Num: [0-9]{1,3}\n", screen);
        Assert.Contains("FunctionalPanel/World/ScrollView/Item(Clone)/Process/Num: 10%", screen);
        Assert.Contains("FunctionalPanel/World/ScrollView/Item(Clone)/Level: 12级", screen);
    }

    /// <summary>
    /// Ten wins clear 青云山; its fast visit starts the 8 hour cooldown, the cooling button opens
    /// UIClearCD (1 pill or 8 gold), and paying the gold makes it ready again.
    /// </summary>
    [Fact]
    public void ACooldownIsClearedWithGold()
    {
        var sb = new StringBuilder(string.Format(GM, 60));
        for (int i = 0; i < 10; i++) sb.Append(m_fight());
        sb.Append(Visit + "wait 1\n" + Visit + "show\nclick Button/Gold\nwait 1\nshow\nquit\n");
        string screen = HostRun.Run(HostRun.NewDataDir(), sb.ToString());

        Assert.Contains("Item(Clone)/Process/Num: 100%", screen);
        Assert.Contains("Item(Clone)/UIButton/Name: 07:59:5", screen);
        Assert.Contains("== UIClearCD", screen);
        Assert.Contains("Dan/Count/Num: 0/1", screen);
        int at = screen.IndexOf("Gold/Count/Num: ");
        Assert.True(at > 0);
        int gold = int.Parse(screen.Substring(at + 16).Split('/')[0]);
        Assert.Contains("Gold/Num: " + (gold - 8), screen.Substring(at));
        Assert.Contains("Item(Clone)/UIButton/Name: 速通", screen.Substring(at));
    }

    /// <summary>
    /// In the game's classes: a cleared area's visit (no fight) succeeds without a step, credits its
    /// reward (100 dao, 1 玄铁 or the finish reward of 10 gold) and starts the cooldown, so a second
    /// visit fails; clearing it needs the gold and makes the area ready again.
    /// </summary>
    [Fact]
    public void AVisitRewardsAndItsCooldownClearsForGold()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "world-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        DateTimeManager.Start();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Player.Current.LoadWarehouse();
        WorldCore.Instance.loadSaveString("{{id=1;process=10}}");
        PlayerWarehouse wh = Player.Current.Warehouse;
        XNumber gold = Player.Current.Gold, dao = Player.Current.CurDao, iron = wh.Count(200001);

        Assert.Equal(1, WorldCore.Instance.GetFastVisitCount());
        bool ok = false, step = true;
        WorldCore.Instance.Visit(1, (s, p) => { ok = s; step = p; });
        Assert.True(ok);
        Assert.False(step);
        Assert.True(Player.Current.Gold - gold == 10 || Player.Current.CurDao - dao == 100 || wh.Count(200001) - iron == 1);

        Assert.Equal(0, WorldCore.Instance.GetFastVisitCount());
        WorldCore.Instance.Visit(1, (s, p) => { ok = s; });
        Assert.False(ok);

        Assert.Equal(8, WorldCore.Instance.GetClearCDGoldCost());
        Player.Current.SubGold((int)Player.Current.Gold, this, "test");
        WorldCore.Instance.ClearVisitCD(0, 1, (b) => { ok = b; });
        Assert.False(ok);
        Assert.Equal(0, WorldCore.Instance.GetFastVisitCount());

        Player.Current.AddGold(10, this, "test");
        WorldCore.Instance.ClearVisitCD(0, 1, (b) => { ok = b; });
        Assert.True(ok);
        Assert.Equal(2L, (long)Player.Current.Gold);
        Assert.Equal(1, WorldCore.Instance.GetFastVisitCount());
    }
}
