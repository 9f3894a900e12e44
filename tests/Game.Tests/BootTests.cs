/*
 * Drives the booted game with scripted input and checks where each start leads: splash to intro
 * offline, account recovery online, the intro's typing and skip, the whole tutorial, and booting
 * again after leaving. Each test calls Boot, then Play with commands such as "wait N", "click
 * path", "swipe dir" and "tree", and asserts on State, on views found by View and on controllers
 * from Get. The restart tests call EngineLoop.Reset and Boot again and rely on what was saved
 * before the reset being read back.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Booting the game: a new player offline and online, a returning player.
public class BootTests : GameTest
{
    /// <summary>
    /// Each test starts offline. xUnit builds a new instance for every test, but reachability is
    /// static, so the online test sets it back in its finally block to keep the other tests
    /// offline.
    /// </summary>
    public BootTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }

    [Fact]
    public void AFreshSaveBootsThroughTheSplashToTheIntroCutscene()
    {
        Boot();
        // After one second the splash is still up in LOADING; five more seconds take the game to
        // the intro cutscene, and the "tree" dump returned by Play confirms the splash is gone.
        Play("wait 1");
        Assert.Equal(StateDefinition.LOADING, State);
        Assert.NotNull(View<SplashScreen>(ViewDefinition.SPLASH));

        string shown = Play("wait 5", "tree");
        Assert.Equal(StateDefinition.INTRO_CUTSCENE, State);
        Assert.Null(View<SplashScreen>(ViewDefinition.SPLASH));
        Assert.Contains("IntroCutscene [IntroCutscene]", shown);
        Assert.DoesNotContain("SplashScreen", shown);
        // Booting writes the prefs file into the test's own data folder, m_dataPath.
        Assert.True(File.Exists(Path.Combine(m_dataPath, "PlayerPrefs.json")));
    }

    [Fact]
    public void OnlineANewPlayerIsOfferedAccountRecoveryAndANewGameGoesOnToTheIntro()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        try
        {
            Boot();
            Play("wait 6");
            // Online, a new player is logged in and offered account recovery before the intro; the
            // popup's new-game button goes on to the intro.
            Assert.True(PlayFab.PlayFabClientAPI.IsClientLoggedIn());
            Assert.Equal(StateDefinition.LOADING, State);
            Assert.NotNull(View<ValroVelRecoveryPopup>(ViewDefinition.VALROVEL_ACCOUNT_RECOVERY));

            Play("click m_newGameButton", "wait 2");
            Assert.Null(View<ValroVelRecoveryPopup>(ViewDefinition.VALROVEL_ACCOUNT_RECOVERY));
            Assert.Equal(StateDefinition.INTRO_CUTSCENE, State);
        }
        finally { Application.SetInternetReachability(NetworkReachability.NotReachable); }
    }

    [Fact]
    public void TheIntroCutsceneTypesItsLinesGoesOnAtNextAndSkipStartsTheGame()
    {
        Boot();
        Play("wait 5");
        var label = View<IntroCutscene>(ViewDefinition.INTRO_CUTSCENE).cutscene.m_dialogueLabel;
        Assert.True(label.IsTyping);
        // The first click on Next ends the typing of the current line at once. The second goes on
        // to the next line, and half a second later its text differs from the first.
        Play("click IntroCutscene/NextButton");
        Assert.False(label.IsTyping);
        string first = label.m_textMeshPro.text;
        Play("click IntroCutscene/NextButton", "wait 0.5");
        Assert.NotEqual(first, label.m_textMeshPro.text);

        Play("click SkipButton", "wait 1.5");
        Assert.Null(View<IntroCutscene>(ViewDefinition.INTRO_CUTSCENE));
        Assert.Equal(StateDefinition.GAME_START, State);
        // Skip leaves the cutscene for GAME_START, with the haunted room as the current room.
        Assert.Equal(GameDataEditor.GDEItemKeys.Room_HauntedRoom, Get<GameController>().gameState.currentRoom);
    }

    // Plays the lines again until done (at most 60 times).
    void Until(Func<bool> done, params string[] lines)
    {
        // done is checked before each round, so nothing is played if it already holds. If it is
        // still false after 60 rounds, the assert fails and names the state instead of looping
        // forever.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 60, "gave up waiting in " + State);
            Play(lines);
        }
    }

    [Fact]
    public void TheTutorialRunsFromBunbersLessonsToThePhantomKingAndEndsOnTheFlashlightScreen()
    {
        Boot();
        Play("wait 5", "click SkipButton");
        Until(() => State == StateDefinition.TUTORIAL_GAMEPLAY, "wait 0.5");
        var dialogue = DialogueMenu.instance;
        Assert.StartsWith("Bunber:", dialogue.m_dialogueLabel.text);
        Until(() => dialogue.finished, "click DialogueMenu/NextButton");

        // run to the wall, up two floors and back to Bunber: his next lesson brings a ghost
        Play("wait 1", "swipe up", "wait 1", "swipe up", "wait 1", "swipe left");
        // Waits until Bunber starts speaking again, then clicks through his lesson.
        Until(() => !dialogue.finished, "wait 0.2");
        Until(() => dialogue.finished, "click DialogueMenu/NextButton", "wait 0.2");
        var room = (NormalRoom)Get<GameController>().currentRoom;
        int destroyed = room.destroyedCount;
        Play("swipe down", "wait 1", "swipe down", "wait 1", "swipe right", "wait 2");
        // The run down two floors and right destroys exactly one thing, the lesson's ghost.
        Assert.Equal(destroyed + 1, room.destroyedCount);
        Play("swipe up", "wait 1", "swipe up", "wait 1", "swipe up", "wait 1", "swipe left", "wait 3",
            "swipe down", "wait 1", "swipe down", "wait 1", "swipe down", "wait 1", "swipe right");
        Until(() => !dialogue.finished, "wait 0.2");
        // The longer run adds two more, three in all since destroyed was read.
        Assert.Equal(destroyed + 3, room.destroyedCount);
        Until(() => dialogue.finished, "click DialogueMenu/NextButton");

        // the tutorial wave, until Bunber speaks again; then the Phantom King strikes
        Until(() => !dialogue.finished, "swipe left", "wait 1.5", "swipe right", "wait 1.5");
        // The wave runs in rounds of left and right swipes until Bunber speaks, by which point at
        // least 15 have been destroyed.
        Assert.True(room.destroyedCount >= 15);
        Until(() => dialogue.finished, "click DialogueMenu/NextButton");
        Play("wait 0.5");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PhantomKingIntroEntity>());
        Until(() => State == StateDefinition.GAME_CONTINUE, "wait 0.5");

        // the continue screen levels the player up: the tutorial is done
        Until(() => !dialogue.finished, "wait 0.5");
        // The tutorial flag is already set when Bunber speaks on the continue screen, before its
        // level-up screens are clicked through.
        Assert.True(Get<DataController>().playerData.tutorialData.tutorialGameplayFinished);
        Until(() => dialogue.finished, "click DialogueMenu/NextButton");
        Play("wait 5", "click LevelUp/m_nextButton", "wait 3", "click LevelUp/m_nextButton", "wait 3", "click ContinueScreen/m_exitButton", "wait 2");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.NotNull(View<MainMenuScreen>(ViewDefinition.MAIN_MENU));
        Assert.False(dialogue.finished); // Bunber goes on with the charms
    }

    [Fact]
    public void APlayerWhoLeftDuringTheTutorialStartsAgainAtTheIntroNotAtTheSavedRun()
    {
        Boot();
        Play("wait 5", "click SkipButton");
        Until(() => State == StateDefinition.TUTORIAL_GAMEPLAY, "wait 0.5");
        // Progress exists here, but with the tutorial unfinished the next boot must still go to
        // the intro. The next test sets the flag and gets the saved-run popup instead.
        Assert.True(Get<DataController>().HasGameProgress());

        EngineLoop.Reset();
        Boot();
        Play("wait 6");
        Assert.Equal(StateDefinition.INTRO_CUTSCENE, State);
    }

    [Fact]
    public void AReturningPlayerIsOfferedTheSavedRunElseGoesToTheFlashlightScreen()
    {
        Boot();
        Play("wait 6");
        // Marks the tutorial done and saves a valid game state, so the boot after the reset finds
        // a run to offer.
        Get<DataController>().playerData.tutorialData.tutorialGameplayFinished = true;
        Get<DataController>().Save();
        Get<GameController>().gameState = new GameState { valid = true, currentRoom = GameDataEditor.GDEItemKeys.Room_HauntedRoom };
        Get<DataController>().SaveGameState();

        EngineLoop.Reset();
        Boot();
        Play("wait 6");
        Assert.Equal(StateDefinition.LOAD_GAME_PROGRESS, State);
        Assert.NotNull(View<GameProgressPopup>(ViewDefinition.LOAD_PROGRESS_POPUP));

        // Resetting the progress drops the saved run and goes to the flashlight screen.
        Play("click m_resetProgressButton", "wait 1");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.NotNull(View<MainMenuScreen>(ViewDefinition.MAIN_MENU));
        Assert.False(Get<DataController>().HasGameProgress());
    }
}
