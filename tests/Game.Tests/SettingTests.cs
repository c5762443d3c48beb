using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class SettingTests
{
    const string OpenSettings = "click PlayerInfo/Head\nclick Root/TablePanel/Soul/Setting\n";

    /// <summary>
    /// The music volume and the language chosen in the settings come back after a restart, and the screens then
    /// show the chosen language's column.
    /// </summary>
    [Fact]
    public void VolumeAndLanguageSurviveARestart()
    {
        string dir = HostRun.NewDataDir();
        HostRun.Run(dir, OpenSettings + "click Tap/Set\nslide TablePanel/Setting/AudioBG/Slider 0.3\n" +
            "click TablePanel/Setting/Language/Setting\nclick Items/Item(Clone)#2\nclick Close\nquit\n");

        string screen = HostRun.Run(dir, "show\n" + OpenSettings + "click Tap/Set\nshow\nquit\n");
        Assert.Contains("TablePanel/Setting/AudioBG/Slider = 0.3", screen);
        Assert.Contains("Language/Type: 繁體中文(台灣)", screen);
        Assert.Contains("Title/Title: 煉氣", screen);
    }

    /// <summary>
    /// A backup to the cloud's user slot, restored after the gold changed, brings the backed-up gold back;
    /// restores are counted and one past the count is refused.
    /// </summary>
    [Fact]
    public void CloudBackupRestoresAndCountsRestores()
    {
        string dir = HostRun.NewDataDir();
        const string row2 = "TablePanel/Archive/SavedGames/List/Item(Clone)#2/";
        const string restore = OpenSettings + "click " + row2 + "Download\nclick Button/OK\nwait 2\n";
        string screen = HostRun.Run(dir, OpenSettings + "type TablePanel/Archive/InputField @g#500@\nclick TablePanel/Archive/OK\n" +
            "click Root/TablePanel/Soul/Setting\nclick " + row2 + "Upload\nclick Button/OK\nshow\nclick CloseBG\n" +
            "type TablePanel/Archive/InputField @g#700@\nclick TablePanel/Archive/OK\nclick Root/TableButton/Close\n" +
            restore + "quit\n");
        Assert.Contains("Text: 操作成功", screen);
        Assert.Contains("Gold/Num: 500", HostRun.Run(dir, "show\nquit\n"));

        screen = HostRun.Run(dir, restore + restore + OpenSettings + "click " + row2 + "Download\nshow\nquit\n");
        Assert.Contains(row2 + "Download/Text: 读取（剩余0次）", screen);
        Assert.Contains("Text: 读取次数已用完", screen);
    }

    /// <summary>
    /// With the time setting's daytime server (on this machine) answering a time hours off, the game marks its
    /// clock wrong and shows UIDateTimeError.
    /// </summary>
    [Fact]
    public void FarOffWebTimeOpensTheClockError()
    {
        var server = new TcpListener(IPAddress.Loopback, 8013);
        server.Start();
        Task.Run(() =>
        {
            try
            {
                while (true)
                    using (var c = server.AcceptTcpClient())
                    {
                        // The game reads the answer as Beijing time less eight hours.
                        string t = DateTime.Now.AddHours(-8 + 5).ToString("yyyy-MM-dd HH:mm:ss");
                        byte[] b = Encoding.ASCII.GetBytes("\n61023 " + t + " 00 0 0 0.0 UTC(NIST) *\n");
                        c.GetStream().Write(b, 0, b.Length);
                    }
            }
            catch (Exception) { }
        });
        try
        {
            // The check ends in real time while the game loads; a save loaded from the list restarts it and
            // shows the error.
            string screen = m_runAfterAPause(OpenSettings + "show\n" +
                "click TablePanel/Archive/SavedGames/List/Item(Clone)/Upload\nclick CloseBG\nclick TablePanel/Archive/AllSavedGame\nwait 2\nshow\nquit\n");
            Assert.Contains("TimeDiff: 时间差：-1799", screen);
            Assert.Contains("== UIDateTimeError", screen);
            Assert.Contains("Diff: 相差：-1799", screen);
        }
        finally { server.Stop(); }
    }

    // As HostRun.Run, with the commands sent two seconds (of wall time) after the start.
    static string m_runAfterAPause(string commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["GAME_DATA_DIR"] = HostRun.NewDataDir();
        using (var host = Process.Start(info))
        {
            host.ErrorDataReceived += (s, e) => { };
            host.BeginErrorReadLine();
            Thread.Sleep(2000);
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            string screen = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(120000));
            return screen;
        }
    }
}
