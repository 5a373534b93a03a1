/*
 * Checks that gold and item balances on a freshly started game are amounts got less amounts used,
 * and that story-mode stars are stored by difficulty and level.
 */
using System.IO;
using Xunit;

public class LedgerTests
{
    [Fact]
    public void GoldIsWhatWasGotLessWhatWasUsed()
    {
        PluginMgr plugin = Game.Start();
        plugin.AddGold(100);
        plugin.AddGold(50);
        plugin.UseGold(30);
        Assert.Equal(120, plugin.GetGoldSum());
        Assert.Equal(150, plugin.GetGotGold());
        Assert.Equal(30, plugin.GetUseGold());
        // With 120 gold held, the check passes for int.MaxValue and fails for 10.
        Assert.True(plugin.GetGoldMax(int.MaxValue));
        Assert.False(plugin.GetGoldMax(10));

        plugin.AddItemCount(2, 4);
        // After FirstSetGoldItem, both the got-gold total and item 2's got count read 0.
        plugin.FirstSetGoldItem();
        Assert.Equal(0, plugin.GetGotGold());
        Assert.Equal(0, plugin.GetItemGotCount(2));
    }

    [Fact]
    public void ItemsAreWhatWasGotLessWhatWasUsed()
    {
        PluginMgr plugin = Game.Start();
        plugin.AddItemCount(1, 3);
        plugin.UseItem(1, 1);
        Assert.Equal(2, plugin.GetItemCountSum(1));

        // The setters replace the earlier counts rather than adding to them: 7 got less 2 used
        // gives 5.
        plugin.SetGotItemCount(1, 7);
        plugin.SetUseItemCount(1, 2);
        Assert.Equal(5, plugin.GetItemCountSum(1));
    }

    [Fact]
    public void UseSelectedItemsUsesOneOfEachSlottedItemInStock()
    {
        Game.Start();
        // Game.Start made a new temp folder the current directory, so the second Boot reads this
        // save. Item 2 is in stock and is used once; item 3 has none held and records no use.
        File.WriteAllText("SaveData.json", "{\"itemSlot\":[2,-1,3]}");
        PluginMgr plugin = Program.Boot();
        plugin.AddItemCount(2, 2);
        plugin.UseSelectedItems();
        Assert.Equal(1, plugin.GetItemUseCount(2));
        Assert.Equal(0, plugin.GetItemUseCount(3));
    }

    [Fact]
    public void StoryModeStarsAreKeptByDifficultyAndLevel()
    {
        PluginMgr plugin = Game.Start();
        plugin.SetStoryModeGoldRewardInfo(1, 4, 3);
        Assert.Equal(3, plugin.GetStoryModeGoldRewardInfo(1, 4));
        // The same level under difficulty 0 still reads 0.
        Assert.Equal(0, plugin.GetStoryModeGoldRewardInfo(0, 4));
    }
}
