using UnityEngine;
using UnityEngine.Host;
using Xunit;

[Collection("Engine")]
public class EffectTests
{
    // A buff runs from its start for its effect_time on the engine clock, then BuffCore ends it
    // and says so.
    [Fact]
    public void BuffEndsAtItsTime()
    {
        Lua.Instance.Init(null);
        if (GameObject.Find("XTimer") == null)
            new GameObject("XTimer").AddComponent<XTimer>();
        BuffCore core = BuffCore.Instance;
        core.loadSaveString(null);
        Engine.Frame(1f);
        int ended = 0;
        core.OnBuffStop += b => ended++;

        Assert.Null(core.Start(3));
        BuffInfo buff = core.GetAllBuffInfo()[0];
        Assert.Equal(3600000, buff.KeepTime);
        Assert.True(core.ExistEffect(EFFECTIDS.EFFECT_ATTR_SKILL_ALL_CD));

        Engine.Frame(3590f);
        Assert.Single(core.GetAllBuffInfo());
        Engine.Frame(12f);
        Engine.Frame(1f);
        Assert.Empty(core.GetAllBuffInfo());
        Assert.False(core.ExistEffect(EFFECTIDS.EFFECT_ATTR_SKILL_ALL_CD));
        Assert.Equal(1, ended);
    }
}
