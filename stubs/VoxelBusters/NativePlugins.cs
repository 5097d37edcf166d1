// Stand-in for the Voxel Busters native plug-in (game services, notifications, sharing, billing): prints what it is asked, no phone here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>The plug-in's entry point (global namespace, as the game calls it). Reset() is the host's: a new phone.</summary>
public static class NPBinding
{
    public static VoxelBusters.NativePlugins.GameServices GameServices { get; private set; }
    public static VoxelBusters.NativePlugins.NotificationService NotificationService { get; private set; }
    public static VoxelBusters.NativePlugins.Sharing Sharing { get; private set; }
    public static VoxelBusters.NativePlugins.Billing Billing { get; private set; }

    static NPBinding() { Reset(); }

    public static void Reset()
    {
        GameServices = new VoxelBusters.NativePlugins.GameServices();
        NotificationService = new VoxelBusters.NativePlugins.NotificationService();
        Sharing = new VoxelBusters.NativePlugins.Sharing();
        Billing = new VoxelBusters.NativePlugins.Billing();
    }

    internal static void Print(string message) { UnityEngine.Debug.Log("NativePlugins: " + message); }
}

namespace VoxelBusters.NativePlugins
{
    public static class NPSettings
    {
        public static class Billing
        {
            // The products the plug-in is configured with; the host program fills it.
            public static List<BillingProduct> Products = new List<BillingProduct>();
        }
    }

    // ---- Game services ----

    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Succeeds every time and gives no error; the real plug-in signs in through the platform's
        /// game service and can report failure.
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            NPBinding.Print("local user signed in");
            IsAuthenticated = true;
            if (onCompletion != null) onCompletion(true, null);
        }
    }

    public class Leaderboard
    {
        public string Identifier { get; private set; }
        public int MaxResults { get; set; }
        public Leaderboard(string identifier) { Identifier = identifier; }
    }

    public class Achievement
    {
        public string Identifier { get; private set; }
        public Achievement(string identifier) { Identifier = identifier; }
    }

    public class GameServices
    {
        private readonly LocalUser localUser = new LocalUser();
        private readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();
        private readonly SortedDictionary<string, double> progress = new SortedDictionary<string, double>();

        public LocalUser LocalUser { get { return localUser; } }
        // Scores reported, per leaderboard, in the order they came.
        public IReadOnlyDictionary<string, List<long>> ReportedScores { get { return scores; } }
        // Last progress reported, per achievement.
        public IReadOnlyDictionary<string, double> ReportedProgress { get { return progress; } }

        /// <summary>
        /// Fixed true, where the real plug-in reports whether the platform's game service can be
        /// used.
        /// </summary>
        public bool IsAvailable() { return true; }

        public Leaderboard CreateLeaderboardWithID(string id) { return new Leaderboard(id); }

        public Achievement CreateAchievementWithID(string id) { return new Achievement(id); }

        /// <summary>
        /// Always reports success, even with no network, where the real call can fail.
        /// </summary>
        public void ReportScoreWithID(string id, long score, Action<bool, string> onCompletion)
        {
            NPBinding.Print(string.Format("score {0} reported to leaderboard \"{1}\"", score, id));
            List<long> list;
            if (!scores.TryGetValue(id, out list)) scores[id] = list = new List<long>();
            list.Add(score);
            if (onCompletion != null) onCompletion(true, null);
        }

        public void ShowLeaderboardUIWithID(string id, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            List<long> list;
            string shown = scores.TryGetValue(id, out list)
                ? string.Join(", ", list.OrderByDescending(s => s)) : "no scores";
            NPBinding.Print(string.Format("leaderboard UI \"{0}\" ({1}): {2}", id, timeScope, shown));
            if (onCompletion != null) onCompletion(null);
        }

        public void ReportProgressWithID(string id, double points, Action<bool, string> onCompletion)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NPBinding.Print(string.Format("progress to achievement \"{0}\" failed: no network", id));
                if (onCompletion != null) onCompletion(false, "No network");
                return;
            }
            NPBinding.Print(string.Format(CultureInfo.InvariantCulture, "progress {0} reported to achievement \"{1}\"", points, id));
            progress[id] = points;
            if (onCompletion != null) onCompletion(true, null);
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            NPBinding.Print("achievements UI: " + (progress.Count == 0 ? "none reported" : progress.Count + " reported"));
            foreach (KeyValuePair<string, double> p in progress)
                NPBinding.Print(string.Format(CultureInfo.InvariantCulture, "  achievement \"{0}\" progress {1}", p.Key, p.Value));
            if (onCompletion != null) onCompletion(null);
        }
    }

    // ---- Local notifications ----

    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public string SoundName { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string CustomSound { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    public class NotificationService
    {
        private int lastID;
        private readonly List<string> ids = new List<string>();
        private readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();

        // Scheduled and not cancelled, in order; ScheduledIDs[i] is the id of Scheduled[i].
        public IReadOnlyList<string> ScheduledIDs { get { return ids; } }
        public IReadOnlyList<CrossPlatformNotification> Scheduled { get { return scheduled; } }

        /// <summary>
        /// Only prints; the real plug-in asks the platform, and so the user, for permission to show
        /// these kinds of notifications.
        /// </summary>
        public void RegisterNotificationTypes(NotificationType types)
        {
            NPBinding.Print("notification types registered: " + types);
        }

        /// <summary>
        /// Nothing fires at FireDate and RepeatInterval has no effect; the id comes from a counter
        /// that counts on after CancelAllLocalNotification, so ids are not reused.
        /// </summary>
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            string id = "notification-" + (++lastID);
            ids.Add(id);
            scheduled.Add(notification);
            NPBinding.Print(string.Format("local notification {0} scheduled: \"{1}\" at {2} (repeat {3})", id,
                notification.AlertBody, notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                notification.RepeatInterval));
            return id;
        }

        public void CancelAllLocalNotification()
        {
            NPBinding.Print("all local notifications cancelled (" + ids.Count + ")");
            ids.Clear();
            scheduled.Clear();
        }
    }

    // ---- Sharing ----

    public enum eShareOptions { UNDEFINED, MESSAGE, MAIL, FB, TWITTER, WHATSAPP }

    public enum eShareResult { CLOSED, FAILED }

    public class Sharing
    {
        /// <summary>
        /// No share sheet is shown and the image is never sent; every call ends as CLOSED, never
        /// FAILED.
        /// </summary>
        public void ShareImage(string message, string url, Texture2D image, eShareOptions[] excludedOptions, Action<eShareResult> onCompletion)
        {
            string excluded = excludedOptions == null || excludedOptions.Length == 0 ? "none" : string.Join(", ", excludedOptions);
            NPBinding.Print(string.Format("share \"{0}\" url \"{1}\" with {2}, excluding {3}",
                message, url, image == null ? "no image" : image.ToString(), excluded));
            if (onCompletion != null) onCompletion(eShareResult.CLOSED);
        }
    }

    // ---- Billing: a store that never takes payment ----

    public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED, REFUNDED }

    public enum eBillingTransactionVerificationState { NOTCHECKED, SUCCESS, FAILED }

    public class BillingProduct
    {
        public string ProductIdentifier { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }

        public BillingProduct() { }

        public BillingProduct(string productIdentifier, string name, string price)
        {
            ProductIdentifier = productIdentifier;
            Name = name;
            Price = price;
        }

        public override string ToString()
        {
            return string.Format("BillingProduct(ProductIdentifier={0}, Name={1}, Price={2})", ProductIdentifier, Name, Price);
        }
    }

    public class BillingTransaction
    {
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
        public string ProductIdentifier { get; set; }
        public DateTime TransactionDateUTC { get; set; }
        public DateTime TransactionDateLocal { get; set; }
        public string TransactionIdentifier { get; set; }
        public string TransactionReceipt { get; set; }
        public string Error { get; set; }
        public string RawPurchaseData { get; set; }
    }

    public class Billing
    {
        public delegate void RequestForBillingProductsCompletion(IList _regProductsList, string _error);
        public delegate void TransactionCompletion(IList _finishedTransactions);

        // Raised synchronously from the calls below.
        public static event RequestForBillingProductsCompletion DidFinishProductsRequestEvent;
        public static event TransactionCompletion DidFinishTransactionEvent;

        private static int lastTransaction;

        /// <summary>
        /// Hands back the requested products as given, without the store's names or prices; a null
        /// list yields an empty list together with an error.
        /// </summary>
        public void RequestForBillingProducts(List<BillingProduct> products)
        {
            string error = products == null ? "no products requested" : null;
            List<BillingProduct> answer = products == null ? new List<BillingProduct>() : new List<BillingProduct>(products);
            NPBinding.Print("billing products requested: " + (error ?? answer.Count + " (" + string.Join(", ", answer.Select(p => p == null ? "null" : p.ProductIdentifier)) + ")"));
            RequestForBillingProductsCompletion handler = DidFinishProductsRequestEvent;
            if (handler != null) handler(answer, error);
        }

        public void RestoreCompletedTransactions()
        {
            NPBinding.Print("restore completed transactions: nothing to restore");
            TransactionCompletion handler = DidFinishTransactionEvent;
            if (handler != null) handler(new List<BillingTransaction>());
        }

        public void BuyProduct(string productIdentifier)
        {
            DateTime now = DateTime.UtcNow;
            BillingTransaction transaction = new BillingTransaction
            {
                TransactionState = eBillingTransactionState.FAILED,
                VerificationState = eBillingTransactionVerificationState.NOTCHECKED,
                ProductIdentifier = productIdentifier,
                TransactionDateUTC = now,
                TransactionDateLocal = now.ToLocalTime(),
                TransactionIdentifier = "transaction-" + (++lastTransaction),
                TransactionReceipt = string.Empty,
                RawPurchaseData = string.Empty,
                Error = "Payment not taken: this store stand-in never charges"
            };
            NPBinding.Print("buy \"" + productIdentifier + "\": failed, payment not taken");
            TransactionCompletion handler = DidFinishTransactionEvent;
            if (handler != null) handler(new List<BillingTransaction> { transaction });
        }

        /// <summary>
        /// Ignores the product and is fixed to false, where the real plug-in checks the purchases
        /// made.
        /// </summary>
        public bool IsProductPurchased(string productIdentifier)
        {
            NPBinding.Print("is \"" + productIdentifier + "\" purchased: no");
            return false;
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class TextureExtensions
    {
        // No renderer here: after the frame ends, a blank texture of the screen's size.
        public static IEnumerator TakeScreenshot(Action<Texture2D> onCompletion)
        {
            yield return new WaitForEndOfFrame();
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            Debug.Log("NativePlugins: screenshot taken, " + texture);
            if (onCompletion != null) onCompletion(texture);
        }
    }

    public static class PlayerSettings
    {
        // Setting BUNDLE_IDENTIFIER.
        public static string GetBundleIdentifier()
        {
            string id = Environment.GetEnvironmentVariable("BUNDLE_IDENTIFIER");
            return string.IsNullOrEmpty(id) ? "com.samplestudio.SwipeMeOut" : id;
        }
    }
}
