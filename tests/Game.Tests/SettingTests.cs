using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
    /// A cloud slot is kept a version (AppliactionUtils' version code): version 2 reads its own data after
    /// version 3 has written.
    /// </summary>
    [Fact]
    public void EachVersionKeepsItsOwnCloudSlot()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", HostRun.NewDataDir());
        EasyMobile.GameServices.Init();
        try
        {
            CommonGameServer.WriteSavedGameData(CommonGameServer.SavedGameName.userSaved, new byte[] { 2 }, "", 0, null, 2);
            CommonGameServer.WriteSavedGameData(CommonGameServer.SavedGameName.userSaved, new byte[] { 3 }, "", 0, null, 3);
            byte[] got = null;
            CommonGameServer.ReadSavedGameData(CommonGameServer.SavedGameName.userSaved, (data, err) => got = data, 2);
            Assert.Equal(new byte[] { 2 }, got);
        }
        finally { EasyMobile.GameServices.SignOut(); }
    }

    /// <summary>
    /// The time setting's daytime server (on this machine) answers a time five hours off: UIDateTimeError opens
    /// and neither the pause nor the quit writes a save. The host runs one frame a command until the server has
    /// answered it (the game reads the answer inside a frame), so the commands after that come when the check is
    /// done.
    /// </summary>
    [Fact]
    public void FarOffWebTimeOpensTheClockErrorAndBlocksTheSave()
    {
        var answered = new ManualResetEventSlim();
        var server = new TcpListener(IPAddress.Loopback, 8013);
        server.Start();
        Task.Run(() =>
        {
            try
            {
                while (true)
                    using (var c = server.AcceptTcpClient())
                    {
                        // A daytime server answers in UTC.
                        string t = DateTime.UtcNow.AddHours(5).ToString("yyyy-MM-dd HH:mm:ss");
                        byte[] b = Encoding.ASCII.GetBytes("\n61023 " + t + " 00 0 0 0.0 UTC(NIST) *\n");
                        c.GetStream().Write(b, 0, b.Length);
                        answered.Set();
                    }
            }
            catch (Exception) { }
        });
        string dir = HostRun.NewDataDir();
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["GAME_DATA_DIR"] = dir;
        try
        {
            using (var host = Process.Start(info))
            {
                host.ErrorDataReceived += (s, e) => { };
                host.BeginErrorReadLine();
                Task<string> screen = host.StandardOutput.ReadToEndAsync();
                for (int i = 0; i < 600 && !answered.Wait(100); i++)
                {
                    host.StandardInput.Write("wait 0.1\n");
                    host.StandardInput.Flush();
                }
                Assert.True(answered.IsSet);
                host.StandardInput.Write("pause\nshow\nquit\n");
                host.StandardInput.Close();
                Assert.True(host.WaitForExit(120000));
                Assert.Contains("== UIDateTimeError", screen.Result);
                Assert.Contains("Diff: 相差：-1", screen.Result);
            }
            Assert.False(File.Exists(Path.Combine(dir, "save", "GameArchive")));
        }
        finally { server.Stop(); }
    }
}
