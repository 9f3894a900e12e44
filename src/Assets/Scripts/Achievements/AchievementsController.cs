/*
 * Checks saved player progress from m_dataController against fixed thresholds and marks each
 * earned achievement complete, with the platform game service on mobile and in the local save.
 * EvaluateAchievements runs every check. Each check only decides whether a goal is met and hands
 * the display name to CompleteAchievement, which reports it and updates the local record, saving
 * only when that record turns complete. CheckAllAchievements works the other way: it loads the
 * platform's achievements and copies completed ones into local data through the same method.
 */
using System;
using System.Linq;
using DG.Tweening;
using EasyMobile;
using GameDataEditor;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementsController : CnCController
{
    /// <summary>
    /// Each check reads playerData on its own. A single evaluation can write the save several
    /// times, once for each achievement that becomes complete.
    /// </summary>
    public void EvaluateAchievements()
    {
        CheckAllAchievements();
        CheckDefeatedBosses();
        CheckComboAchievements();
        OnFinishedTalvanixTale();
        OnFinishedHectorQuest();
        OnFinishedBunberQuest();
        OnFinishedPaigeQuest();
        OnDailyChallengeCompleted();
        OnEnemyDefeated();
        OnSoulPickedUp();
        OnLevelUp();
        OnPurchaseCharm();
        OnUpgradedCharm();
        OnPurchaseFlashlight();
        OnUpgradedFlashlight();
        OnTreasureEaten();
    }
    
    #region Unity Checks
    /// <summary>
    /// The platform load is requested only on a mobile device once EasyMobile game services are
    /// initialized. Elsewhere this does nothing and the callback never runs.
    /// </summary>
    public void CheckAllAchievements()
    {
        if (Application.isMobilePlatform && GameServices.IsInitialized())
        {
            Social.LoadAchievements(OnAchievementsLoaded);
        }
    }

    /// <summary>
    /// For each returned achievement, logs its id, percent, completed flag and last report date,
    /// and passes every completed id to CompleteAchievement. The id goes through the same key
    /// stripping, so it reaches a local record only if it matches once spaces, apostrophes and
    /// hyphens are removed.
    /// </summary>
    public void OnAchievementsLoaded(IAchievement[] achievements)
    {
        if (achievements.Length > 0)
        {
            string myAchievements = "My achievements:\n";
            foreach (IAchievement achievement in achievements)
            {
                myAchievements +=
                    "\t" + achievement.id + " " + achievement.percentCompleted + " " + achievement.completed + " " +
                    achievement.lastReportedDate + "\n";
                if (achievement.completed)
                {
                    CompleteAchievement(achievement.id);
                }
            }

            Debug.Log(myAchievements);
        }
        else
        {
            Debug.LogWarning("No achievements returned");
        }
    }
    #endregion


    /// <summary>
    /// The platform report comes first and does not depend on local state, so on mobile a repeated
    /// call reports again.
    /// </summary>
    public void CompleteAchievement(string key)
    {
        if (Application.isMobilePlatform)
        {
            GameServices.ReportAchievementProgress(key, 100, null);
        }

        // The local key drops spaces, apostrophes and hyphens: "Hunter's Society Recruit" becomes
        // "HuntersSocietyRecruit" and "Sugar-Rushed" becomes "SugarRushed".
        var removeSpaces = key.Replace(" ", string.Empty);
        removeSpaces = removeSpaces.Replace("'", string.Empty);
        removeSpaces = removeSpaces.Replace("-", string.Empty);
        var achievementState = m_dataController.playerData.achievements.GetAchievement(removeSpaces);
        // Only an existing record that is not yet complete is changed, stamped with the current
        // local time in ticks and saved at once. A record that is already complete keeps its first
        // completion time.
        if (achievementState != null && !achievementState.complete)
        {
            achievementState.complete = true;
            achievementState.timeCompleted = DateTime.Now.Ticks;
            m_dataController.Save();
            Debug.LogFormat("Completed: {0}", key);
        }
        else if (achievementState == null)
        {
            Debug.LogFormat("Can't find key {0}", removeSpaces);
        }
    }

    /// <summary>
    /// Completes a boss's achievement once its bestiary entry shows at least one defeat. The one
    /// variable is reused for every lookup.
    /// </summary>
    public void CheckDefeatedBosses()
    {
        var bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_GhostKing);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Imposter King Toppler");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_FireSpirit);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Flame Snuffer");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_NecroWitch);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Necro Exorcist");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_PhantomWorm);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Bug Crusher");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_Jack);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Pumpkin Smasher");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_PhantomKing);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Curse Breaker");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_GhostBaron);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Baron Breaker");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_BlazeDevil);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Fire Extinguisher");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_NecroScholar);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Scholarly Pursuit");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_BlastWorm);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Exterminator");
        }
        
        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_PyroJack);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Explosive Harvest");
        }

        bossOne = m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_PhantomKingOmega);
        if (bossOne.defeatedCount > 0)
        {
            CompleteAchievement("Curse Crusher");
        }
    }

    /// <summary>
    /// The thresholds are strict: a longest combo of 10 earns nothing, 11 earns Combo Kid, and 101
    /// earns all four. The ifs are independent, so one call also completes every lower tier.
    /// </summary>
    public void CheckComboAchievements()
    {
        if (m_dataController.playerData.longestCombo > 10)
        {
            CompleteAchievement("Combo Kid");
        }

        if (m_dataController.playerData.longestCombo > 25)
        {
            CompleteAchievement("Combo Seeker");
        }

        if (m_dataController.playerData.longestCombo > 50)
        {
            CompleteAchievement("Combo Pro");
        }

        if (m_dataController.playerData.longestCombo > 100)
        {
            CompleteAchievement("Combo Master");
        }
    }

    /// <summary>
    /// Owning that flashlight is enough. The lore index is read only when the flashlight is missing
    /// or unpurchased, and a value of 3 or more also completes it.
    /// </summary>
    public void OnFinishedTalvanixTale()
    {
        var flashlightState = m_dataController.playerData.GetFlashlightState(GDEItemKeys.Flashlight_OllysFlashlight);
        if (flashlightState != null && flashlightState.purchased)
        {
            CompleteAchievement("The Tale of Talvanix");
        }
        else
        {
            var talvanixQuest = m_dataController.playerData.npcData.talvanixState;
            if (talvanixQuest.loreIndex >= 3)
            {
                CompleteAchievement("The Tale of Talvanix");
            }
        }
    }

    /// <summary>
    /// Needs all five listed dialogues in oldInteractions, in any order.
    /// </summary>
    public void OnFinishedBunberQuest()
    {
        var bunberQuest = m_dataController.playerData.npcData.bunberState;
        if (bunberQuest.oldInteractions.Contains(GDEItemKeys.Dialogue_npc_bunber_ghost_king_b) &&
            bunberQuest.oldInteractions.Contains(GDEItemKeys.Dialogue_npc_bunber_fire_spirit_b) &&
            bunberQuest.oldInteractions.Contains(GDEItemKeys.Dialogue_npc_bunber_necro_witch_b) &&
            bunberQuest.oldInteractions.Contains(GDEItemKeys.Dialogue_npc_bunber_phantom_worm_b) &&
            bunberQuest.oldInteractions.Contains(GDEItemKeys.Dialogue_npc_bunber_jack_b))
        {
            CompleteAchievement("History of the Mansion");
        }
    }

    public void OnFinishedHectorQuest()
    {
        var complete = m_dataController.playerData.npcData.hectorState.questsCompleted > 0;
        if (complete)
        {
            CompleteAchievement("Hunter's Society Recruit");
        }
    }

    public void OnFinishedPaigeQuest()
    {
        var complete = m_dataController.playerData.npcData.paigeState.questsCompleted > 0;
        if (complete)
        {
            CompleteAchievement("Collector of Oddities");
        }
    }

    /// <summary>
    /// Thresholds are inclusive and each is checked on its own: 25 completed challenges earns
    /// Challenge Crusher and Challenge Seeker in one call, while 9 earns none.
    /// </summary>
    public void OnDailyChallengeCompleted()
    {
        var gameState = m_dataController.playerData;
        if (gameState.totalDailyChallengesCompleted >= 50)
        {
            CompleteAchievement("Challenge Master");
        }

        if (gameState.totalDailyChallengesCompleted >= 25)
        {
            CompleteAchievement("Challenge Crusher");
        }

        if (gameState.totalDailyChallengesCompleted >= 10)
        {
            CompleteAchievement("Challenge Seeker");
        }
    }

    /// <summary>
    /// Same inclusive tiers: 3000 defeated enemies completes Ghost Exterminator and Ghost Slayer.
    /// </summary>
    public void OnEnemyDefeated()
    {
        var gameState = m_dataController.playerData;
        if (gameState.totalEnemiesDefeated >= 25000)
        {
            CompleteAchievement("Ghost Assassin");
        }

        if (gameState.totalEnemiesDefeated >= 10000)
        {
            CompleteAchievement("Ghost Buster");
        }

        if (gameState.totalEnemiesDefeated >= 3000)
        {
            CompleteAchievement("Ghost Exterminator");
        }

        if (gameState.totalEnemiesDefeated >= 1000)
        {
            CompleteAchievement("Ghost Slayer");
        }
    }

    /// <summary>
    /// 20000 souls completes Soul Queen and Soul Reaper; below 5000 completes nothing.
    /// </summary>
    public void OnSoulPickedUp()
    {
        var gameState = m_dataController.playerData;
        if (gameState.totalSoulsCollected >= 50000)
        {
            CompleteAchievement("Sovereign of Souls");
        }

        if (gameState.totalSoulsCollected >= 20000)
        {
            CompleteAchievement("Soul Queen");
        }

        if (gameState.totalSoulsCollected >= 5000)
        {
            CompleteAchievement("Soul Reaper");
        }
    }

    /// <summary>
    /// Level 30 completes Super Strength, Inner Strength and Survivor.
    /// </summary>
    public void OnLevelUp()
    {
        var gameState = m_dataController.playerData;
        if (gameState.levelData.level >= 40)
        {
            CompleteAchievement("Ultimate Power");
        }

        if (gameState.levelData.level >= 30)
        {
            CompleteAchievement("Super Strength");
        }

        if (gameState.levelData.level >= 20)
        {
            CompleteAchievement("Inner Strength");
        }

        if (gameState.levelData.level >= 10)
        {
            CompleteAchievement("Survivor");
        }
    }


    /// <summary>
    /// Each charm's definition is built from its saved id to read its rarity. SECRET charms are
    /// ignored, and every other charm must be purchased. The flag starts true, so a list that is
    /// empty or holds only SECRET charms also completes Charm Collector.
    /// </summary>
    public void OnPurchaseCharm()
    {
        var gameState = m_dataController.playerData;
        var allUnlocked = true;
        for (int i = 0; i < gameState.charmData.charmStates.Count; i++)
        {
            var charm = new GDECharmData(gameState.charmData.charmStates[i].id);
            if (charm.rarity.Equals("SECRET"))
            {
                continue;
            }
            allUnlocked = allUnlocked && gameState.charmData.charmStates[i].purchased;
        }

        if (allUnlocked)
        {
            CompleteAchievement("Charm Collector");
        }
    }

    /// <summary>
    /// A charm counts as upgraded when its level is above its upgrades value. The first loop
    /// completes Charm Lover on the first such non-SECRET charm and stops. The second loop needs
    /// every non-SECRET charm to qualify for Trinket Tycoon.
    /// </summary>
    public void OnUpgradedCharm()
    {
        var gameState = m_dataController.playerData;
        for (int i = 0; i < gameState.charmData.charmStates.Count; i++)
        {
            var charm = new GDECharmData(gameState.charmData.charmStates[i].id);
            if (charm.rarity.Equals("SECRET"))
            {
                continue;
            }
            if (gameState.charmData.charmStates[i].level > gameState.charmData.charmStates[i].upgrades)
            {
                CompleteAchievement("Charm Lover");
                break;
            }
        }

        var allUpgraded = true;

        for (int i = 0; i < gameState.charmData.charmStates.Count; i++)
        {
            var charm = new GDECharmData(gameState.charmData.charmStates[i].id);
            if (charm.rarity.Equals("SECRET"))
            {
                continue;
            }
            allUpgraded = allUpgraded &&
                          gameState.charmData.charmStates[i].level > gameState.charmData.charmStates[i].upgrades;
        }


        if (allUpgraded)
        {
            CompleteAchievement("Trinket Tycoon");
        }
    }

    /// <summary>
    /// Two passes with opposite rarity filters: Flashlight Collector needs every non-SECRET
    /// flashlight purchased, and Secret Collection needs every SECRET one. Each flag starts true,
    /// so a pass that matches no flashlights still completes its achievement.
    /// </summary>
    public void OnPurchaseFlashlight()
    {
        var gameState = m_dataController.playerData;
        var allUnlocked = true;
        for (int i = 0; i < gameState.flashlightStates.Count; i++)
        {
            var flashlight = new GDEFlashlightData(gameState.flashlightStates[i].id);
            if (flashlight.rarity.Equals("SECRET"))
            {
                continue;
            }
            allUnlocked = allUnlocked && gameState.flashlightStates[i].purchased;
        }

        if (allUnlocked)
        {
            CompleteAchievement("Flashlight Collector");
        }

        var secretUnlocked = true;
        for (int i = 0; i < gameState.flashlightStates.Count; i++)
        {
            var flashlight = new GDEFlashlightData(gameState.flashlightStates[i].id);
            if (!flashlight.rarity.Equals("SECRET"))
            {
                continue;
            }
            secretUnlocked = secretUnlocked && gameState.flashlightStates[i].purchased;
        }


        if (secretUnlocked)
        {
            CompleteAchievement("Secret Collection");
        }
    }

    /// <summary>
    /// The first loop skips no rarity, so any flashlight with level above upgrades earns Flashlight
    /// Tinkerer. Lord of Light needs every non-SECRET flashlight to pass the same test.
    /// </summary>
    public void OnUpgradedFlashlight()
    {
        var gameState = m_dataController.playerData;
        for (int i = 0; i < gameState.flashlightStates.Count; i++)
        {
            if (gameState.flashlightStates[i].level > gameState.flashlightStates[i].upgrades)
            {
                CompleteAchievement("Flashlight Tinkerer");
                break;
            }
        }

        var allUpgraded = true;

        for (int i = 0; i < gameState.flashlightStates.Count; i++)
        {
            var flashlight = new GDEFlashlightData(gameState.flashlightStates[i].id);
            if (flashlight.rarity.Equals("SECRET"))
            {
                continue;
            }
            allUpgraded = allUpgraded &&
                          gameState.flashlightStates[i].level > gameState.flashlightStates[i].upgrades;
        }


        if (allUpgraded)
        {
            CompleteAchievement("Lord of Light");
        }
    }

    /// <summary>
    /// Returns early when there is no player data or no treasure definitions. There are two kinds
    /// of goal: every active treasure of a type eaten at least once, read from the saved data, and
    /// five equipped treasures of a type, read from m_gameController's current game state.
    /// </summary>
    public void OnTreasureEaten()
    {
        var hasOnlyCandy = true;
        var hasOnlyCurse = true;

        var gameState = m_dataController.playerData;
        var allTreasure = GDEDataManager.GetAllItems<GDETreasureData>();
        if (gameState == null ||
            allTreasure == null ||
            allTreasure.Count <= 0)
        {
            return;
        }

        allTreasure.RemoveAll(x => { return !x.active; });

        for (int i = 0; i < allTreasure.Count; i++)
        {
            if (allTreasure[i] == null)
            {
                continue;
            }

            if (!allTreasure[i].active)
            {
                continue;
            }

            var treasureState = gameState.treasureData.getTreasureState(allTreasure[i].Key);
            // Definitions with no treasure type, and types other than CANDY and CURSE, affect
            // neither flag.
            if (string.IsNullOrEmpty(allTreasure[i].treasureType))
            {
                continue;
            }

            if (allTreasure[i].treasureType.Equals("CANDY"))
            {
                // Any uneaten treasure of its type clears a flag. If a type has no active
                // treasures, its flag stays true.
                hasOnlyCandy = hasOnlyCandy && (treasureState.eatenCount > 0);
            }
            else if (allTreasure[i].treasureType.Equals("CURSE"))
            {
                hasOnlyCurse = hasOnlyCurse && (treasureState.eatenCount > 0);
            }
        }

        if (hasOnlyCandy)
        {
            CompleteAchievement("Candy Connoisseur");
        }

        if (hasOnlyCurse)
        {
            CompleteAchievement("Curse Captor");
        }

        var playerState = m_gameController.gameState;
        if (playerState != null && playerState.equipedTreasures != null && playerState.equipedTreasures.Count > 0)
        {
            // Every list entry is counted, so an id equipped twice counts twice toward the five.
            var candyCount = playerState.equipedTreasures.Count(x=>new GDETreasureData(x).treasureType.Equals("CANDY"));
            var curseCount = playerState.equipedTreasures.Count(x=>new GDETreasureData(x).treasureType.Equals("CURSE"));
            
            if (candyCount >= 5)
            {
                CompleteAchievement("Sugar-Rushed");
            }

            if (curseCount >= 5)
            {
                CompleteAchievement("Eternal Blasphemy");
            }
        }
    }
}
