// Stand-in for the Google Analytics plug-in: prints the hits it is asked to send, no network here.
public static class GoogleAnalytics
{
    private static readonly HitClient client = new HitClient();

    public static HitClient Client { get { return client; } }

    public static void StartTracking()
    {
        UnityEngine.Debug.Log("GoogleAnalytics: tracking started");
    }

    public class HitClient
    {
        public void SendEventHit(string category, string action, string label, long value, bool nonInteraction)
        {
            UnityEngine.Debug.Log(string.Format("GoogleAnalytics: event hit \"{0}\" \"{1}\" \"{2}\" value {3}{4}",
                category, action, label, value, nonInteraction ? " (non-interaction)" : ""));
        }

        public void SendUserTimingHit(string category, string variable, long time, string label)
        {
            UnityEngine.Debug.Log(string.Format("GoogleAnalytics: timing hit \"{0}\" \"{1}\" {2} ms \"{3}\"", category, variable, time, label));
        }

        public void SendScreenHit(string screenName)
        {
            UnityEngine.Debug.Log(string.Format("GoogleAnalytics: screen hit \"{0}\"", screenName));
        }
    }
}
