using System;
using System.IO;
using Xunit;

/// <summary>
/// The main-screen tutorial and the XueYu tasks.
/// </summary>
[Collection("Engine")]
public class GuideTaskTests
{
    /// <summary>
    /// A new game prompts a tap; two taps end the step, which is saved: after a restart the
    /// first prompt does not come back.
    /// </summary>
    [Fact]
    public void AFinishedGuideStepStaysDoneAfterARestart()
    {
        string dir = HostRun.NewDataDir();
        string screen = HostRun.Run(dir, "show\ntap 360 700\nshow\ntap 360 700\nshow\nquit\n");
        string[] s = screen.Split("== UIMain");
        Assert.Contains("HotArea/Tips/text: 点击开始修炼", s[1]);
        Assert.Contains("HotArea/Tips/text: 再次点击修炼", s[2]);
        Assert.DoesNotContain("== UIGuide", s[3]);
        Assert.Contains("UIChatBubble/Text: 点我继续进行修炼哦", s[3]);

        Assert.DoesNotContain("点击开始修炼", HostRun.Run(dir, "show\nquit\n"));
    }

    // A new game's tasks, set up as the game does.
    static TaskManager m_newTasks()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "task-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        DateTimeManager.Start();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        Player.Current.LoadWarehouse();
        TaskManager tm = TaskManager.Instance;
        tm.loadSaveString(null);
        tm.Setup();
        return tm;
    }

    /// <summary>
    /// M001 goes CanAccept, Begin, Finish, Over; its reward (10 of goods 200001) comes once, a
    /// second Over gives nothing, "Task_Over" is sent, M002 opens, and the states load back.
    /// </summary>
    [Fact]
    public void ATaskGoesFromBeginToOverAndRewardsOnce()
    {
        TaskManager tm = m_newTasks();
        int overs = 0;
        MessageCenter.MessageHandle h = (msg) => { if ((msg.Sender as TaskInfo).ID == "M001") overs++; };
        MessageCenter.Instance.AddListener("Task_Over", h);

        Assert.Equal(TaskState.CanAccept, tm.CheckTaskState("M001"));
        Assert.Equal(TaskState.Waiting, tm.CheckTaskState("M002"));
        tm.Begin("M001");
        Assert.Equal(TaskState.Begin, tm.CheckTaskState("M001"));
        tm.Get("M001").Finish();
        Assert.Equal(TaskState.Finish, tm.CheckTaskState("M001"));

        XNumber had = Player.Current.Warehouse.Count(200001);
        tm.Over("M001");
        tm.Over("M001");
        MessageCenter.Instance.RemoveListener("Task_Over", h);
        Assert.Equal(TaskState.Over, tm.CheckTaskState("M001"));
        Assert.Equal((double)had + 10, (double)Player.Current.Warehouse.Count(200001));
        Assert.Equal(1, overs);
        Assert.Equal(TaskState.CanAccept, tm.CheckTaskState("M002"));

        tm.loadSaveString(tm.getSaveString());
        Assert.Equal(TaskState.Over, tm.CheckTaskState("M001"));
        Assert.Equal(TaskState.CanAccept, tm.CheckTaskState("M002"));
    }

    /// <summary>
    /// M001's reward holds the blacksmith's key (300001); the well's box takes it and ends M002,
    /// still begun (as its 打开 does): M002 is over with its 50 辟谷丹, and M003 opens and begins.
    /// </summary>
    [Fact]
    public void TheKeyFromM001EndsABegunM002()
    {
        TaskManager tm = m_newTasks();
        PlayerWarehouse wh = Player.Current.Warehouse;
        tm.Begin("M001");
        tm.Get("M001").Finish();
        tm.Over("M001");
        tm.Begin("M002");
        XNumber food = wh.Count(900005);

        Assert.True(wh.Del(300001, 1));
        tm.Over("M002");

        Assert.Equal(TaskState.Over, tm.CheckTaskState("M002"));
        Assert.Equal((double)food + 50, (double)wh.Count(900005));
        Assert.Equal(TaskState.CanAccept, tm.CheckTaskState("M003"));
        tm.Begin("M003");
        Assert.Equal(TaskState.Begin, tm.CheckTaskState("M003"));
    }
}
