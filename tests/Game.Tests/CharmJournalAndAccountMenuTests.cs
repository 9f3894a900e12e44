/*
 * Drives the game through scripted `Play` commands (click, drag, type, wait, and `tree`, which
 * returns the named UI subtree as text) and checks the results through `Data`, `Get<T>` and
 * `View<T>`. `ToFlashlightScreen` sets up a returning player on the flashlight screen. With
 * `restart` it resets the engine loop and reloads game data first, so a later start reads what an
 * earlier part of the same test saved through `DataController.Save`. Offline tests run with the
 * internet unreachable. Online tests switch reachability on and, where two starts must share
 * accounts, point `PlayFabClientAPI` at one server data file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;
using GameDataEditor;
using UnityEngine;
using Xunit;

// The menus of a returning player, reached from the flashlight screen: charms, journal and daily challenges,
// the login bonus, the Solvavan account and the leaderboard.
public class CharmJournalAndAccountMenuTests : GameTest, IDisposable
{
    /// <summary>
    /// Every test starts with the internet marked unreachable, so sign-up and leaderboard paths run
    /// only in tests that switch it on themselves.
    /// </summary>
    public CharmJournalAndAccountMenuTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }

    /// <summary>
    /// Puts back offline reachability and the Linux platform before handing over to the other
    /// `Dispose`, because the cloud-conflict test switches to Android and online tests change
    /// reachability.
    /// </summary>
    void IDisposable.Dispose() { Application.SetInternetReachability(NetworkReachability.NotReachable); Application.SetPlatform(RuntimePlatform.LinuxPlayer); Dispose(); }

    // Starts the game as a player who finished the tutorials and taps through to the flashlight screen.
    void ToFlashlightScreen(bool restart = false, bool bonusTaken = false)
    {
        // Resetting the loop and reloading `gde_data` before `Boot` makes this a fresh start over
        // the saved data, which is how tests check that purchases, equips and claims persist.
        if (restart) { EngineLoop.Reset(); GDEDataManager.Init("gde_data"); }
        Boot();
        Data.levelData.level = 4; // the Rally and Wing Charms (levels 2 and 4) are on sale
        // Runs after the level is set, so the charm states are built with level 4 already in
        // place.
        Data.charmData.initialize();
        Data.tutorialData.tutorialGameplayFinished = true;
        Data.tutorialData.tutorialCharmFinished = true;
        Data.whatsNewData.shownCCUpdate = true;
        // Today's claim time keeps the login bonus popup from opening; the login bonus test leaves
        // this false so the popup appears.
        if (bonusTaken) Data.loginBonusData.lastRewardClaimTime = DateTime.Today.Ticks;
        // Waits out boot, taps start and waits for the flashlight screen to settle; the tests'
        // later paths assume that screen is active.
        Play("wait 4", "click m_startButton", "wait 2.5");
    }

    [Fact]
    public void ACharmIsBoughtEquippedByDragUpgradedAndUnequippedAndTheEquipIsSaved()
    {
        ToFlashlightScreen(bonusTaken: true);
        // Buying the Rally Charm takes 500 down to 100, so its price in souls is 400.
        Data.souls = 500;
        Play("click EquippedCharms/m_equipToggle", "wait 1", "click CharmMenu/Container/m_purchaseButton", "wait 0.5");
        CharmState rally = Data.charmData.GetCharmState(GDEItemKeys.Charm_rallyCharm);
        Assert.True(rally.purchased && rally.isNew);
        Assert.Equal(100, Data.souls);
        // A fresh purchase (`isNew`) lights the notification icon on the daily challenge button.
        Assert.Contains("notificationIcon", Play("tree m_dailyChallengeButton"));

        // Dragging the shop slot onto the first equip slot equips the charm. The flashlight's
        // charm list then holds just the Rally id, and the count shows one of three charm points.
        Play("drag Container/Slots/SlotPrefab(Clone) EquippedCharms/Slots/Slot1", "wait 1");
        Assert.Equal(new[] { rally.id }, Data.GetFlashlightState(Data.currentFlashlight).charms);
        Assert.Contains("\"1/3\"", Play("tree EquippedCharms/m_cpCount"));
        // Equipping changes the HUD's max health to (hearts + 1) * 4; with 2 hearts that is 12.
        Assert.Equal((Data.heartData.hearts + 1) * 4, View<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD).m_healthData.maxHealth);

        // The price is read before upgrading, so the expected ectoplasm uses the level-1 upgrade
        // price.
        int ectoplasm = Data.ectoplasm, price = rally.getUpgradePrice();
        // Selects the equipped slot, opens the upgrade view and confirms; the charm goes to level
        // 2 and its description and the CharmLover achievement update.
        Play("click Slot1/m_selectToggle", "wait 0.5", "click Container/m_upgradeActiveButton", "click CharmMenu/Container/Upgrade", "wait 0.5");
        Assert.Equal(2, rally.level);
        Assert.Equal(ectoplasm - price, Data.ectoplasm);
        Assert.Contains("\"Adds 8 heart points.\"", Play("tree CharmMenu/Container/Description"));
        Assert.True(Data.achievements.GetAchievement("CharmLover").complete);

        // Restarting over the saved data shows the equip survived a new start.
        ToFlashlightScreen(true, true);
        FlashlightState flashlight = Data.GetFlashlightState(Data.currentFlashlight);
        Assert.Equal(new[] { rally.id }, flashlight.charms);
        // Dragging the equipped slot onto Remove unequips it and the count drops to 0/3.
        Play("click EquippedCharms/m_equipToggle", "wait 1", "drag EquippedCharms/Slots/Slot1 EquippedCharms/Remove", "wait 1");
        Assert.Empty(flashlight.charms);
        Assert.Contains("\"0/3\"", Play("tree EquippedCharms/m_cpCount"));
    }

    [Fact]
    public void TheCharmTutorialsTapsOpenTheMenuBuyTheCharmAndItsDragLessonEquipsIt()
    {
        // Same setup as `ToFlashlightScreen`, but at level 2 and with `tutorialCharmFinished` left
        // false, so the charm tutorial runs on the flashlight screen.
        Boot();
        Data.levelData.level = 2;
        Data.charmData.initialize();
        Data.tutorialData.tutorialGameplayFinished = true;
        Data.whatsNewData.shownCCUpdate = true;
        Data.loginBonusData.lastRewardClaimTime = DateTime.Today.Ticks;
        Play("wait 4", "click m_startButton", "wait 2.5");
        // One pass per tutorial step: `null` marks the drag lesson, and every other entry names
        // the tutorial button to tap after the dialogue.
        foreach (string dopple in new[] { "EquipDopple", "PurchaseDopple", null, "EquipDopple", "PlayDopple" })
        {
            // Pages through the dialogue, capped at 20 taps so a dialogue that never reports
            // finished cannot loop forever.
            for (int i = 0; i < 20 && !DialogueMenu.instance.finished; i++) Play("click DialogueMenu/NextButton", "wait 0.5");
            Play("wait 0.5");
            if (dopple == null) Play("drag Container/Slots/SlotPrefab(Clone) EquippedCharms/Slots/Slot1", "wait 1");
            else Play("click Tutorial/" + dopple, "wait 1");
        }
        CharmState rally = Data.charmData.GetCharmState(GDEItemKeys.Charm_rallyCharm);
        Assert.True(rally.purchased);
        Assert.Equal(new[] { rally.id }, Data.GetFlashlightState(Data.currentFlashlight).charms);
        // The last step, `PlayDopple`, leaves the game in `GAME_START`.
        Assert.Equal(StateDefinition.GAME_START, Get<StateController>().currentState);
    }

    [Fact]
    public void ACharmGoesOnlyOnAnOpenSlotTooManyCharmPointsBlockPlayAndTooFewSoulsOpenTheStore()
    {
        ToFlashlightScreen(bonusTaken: true);
        // The charm is bought, but dropping it on Slot2 while Slot1 is empty does not equip it, so
        // the charm list stays empty.
        Play("click EquippedCharms/m_equipToggle", "wait 1", "click CharmMenu/Container/m_purchaseButton", "wait 0.5",
            "drag Container/Slots/SlotPrefab(Clone) EquippedCharms/Slots/Slot2", "wait 1");
        FlashlightState flashlight = Data.GetFlashlightState(Data.currentFlashlight);
        Assert.True(Data.charmData.GetCharmState(GDEItemKeys.Charm_rallyCharm).purchased);
        Assert.Empty(flashlight.charms);

        // Writes three charms straight into the save at flashlight level 3. The count then reads
        // 6/3, more points than allowed.
        flashlight.level = 3;
        flashlight.charms.AddRange(new[] { GDEItemKeys.Charm_rallyCharm, GDEItemKeys.Charm_bubbleGumCharm, GDEItemKeys.Charm_shockwaveCharm });
        Get<DataController>().Save();
        ToFlashlightScreen(true, true);
        Assert.Contains("\"6/3\"", Play("tree EquippedCharms/m_cpCount"));
        // With too many charm points, play is refused and the state stays `FLASHLIGHT_SELECT`.
        Play("click FlashlightScreen/m_playButton", "wait 1");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, Get<StateController>().currentState);

        // 100 souls are too few for the Wing Charm, the next one on sale. The purchase button
        // leaves souls untouched and opens the store instead.
        Data.souls = 100;
        Play("click EquippedCharms/m_equipToggle", "wait 1", "click CharmMenu/Container/m_purchaseButton", "wait 0.5");
        Assert.False(Data.charmData.GetCharmState(GDEItemKeys.Charm_wingCharm).purchased);
        Assert.Equal(100, Data.souls);
        Assert.Equal(StateDefinition.STORE, Get<StateController>().currentState);
    }

    [Fact]
    public void TheJournalShowsHectorsTaskProgressAndItsButtonFlagsANewFriend()
    {
        ToFlashlightScreen(bonusTaken: true);
        // Clears the bestiary's new flags so the journal button's icon depends only on what this
        // test sets.
        Data.beastiaryData.beastiaryStates.ForEach(b => b.isNew = false);
        HectorNPCState hector = Data.npcData.hectorState;
        hector.questStarted = true;
        hector.questEnemy = "Slime";
        hector.questCountEnding = 5;
        // Two Slime defeats against a quest ending at 5 make the side task counter read 2/5.
        Get<DailyChallengeController>().OnDefeatGhost("Slime");
        Get<DailyChallengeController>().OnDefeatGhost("Slime");

        // The journal opens on the daily challenges page, and `nextButton` moves one page on to
        // the side task page.
        Play("click FlashlightScreen/m_dailyChallengesButton", "wait 1", "click Journal/nextButton", "wait 0.5");
        string shown = Play("tree SideTaskPage");
        Assert.Contains("taskCounter [TextMeshProUGUI] \"2/5\"", shown);
        Assert.Contains("Defeat <color=#ED5E5E>5 Slimes</color>", shown);
        Play("click Journal/exitButton", "wait 0.5");
        // Having seen the journal, the button carries no notification icon.
        Assert.DoesNotContain("notificationIcon", Play("tree m_dailyChallengeButton"));

        // Flagging a new friend brings the icon back after the journal is opened and closed.
        Get<JournalController>().SetNewFriend(GDEItemKeys.JournalEntry_Talvanix);
        Play("click FlashlightScreen/m_dailyChallengesButton", "wait 1", "click Journal/exitButton", "wait 0.5");
        Assert.Contains("notificationIcon", Play("tree m_dailyChallengeButton"));
    }

    [Fact]
    public void TheLoginBonusIsGrantedOncePerDayAndTheNextOneADayLater()
    {
        ToFlashlightScreen();
        LoginBonusData bonus = Data.loginBonusData;
        Assert.NotNull(View<LoginBonusPopup>(ViewDefinition.LOGIN_BONUS_POPUP));
        // The three rewards are dealt in tier order LOW, MEDIUM, HIGH; the first one is claimed
        // today.
        Assert.Equal(new[] { "LOW", "MEDIUM", "HIGH" }, bonus.loginRewards.ConvertAll(r => new GDELoginBonusRewardData(r.id).tier));
        var reward = new GDELoginBonusRewardData(bonus.loginRewards[0].id);
        int souls = Data.souls, ectoplasm = Data.ectoplasm;

        // Collecting adds the first reward's souls and ectoplasm, marks it claimed, moves the
        // index to 1 and closes the popup.
        Play("click LoginBonusPopup/m_collectButton", "wait 1");
        Assert.Equal(souls + reward.soulReward, Data.souls);
        Assert.Equal(ectoplasm + reward.ectoplasmReward, Data.ectoplasm);
        Assert.Equal(1, bonus.rewardBonusIndex);
        Assert.True(bonus.loginRewards[0].claimed);
        Assert.Null(View<LoginBonusPopup>(ViewDefinition.LOGIN_BONUS_POPUP));

        // A restart on the same day shows no popup, since the saved claim time is today.
        ToFlashlightScreen(true);
        Assert.Null(View<LoginBonusPopup>(ViewDefinition.LOGIN_BONUS_POPUP));

        // Backdating the last claim by a day and saving makes the next start offer the bonus
        // again.
        Data.loginBonusData.lastRewardClaimTime = DateTime.Today.AddDays(-1).Ticks;
        Get<DataController>().Save();
        ToFlashlightScreen(true);
        Assert.NotNull(View<LoginBonusPopup>(ViewDefinition.LOGIN_BONUS_POPUP));
        string shown = Play("tree LoginBonusPopup/Rewards");
        // Splits the rewards tree at the first `Day2`: the claimed banner appears only before it,
        // on day one.
        Assert.Contains("m_claimedBanner", shown.Substring(0, shown.IndexOf("Day2")));
        Assert.DoesNotContain("m_claimedBanner", shown.Substring(shown.IndexOf("Day2")));
    }

    [Fact]
    public void ACompletedDailyChallengeIsNotifiedClaimedInTheJournalAndNewOnesComeTheNextDay()
    {
        ToFlashlightScreen(bonusTaken: true);
        var challenges = Data.dailyChallengeData.currentChallenges;
        // Picks a challenge needing only ghost defeats, with no flashlight or charm requirement.
        // If none was dealt, `i` is -1 and the indexing throws.
        int i = challenges.FindIndex(c => c.ghostId != "" && c.flashlightRequirement == "" && c.charmRequirement == "");
        DailyChallengeState challenge = challenges[i];
        // Defeating the ghost `maxCount` times completes the challenge and raises its on-screen
        // notification with the challenge's description.
        for (int n = 0; n < challenge.maxCount; n++) Get<DailyChallengeController>().OnDefeatGhost(challenge.ghostId);
        Assert.True(challenge.complete && challenge.notified);
        Assert.Contains(challenge.getDescription(), Play("wait 0.5", "tree m_challengeNotification"));

        Play("click m_challengeNotification/m_openButton", "wait 1");
        Assert.NotNull(View<Journal>(ViewDefinition.JOURNAL));
        int souls = Data.souls, ectoplasm = Data.ectoplasm;
        // Challenge buttons are numbered from 1, so index `i` maps to `Challenge{i + 1}`.
        // Container 1 is the view that holds the claim button.
        Play("click Challenge" + (i + 1) + "/m_challengeViewContainers1/m_claimButton", "wait 0.5");
        Assert.True(challenge.claimed);
        Assert.Equal(souls + challenge.GetSoulReward(), Data.souls);
        Assert.Equal(ectoplasm + challenge.GetEctoplasmReward(), Data.ectoplasm);
        // One of the three challenges claimed leaves two remaining.
        Assert.Contains("\"2 CHALLENGES REMAINING\"", Play("tree DailyChallengesPage"));
        Play("click Journal/exitButton", "wait 0.5");
        Assert.Null(View<Journal>(ViewDefinition.JOURNAL));

        // A load time of yesterday makes the next start deal three new challenges with no counts
        // or claims, and store today as the load time.
        Data.dailyChallengeData.lastLoadedDailyChallenge = DateTime.Today.AddDays(-1).Ticks;
        Get<DataController>().Save();
        ToFlashlightScreen(true);
        Assert.Equal(3, Data.dailyChallengeData.currentChallenges.Count);
        Assert.DoesNotContain(Data.dailyChallengeData.currentChallenges, c => c.claimed || c.count > 0);
        Assert.Equal(DateTime.Today.Ticks, Data.dailyChallengeData.lastLoadedDailyChallenge);
    }

    [Fact]
    public void OnlyAFinishedChallengeHasAClaimButtonAndOnlyUntilItIsClaimed()
    {
        ToFlashlightScreen(bonusTaken: true);
        DailyChallengeState challenge = Data.dailyChallengeData.currentChallenges[0];
        Play("click FlashlightScreen/m_dailyChallengesButton", "wait 1");
        // Before the challenge is finished there is no claim button in container 0, so `Play`
        // throws `ArgumentException` on the missing object.
        Assert.Throws<ArgumentException>(() => Play("click Challenge1/m_challengeViewContainers0/m_claimButton"));
        Assert.False(challenge.claimed);

        // Completes the challenge in data; the journal is closed and reopened so it rebuilds with
        // the claim button.
        challenge.count = challenge.maxCount;
        Play("click Journal/exitButton", "wait 0.5", "click FlashlightScreen/m_dailyChallengesButton", "wait 1");
        int souls = Data.souls;
        Play("click Challenge1/m_challengeViewContainers1/m_claimButton", "wait 0.5");
        // After claiming, container 2 has no claim button either, so the challenge cannot be
        // claimed twice.
        Assert.Throws<ArgumentException>(() => Play("click Challenge1/m_challengeViewContainers2/m_claimButton"));
        Assert.True(challenge.claimed);
        Assert.Equal(souls + challenge.GetSoulReward(), Data.souls);
    }

    [Fact]
    public void OnlineASignUpFromTheFlashlightScreenPostsItsRunTimeToTheLeaderboard()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        ToFlashlightScreen(bonusTaken: true);
        // Signs up from the flashlight screen's popup; this creates the account and sets up the
        // cloud save.
        Play("click SolvavanAccountSignUpPopup/m_loginButton", "wait 1", "type m_createAccount/m_userNameField/m_inputField molli",
            "type m_createAccount/m_emailField/m_inputField molli@example.com", "type m_createAccount/m_passwordField/m_inputField secret1",
            "click m_createAccountButton", "wait 2");
        Assert.Contains("\"SOLVAVAN ACCOUNT CREATED\"", Play("tree GenericPopupChoice"));
        Assert.True(Get<DataController>().IsSignedIntoSolvavanAccount && Get<DataController>().IsCloudSaveSetup());
        Assert.Null(View<SolvavanAccountScreen>(ViewDefinition.VALROVEL_ACCOUNT_SCREEN));

        // a normal run's clear time, as the run's end posts it
        Get<GameController>().gameState.speedRunValid = true;
        // Posts 95000 to the normal-mode board, which the page shows as 01:35.0, i.e. 95 seconds.
        Get<TimeController>().UpdateLeaderboardDataPF(PlayerLeaderboardData.leaderboards[0].name, 95000);
        // Two `nextButton` taps go from the challenges page past the side task page to the
        // leaderboard.
        Play("click GenericPopupChoice/m_closeButton", "click FlashlightScreen/m_dailyChallengesButton", "wait 1",
            "click Journal/nextButton", "click Journal/nextButton", "wait 1");
        string shown = Play("tree LeaderboardPage");
        Assert.Contains("pageTitle [TextMeshProUGUI] \"NORMAL MODE CLEAR TIME\"", shown);
        // Carriage returns are stripped so the expected indentation matches on any line ending.
        // The single entry holds rank 1, the time and the username in capitals.
        Assert.Contains("Entries\n    leaderboardItemPrefab(Clone) [LeaderboardItem]\n      rank1Stamp\n      runTime [TextMeshProUGUI] \"01:35.0\"\n      username [TextMeshProUGUI] \"MOLLI\"", shown.Replace("\r", ""));
        // The player's own row also shows rank 1 with the same time.
        Assert.Contains("playerUnder100Item [LeaderboardItem]\n    rank1Stamp\n    runTime [TextMeshProUGUI] \"01:35.0\"", shown.Replace("\r", ""));
    }

    [Fact]
    public void OnlineAWrongPasswordShowsItsErrorARecoveryMailIsSentAndTheRightPasswordSignsIn()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        // the account was made on another device, which keeps its save in the cloud, later than this device's
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "paige", Email = "paige@example.com", Password = "secret1" },
            r => PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "player-data-v0.66.7", JsonUtility.ToJson(new PlayerData { timestamp = long.MaxValue }) } } }, null, null), null);
        // Runs the loop briefly so the registration and data upload callbacks finish before the
        // game boots.
        EngineLoop.Run(0.1f);
        ToFlashlightScreen(bonusTaken: true);
        Play("click SolvavanAccountSignUpPopup/m_loginButton", "wait 1", "click m_hasAccountButton",
            "type m_login/m_emailField/m_inputField paige@example.com", "type m_login/m_passwordField/m_inputField secret2", "click m_login/m_loginButton", "wait 1");
        // A wrong password leaves the player signed out and shows the error label.
        Assert.Contains("m_errorLabel [TextMeshProUGUI] \"INCORRECT USERNAME OR PASSWORD.", Play("tree m_login"));
        Assert.False(Get<DataController>().IsSignedIntoSolvavanAccount);

        // The forgot-password form sends a recovery mail and confirms it in a popup.
        Play("click m_forgotPasswordField", "type m_forgotPassword/m_emailField/m_inputField paige@example.com", "click m_resetPasswordButton", "wait 1");
        Assert.Contains("\"RECOVERY EMAIL SENT\"", Play("tree GenericPopupChoice"));

        // After closing the popup, the right password signs in as the registered user and closes
        // the account screen.
        Play("click GenericPopupChoice/m_closeButton", "type m_login/m_passwordField/m_inputField secret1", "click m_login/m_loginButton", "wait 2");
        Assert.True(Get<DataController>().IsSignedIntoSolvavanAccount);
        Assert.Equal("paige", Data.solvavanAccountData.username);
        Assert.Null(View<SolvavanAccountScreen>(ViewDefinition.VALROVEL_ACCOUNT_SCREEN));
    }

    [Fact]
    public void OnlineAnAccountSignedUpInOneStartSignsInOnAnotherDeviceWhoseOfflinePlayThenConflictsWithTheCloud()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        // The server file sits in the test's data path, so every start in this test shares the
        // same accounts and cloud saves.
        string server = Path.Combine(m_dataPath, "server.json");
        PlayFabClientAPI.SetDataFile(server);
        ToFlashlightScreen(bonusTaken: true);
        Play("click SolvavanAccountSignUpPopup/m_loginButton", "wait 1", "type m_createAccount/m_userNameField/m_inputField molli",
            "type m_createAccount/m_emailField/m_inputField molli@example.com", "type m_createAccount/m_passwordField/m_inputField secret1",
            "click m_createAccountButton", "wait 2");
        // the cloud save is uploaded without the password, which stays in this device's save
        foreach (var account in System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(server))["Accounts"].AsArray())
            foreach (var save in account["Data"].AsObject())
                Assert.DoesNotContain("secret1", Assets.SimpleZip.Zip.Decompress(save.Value.GetValue<string>()));

        // the next starts are on another device (a phone: a desktop logs in with the one test id), first a new player who signs in from the recovery popup
        void Start()
        {
            EngineLoop.Reset();
            Application.SetPlatform(RuntimePlatform.Android);
            GDEDataManager.Init("gde_data");
            Application.SetPersistentDataPath(Path.Combine(m_dataPath, "device2"));
            PlayFabClientAPI.SetDataFile(server);
            Boot();
            Play("wait 6");
        }
        Start();
        // The new player on this device signs in from the recovery popup and receives the cloud
        // save, level 4.
        Play("click ValroVelRecoveryPopup/m_loginButton", "wait 1", "type m_login/m_emailField/m_inputField molli@example.com",
            "type m_login/m_passwordField/m_inputField secret1", "click m_login/m_loginButton", "wait 3");
        Assert.True(Get<DataController>().IsSignedIntoSolvavanAccount);
        Assert.Equal(4, Data.levelData.level);
        // Starting and then restarting shows the cloud save stays set up on this device.
        Play("click m_startButton", "wait 4");
        Start();
        Assert.True(Get<DataController>().IsCloudSaveSetup());
        // Saving at level 6 while offline keeps that level only in the local save.
        Application.SetInternetReachability(NetworkReachability.NotReachable);
        Data.levelData.level = 6;
        Get<DataController>().Save();
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        // Back online, the next start finds the local level 6 and the cloud level 4 and shows both
        // in the conflict screen.
        Start();
        string shown = Play("tree SolvavanConflictingAccountScreen");
        Assert.Contains("m_username [TextMeshProUGUI] \"molli LVL 6\"", shown);
        Assert.Contains("m_username [TextMeshProUGUI] \"molli LVL 4\"", shown);
    }

    [Fact]
    public void OnlineTheWeeklyBoardShowsItsTimeLeftAndATopPlaceInLastWeeksBoardEarnsItsPrize()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        // `leaderboards[1]` is the weekly board; the test posts to it and then moves its start
        // back.
        string server = Path.Combine(m_dataPath, "server.json"), board = PlayerLeaderboardData.leaderboards[1].name;
        PlayFabClientAPI.SetDataFile(server);
        ToFlashlightScreen(bonusTaken: true);
        Play("click SolvavanAccountSignUpPopup/m_loginButton", "wait 1", "type m_createAccount/m_userNameField/m_inputField molli",
            "type m_createAccount/m_emailField/m_inputField molli@example.com", "type m_createAccount/m_passwordField/m_inputField secret1",
            "click m_createAccountButton", "wait 2");
        Get<GameController>().gameState.speedRunValid = true;
        Get<TimeController>().UpdateLeaderboardDataPF(board, 95000);
        Play("wait 1");
        // Saving after the short wait stores this device's state before the server file is edited.
        Get<DataController>().Save();

        // a week later: the board's first week is a week further back
        var json = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(server));
        // Moving `WeeklyFrom` back seven days makes the posted run fall in last week's board on
        // the next start.
        json["WeeklyFrom"][board] = json["WeeklyFrom"][board].GetValue<DateTime>().AddDays(-7);
        File.WriteAllText(server, json.ToJsonString());
        // Restarts over the edited server file so the game reads the shifted week.
        EngineLoop.Reset();
        GDEDataManager.Init("gde_data");
        PlayFabClientAPI.SetDataFile(server);
        ToFlashlightScreen(bonusTaken: true);
        Play("click FlashlightScreen/m_dailyChallengesButton", "wait 1", "click Journal/nextButton", "click Journal/nextButton", "wait 1",
            "click LeaderboardPage/switchCategoryButton", "wait 1");
        // The doubled escaping matches a literal backslash-n in the tree text, followed by a
        // coloured digit of time left.
        Assert.Matches("WEEKLY CHALLENGE\\\\nENDS IN: <color=#EB4747>\\d", Play("tree LeaderboardPage/pageSubTitle"));
        // The top place in last week's board leaves a pending prize at index 1.
        Assert.True(Data.leaderboardSavedData.weeklyChallengePendingPrizes[1]);
    }

    [Fact]
    public void EachStartOnANewDayDealsItsOwnChallenges()
    {
        ToFlashlightScreen(bonusTaken: true);
        s_seeded = false;
        var dealt = new HashSet<string>();
        for (int i = 0; i < 4; i++)
        {
            // Each pass backdates the load time, saves and restarts, so every start deals a fresh
            // set of challenges.
            Data.dailyChallengeData.lastLoadedDailyChallenge = DateTime.Today.AddDays(-1).Ticks;
            Get<DataController>().Save();
            ToFlashlightScreen(true, true);
            // Serialises the dealt set into one string; the set keeps only distinct deals.
            dealt.Add(string.Join(" ", Data.dailyChallengeData.currentChallenges.ConvertAll(c => JsonUtility.ToJson(c))));
        }
        // Among four starts at least two deals must differ.
        Assert.True(dealt.Count > 1);
    }
}
