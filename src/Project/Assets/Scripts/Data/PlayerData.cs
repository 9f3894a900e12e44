/*
 * Holds a player's whole saved state: currencies, lifetime stats, flags and one sub-object per
 * feature. The constructor sets defaults and creates fresh sub-objects. initialize must run
 * afterwards to reconcile that state with the current game data. It builds flashlight states and
 * initializes the sub-tables. It then applies the level-40 heart and charm-point values. Finally,
 * it hands friendsData references to the journal, NPC, charm, treasure and flashlight data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerData
{
    //When was this data saved last
    public long timestamp;

    public bool adsRemoved;

    public bool soulDoublerObtained;
    
    public int souls;
    public int ectoplasm;
    public int longestCombo;

    public string lastFlashlight;
    public string currentFlashlight;

    public int totalSoulsCollected;
    public int totalEnemiesDefeated;

    public int totalDailyChallengesCompleted;

    public int totalRunsCompleted;


    public int totalReviveAdsWatched;
    public int totalDoubleSoulsAdsWatched;

    public bool initialNotificationOptInGiven;
	public int nextTimeAskForNotificationPopup;

    public int adsRoomExitCount;

    public SolvavanAccountData solvavanAccountData;
    public WhatsNewData whatsNewData;
    public LevelData levelData;
    public SettingsData settings;
    public FlashlightScreenData flashlightScreenData;
    public LevelSelectMenuData levelSelectMenuData;
    public CharmMenuData charmMenuData;
    public PauseScreenData pauseScreenData;

    public List<FlashlightState> flashlightStates;

    public PlayerCharmData charmData;

    public DailyChallengeData dailyChallengeData;

    public LoginBonusData loginBonusData;

    public BeastiaryData beastiaryData;

    public TreasureData treasureData;

    public PlayerHeartData heartData;

    public PlayerTutorialData tutorialData;

    public IAPStoreScreenData iapStoreScreenData;

    public LaunchSaleData launchSaleData;

    public PlayerChallengeData playerChallengeData;

    public NPCData npcData;

    public GhostGiftData ghostGiftData;

    public PlayerDropTables dropTables;

    public PlayerBossFlashlightTable bossFlashlightTable;

    public PlayerCCBossDefeatData bossDefeatData;

    public JournalData journalData;

    public FriendsData friendsData;

    public AchievementsData achievements;

    public PlayerLeaderboardSavedData leaderboardSavedData;

    public PlayerData()
    {
        adsRemoved = false;

        souls = 100100100;
        ectoplasm = 100100100;
        longestCombo = 0;
        lastFlashlight = string.Empty;
        // This default flashlight is the same one that initFlashlightStates always marks as
        // purchased.
        currentFlashlight = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;

        solvavanAccountData = new SolvavanAccountData();
        whatsNewData = new WhatsNewData();
        levelData = new LevelData();
        settings = new SettingsData();
        flashlightScreenData = new FlashlightScreenData();
        levelSelectMenuData = new LevelSelectMenuData();
        charmMenuData = new CharmMenuData();
        pauseScreenData = new PauseScreenData();

        flashlightStates = new List<FlashlightState>();

        charmData = new PlayerCharmData();

        dailyChallengeData = new DailyChallengeData();

        loginBonusData = new LoginBonusData();

        beastiaryData = new BeastiaryData();

        treasureData = new TreasureData();

        heartData = new PlayerHeartData();

        tutorialData = new PlayerTutorialData();

        iapStoreScreenData = new IAPStoreScreenData();

        launchSaleData = new LaunchSaleData();

        playerChallengeData = new PlayerChallengeData();

        npcData = new NPCData();

        ghostGiftData = new GhostGiftData();

        dropTables = new PlayerDropTables();

        bossFlashlightTable = new PlayerBossFlashlightTable();

        bossDefeatData = new PlayerCCBossDefeatData();

        journalData = new JournalData();

        friendsData = new FriendsData();

        achievements = new AchievementsData();

        leaderboardSavedData = new PlayerLeaderboardSavedData();
    }

    public void initialize()
    {
        // Flashlight states are built first so that the list passed to friendsData at the end is
        // complete.
        initFlashlightStates();
        levelData.initialize();
        beastiaryData.initialize();
        treasureData.initialize();
        charmData.initialize();
        launchSaleData.initialize();
        dropTables.Initialize();
        bossFlashlightTable.initialize();
        npcData.initialize();
        achievements.Initialize();

        // Both evaluations read levelData.level, so they run after levelData.initialize.
        evaluateHeartData();

        EvaluateCP();
        // Runs last, so friendsData receives sub-objects that have already been initialized.
        friendsData.Initialize(journalData, npcData, charmData, treasureData, flashlightStates);
    }

    /// <summary>
    /// For each flashlight record, this reuses the state with the same id or appends a new one,
    /// then sets its id. It then unlocks the first state, initializes every state, drops states
    /// that have no record, and marks the default flashlight as purchased.
    /// </summary>
    public void initFlashlightStates()
    {
        List<GameDataEditor.GDEFlashlightData> flashlightDatas = GameDataEditor.GDEDataManager.GetAllItems<GameDataEditor.GDEFlashlightData>();

        for (int i = 0; i < flashlightDatas.Count; i++)
        {
            FlashlightState state = GetFlashlightState(flashlightDatas[i].Key);
            if (state == null)
            {
                state = new FlashlightState();
                flashlightStates.Add(state);
            }

            state.setId(flashlightDatas[i].Key);
        }

        // Unlocks whichever state is first in the list; on a fresh list, that is the state for the
        // first data record. The list must not be empty.
        flashlightStates[0].locked = false;
        for (int i = 0; i < flashlightStates.Count; i++)
        {
            flashlightStates[i].initialize();
        }

        // Removes saved states whose id no longer matches any flashlight record. This runs after
        // the initialize loop, so removed states were initialized too.
        flashlightStates.RemoveAll(x => flashlightDatas.Find(y => y.Key == x.id) == null);

        // The default flashlight's record must exist, because its state is used without a null
        // check.
        FlashlightState state2 = GetFlashlightState(GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight);
        state2.purchased = true;
    }

    public void evaluateHeartData()
    {
        // At level 40 or above, heart spirits are cleared and hearts are set to 12, whatever they
        // were before.
        if (levelData.level >= 40)
        {
            if (heartData.heartSpirits > 0)
            {
                heartData.heartSpirits = 0;
                heartData.heartSpiritsToBeAdded = 0;
            }

            heartData.hearts = 12;
        }
    }

    public void EvaluateCP()
    {
        // At level 40 or above, charm points are set to 11, whatever they were before.
        if (levelData.level >= 40)
        {
            charmData.cp = 11;
        }
    }

    public FlashlightState GetFlashlightState(string p_key) 
    {
        // Returns null when no state has this id.
        return flashlightStates.Find(x => x.id == p_key);
    }

    public bool HasCharmEquipped(string flashlightId, string charmId)
    {
        var flashlight = GetFlashlightState(flashlightId);
        // An unknown flashlight id yields false rather than an error.
        if (null == flashlight)
        {
            return false;
        }

        return flashlight.charms.Contains(charmId);
    }
}
