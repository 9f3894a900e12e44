using System.IO;
using UnityEngine;
using Xunit;

// Booting the game: a new player offline and online, a returning player.
public class BootTests : GameTest
{
    public BootTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }

    StateDefinition State { get { return Get<StateController>().currentState; } }

    T View<T>(ViewDefinition id) where T : View { return Get<ViewController>().getView<T>(id); }

    [Fact]
    public void AFreshSaveBootsThroughTheSplashToTheIntroCutscene()
    {
        Boot();
        Play("wait 1");
        Assert.Equal(StateDefinition.LOADING, State);
        Assert.NotNull(View<SplashScreen>(ViewDefinition.SPLASH));

        string shown = Play("wait 5", "tree");
        Assert.Equal(StateDefinition.INTRO_CUTSCENE, State);
        Assert.Null(View<SplashScreen>(ViewDefinition.SPLASH));
        Assert.Contains("IntroCutscene [IntroCutscene]", shown);
        Assert.DoesNotContain("SplashScreen", shown);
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
            Assert.Equal(StateDefinition.LOADING, State);
            Assert.NotNull(View<ValroVelRecoveryPopup>(ViewDefinition.VALROVEL_ACCOUNT_RECOVERY));

            Play("click m_newGameButton", "wait 2");
            Assert.Null(View<ValroVelRecoveryPopup>(ViewDefinition.VALROVEL_ACCOUNT_RECOVERY));
            Assert.Equal(StateDefinition.INTRO_CUTSCENE, State);
        }
        finally { Application.SetInternetReachability(NetworkReachability.NotReachable); }
    }

    [Fact]
    public void AReturningPlayerWhoFinishedTheTutorialBootsToTheFlashlightScreen()
    {
        Boot();
        Play("wait 6");
        var data = Get<DataController>();
        data.playerData.tutorialData.tutorialGameplayFinished = true;
        data.Save();

        EngineLoop.Reset();
        Boot();
        Play("wait 6");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.NotNull(View<MainMenuScreen>(ViewDefinition.MAIN_MENU));
    }
}
