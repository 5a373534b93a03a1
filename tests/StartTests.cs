/*
 * Checks start-up, PlayFab sign-in and the ad flow on a fresh game from Game.Start. Boot sets up
 * Unity Ads, and sign-in fetches the server time. Interstitials depend on the ads being
 * initialised, a cooldown on the engine clock and the no-ads setting. Close and reward notices go
 * to the listeners registered on the returned object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using PlayFab;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartInitialisesAdsAndPluginMgrOnce()
    {
        PluginMgr plugin = Game.Start();
        // Before any sign-in, today's reward index is -1.
        Assert.Equal(plugin.GetID(PluginMgr.AdServiceType.UnityAds, PluginMgr.IDType.AppID), Advertisement.gameId);
        Assert.Equal(-1, plugin.GetTodayRewardIdx());

        int closed = 0;
        plugin.AddNoticeAdClose(() => closed++);
        // Calling InitPluginMgr a second time must not register the close handling twice, so one
        // interstitial gives exactly one close notice.
        plugin.InitPluginMgr();
        plugin.AdMobShowInterstitial();
        Assert.Equal(1, closed);
    }

    [Fact]
    public void SignInGetsTheServerTime()
    {
        PluginMgr plugin = Game.Start();
        // With the title id cleared, InitPF fills in the placeholder id.
        PlayFabSettings.TitleId = null;
        plugin.InitPF();
        Assert.True(plugin.GetLoginComplete());
        Assert.True(plugin.ServerTimeCompleted());
        Assert.False(string.IsNullOrEmpty(plugin.GetUserID()));
        Assert.Equal("YOUR_PLAYFAB_TITLE_ID", PlayFabSettings.TitleId);
    }

    [Fact]
    public void FailedSignInAsksNoTimeAndAConfiguredTitleIdStays()
    {
        PluginMgr plugin = Game.Start();
        // A failed login leaves login, server time and daily login all false.
        plugin.PFLoginCallback(false);
        Assert.False(plugin.GetLoginComplete());
        Assert.False(plugin.ServerTimeCompleted());
        Assert.False(plugin.CheckDailyLogin());
        Assert.Equal(-1, plugin.GetTodayRewardIdx());

        // On a successful login, a title id that is already set is kept.
        PlayFabSettings.TitleId = "title";
        plugin.PFLoginCallback(true);
        Assert.Equal("title", PlayFabSettings.TitleId);
    }

    [Fact]
    public void InterstitialShowsOnceAdsAreInitialisedAndNoticesTheClose()
    {
        PluginMgr plugin = Game.Start();
        // With the game id cleared after Boot, interstitials are not ready until InitUnityAds runs
        // again.
        Advertisement.gameId = null;
        Assert.False(plugin.InterstiltialReady());
        Assert.False(plugin.AdMobShowInterstitial());

        plugin.InitUnityAds();
        int closed = 0;
        plugin.AddNoticeAdClose(() => closed++);
        Assert.True(plugin.InterstiltialReady());
        Assert.True(plugin.AdMobShowInterstitial());
        Assert.Equal(1, closed);
    }

    [Fact]
    public void InterstitialWaitsForTheCooldownAndStopsWithNoAds()
    {
        PluginMgr plugin = Game.Start();
        plugin.AddNoticeAdClose(() => { });
        // Showing an interstitial starts the cooldown. Time.skipped moves the engine clock
        // forward: 59 of the 60 seconds is not enough, while 60 is.
        plugin.AdMobShowInterstitial();
        Assert.False(plugin.InterstiltialReady());

        int coolTime = DataMgr.Instance.GetGameSettingData((int)GameSettingData.FullScreenAdsShowCoolTime);
        Assert.Equal(60, coolTime);
        Time.skipped = coolTime - 1;
        Assert.False(plugin.InterstiltialReady());
        Time.skipped = coolTime;
        Assert.True(plugin.InterstiltialReady());

        // The no-ads setting blocks interstitials but leaves rewarded ads ready.
        DataMgr.Instance.SetNoAds(true);
        Assert.False(plugin.InterstiltialReady());
        Assert.True(plugin.RewardAdsReady());
    }

    [Fact]
    public void RewardedAdNoticesTheRewardThenTheClose()
    {
        PluginMgr plugin = Game.Start();
        var notices = new List<string>();
        plugin.AddNoticeAdRewarded(() => notices.Add("rewarded"));
        plugin.AddNoticeAdClose(() => notices.Add("closed"));
        Assert.True(plugin.RewardAdsReady());
        Assert.True(plugin.AdMobShowRewardBasedVideo());
        // The reward notice comes before the close notice.
        Assert.Equal(new[] { "rewarded", "closed" }, notices);
    }

    [Fact]
    public void AdIdsAndListeners()
    {
        PluginMgr plugin = Game.Start();
        Assert.Equal("YOUR_ADMOB_INTERSTITIAL_UNIT_ID", plugin.GetID(PluginMgr.AdServiceType.ADMob, PluginMgr.IDType.FullScreen));
        Assert.Equal("rewardedVideo", plugin.GetID(PluginMgr.AdServiceType.UnityAds, PluginMgr.IDType.Reward));
        // The service value 2 gets the fallback id.
        Assert.Equal("unexpected_platform", plugin.GetID((PluginMgr.AdServiceType)2, PluginMgr.IDType.AppID));

        var notices = new List<string>();
        PluginMgr.NoticeAdClose removedClose = () => notices.Add("removed");
        PluginMgr.NoticeAdRewarded removedReward = () => notices.Add("removed");
        plugin.AddNoticeAdClose(() => notices.Add("closed"));
        plugin.AddNoticeAdClose(removedClose);
        // Removed listeners are never called.
        plugin.DeleteNoticeAdClose(removedClose);
        plugin.AddNoticeAdRewarded(() => notices.Add("rewarded"));
        plugin.AddNoticeAdRewarded(removedReward);
        plugin.DeleteNoticeAdRewarded(removedReward);

        plugin.HandleRewardBasedVideoRewarded(null, new Reward { Type = "gold", Amount = 10 });
        // The video's rewarded and closed handlers and the interstitial's closed handler each
        // notify, so there are two close notices.
        plugin.HandleRewardBasedVideoClosed(null, EventArgs.Empty);
        plugin.HandleOnAdClosed(null, EventArgs.Empty);
        Assert.Equal(new[] { "rewarded", "closed", "closed" }, notices);
    }

    [Fact]
    public void GoldUseIsSentToAnalytics()
    {
        PluginMgr plugin = Game.Start();
        plugin.InitPF();
        plugin.AddGold(500);
        // Skin is sent as Type 1, and HaveGold reads 500, the gold added. User is the id from
        // InitPF's sign-in.
        plugin.UnityAnalytics_GoldUse(PluginMgr.UseGoldType.Skin, 2, 300);

        (string name, IDictionary<string, object> data) = Analytics.events.Last();
        Assert.Equal("UseGold", name);
        Assert.Equal(new object[] { 1, 2, 300, 500, plugin.GetUserID() },
            new[] { "Type", "SubType", "Gold", "HaveGold", "User" }.Select(key => data[key]));
    }
}
