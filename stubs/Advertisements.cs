// Stand-in for Unity Ads (UnityEngine.Advertisements) for the rewarded video: an ad is ready only
// while EngineHost.Online; showing one prints a line and finishes it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public class MetaData
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public MetaData(string category) { this.category = category; }

        public string category { get; private set; }

        public void Set(string key, string value) { values[key] = value; }

        public object Get(string key) { object v; return values.TryGetValue(key, out v) ? v : null; }
    }

    public static class Advertisement
    {
        private static readonly Dictionary<string, MetaData> metaData = new Dictionary<string, MetaData>();

        /// <summary>
        /// Both arguments are ignored and nothing is set up, while Unity Ads starts its SDK with
        /// that game id.
        /// </summary>
        public static void Initialize(string gameId, bool testMode) { }

        public static bool IsReady(string placementId) { return EngineHost.Online; }

        /// <summary>
        /// The result callback runs before Show returns, whereas Unity Ads calls it only once the
        /// video has closed.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                Console.Out.WriteLine("[UnityAds] video shown: " + placementId);
                result = ShowResult.Finished;
            }
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }

        public static void SetMetaData(MetaData data) { metaData[data.category] = data; }

        /// <summary>Test hook: the MetaData last set for a category, or null.</summary>
        public static MetaData GetMetaData(string category) { MetaData m; return metaData.TryGetValue(category, out m) ? m : null; }
    }
}
