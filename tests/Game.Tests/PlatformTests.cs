/*
 * Runs the game as a phone player and checks what the platform services do at boot and in play:
 * PlayFab login, store ownership, notifications, achievements, haptics and the title data's
 * version. Each test starts on Android online. Service answers arrive asynchronously, so Answer
 * steps the engine loop one frame to collect them. Schedule builds notifications tagged by
 * CHALLENGE_TYPE, in the form the assertions read. Where a service only logs what it did,
 * Console.Out is captured for the duration.
 */
using System;
using System.Linq;
using EasyMobile;
using GameDataEditor;
using PlayFab;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

// The platform's branches and the services, as a player on a phone meets them: Android's boot (game services,
// store ownership, PlayFab login with the device id), iOS's haptics, the notifications, the achievements, the
// title data's new version.
public class PlatformTests : GameTest, IDisposable
{
    public PlatformTests() { Platform(RuntimePlatform.Android, true); }

    /// <summary>
    /// Platform and reachability are put back to the desktop player offline before the inherited
    /// Dispose, so later test classes don't start on Android.
    /// </summary>
    void IDisposable.Dispose() { Platform(RuntimePlatform.LinuxPlayer, false); Dispose(); }

    static void Platform(RuntimePlatform p_platform, bool p_online)
    {
        Application.SetPlatform(p_platform);
        Application.SetInternetReachability(p_online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
    }

    // A service's answer, which comes on the next frame.
    static T Answer<T>(Action<Action<T>> p_ask)
    {
        // The callback only stores the answer; after one Step the value is returned, or default(T)
        // (null for the arrays used here) if the service hasn't answered within that frame.
        T answer = default(T);
        p_ask(a => answer = a);
        EngineLoop.Step();
        return answer;
    }

    // A local notification as the game schedules them, of a CHALLENGE_TYPE.
    static string Schedule(DateTime p_date, string p_type)
    {
        // The title and the CHALLENGE_TYPE entry both carry the type; the returned id is what the
        // boot test uses to tell a kept notification from a replaced one.
        var content = new NotificationContent { title = p_type };
        content.userInfo["CHALLENGE_TYPE"] = p_type;
        return Notifications.ScheduleLocalNotification(p_date, content);
    }

    [Fact]
    public void OnAndroidOnlineTheBootLogsInWithTheDeviceIdAndUnlocksWhatTheStoreOwns()
    {
        // The store reports the ads free launch pack as owned before boot; the boot is expected to
        // turn that into removed ads, the Gorger's Lamp and the pup charm, while the unowned Soul
        // Doubler stays off.
        InAppPurchasing.TestMarkOwned("Launch Sale - Ads Free Pack");
        BootReturning();
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        // The expected id is read the way Android exposes it, Settings.Secure's android_id, and
        // must equal the device id saved in the account data.
        string id = new AndroidJavaClass("android.provider.Settings$Secure").CallStatic<string>("getString", null, "android_id");
        Assert.Equal(id, Data.solvavanAccountData.androidDeviceId);
        Assert.True(Data.adsRemoved);
        Assert.False(Data.soulDoublerObtained);
        Assert.True(Data.GetFlashlightState(GDEItemKeys.Flashlight_GorgersLamp).purchased);
        Assert.True(Data.charmData.GetCharmState(GDEItemKeys.Charm_pupCharm).purchased);
    }

    [Fact]
    public void OptingInAfterAClaimedChallengeSchedulesTomorrowsChallengesAndTheSaleEnding()
    {
        BootReturning();
        Play("click m_startButton", "wait 2.5");
        var challenges = Data.dailyChallengeData.currentChallenges;
        // The chosen challenge needs only ghost defeats, with no flashlight or charm requirement,
        // so calling OnDefeatGhost maxCount times completes it.
        int i = challenges.FindIndex(c => c.ghostId != "" && c.flashlightRequirement == "" && c.charmRequirement == "");
        for (int n = 0; n < challenges[i].maxCount; n++) Get<DailyChallengeController>().OnDefeatGhost(challenges[i].ghostId);
        // Challenge views are numbered from 1, so index i is "Challenge" + (i + 1); a match at 0
        // is Challenge1. Claiming it brings up the notification opt-in.
        Play("wait 0.5", "click m_challengeNotification/m_openButton", "wait 1", "click Challenge" + (i + 1) + "/m_challengeViewContainers1/m_claimButton", "wait 0.5");
        Assert.Contains("\"EVENT NOTIFICATIONS\"", Play("tree GenericPopupChoice/m_title"));
        Play("click GenericPopupChoice/m_continueButton", "wait 1");
        Assert.True(Data.initialNotificationOptInGiven);

        var pending = Answer<NotificationRequest[]>(Notifications.GetPendingLocalNotifications);
        Assert.Equal(2, pending.Length);
        // Exactly two requests are expected: the daily challenge at 11:00 tomorrow, and the sale
        // notice six hours before the sale ends, with launchSaleData.timeLeft read as DateTime
        // ticks and matched within one second.
        Assert.Contains(pending, r => r.nextTriggerDate == DateTime.Today.AddDays(1).AddHours(11) && (string)r.content.userInfo["CHALLENGE_TYPE"] == "DAILY_CHALLENGE");
        Assert.Contains(pending, r => Math.Abs((new DateTime(Data.launchSaleData.timeLeft).AddHours(-6) - r.nextTriggerDate).TotalSeconds) < 1 && (string)r.content.userInfo["CHALLENGE_TYPE"] == "LAUNCH_SALE");
    }

    [Fact]
    public void AtBootAChallengeNotificationDueSoonIsReplacedByTomorrowsAndOneDueLaterIsKept()
    {
        // The opt-in is saved so that each reboot below starts with it given.
        BootReturning();
        Data.initialNotificationOptInGiven = true;
        Get<DataController>().Save();
        // Two passes: the challenge notice is due first in 2 hours, then in 20; the sale notice,
        // due in 1 hour, must survive both boots.
        foreach (bool later in new[] { false, true })
        {
            // Each pass resets the loop and initialises notifications again before its two
            // requests are scheduled and the game boots.
            EngineLoop.Reset();
            Notifications.Init();
            string challenge = Schedule(DateTime.Now.AddHours(later ? 20 : 2), "DAILY_CHALLENGE");
            string sale = Schedule(DateTime.Now.AddHours(1), "LAUNCH_SALE");
            Boot();
            Play("wait 6");

            var pending = Answer<NotificationRequest[]>(Notifications.GetPendingLocalNotifications);
            Assert.Equal(2, pending.Length);
            Assert.Contains(pending, r => r.id == sale);
            // A challenge notice due in 2 hours is expected to be replaced by one at 11:00
            // tomorrow; one due in 20 hours keeps its id.
            Assert.Contains(pending, r => later ? r.id == challenge : r.nextTriggerDate == DateTime.Today.AddDays(1).AddHours(11));
        }
    }

    [Fact]
    public void AGhostDefeatedWhileSignedInCompletesItsAchievementAndReportsIt()
    {
        BootReturning();
        // At 999, the single ghost defeated below makes 1000, which completes GhostSlayer; the
        // services list it as "Ghost Slayer".
        Data.totalEnemiesDefeated = 999;
        Play("click m_startButton", "wait 2", "click m_playButton", "wait 8");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Ghost ghost = GhostAt(0.6f);
        Play("wait 0.1");
        Assert.False(ghost.active);
        Assert.True(Data.achievements.GetAchievement("GhostSlayer").complete);
        var reported = Answer<IAchievement[]>(Social.LoadAchievements);
        Assert.Contains(reported, a => a.id == "Ghost Slayer" && a.completed);
    }

    [Fact]
    public void SignedOutTheJournalCompletesAchievementsInTheSaveAndSigningInOnTheSettingsScreenReportsThem()
    {
        // Signed out, the 1000 defeats complete the achievement in the save once the journal
        // opens, yet nothing reaches the services.
        GameServices.TestSetPlayerAccount(false);
        BootReturning();
        Data.totalEnemiesDefeated = 1000;
        Play("click m_startButton", "wait 2.5", "click FlashlightScreen/m_dailyChallengesButton", "wait 1");
        Assert.True(Data.achievements.GetAchievement("GhostSlayer").complete);
        Assert.Empty(Answer<IAchievement[]>(Social.LoadAchievements));

        // Signing in before the settings screen opens makes that screen report the stored
        // achievement and show the device id and the achievements button.
        GameServices.TestSetPlayerAccount(true);
        Play("click Journal/exitButton", "wait 1", "click FlashlightScreen/m_settingsButton", "wait 1");
        string shown = Play("tree SettingsScreen");
        Assert.Contains("m_deviceId [TextMeshProUGUI] \"" + Data.solvavanAccountData.androidDeviceId + "\"", shown);
        Assert.Contains("m_achievementsButton [Button]", shown);
        Assert.Contains(Answer<IAchievement[]>(Social.LoadAchievements), a => a.id == "Ghost Slayer" && a.completed);
    }

    [Fact]
    public void OnAnOnlinePhoneItsGameServicesAccountSignsInAndTheSettingsAchievementsButtonShowsTheirUI()
    {
        // The only trace of the achievements UI is a console line, so Console.Out is swapped for a
        // writer and restored in finally before the log is checked.
        var log = new System.IO.StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            BootReturning();
            Play("click m_startButton", "wait 2.5", "click FlashlightScreen/m_settingsButton", "wait 1", "click SettingsScreen/m_achievementsButton");
        }
        finally { Console.SetOut(console); }
        Assert.Contains("[GameServices] achievements UI shown", log.ToString());
    }

    [Fact]
    public void WhenTheTitleDataNamesANewerAndroidVersionTheNewVersionPopupAsksForTheUpdate()
    {
        // as an operator sets it in the title's settings, in the server's file: first an older version than the
        // app's 1.0, with a two-digit part, which asks for nothing, then a newer one
        string server = System.IO.Path.Combine(m_dataPath, "server.json");
        // "0.11" is older than 1.0 part by part, since 0 comes before 1, so it opens no popup;
        // "1.1" is newer and opens it.
        foreach (string version in new[] { "0.11", "1.1" })
        {
            // Each pass reboots from fresh data and points the PlayFab client at the rewritten
            // server file.
            EngineLoop.Reset();
            GDEDataManager.Init("gde_data");
            // titleData is itself a JSON string inside the file, hence the escaped quotes; it
            // names both platforms' versions, with iOS at 1.0.
            System.IO.File.WriteAllText(server, "{ \"TitleData\": { \"titleData\": \"{\\\"androidVersion\\\":\\\"" + version + "\\\",\\\"iosVersion\\\":\\\"1.0\\\"}\" } }");
            PlayFabClientAPI.SetDataFile(server);
            BootReturning();
            Assert.Equal(version == "1.1", View<NewVersionPopup>(ViewDefinition.NEW_VERSION_POPUP) != null);
        }
        // After the loop, the popup opened in the "1.1" pass is still up and offers its update
        // button.
        Assert.Contains("m_updateButton [Button]", Play("tree NewVersionPopup"));
    }

    [Fact]
    public void OnAnOnlineIPhoneWithoutAnAccountTheBootFinishesLoading()
    {
        // Switched to an iPhone online, the boot still reaches the flashlight select state.
        Platform(RuntimePlatform.IPhonePlayer, true);
        BootReturning();
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
    }

    [Fact]
    public void TheUpdatesNewsShowOnceOnTheFlashlightScreenAndTheBackKeyClosesThem()
    {
        // p_seenNews false boots a player who hasn't seen the news; the popup appears on the
        // flashlight screen, the back key closes it, and shownCCUpdate is recorded.
        BootReturning(p_seenNews: false);
        Play("click m_startButton", "wait 2.5");
        Assert.NotNull(View<WhatsNewPopup>(ViewDefinition.WHATS_NEW_SCREEN));
        Play("key Escape", "wait 1.5");
        Assert.Null(View<WhatsNewPopup>(ViewDefinition.WHATS_NEW_SCREEN));
        Assert.True(Data.whatsNewData.shownCCUpdate);
    }

    [Fact]
    public void OnAnIPhoneTheMenuShowsTheBuildNumberAndTheDeathShakeIsFelt()
    {
        // iPhone offline with the console captured: the main menu shows "v1.0.0", and a ghost's
        // hit at 1 health, which kills the player, logs the heavy haptic impact.
        Platform(RuntimePlatform.IPhonePlayer, false);
        var log = new System.IO.StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            BootReturning();
            Assert.Contains("versionNumber [TextMeshProUGUI] \"v1.0.0\"", Play("tree MainMenuScreen"));
            Play("click m_startButton", "wait 2", "click m_playButton", "wait 8");
            Get<GameController>().player.health.currentHealth = 1;
            GhostAt(-0.2f);
            Play("wait 3");
        }
        finally { Console.SetOut(console); }
        Assert.Contains("Haptic feedback: ImpactHeavy", log.ToString());
    }

    [Fact]
    public void TheBackKeyClosesTheJournalLeavesTheFlashlightScreenAndPausesAndResumesARun()
    {
        BootReturning();
        // The back key unwinds one layer at a time: it closes the journal, then leaves the
        // flashlight screen for the main menu; in a run one press pauses and the next resumes.
        Play("click m_startButton", "wait 2.5", "click FlashlightScreen/m_dailyChallengesButton", "wait 1", "key Escape", "wait 1");
        Assert.Null(View<Journal>(ViewDefinition.JOURNAL));
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.Contains("FlashlightScreen [FlashlightScreen]", Play("tree MainMenuScreen"));
        Play("key Escape", "wait 2");
        Assert.DoesNotContain("FlashlightScreen [FlashlightScreen]", Play("tree MainMenuScreen"));

        Play("click m_startButton", "wait 2", "click m_playButton", "wait 8", "key Escape", "wait 2");
        Assert.Equal(StateDefinition.GAME_PAUSE, State);
        Play("key Escape", "wait 5");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
    }
}
