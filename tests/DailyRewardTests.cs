/*
 * Tests PluginMgr's daily login reward: which slot is due, whether a claim is kept, and the
 * reminder notifications it schedules through the notification service's in-memory list. InitPF
 * and InitDailyRewardState come before CheckDailyLogin.
 */
using System;
using System.Linq;
using VoxelBusters.NativePlugins;
using Xunit;

public class DailyRewardTests
{
    [Fact]
    public void DailyRewardIsClaimedAndLoadedBack()
    {
        PluginMgr plugin = Game.Start();
        plugin.InitPF();
        plugin.InitDailyRewardState();
        Assert.True(plugin.CheckDailyLogin());
        Assert.Equal(0, plugin.GetTodayRewardIdx());
        plugin.SetTodayRewardGot();
        // Once today's reward is claimed, no slot is due, which is reported as -1.
        Assert.Equal(-1, plugin.GetTodayRewardIdx());

        plugin = Program.Boot();
        plugin.LoadDailyRewardState();
        Assert.True(plugin.GotDailyReward(0));
        Assert.False(plugin.GotDailyReward(1));
    }

    [Fact]
    public void CheckDailyLoginPicksTheSlotByTheDaysSinceTheCycleBegan()
    {
        PluginMgr plugin = Game.Start();
        plugin.InitPF();
        plugin.InitDailyRewardState();
        plugin.CheckDailyLogin();
        Assert.False(plugin.CheckDailyLogin());
        Assert.Equal(-1, plugin.GetTodayRewardIdx());

        // Moving the cycle start three days back makes slot 3 due today.
        plugin.SaveDailyRewardState(0, DateTime.UtcNow.Date.AddDays(-3), true);
        Assert.True(plugin.CheckDailyLogin());
        Assert.Equal(3, plugin.GetTodayRewardIdx());

        // Nine days after the start, slot 0 is due again.
        plugin.SaveDailyRewardState(0, DateTime.UtcNow.Date.AddDays(-9), true);
        Assert.True(plugin.CheckDailyLogin());
        Assert.Equal(0, plugin.GetTodayRewardIdx());
        Assert.False(plugin.GotDailyReward(3));
    }

    /// <summary>
    /// Gives each reminder's distance from now in whole days.
    /// </summary>
    static double[] ReminderDays()
    {
        return NPBinding.NotificationService.scheduled.Select(n => Math.Round((n.FireDate - DateTime.Now).TotalDays)).ToArray();
    }

    [Fact]
    public void FirstDayOfTheCycleSchedulesNineReminders()
    {
        PluginMgr plugin = Game.Start();
        plugin.InitPF();
        plugin.InitDailyRewardState();
        plugin.CheckDailyLogin();
        Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7, 15, 29 }, ReminderDays());
        Assert.All(NPBinding.NotificationService.scheduled, n =>
        {
            Assert.Equal("Your daily reward is waiting. Come back and claim it!", n.AlertBody);
            Assert.False(string.IsNullOrEmpty(n.AndroidProperties.ContentTitle));
        });
    }

    [Fact]
    public void RemindersDoNotStack()
    {
        PluginMgr plugin = Game.Start();
        plugin.SetDailyRewardNoti(0);
        // Scheduling twice still leaves 9 reminders, so the old ones are replaced rather than
        // added to.
        plugin.SetDailyRewardNoti(0);
        Assert.Equal(9, ReminderDays().Length);
        plugin.SetDailyRewardNoti(5);
        // Starting from slot 5 shifts the reminder days by 5: the 6, 7, 15 and 29 of slot 0 become
        // 1, 2, 10 and 24.
        Assert.Equal(new double[] { 1, 2, 10, 24 }, ReminderDays());

        // This removes only reminders whose fire date has passed, so all four future ones remain.
        plugin.ClearRecievedNoti();
        Assert.Equal(4, ReminderDays().Length);
        plugin.DeleteAllLocalNoti();
        Assert.Empty(ReminderDays());
    }
}
