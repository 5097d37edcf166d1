// Stand-ins for Unity's application services (UnityEngine): Application, PlayerPrefs kept in a file under
// persistentDataPath, WWW as a real HTTP GET, Debug printing to standard output, and the inspector attributes.
// Settings come from environment variables named in the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    static class Settings
    {
        internal static string Text(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        internal static int Int(string name, int fallback)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out v) ? v : fallback;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>
    /// Unity's persistentDataPath and internetReachability are read-only properties answered by the
    /// platform; here they are fields that code can reassign.
    /// </summary>
    public static class Application
    {
        /// <summary>Setting PERSISTENT_DATA_PATH; the host may point it elsewhere.</summary>
        public static string persistentDataPath = Settings.Text("PERSISTENT_DATA_PATH", Path.GetFullPath("persistent"));

        /// <summary>Setting INTERNET_REACHABILITY (a NetworkReachability name).</summary>
        public static NetworkReachability internetReachability =
            (NetworkReachability)Enum.Parse(typeof(NetworkReachability), Settings.Text("INTERNET_REACHABILITY", "ReachableViaLocalAreaNetwork"));

        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    /// <summary>Values kept in persistentDataPath/PlayerPrefs.txt, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        /// <summary>
        /// Unity keeps PlayerPrefs in a platform store, such as the registry on Windows or a plist
        /// on macOS, not in a file under persistentDataPath.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, string>();
                if (File.Exists(loadedFrom))
                    foreach (var line in File.ReadAllLines(loadedFrom))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            // Unity keeps changes in memory until Save or quitting; here each SetInt rewrites the
            // whole file.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (var kv in Values) sb.Append(kv.Key).Append('\t').Append(kv.Value).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }
    }

    /// <summary>
    /// A real HTTP GET, run in the background; a coroutine that yields it waits until isDone. Each request
    /// takes HttpClient.DefaultProxy as it is then (from HTTP_PROXY), which can point it at a local server.
    /// </summary>
    public class WWW
    {
        readonly Task task;
        byte[] data;
        public string url { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            task = Fetch(HttpClient.DefaultProxy);
        }

        async Task Fetch(IWebProxy proxy)
        {
            try
            {
                using (var client = new HttpClient(new HttpClientHandler { Proxy = proxy }) { Timeout = TimeSpan.FromSeconds(10) })
                using (var response = await client.GetAsync(url))
                {
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else data = await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public byte[] bytes { get { return data ?? new byte[0]; } }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }

        public Texture2D texture
        {
            // Always 8x8 with the raw bytes; Unity decodes the downloaded PNG or JPG into a
            // texture of the image's size.
            get { return new Texture2D(8, 8) { name = url, rawData = data }; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
