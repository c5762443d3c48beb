using System;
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
}
