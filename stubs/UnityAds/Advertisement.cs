// Stand-in for Unity Ads (UnityEngine.Advertisements, the pre-4.0 API), as this game calls it: an ad is always ready and every show finishes.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode = false) { }

        public static bool IsReady(string placementId = null) { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
