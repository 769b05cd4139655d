// Stand-in for the native bridge AlleTro.Bridge: not the phone, its store or its game centre, but a
// plain one that answers as they would. A reply arrives on the next frame, and only for an event name
// added with addEventListener and not removed. The store answers unpaid: a purchase fails unless a
// test's own call put its product in Paid, and nothing is owned unless a test puts it in Owned. No
// player is signed in and no app is installed unless a test or the host says so. What the game sends
// (notifications, URLs, the badge, analytics events, scores, achievements) is kept here to be read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlleTro
{
    public class AchievementInfo
    {
        public string Id;
        public bool Obtained;
    }

    public static class Bridge
    {
        public static event Action<string, bool> OnPackageInstalled;
        public static event Action<List<AchievementInfo>> OnAchievementsLoaded;
        public static event Action<bool> OnGameCenterAuth;
        public static event Action<bool, int> OnScoreLoaded;
        public static event Action OnPlayerDisconnected;
        public static event Action<bool, string, string> OnProductConsumed;
        public static event Action<bool> OnBillingConnected;
        public static event Action<string, string, string, bool> OnTransactionComplete;
        public static event Action<bool> OnRetrieveProductFinished;

        public static HashSet<string> Listeners = new HashSet<string>();
        public static List<string> Products = new List<string>();
        public static HashSet<string> Paid = new HashSet<string>();
        public static HashSet<string> Owned = new HashSet<string>();
        public static Dictionary<string, string> Prices = new Dictionary<string, string>();
        /// <summary>What the store answers a purchase that no one paid for.</summary>
        public static string UnpaidError = "BILLINGHELPERR_USER_CANCELLED";
        public static bool SignedIn;
        public static HashSet<string> Installed = new HashSet<string>();
        public static Dictionary<string, int> Scores = new Dictionary<string, int>();
        public static HashSet<string> Achievements = new HashSet<string>();
        public static HashSet<string> UnlockedAchievements = new HashSet<string>();
        public static List<string> ShownLeaderboards = new List<string>();
        public static bool NotificationsPermitted;
        public static List<KeyValuePair<int, string>> Notifications = new List<KeyValuePair<int, string>>();
        public static int Badge = -1;
        public static List<string> OpenedUrls = new List<string>();
        public static List<string> AnalyticsEvents = new List<string>();

        static void Reply(string eventName, Action raise)
        {
            Host.Post(() =>
            {
                if (Listeners.Contains(eventName)) raise();
            });
        }

        public static void addEventListener(string eventName)
        {
            Listeners.Add(eventName);
        }

        public static void removeEventListener(string eventName)
        {
            Listeners.Remove(eventName);
        }

        // Store
        public static void addProduct(string productId)
        {
            Products.Add(productId);
        }

        public static void SubscribeInAppPurchases()
        {
        }

        public static void loadStore()
        {
            Reply("ON_BILLING_SETUP_FINISHED", () => OnBillingConnected?.Invoke(true));
        }

        /// <summary>Product details come from the store's servers, so they fail offline.</summary>
        public static void RetrieveProducDetails()
        {
            bool online = Application.internetReachability != NetworkReachability.NotReachable;
            Reply("ON_RETRIEVE_PRODUC_FINISHED", () => OnRetrieveProductFinished?.Invoke(online && Products.Count > 0));
        }

        public static string getProductLocalizedPrice(string productId)
        {
            return Prices.TryGetValue(productId, out string price) ? price : string.Empty;
        }

        public static void buyProduct(string productId)
        {
            bool paid = Paid.Remove(productId);
            if (paid) Owned.Add(productId);
            Reply("ON_PRODUCT_PURCHASED", () => OnTransactionComplete?.Invoke(paid ? "PURCHASED" : "FAILED", productId, paid ? string.Empty : UnpaidError, paid));
        }

        public static bool IsProductPurchased(string productId)
        {
            return Owned.Contains(productId);
        }

        public static void Consume(string productId)
        {
            bool owned = Owned.Remove(productId);
            Reply("ON_PRODUCT_CONSUMED", () => OnProductConsumed?.Invoke(owned, productId, owned ? string.Empty : "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED"));
        }

        // Game centre
        public static bool IsPlayerConnected
        {
            get { return SignedIn; }
        }

        public static void initGameCenterManager()
        {
            Reply("GAME_CENTER_PLAYER_AUTHENTICATED", () => OnGameCenterAuth?.Invoke(SignedIn));
        }

        /// <summary>The player signs out (the host's or a test's call).</summary>
        public static void Disconnect()
        {
            SignedIn = false;
            Reply("PLAYER_DISCONNECTED", () => OnPlayerDisconnected?.Invoke());
        }

        public static void showLeaderboard(string leaderboardId)
        {
            ShownLeaderboards.Add(leaderboardId);
        }

        public static void loadCurrentPlayerScore(string leaderboardId)
        {
            if (!SignedIn) return;
            int score = Scores.TryGetValue(leaderboardId, out int s) ? s : 0;
            Reply("GAME_CENTER_LEADERBOARD_SCORE_LOADED", () => OnScoreLoaded?.Invoke(true, score));
        }

        public static void reportScore(int score, string leaderboardId)
        {
            if (SignedIn) Scores[leaderboardId] = score;
        }

        public static void RegisterAchievement(string achievementId)
        {
            Achievements.Add(achievementId);
        }

        public static void LoadAchievements()
        {
            if (!SignedIn) return;
            List<AchievementInfo> list = Achievements.Select(id => new AchievementInfo { Id = id, Obtained = UnlockedAchievements.Contains(id) }).ToList();
            Reply("GAME_CENTER_ACHIEVEMENTS_LOADED", () => OnAchievementsLoaded?.Invoke(list));
        }

        public static void UnlockAchievement(string achievementId)
        {
            if (SignedIn) UnlockedAchievements.Add(achievementId);
        }

        // Notifications
        public static void RequestNotificationPermissions()
        {
            NotificationsPermitted = true;
        }

        public static void ScheduleNotification(int seconds, string text, bool sound, int badge)
        {
            Notifications.Add(new KeyValuePair<int, string>(seconds, text));
            Debug.Log("(phone) notification in " + seconds + " s: " + text);
        }

        public static void CancelAllLocalNotifications()
        {
            Notifications.Clear();
        }

        public static void ApplicationIconBadgeNumber(int number)
        {
            Badge = number;
        }

        // Browser and installed apps
        public static void openUrl(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("(phone) opens " + url);
        }

        public static void CheckIsPackageInstalled(string packageName)
        {
            bool installed = Installed.Contains(packageName);
            Reply("PACKAGE_INSTALLED", () => OnPackageInstalled?.Invoke(packageName, installed));
        }

        // Analytics
        public static void StartSessionGoogleAnalytics(GoogleAnalyticsV3 tracker)
        {
            AnalyticsEvents.Add("session");
        }

        public static void logEventGoogleAnalytics(string category, string action, string label, object value)
        {
            AnalyticsEvents.Add(category + "/" + action + "/" + label);
        }
    }
}
