using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MeridianSkillTests
{
    const string Gm = "click PlayerInfo/Head\nclick Root/TablePanel/Soul/Setting\n";

    static string m_gm(string code)
    {
        return "type TablePanel/Archive/InputField " + code + "\nclick TablePanel/Archive/OK\n";
    }

    // A game at realm level 10 (the function buttons open from level 6) with dao and gold.
    static string m_level10(string dao, string gold)
    {
        string dir = HostRun.NewDataDir();
        HostRun.Run(dir, Gm + m_gm("@l#10@") + m_gm(dao) + m_gm(gold) + "quit\n");
        return dir;
    }

    static void m_newGame()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "mrd-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        LanguageConfigs.LanguageType = "zh_CN";
        DateTimeManager.Start();
        if (GameObject.Find("XTimer") == null)
            new GameObject("XTimer").AddComponent<XTimer>();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        GameFormula.Init();
        Archive.LoadData(MeridianCore.Instance);
        Archive.LoadData(PlayerSkillCore.Instance);
    }

    // From the host: learn the first meridian (10 dao), level it twice (11.5 + 13.2) and ten times
    // (the x10 button's cost, 308); the meridian power rises each time. Learning the second one
    // (100) with 56 dao left is refused and nothing is spent.
    [Fact]
    public void MeridianFromTheHost()
    {
        string row = "FunctionalPanel/Meridian/ScrollView/Item(Clone)";
        string[] shows = HostRun.Run(m_level10("@d#400@", "@g#0@"),
            "click FunctionalList/Meridian\nclick " + row + "/UIButton\nshow\n" +
            "click " + row + "/UIButton\nclick " + row + "/UIButton\nshow\n" +
            "click " + row + "/UIButton_M1\nshow\nclick " + row + "#2/UIButton\nshow\nquit\n").Split("== UIMain");
        Assert.Equal(5, shows.Length);
        Assert.Contains("Dao/Num: 390", shows[1]);
        Assert.Contains(row + "/Level: LV1", shows[1]);
        Assert.Contains("PowerInfo/Skill/Num: 2", shows[1]);
        Assert.Contains("Dao/Num: 365", shows[2]);
        Assert.Contains(row + "/Level: LV3", shows[2]);
        Assert.Contains("PowerInfo/Skill/Num: 6", shows[2]);
        Assert.Contains(row + "/UIButton_M1/Cost: 308", shows[2]);
        Assert.Contains("Dao/Num: 56", shows[3]);
        Assert.Contains(row + "/Level: LV13", shows[3]);
        Assert.Contains("PowerInfo/Skill/Num: 35", shows[3]);
        Assert.Contains(row + "#2/UIButton/Cost: 100", shows[4]);
        Assert.Contains("Dao/Num: 56", shows[4]);
        Assert.Contains(row + "#2/Level: LV0", shows[4]);
    }

    // From the host: composing 九天玄女 raises the all power rate by 18% (her first level's 8% and her
    // effect's 10%); the learned meridian (LV10, 25 at a rate of 0) and UIMain's total follow at once.
    [Fact]
    public void AllPowerRateMovesTheMeridiansTotal()
    {
        string dir = HostRun.NewDataDir();
        HostRun.Run(dir, Gm + m_gm("@l#20@") + m_gm("@d#1000@") + m_gm("@goods#700004#50@") + "quit\n");
        string[] shows = HostRun.Run(dir, "click FunctionalList/Meridian\nclick FunctionalPanel/Meridian/ScrollView/Item(Clone)/UIButton\n" +
            "click FunctionalPanel/Meridian/Head/UIButtonUp\nshow\nclick FunctionalList/Immortal\n" +
            "click FunctionalPanel/Immortal/ScrollView/Item(Clone)\nshow\nquit\n").Split("== UIMain");
        Assert.Equal(3, shows.Length);
        Assert.Contains("PowerInfo/Skill/Num: 25\n", shows[1]);
        Assert.Contains("== UIGetImmortal", shows[2]);
        Assert.Contains("PowerInfo/Skill/Num: 27\n", shows[2]);
    }

    // From the host: learn 灵力基础 and level it, activate it from the skill bar (30 s), it goes to
    // its 300 s cooldown, and 5 gold (a gold a started minute) clears the cooldown.
    [Fact]
    public void SkillFromTheHost()
    {
        string row = "FunctionalPanel/Player/ScrollView/Item(Clone)";
        string button = "SkillButtonList/Item(Clone)/Root";
        string[] shows = HostRun.Run(m_level10("@d#1000@", "@g#100@"),
            "click FunctionalList/Player\nclick " + row + "/UIButton\nclick " + row + "/UIButton\nshow\n" +
            "click FunctionalPanel/Player/Close\nclick " + button + "\nshow\nwait 31\nshow\n" +
            "click " + button + "\nclick Button/Gold\nshow\nquit\n").Split("== UIMain");
        Assert.Equal(5, shows.Length);
        Assert.Contains(row + "/Level: LV2", shows[1]);
        Assert.Contains("Dao/Num: 982", shows[1]);
        Assert.Contains(button + "/Text: 00:30", shows[2]);
        Assert.Contains(button + "/Text: 04:59", shows[3]);
        Assert.Contains("Gold/Num: 95", shows[4]);
        Assert.DoesNotContain(button + "/Text", shows[4]);
    }

    // The cost: x10 charges what its button shows, the sum of ten single levels; a hurt meridian
    // heals for 12 gold an hour of its 24 hours, and a hurt one adds nothing to the total power.
    [Fact]
    public void MeridianCosts()
    {
        m_newGame();
        Player p = Player.Current;
        MeridianCore core = MeridianCore.Instance;
        MeridianInfo m = core.GetAllMeridianInfo()[0];
        p.AddDao(1000000, this, "test");
        p.AddGold(1000, this, "test");
        core.Unlock(m.ID, null);
        XNumber single = 0;
        for (int i = 2; i <= 11; i++)
            single += GameFormula.Meridian_Cost(i, 0, 10, 0);
        Assert.Equal((double)single, (double)m.LevelUp10Cost, 3);
        XNumber dao = p.CurDao;
        core.LevelUp(m.ID, 10, null);
        Assert.Equal(11, m.Level);
        Assert.Equal((double)(dao - single), (double)p.CurDao, 3);

        XNumber power = core.TotalMeridianValue;
        Assert.Same(m, core.RandomHurt());
        Assert.Equal(0, (double)core.TotalMeridianValue);
        Assert.Equal(24 * 12, core.GetRecoverCost(m.ID));
        XNumber gold = p.Gold;
        core.Recover(m.ID, 0, null);
        Assert.False(m.IsHurt);
        Assert.Equal((double)gold - 24 * 12, (double)p.Gold);
        Assert.Equal((double)power, (double)core.TotalMeridianValue);
    }

    // The level rule: a meridian levels up to its evolve level (meridian_evolve_level) and no
    // further; a skill is learned only from its unlock_level.
    [Fact]
    public void LevelRule()
    {
        m_newGame();
        Player p = Player.Current;
        p.AddDao(new XNumber(1f, 10), this, "test");
        MeridianInfo m = MeridianCore.Instance.GetAllMeridianInfo()[0];
        MeridianCore.Instance.Unlock(m.ID, null);
        MeridianCore.Instance.LevelUp(m.ID, 1000, null);
        Assert.Equal(100, m.EvolveLevel);
        Assert.Equal(100, m.Level);
        XNumber dao = p.CurDao;
        MeridianCore.Instance.LevelUp(m.ID, 1, null);
        Assert.Equal(100, m.Level);
        Assert.Equal((double)dao, (double)p.CurDao);

        PlayerSkillCore skills = PlayerSkillCore.Instance;
        skills.Unlock(10001, null); // unlock_level 5
        Assert.True(skills.GetSkill(10001).IsLock);
        skills.Unlock(10005, null); // unlock_level 1
        Assert.False(skills.GetSkill(10005).IsLock);
        Assert.Equal(1, skills.GetSkill(10005).Level);
    }

    // The cooldown rule: an active skill goes to its cooldown when its active time is over, counted
    // from the end of the active time; it is idle again when the cooldown is over or cleared.
    [Fact]
    public void CooldownRule()
    {
        m_newGame();
        Player.Current.AddDao(1000, this, "test");
        Player.Current.AddGold(100, this, "test");
        PlayerSkillCore skills = PlayerSkillCore.Instance;
        skills.Unlock(10005, null);
        PlayerSkillInfo s = skills.GetSkill(10005);
        skills.Active(10005, null);
        Assert.Equal(SkillState.Active, s.State);
        long now = DateTimeManager.Now;
        s.ActiveTS = now - s.ActiveTime - 1000;
        ((PlayerSkillAgent)s).Skill.CheckState();
        Assert.Equal(SkillState.CD, s.State);
        Assert.Equal(now - 1000, s.CDTS);
        Assert.Equal(5, skills.GetClearCDGoldCost(10005));
        XNumber gold = Player.Current.Gold;
        skills.ClearCD(10005, 0, null);
        Assert.Equal(SkillState.Idle, s.State);
        Assert.Equal((double)gold - 5, (double)Player.Current.Gold);

        skills.Active(10005, null);
        s.ActiveTS = now - s.ActiveTime - s.CD - 1000;
        ((PlayerSkillAgent)s).Skill.CheckState();
        Assert.Equal(SkillState.Idle, s.State);
    }
}
