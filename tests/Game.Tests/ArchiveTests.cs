using System;
using System.IO;
using Xunit;

public class ArchiveTests
{
    /// <summary>
    /// A new game starts when there is no save; the player's gold saved by SaveAll comes back from
    /// the file on the next start, and the file is not plain text.
    /// </summary>
    [Fact]
    public void SaveIsWrittenAndReadBack()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "archive-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        DateTimeManager.Start();
        string file = FileUtils.FilePath("save/GameArchive");
        if (File.Exists(file))
            File.Delete(file);

        Archive.StartLocalSavedGame(null);
        Assert.True(Archive.GameArchive.Get<long>("create_ts") > 0);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Player.Current.AddGold(1234, this, "TEST");
        long gold = (long)Player.Current.Gold;
        Archive.SaveAll(false);

        Assert.True(File.Exists(file));
        Assert.DoesNotContain("gold", File.ReadAllText(file));
        Player.Current.Clear();
        Archive.StartLocalSavedGame(null);
        Archive.LoadData(Player.Current);
        Assert.Equal(gold, (long)Player.Current.Gold);
        Assert.True(Archive.GameArchive.Get<long>("save_ts") > 0);
    }
}
