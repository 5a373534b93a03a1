// Stand-in for the Unity Ads service: an ad is ready once the service is initialised, and a shown ad plays to its end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // The game id given to Initialize; null until then.
        internal static string gameId;

        public static void Initialize(string gameId)
        {
            Advertisement.gameId = gameId;
            Debug.Log("Unity Ads initialised with game id " + gameId);
        }

        public static bool IsReady(string placementId) => gameId != null;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads shows " + placementId);
            options.resultCallback(ShowResult.Finished);
        }
    }
}
