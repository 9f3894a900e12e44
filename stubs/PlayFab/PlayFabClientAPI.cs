// Stand-in for the PlayFab SDK's PlayFabClientAPI (the game's server, reached over the network). Here the server
// runs in the process: accounts (custom id, Android device id, email and password), user data, title data,
// statistics and leaderboards are kept in memory and cleared on EngineLoop.OnReset, or in the JSON file that
// SetDataFile names (the host's --server FILE), read at start and written after each call. Each call is served and
// answered through its callbacks on the next frame; it fails with a PlayFabError where the real server would.
// Purchase validation answers unpaid (fails).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using EasyMobile;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        class Account
        {
            public string PlayFabId, CustomId, AndroidDeviceId, Username, DisplayName, Email, Password;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            // statistic -> version -> value
            public Dictionary<string, Dictionary<int, int>> Stats = new Dictionary<string, Dictionary<int, int>>();
        }

        class Server
        {
            public List<Account> Accounts = new List<Account>();
            public Dictionary<string, string> TitleData = new Dictionary<string, string>();
            // the weekly statistics: the Monday (UTC) their version 0 began
            public Dictionary<string, DateTime> WeeklyFrom = new Dictionary<string, DateTime>();
        }

        class Failure : Exception
        {
            public readonly PlayFabErrorCode Code;
            public Failure(PlayFabErrorCode p_code, string p_message) : base(p_message) { Code = p_code; }
        }

        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static Server s_server = new Server();
        static string s_file;
        static Account s_session;

        static List<Account> s_accounts { get { return s_server.Accounts; } }
        static Dictionary<string, string> s_titleData { get { return s_server.TitleData; } }

        static PlayFabClientAPI()
        {
            EngineLoop.OnReset += () =>
            {
                s_server = new Server();
                s_file = null;
                s_session = null;
            };
        }

        // The file that keeps the server's data between starts (its title data is the title's settings).
        public static void SetDataFile(string p_path)
        {
            s_file = p_path;
            if (File.Exists(p_path)) s_server = JsonSerializer.Deserialize<Server>(File.ReadAllText(p_path), s_json);
        }

        public static bool IsClientLoggedIn()
        {
            return s_session != null;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest p_request, Action<LoginResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                // No request's TitleId is read by this stub, so a request without one still goes
                // through; the SDK throws when neither the request nor its PlayFabSettings give a
                // title id.
                Require(p_request.CustomId, "CustomId");
                Account account = s_accounts.Find(a => a.CustomId == p_request.CustomId);
                bool created = account == null && p_request.CreateAccount == true;
                if (created) account = Create(a => a.CustomId = p_request.CustomId);
                return LogIn(account, created, p_request.InfoRequestParameters);
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest p_request, Action<LoginResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Require(p_request.AndroidDeviceId, "AndroidDeviceId");
                Account account = s_accounts.Find(a => a.AndroidDeviceId == p_request.AndroidDeviceId);
                bool created = account == null && p_request.CreateAccount == true;
                if (created) account = Create(a => a.AndroidDeviceId = p_request.AndroidDeviceId);
                return LogIn(account, created, p_request.InfoRequestParameters);
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest p_request, Action<LoginResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Require(p_request.Email, "Email");
                Require(p_request.Password, "Password");
                Account account = ByEmail(p_request.Email);
                if (account != null && account.Password != p_request.Password)
                    throw new Failure(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
                return LogIn(account, false, p_request.InfoRequestParameters);
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest p_request, Action<RegisterPlayFabUserResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Require(p_request.Username, "Username");
                Require(p_request.Email, "Email");
                Require(p_request.Password, "Password");
                string username = p_request.Username;
                if (username.Length < 3 || username.Length > 20 || !username.All(char.IsLetterOrDigit))
                    throw new Failure(PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 letters or digits");
                int at = p_request.Email.IndexOf('@');
                if (at < 1 || p_request.Email.IndexOf('.', at) < at + 2 || p_request.Email.EndsWith("."))
                    throw new Failure(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid");
                if (p_request.Password.Length < 6 || p_request.Password.Length > 100)
                    throw new Failure(PlayFabErrorCode.InvalidPassword, "Password must be 6 to 100 characters");
                if (s_accounts.Any(a => Same(a.Username, username)))
                    throw new Failure(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                if (ByEmail(p_request.Email) != null)
                    throw new Failure(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
                if (!string.IsNullOrEmpty(p_request.DisplayName) && s_accounts.Any(a => Same(a.DisplayName, p_request.DisplayName)))
                    throw new Failure(PlayFabErrorCode.NameNotAvailable, "Name not available");
                Account account = Create(a =>
                {
                    a.Username = username;
                    a.Email = p_request.Email;
                    a.Password = p_request.Password;
                    a.DisplayName = string.IsNullOrEmpty(p_request.DisplayName) ? null : p_request.DisplayName;
                });
                s_session = account;
                return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId, Username = account.Username };
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest p_request, Action<SendAccountRecoveryEmailResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Require(p_request.Email, "Email");
                Account account = ByEmail(p_request.Email);
                if (account == null) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                // Nothing is mailed here, unlike PlayFab, which sends the account a recovery
                // email; the address is only written to the log.
                Debug.Log("[PlayFab] account recovery email sent to " + account.Email);
                return new SendAccountRecoveryEmailResult();
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void UpdateUserData(UpdateUserDataRequest p_request, Action<UpdateUserDataResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Account account = Session();
                if (p_request.Data == null || p_request.Data.Count == 0) throw new Failure(PlayFabErrorCode.InvalidParams, "Data is required");
                foreach (KeyValuePair<string, string> pair in p_request.Data)
                {
                    if (pair.Value == null) account.Data.Remove(pair.Key);
                    else account.Data[pair.Key] = pair.Value;
                }
                return new UpdateUserDataResult();
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void GetTitleData(GetTitleDataRequest p_request, Action<GetTitleDataResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Session();
                Dictionary<string, string> data = s_titleData
                    .Where(pair => p_request.Keys == null || p_request.Keys.Contains(pair.Key))
                    .ToDictionary(pair => pair.Key, pair => pair.Value);
                return new GetTitleDataResult { Data = data };
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest p_request, Action<UpdatePlayerStatisticsResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Account account = Session();
                if (p_request.Statistics == null || p_request.Statistics.Count == 0) throw new Failure(PlayFabErrorCode.InvalidParams, "Statistics are required");
                foreach (StatisticUpdate update in p_request.Statistics)
                {
                    Require(update.StatisticName, "StatisticName");
                    if (!account.Stats.ContainsKey(update.StatisticName)) account.Stats[update.StatisticName] = new Dictionary<int, int>();
                    account.Stats[update.StatisticName][Version(update.StatisticName)] = update.Value;
                }
                return new UpdatePlayerStatisticsResult();
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void GetLeaderboard(GetLeaderboardRequest p_request, Action<GetLeaderboardResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Session();
                List<PlayerLeaderboardEntry> ranking = Ranking(p_request.StatisticName, Version(p_request.StatisticName), null);
                int count = MaxResults(p_request.MaxResultsCount);
                return new GetLeaderboardResult
                {
                    Leaderboard = ranking.Skip(Math.Max(0, p_request.StartPosition)).Take(count).ToList(),
                    Version = Version(p_request.StatisticName),
                    NextReset = NextReset(p_request.StatisticName)
                };
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest p_request, Action<GetLeaderboardAroundPlayerResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve(() =>
            {
                Account player = Session();
                int version = p_request.Version ?? Version(p_request.StatisticName);
                if (version < 0 || version > Version(p_request.StatisticName))
                    throw new Failure(PlayFabErrorCode.StatisticNotFound, "Statistic version not found");
                List<PlayerLeaderboardEntry> ranking = Ranking(p_request.StatisticName, version, player);
                int index = ranking.FindIndex(e => e.PlayFabId == player.PlayFabId);
                int count = MaxResults(p_request.MaxResultsCount);
                int start = Math.Max(0, Math.Min(index - count / 2, ranking.Count - count));
                return new GetLeaderboardAroundPlayerResult
                {
                    Leaderboard = ranking.Skip(start).Take(count).ToList(),
                    Version = version,
                    NextReset = NextReset(p_request.StatisticName)
                };
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest p_request, Action<ValidateGooglePlayPurchaseResult> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData = null)
        {
            Serve<ValidateGooglePlayPurchaseResult>(() =>
            {
                Session();
                throw new Failure(PlayFabErrorCode.InvalidReceipt, "Receipt is not of a paid purchase");
            }, p_resultCallback, p_errorCallback, p_customData);
        }

        // Serves the call on the next frame and answers through the callbacks.
        static void Serve<T>(Func<T> p_serve, Action<T> p_resultCallback, Action<PlayFabError> p_errorCallback, object p_customData) where T : PlayFabResultCommon
        {
            NextFrame.Add(() =>
            {
                T result;
                try
                {
                    result = p_serve();
                    // The data is saved to the file only after a call that succeeds, reads
                    // included; a Failure leaves the file as it was. PlayFab keeps this state on
                    // its own servers instead.
                    if (s_file != null) File.WriteAllText(s_file, JsonSerializer.Serialize(s_server, s_json));
                }
                catch (Failure failure)
                {
                    // The error carries only Error and ErrorMessage; the SDK's PlayFabError from a
                    // real response also has HttpCode and HttpStatus.
                    PlayFabError error = new PlayFabError { Error = failure.Code, ErrorMessage = failure.Message };
                    if (p_errorCallback != null) p_errorCallback(error);
                    return;
                }
                result.CustomData = p_customData;
                if (p_resultCallback != null) p_resultCallback(result);
            });
        }

        static void Require(string p_value, string p_name)
        {
            if (string.IsNullOrEmpty(p_value)) throw new Failure(PlayFabErrorCode.InvalidParams, p_name + " is required");
        }

        static Account Session()
        {
            // A call made while not logged in reaches the error callback here, one frame later, as
            // NotAuthenticated; the SDK instead throws a PlayFabException at the call itself.
            if (s_session == null) throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            return s_session;
        }

        static bool Same(string p_a, string p_b)
        {
            return p_a != null && p_b != null && string.Equals(p_a, p_b, StringComparison.OrdinalIgnoreCase);
        }

        static Account ByEmail(string p_email)
        {
            return s_accounts.Find(a => Same(a.Email, p_email));
        }

        static Account Create(Action<Account> p_setup)
        {
            // Ids here are the hex of a fixed base plus the account count plus one, so they run in
            // order and the first account's ends in 1; PlayFab assigns its own ids.
            Account account = new Account { PlayFabId = (0x5A000000 + s_accounts.Count + 1).ToString("X") };
            p_setup(account);
            s_accounts.Add(account);
            return account;
        }

        static LoginResult LogIn(Account p_account, bool p_created, GetPlayerCombinedInfoRequestParams p_info)
        {
            if (p_account == null) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
            s_session = p_account;
            LoginResult result = new LoginResult { PlayFabId = p_account.PlayFabId, NewlyCreated = p_created };
            if (p_info != null)
            {
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload();
                if (p_info.GetUserAccountInfo)
                    result.InfoResultPayload.AccountInfo = new UserAccountInfo { PlayFabId = p_account.PlayFabId, Username = p_account.Username };
                if (p_info.GetUserData)
                    result.InfoResultPayload.UserData = p_account.Data.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value });
            }
            return result;
        }

        static int MaxResults(int? p_requested)
        {
            int count = p_requested ?? 10;
            if (count < 1 || count > 100) throw new Failure(PlayFabErrorCode.InvalidParams, "MaxResultsCount must be 1 to 100");
            return count;
        }

        // The title's statistics named ..._Weekly reset each Monday at 00:00 UTC (PlayFab's weekly reset), a version a week.
        static DateTime ThisWeek()
        {
            DateTime today = DateTime.UtcNow.Date;
            return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        }

        static int Version(string p_statistic)
        {
            Require(p_statistic, "StatisticName");
            // In PlayFab, which statistics reset weekly is set per statistic in the title's
            // settings; here it follows only from the _Weekly suffix, and a weekly statistic's
            // version 0 is the week it is first used.
            if (!p_statistic.EndsWith("_Weekly")) return 0;
            if (!s_server.WeeklyFrom.ContainsKey(p_statistic)) s_server.WeeklyFrom[p_statistic] = ThisWeek();
            return (ThisWeek() - s_server.WeeklyFrom[p_statistic]).Days / 7;
        }

        static DateTime? NextReset(string p_statistic)
        {
            return p_statistic.EndsWith("_Weekly") ? ThisWeek().AddDays(7) : (DateTime?)null;
        }

        // The players with a value of the statistic's version, highest first (a player without one is listed last with 0).
        static List<PlayerLeaderboardEntry> Ranking(string p_statistic, int p_version, Account p_player)
        {
            List<Account> ranked = s_accounts.Where(a => a.Stats.ContainsKey(p_statistic) && a.Stats[p_statistic].ContainsKey(p_version))
                .OrderByDescending(a => a.Stats[p_statistic][p_version]).ToList();
            if (p_player != null && !ranked.Contains(p_player)) ranked.Add(p_player);
            return ranked.Select((a, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = a.PlayFabId,
                DisplayName = a.DisplayName,
                Position = i,
                StatValue = a.Stats.ContainsKey(p_statistic) && a.Stats[p_statistic].TryGetValue(p_version, out int value) ? value : 0
            }).ToList();
        }
    }
}
