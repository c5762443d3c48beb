using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    /// <summary>
    /// A new game shows UIMain with the realm, level, gold and dao from the data.
    /// </summary>
    [Fact]
    public void NewGameOpensUIMainWithItsTexts()
    {
        string screen = HostRun.Run(HostRun.NewDataDir(), "show\nquit\n");

        Assert.Contains("== UIMain", screen);
        Assert.Contains("Title/Title: 炼气", screen);
        Assert.Contains("PlayerInfo/Level: 第1层", screen);
        Assert.Contains("Gold/Num: 0", screen);
        Assert.Contains("Dao/Num: 0", screen);
    }

    /// <summary>
    /// Gold gained in one run (a GM code in the settings' code box) is saved on quit and shown on the next start.
    /// </summary>
    [Fact]
    public void SavedGoldSurvivesARestart()
    {
        string dir = HostRun.NewDataDir();
        HostRun.Run(dir, "click PlayerInfo/Head\nclick Root/TablePanel/Soul/Setting\n" +
            "type TablePanel/Archive/InputField @g#500@\nclick TablePanel/Archive/OK\nquit\n");

        Assert.Contains("Gold/Num: 500", HostRun.Run(dir, "show\nquit\n"));
    }

    /// <summary>
    /// A name set in the heads tab, a quote in it, is saved on quit and shown on the next start.
    /// </summary>
    [Fact]
    public void ANameWithAQuoteSurvivesARestart()
    {
        string dir = HostRun.NewDataDir();
        HostRun.Run(dir, "click PlayerInfo/Head\nclick Root/TableButton/Heads\n" +
            "type Root/TablePanel/Heads/Name/InputField 李\"四\nclick Root/TablePanel/Heads/Buttons/OK\nquit\n");

        Assert.Contains("PlayerInfo/Name: 李\"四\n", HostRun.Run(dir, "show\nquit\n"));
    }
}
