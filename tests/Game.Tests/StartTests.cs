using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// The host program run as a player runs it, in its own process with its own data folder.
/// </summary>
public class StartTests
{
    static string RunHost(string dataDir, string commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.Environment["GAME_DATA_DIR"] = dataDir;
        using (var host = Process.Start(info))
        {
            host.ErrorDataReceived += (s, e) => { };
            host.BeginErrorReadLine();
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            string screen = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(120000));
            return screen;
        }
    }

    static string NewDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid());
    }

    /// <summary>
    /// A new game shows UIMain with the realm, level, gold and dao from the data.
    /// </summary>
    [Fact]
    public void NewGameOpensUIMainWithItsTexts()
    {
        string screen = RunHost(NewDataDir(), "show\nquit\n");

        Assert.Contains("== UIMain", screen);
        Assert.Contains("Title/Title: 炼气", screen);
        Assert.Contains("PlayerInfo/Level: 第1层", screen);
        Assert.Contains("Gold/Num: 0", screen);
        Assert.Contains("Dao/Num: 0", screen);
    }
}
