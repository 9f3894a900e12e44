/// <summary>
/// Ids of the views, each opened as one view class (its prefab is "Views/ClassName" under Resources).
/// </summary>
public enum ViewDefinition
{
    SPLASH,                             // SplashScreen
    MAIN_MENU,                          // MainMenuScreen
    MAIN_MENU_HUD,                      // MainMenuHud
    GAME_HUD,                           // GameHud
    GAME_COUNT_DOWN,                    // GameCountdownScreen
    GAME_COMPLETE,                      // GameCompleteScreen
    GAME_COMPLETE_CC,                   // GameCompleteScreen
    CONTINUE,                           // ContinueScreen
    CONTINUE_TO_CC_POP,                 // ContinueToCCPopup
    PAUSE_SCREEN,                       // PauseScreen
    SETTINGS,                           // SettingsScreen
    JOURNAL,                            // Journal
    LEVEL_SELECT,                       // LevelSelectMenu
    IAP_SCREEN,                         // IAPScreen
    SALE_PROMOTION,                     // SalePromotion
    LOGIN_BONUS_POPUP,                  // LoginBonusPopup
    LOOT_BOX_REWARDS_SCREEN,            // LootBoxRewardScreen
    DAILY_CHALLENGE_POPUP,              // DailyChallengesPopup
    CURRENCY_CONVERSION_POPUP,          // CurrencyConversionPopup
    CURRENCY_CONVERSION_SELECT_POPUP,   // CurrencyConversionSelectionPopup
    GENERIC_POPUP_CHOICE,               // GenericPopupChoice
    LOAD_PROGRESS_POPUP,                // GameProgressPopup
    NEW_VERSION_POPUP,                  // NewVersionPopup
    WHATS_NEW_SCREEN,                   // WhatsNewPopup
    INTRO_CUTSCENE,                     // IntroCutscene
    INTRO_CC_CUTSCENE,                  // IntroCCCutscene
    ENDING_CUTSCENE,                    // EndingCutscene
    FINAL_ENDING_CUTSCENE,              // FinalEndingCutscene
    VALROVEL_ACCOUNT_SCREEN,            // SolvavanAccountScreen
    VALROVEL_ACCOUNT_SIGN_UP,           // SolvavanAccountSignUpPopup
    VALROVEL_ACCOUNT_RECOVERY,          // ValroVelRecoveryPopup
    VALROVEL_ACCOUNT_CONFLICT           // SolvavanConflictingAccountScreen
}
