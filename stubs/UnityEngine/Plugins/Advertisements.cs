// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network here, so an ad is never ready and showing one fails.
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
        public static bool isInitialized => false;

        public static bool IsReady() => false;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[ads] no ad ready, nothing shown");
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
