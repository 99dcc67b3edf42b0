// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that is not rebuilt: once
// initialized every placement is ready, and showing one finishes at once with no ad seen.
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
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId) { isInitialized = true; }
        public static bool IsReady(string placementId) { return isInitialized; }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement.Show: " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
