using System.IO;
using SIS;
using UnityEngine;
using UnityEngine.Advertisements;
using VoxelBusters.NativePlugins;
using Xunit;

// The game's managers are singletons and the services static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    /// <summary>
    /// The game on a new device: an empty save folder, player-data store, cloud and notification list, the
    /// engine's clock and ad service as new, then the start as the program does it.
    /// </summary>
    public static PluginMgr Start()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        DBManager.data.Clear();
        NPBinding.CloudServices = new CloudServices();
        NPBinding.NotificationService = new NotificationService();
        Advertisement.gameId = null;
        Time.skipped = 0;
        return Program.Boot();
    }
}
