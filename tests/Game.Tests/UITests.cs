using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[Collection("Engine")]
public class UITests
{
    // The level-up (MainSceneView.OnLevelEnd) waits for its animation's end: frames advance on the
    // engine clock, then AfterEnd hides the object and OnEndCallback runs once.
    [Fact]
    public void AnimationEndsOnTheEngineClockThenHidesAndCallsBack()
    {
        XYZAnimation ani = XYZAnimationManager.Get("Package/Prefabs/LevelUp");
        ani.Frames = new Sprite[3];
        ani.FPS = 10;
        ani.AutoPlay = false;
        ani.AfterEnd = AnimationEndState.Hide;
        var frames = new List<int>();
        int ended = 0;
        ani.OnFrameCallBack = f => frames.Add(f);
        ani.OnEndCallback = () => ended++;
        ani.Play();

        Engine.Frame(0.25f);
        Assert.Equal(new[] { 1, 2 }, frames);
        Assert.Equal(0, ended);
        Assert.True(ani.gameObject.activeSelf);

        Engine.Frame(0.25f);
        Assert.Equal(1, ended);
        Assert.False(ani.gameObject.activeSelf);
        Engine.Frame(0.25f);
        Assert.Equal(1, ended);
    }

    // A function panel (PanelManager) with its list starts hidden: its Canvas is off after Init.
    [Fact]
    public void APanelStartsHidden()
    {
        var panel = new GameObject("Elixir");
        Canvas canvas = panel.AddComponent<Canvas>();
        new GameObject("ScrollView").AddComponent<XScrollView>().transform.SetParent(panel.transform, false);
        Assert.True(panel.AddComponent<ElixirPanel>().Init());
        Assert.False(canvas.enabled);
    }
}
