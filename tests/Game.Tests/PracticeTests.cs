using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The idle screen's practice, level end and offline reward, played from the host.
/// </summary>
public class PracticeTests
{
    static string[] m_screens(string output)
    {
        return output.Split("== UIMain").Skip(1).ToArray();
    }

    static double m_num(string screen, string label)
    {
        Match m = Regex.Match(screen, Regex.Escape(label) + @"[^\d\n]*([\d.]+)");
        Assert.True(m.Success, label + " not shown");
        return double.Parse(m.Groups[1].Value);
    }

    // The bar loses what the tap's practice (PracticeAgent.Run, shown as "+N") gave, at least the base power.
    [Fact]
    public void ATapAddsThePracticeExperience()
    {
        string[] s = m_screens(HostRun.Run(HostRun.NewDataDir(), "show\ntap 360 700\nshow\nquit\n"));
        double run = m_num(s[1], "FlyExp/Num: +");
        Assert.InRange(m_num(s[0], "Stage/Bar/Exp: ") - m_num(s[1], "Stage/Bar/Exp: "), run, run + 1);
        Assert.True(run >= m_num(s[0], "PowerInfo/Base/Num: "));
    }

    // Level 1's ten stages give the same dao: nine stage ends and the boss's LevelReward, credited
    // once (nothing more comes while one waits without tapping).
    [Fact]
    public void ALevelEndCreditsItsRewardOnce()
    {
        var cmd = new StringBuilder();
        for (int i = 0; i < 110; i++)
            cmd.Append("tap 360 700\nwait 0.3\nshow\n");
        string[] s = m_screens(HostRun.Run(HostRun.NewDataDir(), cmd + "wait 3\nshow\nquit\n"));
        string up = s.First(x => x.Contains("== UILevelUp"));
        double stage = m_num(s.First(x => m_num(x, "Dao/Num: ") > 0), "Dao/Num: ");
        Assert.Equal(stage, m_num(up, "Dao/Count/Num: "));
        Assert.Equal(10 * stage, m_num(up, "Dao/Num: "));
        Assert.Contains("PlayerInfo/Level: 第2层", up);
        Assert.Equal(m_num(s[s.Length - 2], "Dao/Num: "), m_num(s.Last(), "Dao/Num: "));
    }

    // Past level_exp_level_off (200) a level's experience grows by game_const's level_exp_base2 (1.1).
    [Fact]
    public void LevelsPastTheOffsetGrowByTheSecondBase()
    {
        Singleton<Lua>.Instance.Init(null);
        GameFormula.Init();
        Assert.Equal(1.2, (double)(GameFormula.Level_BaseExp(200) / GameFormula.Level_BaseExp(199)), 3);
        Assert.Equal(1.1, (double)(GameFormula.Level_BaseExp(202) / GameFormula.Level_BaseExp(201)), 3);
    }

    // An hour away: UIOffLineExp offers the dao of the time away and the levels it passed; the
    // levels' gold is credited at once, the dao when its get button is clicked.
    [Fact]
    public void AnHourOfflineIsOfferedAndGranted()
    {
        string output = HostRun.Run(HostRun.NewDataDir(), "pause\nwait 3600\nresume\nshow\nclick Root/Get1\nwait 1\nshow\nquit\n");
        string offer = output.Substring(output.IndexOf("== UIOffLineExp"));
        Assert.Contains("离线01:00:00", offer);
        double dao = m_num(offer, "获得道行：");
        Assert.True(dao > 0);
        string[] s = m_screens(output);
        Assert.Equal(m_num(offer, "元宝+"), m_num(s[0], "Gold/Num: "));
        Assert.Equal(0, m_num(s[0], "Dao/Num: "));
        Assert.Equal(dao, m_num(s[1], "Dao/Num: "));
        Assert.True(m_num(s[1], "PlayerInfo/Level: 第") > 1);
    }

    // Immortal 27 (composed from its tokens; immortals open at level 20) takes 30 s off the chest's
    // hour a level: an hour's pause grants the chest that came due, shown on resume.
    [Fact]
    public void TheTreasureImmortalsChestComesDueInAPause()
    {
        string dir = HostRun.NewDataDir();
        var gm = new StringBuilder("click PlayerInfo/Head\n");
        foreach (string code in new[] { "@l#20@", "@goods#700027#20@" })
            gm.Append("click Root/TablePanel/Soul/Setting\ntype TablePanel/Archive/InputField " + code + "\nclick TablePanel/Archive/OK\n");
        HostRun.Run(dir, gm + "quit\n");
        var cmd = new StringBuilder("click FunctionalList/Immortal\n");
        for (int i = 1; i <= 6; i++)
            cmd.Append("click FunctionalPanel/Immortal/ScrollView/Item(Clone)#" + i + "\n");
        string output = HostRun.Run(dir, cmd + "show\npause\nwait 3600\nresume\nshow\nquit\n");
        string[] s = output.Split("== UIMain");
        Assert.Contains("Card/Name: 聚宝童子", s[1]);
        Assert.DoesNotContain("== UIReward", s[1]);
        Assert.Contains("== UIReward\n  Title: 天降宝物", s[2]);
    }
}
