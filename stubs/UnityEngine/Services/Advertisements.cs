// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that is not rebuilt: once
// initialised every placement is ready, and showing one writes the placement to the log and
// reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool s_initialized;

        public static void Initialize(string gameId)
        {
            s_initialized = true;
            Debug.Log("Advertisement.Initialize: " + gameId);
        }

        public static bool IsReady(string placementId) { return s_initialized; }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement.Show: " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
