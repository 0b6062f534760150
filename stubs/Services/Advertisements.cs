// Stand-in for Unity Ads (UnityEngine.Advertisements): always ready, plays nothing, reports every ad as finished.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>How a shown ad ended.</summary>
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    /// <summary>Options of one Show call: who hears how the ad ended.</summary>
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>The default placement is always ready.</summary>
        public static bool IsReady()
        {
            return true;
        }

        /// <summary>Every placement is always ready.</summary>
        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        /// <summary>Logs the placement and hands the result callback Finished at once.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: showing placement '" + placementId + "'");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
