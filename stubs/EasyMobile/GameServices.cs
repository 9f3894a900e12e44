// Stand-in for EasyMobile's GameServices module (Google Play Games / Game Center). A phone (Android, iPhone) has
// its player's account, a desktop none (test-only call TestSetPlayerAccount(bool) says otherwise): online, Init logs
// it in on the next frame; offline or without an account the login fails, the module stays uninitialized and
// reports are refused, as the real module refuses them without a user. Achievement progress goes to
// UnityEngine.Social (kept in memory) and scores are logged.
using System;
using UnityEngine;

namespace EasyMobile
{
    public static class GameServices
    {
        public static event Action UserLoginSucceeded;
        public static event Action UserLoginFailed;

        static bool? s_account;
        static bool s_initialized;

        static GameServices()
        {
            EngineLoop.OnReset += () =>
            {
                s_account = null;
                s_initialized = false;
                UserLoginSucceeded = null;
                UserLoginFailed = null;
            };
        }

        // Test-only: whether a player account is signed in on the device.
        public static void TestSetPlayerAccount(bool p_signedIn)
        {
            s_account = p_signedIn;
        }

        public static bool IsInitialized()
        {
            return s_initialized;
        }

        public static void Init()
        {
            NextFrame.Add(() =>
            {
                bool online = Application.internetReachability != NetworkReachability.NotReachable;
                s_initialized = online && (s_account ?? Application.isMobilePlatform);
                Debug.Log(s_initialized ? "[GameServices] user logged in" : online ? "[GameServices] login failed: no player account on this device" : "[GameServices] login failed: no network");
                Action handler = s_initialized ? UserLoginSucceeded : UserLoginFailed;
                if (handler != null) handler();
            });
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log(s_initialized ? "[GameServices] leaderboards UI shown" : "[GameServices] couldn't show leaderboards: user is not logged in");
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log(s_initialized ? "[GameServices] achievements UI shown" : "[GameServices] couldn't show achievements: user is not logged in");
        }

        public static void ReportScore(long p_score, string p_leaderboardName)
        {
            if (!s_initialized) { Debug.Log("[GameServices] couldn't report score to " + p_leaderboardName + ": user is not logged in"); return; }
            Debug.Log("[GameServices] score " + p_score + " reported to " + p_leaderboardName);
        }

        public static void ReportAchievementProgress(string p_achievementName, double p_progress, Action<bool> p_callback)
        {
            bool ok = s_initialized;
            if (ok) Social.ReportProgress(p_achievementName, p_progress);
            else Debug.Log("[GameServices] couldn't report achievement " + p_achievementName + ": user is not logged in");
            if (p_callback != null) NextFrame.Add(() => p_callback(ok));
        }
    }
}
