/*
 * Tests core helpers: message delivery, attribute formulas and their saving, conversion of config
 * values, XNumber to double, child lookup by path, and config tables read from Lua text. The
 * message test registers on the shared MessageCenter.Instance, and the conversion and config tests
 * call Lua.Instance.Init before reading Lua values; the other tests build their own objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void MessageCenterDeliversAndRemovesDuringDelivery()
    {
        var mc = MessageCenter.Instance;
        mc.RegisterMessage("Test_Msg");
        var got = new List<string>();
        MessageCenter.MessageHandle second = msg => got.Add("second");
        MessageCenter.MessageHandle first = null;
        // The first listener removes the second while the message is being delivered, so the
        // second must be skipped within the same send.
        first = msg => { got.Add("first:" + msg.Param[0]); mc.RemoveListener("Test_Msg", second); };
        mc.AddListener("Test_Msg", first);
        mc.AddListener("Test_Msg", second);

        mc.SendMessage(this, "Test_Msg", 7);
        // Only "first:7" is recorded: the removal made during delivery already applies to the
        // listener waiting its turn.
        Assert.Equal(new[] { "first:7" }, got);

        mc.RemoveListener("Test_Msg", first);
        // With no listeners left, SendMessage answers false and nothing more is recorded.
        Assert.False(mc.SendMessage(this, "Test_Msg", 8));
        Assert.Single(got);
    }

    class Attrs : AttributeGroup
    {
        public Attrs()
        {
            Define("a", 0, ConfigValueFlag.CanSave);
            Define("b");
            Formula("sum", g => g.Get("a") + g.Get("b"), new[] { "a", "b" });
            // The trailing 1 is the minimum kept for double_sum, which the first assertion below
            // relies on.
            Formula("double_sum", g => g.Get("sum") * 2, new[] { "sum" }, 1);
        }
    }

    [Fact]
    public void AttributeFormulaRecomputesWhenADependencyChanges()
    {
        var attrs = new Attrs();
        Assert.Equal(1, (int)attrs.Get("double_sum"));   // 0 kept at its minimum 1
        attrs.Set("a", 3);
        attrs.Set("b", 4);
        // a = 3 and b = 4 give sum 7, so double_sum is 14; a = 10 then gives sum 14 and double_sum
        // 28.
        Assert.Equal(14, (int)attrs.Get("double_sum"));
        attrs.Set("a", 10);
        Assert.Equal(28, (int)attrs.Get("double_sum"));

        var loaded = new Attrs();
        loaded.FromString(attrs.ToString(ConfigValueFlag.CanSave));   // only "a" is saved
        // The copy gets a = 10 but b keeps its default 0, so sum is 10 and double_sum is 20.
        Assert.Equal(20, (int)loaded.Get("double_sum"));
    }

    [Fact]
    public void ValueConvertReadsConfigValues()
    {
        Lua.Instance.Init(null);
        var tb = Lua.Instance.DoString("return { n = 3, big = 2.5e12, list = {1, 2, 3}, flag = 1 }") as SLua.LuaTable;

        Assert.True(ValueConvert.Convert<int>(tb["n"], out var n) && n == 3);
        // 2.5e12 is outside int's range, so it is read as an XNumber.
        Assert.True(ValueConvert.Convert<XNumber>(tb["big"], out var big) && (double)big == 2.5e12);
        Assert.True(ValueConvert.Convert<int[]>(tb["list"], out var list) && list.Length == 3 && list[2] == 3);
        Assert.True(ValueConvert.Convert<bool>(tb["flag"], out var flag) && flag);
        Assert.True(ValueConvert.Convert<GoodsType>("Gold", out var byName) && byName == GoodsType.Gold);
        // A number converts to the enum by its value, so 2.0 gives Gold just as the name does.
        Assert.True(ValueConvert.Convert<GoodsType>(2.0, out var byNum) && byNum == GoodsType.Gold);
        Assert.True(ValueConvert.Convert<XNumber>(new XNumber(1.5f, 3).ToString(), out var text) && text == new XNumber(1.5f, 3));
        Assert.False(ValueConvert.Convert<int>("abc", out _));
    }

    // Beyond a double's range an XNumber converts to 0 when tiny and keeps its sign when huge.
    [Fact]
    public void XNumberPastTheDoubleRangeKeepsItsSign()
    {
        Assert.Equal(0, new XNumber(1f, -80).ToValue());
        Assert.Equal(double.MinValue, new XNumber(-1f, 80).ToValue());
        Assert.Equal(double.MaxValue, new XNumber(1f, 80).ToValue());
    }

    [Fact]
    public void GetChildFindsPathsAndGivesNullWhenAbsent()
    {
        var root = new GameObject("root").transform;
        var a = new GameObject("a").transform;
        a.SetParent(root, false);
        var b = new GameObject("b").transform;
        b.SetParent(a, false);

        Assert.Same(b, UnityEx.GetChild<Transform>(root, "a/b"));
        Assert.Same(b, root.GetChild<Transform>("a/b"));
        Assert.Null(root.GetChild<Transform>("a/c"));
        // The path exists, but b has no Camera component, so the lookup gives null.
        Assert.Null(root.GetChild<Camera>("a/b"));
    }

    [Fact]
    public void ConfigTableLoadsFromLuaText()
    {
        Lua.Instance.Init(null);
        var configs = new TimeValueConfigs();
        Assert.True(configs.LoadString("return { {id = 'Hour'; desc = 'one hour'; value = 3600}, {id = 'Day'; desc = 'one day'; value = 86400} }"));

        // The row is looked up by the value of TimeMeasurement.Day, and its id in the Lua text is
        // 'Day'.
        var day = configs.Get((long)TimeMeasurement.Day);
        Assert.Equal(86400L, day.Get<long>("value"));
        Assert.Equal("one day", day.Get<string>("desc"));
        Assert.Equal(2, configs.Count);
    }
}
