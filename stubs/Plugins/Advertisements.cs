// Stand-in for the legacy Unity Ads API (UnityEngine.Advertisements). No ad service: once Initialize
// ran, every placement is ready; Show shows nothing, records the placement id (host: ShownPlacements)
// and calls the resultCallback, if any, with Finished. Before Initialize, IsReady is false and Show
// records nothing and answers Failed. EngineHost.ResetWorld clears all of it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { internal get; set; }
    }

    public static class Advertisement
    {
        static readonly List<string> shown = new List<string>();

        static Advertisement() { EngineHost.ResetHooks += Reset; }

        static void Reset()
        {
            isInitialized = false;
            gameId = null;
            shown.Clear();
        }

        public static bool isInitialized { get; private set; }

        /// <summary>Host: the game id given to Initialize (null before).</summary>
        public static string gameId { get; private set; }

        /// <summary>Host: placement ids shown so far, in order.</summary>
        public static IReadOnlyList<string> ShownPlacements => shown;

        public static void Initialize(string gameId)
        {
            Advertisement.gameId = gameId;
            isInitialized = true;
        }

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId) => Show(placementId, null);

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (isInitialized)
            {
                shown.Add(placementId);
                Debug.Log("Advertisement.Show(" + placementId + ")");
                result = ShowResult.Finished;
            }
            options?.resultCallback?.Invoke(result);
        }
    }
}
