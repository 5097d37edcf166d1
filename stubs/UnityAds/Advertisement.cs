// Stand-in for the Unity Ads SDK: prints the ads it is asked to show and answers a result from a setting, no video here.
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
        private static bool initialized;

        // Result of a shown ad; setting UNITY_ADS_RESULT (a ShowResult name), default Finished.
        public static ShowResult showResult = ReadResult();

        private static ShowResult ReadResult()
        {
            ShowResult result;
            return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_ADS_RESULT"), true, out result) ? result : ShowResult.Finished;
        }

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
            Debug.Log(string.Format("UnityAds: initialized game \"{0}\" (test mode {1})", gameId, testMode));
        }

        public static bool IsReady(string zoneId)
        {
            return initialized && Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            ShowResult result = IsReady(zoneId) ? showResult : ShowResult.Failed;
            Debug.Log(string.Format("UnityAds: show \"{0}\": {1}", zoneId, IsReady(zoneId) ? result.ToString() : "not ready, Failed"));
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
