/*
 * Drives the returning player's menus with scripted input and checks the saved data and views they
 * change. Each test reaches the flashlight screen through ToFlashlightScreen, then sets currencies
 * or unlock flags directly on Data before clicking, so each expected price or balance follows from
 * those amounts. Play takes command strings ("click", "wait", "key", "tree"), and the text that
 * "tree" returns is searched for quoted labels. Tests that check something saved reboot with
 * restart: true and read it back.
 */
using System;
using EasyMobile;
using GameDataEditor;
using UnityEngine;
using Xunit;

// The menus of a returning player: the flashlight screen (buy, upgrade, game mode, level select, play), the store,
// the currency exchange, the launch sale, the settings and the quit prompt.
public class MenuTests : GameTest
{
    /// <summary>
    /// Every test starts offline, so a test reaches the online paths only by passing online: true
    /// to ToFlashlightScreen.
    /// </summary>
    public MenuTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }


    // Starts the game as a player who finished the tutorials and took today's login bonus, up to the flashlight screen.
    void ToFlashlightScreen(bool online = false, bool restart = false, bool tapStart = true)
    {
        // Resetting the loop and reloading "gde_data" makes the next boot a fresh start that reads
        // back what the test saved, as the hard mode and scanlines tests need.
        if (restart) { EngineLoop.Reset(); GDEDataManager.Init("gde_data"); }
        // Reachability is set on every call, so a restart can also switch between online and
        // offline.
        Application.SetInternetReachability(online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
        BootReturning(p_wait: "wait 4");
        // With tapStart false the player stays on the main menu, where a test can still change
        // data before the flashlight screen opens or press the back key there.
        if (tapStart) Play("click m_startButton", "wait 2.5");
    }

    [Fact]
    public void AFlashlightIsBoughtWithSoulsUpgradedWithEctoplasmAndPlayStartsANormalRun()
    {
        ToFlashlightScreen();
        FlashlightState lamp = Data.GetFlashlightState(GDEItemKeys.Flashlight_GorgersLamp);
        // The lamp is only unlocked here, not bought, so the purchase below is what sets
        // purchased.
        lamp.locked = false;
        Data.souls = 1500;
        // Two clicks forward land on the Gorger's Lamp, priced 1,000 souls; with 1500 set, the
        // purchase leaves 500.
        Play("click FlashlightScreen/m_nextButton", "click FlashlightScreen/m_nextButton", "wait 0.5");
        Assert.Equal(GDEItemKeys.Flashlight_GorgersLamp, Data.currentFlashlight);
        Assert.Contains("\"1,000\"", Play("tree m_flashlightCost"));

        Play("click m_flashlightPurchaseButton", "wait 0.5");
        Assert.True(lamp.purchased);
        Assert.Equal(500, Data.souls);

        // Two clicks back return to the Mollis flashlight, which the upgrade and the run below
        // use.
        Play("click FlashlightScreen/m_previousButton", "click FlashlightScreen/m_previousButton", "wait 0.5");
        FlashlightState mollis = Data.GetFlashlightState(GDEItemKeys.Flashlight_MollisFlashlight);
        Data.ectoplasm = 600;
        // The upgrade needs the info window open, then activate and confirm; from 600 ectoplasm
        // the level 2 upgrade leaves 100, so here it costs 500.
        Play("click m_infoToggle", "click m_flashlightUpgradeActivateButton", "click m_flashlightUpgradeConfirmButton", "wait 0.5");
        Assert.Equal(2, mollis.level);
        Assert.Equal(100, Data.ectoplasm);
        Assert.Contains("\"Level 2: 2 charm slots.\"", Play("tree m_flashlightInfoWindow/m_infoLabel"));

        // Play starts a NORMAL run with the current flashlight, records it as lastFlashlight and
        // replaces the main menu view with the game HUD.
        Play("click m_playButton", "wait 1");
        Assert.Equal(GameMode.NORMAL, Get<GameController>().m_gameMode);
        Assert.Equal(GDEItemKeys.Flashlight_MollisFlashlight, Data.lastFlashlight);
        Assert.Null(View<MainMenuScreen>(ViewDefinition.MAIN_MENU));
        Assert.NotNull(View<GameHud>(ViewDefinition.GAME_HUD));
    }

    [Fact]
    public void EachUpgradesPreviewSaysWhatTheUpgradeThenGives()
    {
        ToFlashlightScreen();
        // The large balance keeps all three upgrades affordable, so no exchange popup interrupts
        // the loop; at level n the info reports n charm slots, from 2 to 4.
        Data.ectoplasm = 100000;
        Play("click m_infoToggle");
        for (int level = 2; level <= 4; level++)
        {
            Play("click m_flashlightUpgradeActivateButton", "wait 0.5");
            Assert.Contains("\"Upgrade for " + level + " charm slots.\"", Play("tree m_flashlightInfoWindow/m_upgradeLabel"));
            Play("click m_flashlightUpgradeConfirmButton", "wait 0.5");
            Assert.Contains("\"Level " + level + ": " + level + " charm slots.\"", Play("tree m_flashlightInfoWindow/m_infoLabel"));
        }
    }

    [Fact]
    public void ShortOfSoulsABuyGoesToTheStoreAndShortOfEctoplasmAnUpgradeOffersTheExchange()
    {
        ToFlashlightScreen();
        Data.GetFlashlightState(GDEItemKeys.Flashlight_GorgersLamp).locked = false;
        // With 300 ectoplasm against the 500 upgrade cost, the game offers the 200 missing for
        // 1,000 souls, which is five souls per ectoplasm.
        Data.ectoplasm = 300;
        Play("click m_infoToggle", "click m_flashlightUpgradeActivateButton", "click m_flashlightUpgradeConfirmButton", "wait 1");
        Assert.Contains("\"200\"", Play("tree CurrencyConversionPopup/m_ectoplasmCount"));
        Assert.Contains("\"1,000\"", Play("tree CurrencyConversionPopup/m_soulCount"));
        // Souls are set after the popup opened; confirming takes 1,000 of the 1200, brings
        // ectoplasm to 300 + 200 = 500 and closes the popup.
        Data.souls = 1200;
        Play("click CurrencyConversionPopup/m_confirmButton", "wait 1");
        Assert.Equal(500, Data.ectoplasm);
        Assert.Equal(200, Data.souls);
        Assert.Null(View<CurrencyConversionPopup>(ViewDefinition.CURRENCY_CONVERSION_POPUP));

        // The lamp costs 1,000 but only 200 souls remain, so the buy charges nothing and sends the
        // player to the store.
        Play("click FlashlightScreen/m_nextButton", "click FlashlightScreen/m_nextButton", "wait 0.5", "click m_flashlightPurchaseButton", "wait 1.5");
        Assert.False(Data.GetFlashlightState(GDEItemKeys.Flashlight_GorgersLamp).purchased);
        Assert.Equal(200, Data.souls);
        Assert.Equal(StateDefinition.STORE, State);
        Assert.Null(View<MainMenuScreen>(ViewDefinition.MAIN_MENU));
    }

    [Fact]
    public void HardModeOpensAfterThePhantomKingAndStartsInTheHallsOfSorrow()
    {
        ToFlashlightScreen();
        // Before any Phantom King defeat, the hard mode toggle is absent from the screen's tree.
        Assert.DoesNotContain("m_hardModeToggleButton", Play("tree FlashlightScreen"));

        // One recorded defeat is saved and the game rebooted, so the toggle's appearance comes
        // from the saved bestiary.
        Data.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_PhantomKing).defeatedCount = 1;
        Get<DataController>().Save();
        ToFlashlightScreen(restart: true);
        Play("click m_hardModeToggleButton", "click m_hardModeButton", "wait 1");
        Assert.Equal(GameMode.HARD_MODE, Get<GameController>().m_gameMode);
        // Hard mode is saved as game mode index 1, and its run starts in the Halls of Sorrow CC
        // room.
        Assert.Equal(1, Data.flashlightScreenData.currentGameMode);
        Assert.Equal(GDEItemKeys.Room_HallsOfSorrowCC, Get<GameController>().m_startingRoomName);
    }

    [Fact]
    public void ADeveloperPicksASingleRoomInTheLevelSelectAndBackOnTheFlashlightScreen()
    {
        ToFlashlightScreen(tapStart: false);
        // The developer flag is set before the flashlight screen opens, which is why tapStart is
        // false; three clicks right on the mode cycle come before the single room button.
        Data.solvavanAccountData.developer = true;
        Play("click m_startButton", "wait 2.5", "click m_cycleGameModeRight", "click m_cycleGameModeRight", "click m_cycleGameModeRight",
            "click m_singleRoomButton", "wait 1");
        Assert.Equal(StateDefinition.LEVEL_SELECT, State);
        Assert.Contains("\"HAUNTED ROOM\"", Play("tree LevelSelectMenu/m_bannerLabel"));

        // Cycling right moves from the Haunted Room to the Hell Room, index 1 in the saved level
        // select data.
        Play("click LevelSelectMenu/m_cycleRightButton");
        Assert.Contains("\"HELL ROOM\"", Play("tree LevelSelectMenu/m_bannerLabel"));
        Assert.Equal(1, Data.levelSelectMenuData.currentLevelIndex);
        Play("click LevelSelectMenu/m_backButton", "wait 1");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);

        // Leaving and returning still shows the Hell Room, so the chosen index is kept between
        // visits; playing it starts a SINGLE_ROOM run there.
        Play("wait 0.5", "click m_singleRoomButton", "wait 1");
        Assert.Contains("\"HELL ROOM\"", Play("tree LevelSelectMenu/m_bannerLabel"));
        Play("click LevelSelectMenu/m_playButton", "wait 1");
        Assert.Equal(GameMode.SINGLE_ROOM, Get<GameController>().m_gameMode);
        Assert.Equal(GDEItemKeys.Room_HellRoom, Get<GameController>().m_startingRoomName);
        Assert.NotNull(View<GameHud>(ViewDefinition.GAME_HUD));
    }

    [Fact]
    public void AStorePurchaseFailsUnpaidGrantsNothingAndTheButlerSaysSo()
    {
        // Without TestPayPurchases(true), which the next test calls, both purchases below end
        // unpaid.
        ToFlashlightScreen(online: true);
        int souls = Data.souls;
        Play("click MainMenuHud/m_storeButton", "wait 2");
        Assert.Equal(StateDefinition.STORE, State);
        Assert.Contains("\"$0.01\"", Play("tree TeenySoulBag/m_price"));

        // The right navigation button pages to the Soul Doubler; neither purchase changes souls,
        // the doubler flag or the store's ownership, and the butler asks the player to try again.
        Play("click TeenySoulBag/m_purchaseButton", "wait 0.5", "click m_rightNavigationButton", "wait 1.5",
            "click SoulDoubler/m_purchaseButton", "wait 0.5");
        Assert.Equal(souls, Data.souls);
        Assert.False(Data.soulDoublerObtained);
        Assert.False(InAppPurchasing.IsProductOwned("Soul Doubler"));
        Assert.Contains("PLEASE TRY YOUR PURCHASE AGAIN", Play("tree IAPScreen/Butler"));

        // Exit returns to the flashlight select state with the main menu view back.
        Play("click IAPScreen/m_exitButton", "wait 2");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.NotNull(View<MainMenuScreen>(ViewDefinition.MAIN_MENU));
    }

    [Fact]
    public void APaidPurchaseGrantsItsSoulsAndTheDoublerIsSoldOutAfterwards()
    {
        ToFlashlightScreen(online: true);
        // With purchases paid, the Teeny Soul Bag and the Soul Doubler together add 50000 souls,
        // and the doubler can't be bought a second time.
        InAppPurchasing.TestPayPurchases(true);
        int souls = Data.souls;
        Play("click MainMenuHud/m_storeButton", "wait 2", "click TeenySoulBag/m_purchaseButton", "wait 0.5",
            "click m_rightNavigationButton", "wait 1.5", "click SoulDoubler/m_purchaseButton", "wait 0.5");
        Assert.Equal(souls + 50000, Data.souls);
        Assert.True(Data.soulDoublerObtained);
        Assert.Contains("souls will now be doubled", Play("tree IAPScreen/Butler"));
        Assert.False(View<IAPScreen>(ViewDefinition.IAP_SCREEN).m_soulsDoublerItem.canBePurchased());
    }

    [Fact]
    public void TheExchangeTradesFiveSoulsPerEctoplasmInStepsOfFifty()
    {
        ToFlashlightScreen(online: true);
        // With 600 souls the popup opens at 50 ectoplasm; one add makes 100 for 500 souls, and a
        // further step to 150 would cost 750, more than 600, so the add button is gone.
        Data.souls = 600;
        Play("click MainMenuHud/m_storeButton", "wait 2", "click IAPScreen/m_currencyExchange", "wait 1");
        Assert.Contains("\"50\"", Play("tree CurrencyConversionSelectionPopup/m_ectoplasmCount"));
        int ectoplasm = Data.ectoplasm;
        Play("click CurrencyConversionSelectionPopup/m_addButton");
        Assert.Contains("\"500\"", Play("tree CurrencyConversionSelectionPopup/m_soulCount"));
        Assert.DoesNotContain("m_addButton", Play("tree CurrencyConversionSelectionPopup"));

        // Confirming pays 500 of the 600, leaving 100 and adding 100 ectoplasm.
        Play("click CurrencyConversionSelectionPopup/m_confirmButton", "wait 0.5");
        Assert.Equal(100, Data.souls);
        Assert.Equal(ectoplasm + 100, Data.ectoplasm);
        // A second confirm finds 100 souls, short of the 250 that 50 ectoplasm costs, so nothing
        // changes and the player stays in the store.
        Play("click CurrencyConversionSelectionPopup/m_confirmButton", "wait 0.5");
        Assert.Equal(100, Data.souls);
        Assert.Equal(StateDefinition.STORE, State);
    }

    [Fact]
    public void TheLaunchSaleFailsUnpaidWithAnApologyAndStaysOn()
    {
        ToFlashlightScreen(online: true);
        // The promo button opens the launch sale; the unpaid purchase shows an "UH-OH" choice
        // popup and neither marks the sale bought nor removes ads.
        Play("click m_promoButton", "wait 1.5", "click m_launchSaleItem/m_purchaseButton", "wait 1.5");
        Assert.Contains("\"UH-OH\"", Play("tree GenericPopupChoice/m_title"));
        Assert.False(Data.launchSaleData.purchased);
        Assert.False(Data.adsRemoved);

        // Closing both popups leaves the sale available for a later try.
        Play("click GenericPopupChoice/m_closeButton", "wait 1.5", "click SalePromotion/m_closeButton", "wait 1");
        Assert.Null(View<SalePromotion>(ViewDefinition.SALE_PROMOTION));
        Assert.True(Data.launchSaleData.available());
    }

    [Fact]
    public void TheScanlinesSettingIsSavedAndKeptOnTheNextStart()
    {
        ToFlashlightScreen();
        Play("click FlashlightScreen/m_settingsButton", "wait 1");
        // Scanlines start on, so one click on the toggle's on button turns them off, and the
        // effects controller applies that at once.
        Assert.True(Data.settings.scanlines);
        Play("click scanLineToggle/onButton");
        Assert.False(Get<EffectsController>().scanlines.enabled);
        // Leaving settings closes the screen; the restart then reads the setting back from the
        // save.
        Play("click SettingsScreen/m_backButton", "wait 1");
        Assert.Null(View<SettingsScreen>(ViewDefinition.SETTINGS));

        ToFlashlightScreen(restart: true);
        Assert.False(Data.settings.scanlines);
    }

    [Fact]
    public void OnTheMainMenuTheBackKeyAsksToQuitAndYesEndsTheGame()
    {
        // The handler is removed in finally, so a failed assertion can't leave it on
        // Application.quitting for later tests.
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        try
        {
            ToFlashlightScreen(tapStart: false);
            // On the main menu the back key asks "QUIT GAME?"; closing the popup must not quit,
            // and only the continue button raises quitting.
            Play("key Escape", "wait 1");
            Assert.Contains("\"QUIT GAME?\"", Play("tree GenericPopupChoice/m_title"));
            Play("click GenericPopupChoice/m_closeButton", "wait 1.5");
            Assert.False(quit);

            Play("key Escape", "wait 1", "click GenericPopupChoice/m_continueButton");
            Assert.True(quit);
        }
        finally { Application.quitting -= onQuit; }
    }
}
