// Stand-in for Unity Ads (UnityEngine.Advertisements, the pre-4.0 API), as this game calls it: an ad is always ready and every show finishes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static readonly List<string> shown = new List<string>();

        public static bool isInitialized { get; private set; }
        public static IReadOnlyList<string> Shown { get { lock (shown) return shown.ToArray(); } }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null) { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            lock (shown) shown.Add(placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
