using System;
using System.IO;
using EasyMobile;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class ChargeTests : IDisposable
{
    // The charges are kept in the process's save folder: the tests after these start without them.
    public void Dispose() { m_deleteSaves(); }

    internal static void m_deleteSaves()
    {
        foreach (string f in new[] { "save/GameArchive", "save/ArchiveSingleton" })
            if (File.Exists(FileUtils.FilePath(f))) File.Delete(FileUtils.FilePath(f));
    }

    static void m_newGame()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "charge-test-" + Guid.NewGuid()));
        Singleton<Lua>.Instance.Init(null);
        LanguageConfigs.LanguageType = "zh_CN";
        DateTimeManager.Start();
        if (InAppPurchasing.Products.Count == 0)
            foreach (var cfg in Configs<ChargeConfigs, ChargeConfig>.Instance.GetAll())
                InAppPurchasing.Products.Add(new IAPProduct(cfg.SID, cfg.SID, cfg.Get<string>("price")));
        // The data folder is the process's first one (FileUtils keeps it): start from no save.
        m_deleteSaves();
        Archive.StartLocalSavedGame(null);
        Player.Current.Clear();
        Archive.LoadData(Player.Current);
        VipCore.Instance.Init(Archive.ArchiveSingleton, Archive.GameArchive);
        ChargeCore.Instance.GetAllItems();
    }

    // A purchase the store reports is recorded and credited once; the same order id again is refused.
    [Fact]
    public void CompletedPurchaseCreditsOnce()
    {
        m_newGame();
        string order = "GPA." + Guid.NewGuid();
        InAppPurchasing.CompletePurchaseForTest("item3", order);
        InAppPurchasing.CompletePurchaseForTest("item3", order);

        Assert.Equal(300, Archive.ArchiveSingleton.ChargeGold);
        Assert.Equal(10, Archive.ArchiveSingleton.ChargeImmortal);
        Assert.Single(Archive.ArchiveSingleton.GetChargeRecode());
        Assert.Equal(300, (long)Player.Current.Gold);
    }

    // VIP experience is the charged gold; a level is reached at the vip table's total (60, 300, 1000 ...).
    [Fact]
    public void VipLevelFollowsTheChargeTotal()
    {
        m_newGame();
        Assert.Equal(0, VipCore.Instance.Level);
        InAppPurchasing.CompletePurchaseForTest("item1", "GPA." + Guid.NewGuid());
        Assert.Equal(1, VipCore.Instance.Level);
        InAppPurchasing.CompletePurchaseForTest("item3", "GPA." + Guid.NewGuid());
        Assert.Equal(2, VipCore.Instance.Level);
        InAppPurchasing.CompletePurchaseForTest("item4", "GPA." + Guid.NewGuid());
        Assert.Equal(3, VipCore.Instance.Level);
    }

    // The month card's gold is claimed once a day while the card has days left, and not after they ran out.
    [Fact]
    public void MonthCardClaimsOnceADayUntilItRunsOut()
    {
        m_newGame();
        bool got = true;
        VipCore.Instance.GetMoonGold(s => got = s);
        Assert.False(got);

        InAppPurchasing.CompletePurchaseForTest("item2", "GPA." + Guid.NewGuid());
        int days = VipCore.Instance.MoonLeftDay;
        Assert.True(days > 0);
        VipCore.Instance.GetMoonGold(s => got = s);
        Assert.True(got);
        VipCore.Instance.GetMoonGold(s => got = s);
        Assert.False(got);

        for (int d = 0; d < days; d++)
        {
            Engine.Frame(86400f);
            DateTimeManager.Update();
            VipCore.Instance.GetMoonGold(s => got = s);
            Assert.Equal(d < days - 1, got);
        }
        Assert.Equal(0, VipCore.Instance.MoonLeftDay);
    }

    // Without a listed code: an empty code answers 1 (used), a made-up one 2 (unknown), and nothing is given.
    [Fact]
    public void GiftCodesWithoutAValidCode()
    {
        m_newGame();
        Archive.LoadData(GiftCode.Instance);
        long gold = (long)Player.Current.Gold;
        Assert.Equal(1, GiftCode.Instance.Use(""));
        Assert.Equal(2, GiftCode.Instance.Use("ABCD1234EFGH"));
        Assert.Equal(2, GiftCode.Instance.Use("xyz"));
        Assert.Equal(gold, (long)Player.Current.Gold);
    }

    // From the host: the store answers a pack unpaid, the gold stays, and the history has no records.
    [Fact]
    public void StoreRefusesAPurchaseFromTheHost()
    {
        string screen = HostRun.Run(HostRun.NewDataDir(), "click Gold\nclick GoldPanel/Items/Item(Clone)#3\nshow\nclick CloseBG\n" +
            "click GoldPanel/TotalGold\ntype Check/InputField GPA.0000-0000\nclick Check/OK\nshow\nquit\n");
        Assert.Contains("GoldPanel/Items/Item(Clone)#3/Buy/Price: $4.99", screen);
        Assert.Contains("Text: 充值失败", screen);
        Assert.Contains("Gold/Num: 0", screen);
        Assert.Contains("Text: 暂无充值记录", screen);
        Assert.DoesNotContain("Items/Item(Clone)/ID", screen);
    }
}
