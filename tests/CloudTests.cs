/*
 * Tests of how PluginMgr syncs the player's values with the in-memory cloud store that
 * NPBinding.CloudServices holds. Each test starts the game, fills the cloud or the local save, and
 * then calls InitNPCloud followed by CheckCloudState, which drives the choice and the merge. Later
 * calls such as MergeNPCloudData, NPCloudSync or SaveNPCloudData rework values that are already
 * synced. The assertions read both sides afterwards: the cloud through GetLong and GetList, and
 * the player's side through DataMgr, PluginMgr or a fresh Program.Boot that reads the save file
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VoxelBusters.NativePlugins;
using Xunit;

public class CloudTests
{
    /// <summary>
    /// This reads NPBinding on every use, so it follows the store after a test swaps it in.
    /// </summary>
    static CloudServices Cloud => NPBinding.CloudServices;

    /// <summary>
    /// An unset key reads null and would make Cast throw, so this is called only on keys the test
    /// expects to be written.
    /// </summary>
    static int[] CloudList(string key)
    {
        return Cloud.GetList(key).Cast<int>().ToArray();
    }

    /// <summary>
    /// A cloud that another device has written, and this device's player on Use.
    /// </summary>
    static PluginMgr StartWithUsedCloud()
    {
        PluginMgr plugin = Game.Start();
        // Any "FirstSet" value makes the cloud count as one another device wrote, and 333 is the
        // value an upload itself writes.
        Cloud.SetLong("FirstSet", 333);
        DataMgr.Instance.SetCloudSyncType(FileSaveData.CloudSyncType.Use);
        return plugin;
    }

    [Fact]
    public void CloudInitTellsTheListeners()
    {
        PluginMgr plugin = Game.Start();
        bool told = false;
        plugin.AddNoticeCloudInitResult(success => told = success);
        plugin.InitNPCloud();
        Assert.Equal(PluginMgr.CloudInitState.InitSuccess, plugin.GetNPCloudInitState());
        Assert.True(told);
    }

    [Fact]
    public void FirstChoiceOnAFreshCloudUploadsEverything()
    {
        PluginMgr plugin = Game.Start();
        DataMgr.Instance.SetLastClearLevel(5);
        DataMgr.Instance.SetDefenceLevelBestScore(2, 70);
        plugin.SetStoryModeGoldRewardInfo(1, 59, 2);
        plugin.AddGold(40);
        plugin.UseGold(10);
        plugin.InitNPCloud();

        // The cloud was never written, so no choice is offered; the player is put on Use and every
        // key is uploaded.
        Assert.False(plugin.CheckCloudState());
        Assert.Equal(FileSaveData.CloudSyncType.Use, DataMgr.Instance.GetCloudSyncType());
        Assert.True(plugin.EnableCloudSync());
        Assert.Equal(new long[] { 333, 5, 70, 40, 10 },
            new[] { "FirstSet", "LCL", "SurvivalRecord_2", "GoldGot", "GoldGotUse" }.Select(Cloud.GetLong));
        Assert.Equal(2, CloudList("LCI_1_59")[(int)DataMgr.LevelClearInfo.RewardStateInfo]);
        Assert.All(new[] { "LCI_0_0", "Option", "Skin", "RewordState", "ItemGot", "ItemUse" }, key => Assert.NotNull(Cloud.GetList(key)));
    }

    [Fact]
    public void ChoiceShowsTheCloudSummaryAndNoUseLeavesTheCloudAlone()
    {
        PluginMgr plugin = Game.Start();
        Cloud.SetLong("FirstSet", 333);
        Cloud.SetLong("LCL", 7);
        Cloud.SetList("LCI_0_2", new List<int> { 0, 0, 0, 2, 0 });
        Cloud.SetList("LCI_1_2", new List<int> { 0, 1, 0, 3, 0 });
        Cloud.SetList("LCI_0_5", new List<int> { 0, 0, 0, 1, 0 });
        Cloud.SetLong("SurvivalRecord", 10);
        Cloud.SetLong("SurvivalRecord_2", 5);
        Cloud.SetLong("GoldGot", 300);
        Cloud.SetLong("GoldGotUse", 120);
        plugin.InitNPCloud();

        Assert.True(plugin.CheckCloudState());
        PluginMgr.CloudDataInfo info = plugin.GetCurrentCloudDataInfo();
        // The gold summary of 180 is the 300 gold got less the 120 used. A star count of 4 fits
        // taking each level's larger count across both difficulties (3 for level 2, 1 for level
        // 5). A survival best of 15 fits 10 plus 5.
        Assert.Equal(new[] { 7, 4, 15, 180 }, new[] { info.lastLevel, info.starCount, info.survivalBest, info.gold });

        // After choosing NoUse, neither side changes the other: the cloud's level 7 never reaches
        // the save, and the extra gold never reaches the cloud.
        DataMgr.Instance.SetCloudSyncType(FileSaveData.CloudSyncType.NoUse);
        Assert.False(plugin.CheckCloudState());
        plugin.AddGold(5);
        Assert.Equal(0, DataMgr.Instance.GetLastClearLevel());
        Assert.Equal(300, Cloud.GetLong("GoldGot"));
    }

    [Fact]
    public void ChangesAreSavedOnceTheFirstUploadIsDone()
    {
        PluginMgr plugin = Game.Start();
        plugin.InitNPCloud();
        plugin.AddGold(10);
        // Before CheckCloudState has run, changes stay local.
        Assert.Equal(0, Cloud.GetLong("GoldGot"));

        plugin.CheckCloudState();
        plugin.AddGold(5);
        plugin.UseGold(3);
        plugin.AddItemCount(1, 2);
        plugin.UseItem(1, 1);
        plugin.InitPF();
        plugin.InitDailyRewardState();
        plugin.CheckDailyLogin();
        // The total of 15 is the 10 earned before the first upload plus the 5 after it.
        Assert.Equal(15, Cloud.GetLong("GoldGot"));
        Assert.Equal(3, Cloud.GetLong("GoldGotUse"));
        Assert.Equal(2, CloudList("ItemGot")[1]);
        Assert.Equal(1, CloudList("ItemUse")[1]);
        Assert.Equal(DateTime.UtcNow.ToString("d", CultureInfo.InvariantCulture), Cloud.GetList("RewordState")[0]);
    }

    [Fact]
    public void MergeTakesWhatIsLargerInTheCloudAndKeepsIt()
    {
        PluginMgr plugin = StartWithUsedCloud();
        Cloud.SetLong("LCL", 9);
        Cloud.SetLong("SurvivalRecord_2", 50);
        Cloud.SetList("Option", new List<int> { 1, 1, 2, 1, 1 });
        Cloud.SetList("Skin", new List<int> { 3, 1, 3 });
        Cloud.SetLong("GoldGot", 200);
        Cloud.SetLong("GoldGotUse", 50);
        Cloud.SetList("ItemGot", new List<int> { 0, 4 });
        Cloud.SetList("ItemUse", new List<int> { 0, 1 });
        plugin.InitNPCloud();

        Assert.False(plugin.CheckCloudState());
        Assert.True(plugin.EnableCloudSync());
        // This gold sum is the cloud's 200 earned less its 50 used, and 3 items is 4 got less 1
        // used.
        Assert.Equal(150, plugin.GetGoldSum());
        Assert.Equal(3, plugin.GetItemCountSum(1));

        // Booting again re-reads SaveData.json, so these checks prove the merged values were
        // written to the file, not just held in memory.
        Program.Boot();
        DataMgr data = DataMgr.Instance;
        // The "Option" list follows OptionInfo order, so the cloud's difficulty of 2 lands here.
        // The first entry of "Skin" is the selected skin, 3, and the rest are opened skins.
        Assert.Equal(new[] { 9, 50, 2, 3 }, new[] { data.GetLastClearLevel(), data.GetDefenceLevelScore(2), data.GetCurrentDifficulty(), data.GetSelectedSkin() });
        Assert.True(data.GetShowReviewPopup() && data.NoAds() && data.GetDetaileButtonHold() && data.GetAllSkillOpen());
        Assert.True(data.GetSkinOpen(1) && data.GetSkinOpen(3));
    }

    [Fact]
    public void MergeUploadsWhatIsLargerHere()
    {
        PluginMgr plugin = StartWithUsedCloud();
        Cloud.SetLong("LCL", 9);
        Cloud.SetLong("GoldGot", 200);
        Cloud.SetList("Option", new List<int> { 0, 0, 0, 0, 0 });
        Cloud.SetList("Skin", new List<int> { 0, 1, 3 });
        DataMgr data = DataMgr.Instance;
        data.SetLastClearLevel(12);
        data.SetDefenceLevelBestScore(1, 70);
        data.SetNoAds(true);
        data.AddSkinOpen(1);
        data.AddSkinOpen(5);
        plugin.AddGold(500);
        plugin.InitNPCloud();
        plugin.CheckCloudState();

        Assert.Equal(new long[] { 12, 70, 500 }, new[] { "LCL", "SurvivalRecord_1", "GoldGot" }.Select(Cloud.GetLong));
        Assert.Equal(1, CloudList("Option")[(int)DataMgr.OptionInfo.noAds]);
        // After the selected skin come this device's opened skins, 1 and 5, and then the cloud's
        // 3, which also becomes open here.
        Assert.Equal(new[] { 0, 1, 5, 3 }, CloudList("Skin"));
        Assert.True(data.GetSkinOpen(3));
    }

    [Fact]
    public void MergedFlagsOnlyMoveFromZeroToOne()
    {
        PluginMgr plugin = StartWithUsedCloud();
        Cloud.SetList("Option", new List<int> { 0, 0, 1, 0, 0 });
        DataMgr data = DataMgr.Instance;
        data.SaveShowReviewPopup();
        data.SetAllSkillOpen(true);
        data.SetDetaileButtonHold(true);
        plugin.InitNPCloud();
        plugin.CheckCloudState();

        Assert.True(data.GetShowReviewPopup() && data.GetAllSkillOpen());
        Assert.False(data.GetDetaileButtonHold());
        // In OptionInfo order, the review and all-skill flags set here reach the cloud, and the
        // cloud's difficulty of 1 is kept.
        Assert.Equal(new[] { 1, 0, 1, 0, 1 }, CloudList("Option"));
    }

    [Fact]
    public void MergedLevelRecordsKeepTheLargerOfEachEntry()
    {
        PluginMgr plugin = StartWithUsedCloud();
        Cloud.SetList("LCI_0_2", new List<int> { 30, 0, 80, 3, 0 });
        plugin.SetStoryModeGoldRewardInfo(0, 2, 2);
        plugin.InitNPCloud();
        plugin.CheckCloudState();
        // The cloud's first four entries are kept, and the local reward state of 2 fills entry 4.
        Assert.Equal(new[] { 30, 0, 80, 3, 2 }, CloudList("LCI_0_2"));

        Cloud.SetList("LCI_0_2", new List<int> { 10, 1, 90, 1, 3 });
        plugin.MergeNPCloudData();
        // Each entry takes the larger of the two values, as in DataMgr.CompareLevelInfo: for
        // example, 30 against 10 and 1 against 3.
        Assert.Equal(new[] { 30, 1, 90, 3, 3 }, CloudList("LCI_0_2"));
        var record = new List<int> { 0, 0, 0, 0, 0 };
        DataMgr.Instance.SetLevelClearInfo(ref record, 0, 2);
        Assert.Equal(new[] { 30, 1, 90, 3, 3 }, record);
        Assert.Equal(3, plugin.GetStoryModeGoldRewardInfo(0, 2));
    }

    [Fact]
    public void MergedRewardDatesFollowTheLaterClaim()
    {
        DateTime today = DateTime.UtcNow.Date, none = new DateTime(1, 1, 1);
        // Builds the eight reward dates as invariant short-date strings, padding the slots that
        // were never claimed with the year-1 default.
        List<string> Dates(params DateTime[] dates) => dates.Concat(Enumerable.Repeat(none, 8 - dates.Length)).Select(d => d.ToString("d", CultureInfo.InvariantCulture)).ToList();

        PluginMgr plugin = StartWithUsedCloud();
        plugin.InitPF();
        plugin.InitDailyRewardState();
        plugin.SaveDailyRewardState(0, today.AddDays(-1), true);
        Cloud.SetList("RewordState", Dates(today.AddDays(-5), none, none, none, none, today));
        plugin.InitNPCloud();
        plugin.CheckCloudState();
        Assert.True(plugin.GotDailyReward(5));
        // The cloud's cycle wins, with its claim made today, so no reward is due.
        Assert.False(plugin.CheckDailyLogin());

        Cloud.SetList("RewordState", Dates(today.AddDays(-2)));
        plugin.MergeNPCloudData();
        // An older cloud cycle, last claimed two days ago, is replaced by the kept one, which has
        // today's claim.
        Assert.Equal(Dates(today.AddDays(-5), none, none, none, none, today), Cloud.GetList("RewordState").Cast<string>());
    }

    [Fact]
    public void RewardDatesMergeBetweenDevicesWithOtherDateFormats()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            PluginMgr plugin = Game.Start();
            plugin.InitPF();
            plugin.InitDailyRewardState();
            plugin.InitNPCloud();
            plugin.CheckCloudState();
            // The claim is saved under a day-before-month culture and read back under a
            // month-before-day one.
            plugin.SaveDailyRewardState(0, new DateTime(2026, 3, 14), true);
            plugin.SaveNPCloudData(PluginMgr.SaveCloudType.RewardState);
            CloudServices cloud = Cloud;

            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            plugin = StartWithUsedCloud();
            // Carries the first device's cloud into the second start.
            NPBinding.CloudServices = cloud;
            plugin.InitDailyRewardState();
            plugin.InitNPCloud();
            plugin.CheckCloudState();
            // The stored player-data value packs the claimed day as year, month and day digits, so
            // the test passes only if the date was read correctly across the two cultures.
            Assert.Equal(20260314, SIS.DBManager.GetPlayerData(plugin.GetDailyRewardKey(0)).AsInt);
        }
        finally
        {
            // Restoring the culture keeps the change from leaking into other tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void UseOnAnEmptyCloudUploadsEverything()
    {
        PluginMgr plugin = Game.Start();
        DataMgr.Instance.SetCloudSyncType(FileSaveData.CloudSyncType.Use);
        plugin.AddGold(40);
        plugin.InitNPCloud();
        plugin.CheckCloudState();

        Assert.True(plugin.EnableCloudSync());
        Assert.Equal(new long[] { 333, 40 }, new[] { "FirstSet", "GoldGot" }.Select(Cloud.GetLong));
    }

    [Fact]
    public void SyncRebuildsTheSummary()
    {
        PluginMgr plugin = Game.Start();
        plugin.InitNPCloud();
        Cloud.SetLong("LCL", 4);
        // The summary is built when the store initialises, and it does not change with later cloud
        // writes until NPCloudSync runs.
        Assert.Equal(0, plugin.GetCurrentCloudDataInfo().lastLevel);
        plugin.NPCloudSync();
        Assert.Equal(4, plugin.GetCurrentCloudDataInfo().lastLevel);
    }
}
