/*
 * Keeps the player's three daily challenges: it rebuilds them on a new day or when the saved set
 * is short or invalid, lets one be rerolled, and advances them from game events.
 * reloadDailyChallenges builds the set. The first two challenges ask for defeats of a seen,
 * killable ghost, sometimes with a required flashlight or charm. The third is a candy, curse,
 * purchase or upgrade goal, chosen from what the player can do right now. The On... handlers raise
 * the count of matching incomplete challenges, mark those that reach maxCount complete, and report
 * one of them through showNotificationForChallenge. getMaxRange scales challenge sizes with the
 * player's level.
 */
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;
using System.Linq;
using System;

public class DailyChallengeController : CnCController {

    public override void OnApplicationStart()
    {
        PlayerData playerData = m_dataController.playerData;
        DateTime dt = DateTime.Today;
        // Both values are midnight dates, because the stored ticks come from DateTime.Today, so
        // the 24-hour test passes on any later calendar day.
        DateTime lastLoadTime = new DateTime(playerData.dailyChallengeData.lastLoadedDailyChallenge);
        // The set is also rebuilt when fewer than three challenges are stored or any of them
        // reports invalid().
        if (dt.Subtract(lastLoadTime).TotalHours >= 24 || playerData.dailyChallengeData.currentChallenges.Count < 3 || playerData.dailyChallengeData.currentChallenges.Any(x =>x.invalid()))
        {
            reloadDailyChallenges();
            // The load time is stamped after the rebuild and saved again here, since
            // reloadDailyChallenges saved before the stamp was set.
            playerData.dailyChallengeData.lastLoadedDailyChallenge = dt.Ticks;
            m_dataController.Save();
        }
    }

    /// <summary>
    /// Replaces the loot box state and the challenge list outright, so progress on the old
    /// challenges is discarded.
    /// </summary>
    public void reloadDailyChallenges()
    {
        PlayerData playerData = m_dataController.playerData;
        playerData.dailyChallengeData.lootBox = new DailyChallengeLootBoxState();
        playerData.dailyChallengeData.currentChallenges = new List<DailyChallengeState>();

        // Candidate pools: ghosts the player has seen and can kill, plus the flashlights and
        // charms already bought.
        List<BeastiaryState> seenGhosts = playerData.beastiaryData.beastiaryStates.FindAll(x => x.seen && x.isKillable());
        List<FlashlightState> purchasedFlashlights = playerData.flashlightStates.FindAll(x => x.purchased);
        List<CharmState> purchasedCharms = playerData.charmData.charmStates.FindAll(x => x.purchased);

        //generate 3 challenges
        //challenge 1
        DailyChallengeState state = new DailyChallengeState();
        // Unity's integer Random.Range excludes its upper bound, so any index from 0 to Count - 1
        // can be picked.
        BeastiaryState ghost = seenGhosts[UnityEngine.Random.Range(0, seenGhosts.Count)];
        // A flashlight requirement needs at least two owned flashlights and a roll of 51 to 99,
        // which is a 49 in 100 chance.
        FlashlightState fl = purchasedFlashlights.Count > 1 && UnityEngine.Random.Range(0, 100) > 50 ? purchasedFlashlights[UnityEngine.Random.Range(0, purchasedFlashlights.Count)] : null;
        // A charm is rolled only with at least three owned charms and a roll of 81 to 99, a 19 in
        // 100 chance.
        CharmState charm = purchasedCharms.Count > 2 && UnityEngine.Random.Range(0, 100) > 80 ? purchasedCharms[UnityEngine.Random.Range(0, purchasedCharms.Count)] : null;
        state.ghostId = ghost.id;
        // Bosses always need one defeat. Other ghosts take an amount from that ghost's defeat
        // table at an index below getMaxRange: at level 10 the bound is 2, so only the first two
        // entries can be drawn.
        state.maxCount = ghost.isBoss() ? 1 : BeastiaryData.GetDailyChallengeDefeatAmounts(ghost.id)[UnityEngine.Random.Range(0, getMaxRange())];
        state.flashlightRequirement = fl != null ? fl.id : string.Empty;
        // The flashlight wins: the charm is used only when no flashlight was picked, so a
        // challenge never carries both requirements.
        state.charmRequirement = fl != null ? string.Empty : (charm != null ? charm.id : string.Empty);
        //remove ghosts and charms so theres only 1 challenge per ghost and only 1 challenge per charm
        seenGhosts.Remove(ghost);
        if (fl != null)
            purchasedFlashlights.Remove(fl);
        // The charm leaves the pool only when it really became the requirement.
        if (charm != null && fl == null)
            purchasedCharms.Remove(charm);
        playerData.dailyChallengeData.currentChallenges.Add(state);

        //challenge 2
        state = new DailyChallengeState();
        // Draws from the pools as reduced by challenge 1. Nothing is removed afterwards, because
        // challenge 3 does not use these pools.
        ghost = seenGhosts[UnityEngine.Random.Range(0, seenGhosts.Count)];
        fl = purchasedFlashlights.Count > 1 && UnityEngine.Random.Range(0, 100) > 50 ? purchasedFlashlights[UnityEngine.Random.Range(0, purchasedFlashlights.Count)] : null;
        charm = purchasedCharms.Count > 2 && UnityEngine.Random.Range(0, 100) > 80 ? purchasedCharms[UnityEngine.Random.Range(0, purchasedCharms.Count)] : null;
        state.ghostId = ghost.id;
        state.maxCount = ghost.isBoss() ? 1 : BeastiaryData.GetDailyChallengeDefeatAmounts(ghost.id)[UnityEngine.Random.Range(0, getMaxRange())];
        state.flashlightRequirement = fl != null ? fl.id : string.Empty;
        state.charmRequirement = fl != null ? string.Empty : (charm != null ? charm.id : string.Empty);
        playerData.dailyChallengeData.currentChallenges.Add(state);

        //challenge 3
        state = new DailyChallengeState();
        // These counts decide which goals challenge 3 may use: unbought flashlights that are not
        // locked, unbought charms that are not hidden, and bought items still below level upgrades
        // - 1.
        int purchasableFlashlights = playerData.flashlightStates.Count(x => !x.purchased && !x.locked);
        int purchasableCharms = playerData.charmData.charmStates.Count(x => !x.purchased && !x.hidden);
        int upgradeFlashlights = playerData.flashlightStates.Count(x => x.purchased && x.level < x.upgrades - 1);
        int upgradeCharms = playerData.charmData.charmStates.Count(x => x.purchased && x.level < x.upgrades - 1);

        // CANDY and CURSE are always offered. Each other goal is added only when at least one item
        // exists that can meet it.
        List<string> availableChallenges = new List<string> { "CANDY", "CURSE"};
        if(purchasableFlashlights>0)
        {
            availableChallenges.Add("FLASHLIGHT_PURCHASE");
        }
        if (purchasableCharms > 0)
        {
            availableChallenges.Add("CHARM_PURCHASE");
        }
        if (upgradeFlashlights > 0)
        {
            availableChallenges.Add("FLASHLIGHT_UPGRADE");
        }
        if (upgradeCharms > 0)
        {
            availableChallenges.Add("CHARM_UPGRADE");
        }
        if(purchasableFlashlights+purchasableCharms>0)
        {
            availableChallenges.Add("ANY_PURCHASE");
        }
        if (upgradeFlashlights + upgradeCharms > 0)
        {
            availableChallenges.Add("ANY_UPGRADE");
        }
        // Every entry is equally likely. ANY_PURCHASE and ANY_UPGRADE are only added alongside at
        // least one specific form, which raises the share of purchase and upgrade goals.
        string challengeSelected = availableChallenges[UnityEngine.Random.Range(0, availableChallenges.Count)];
        if(challengeSelected.Equals("CANDY"))
        {
            state.candyChallenge = true;
            // The target is 3, 6 or 9, limited by getMaxRange: level 5 or below always gives 3, up
            // to level 15 gives 3 or 6, and above that any of the three.
            state.maxCount = new int[] { 3, 6, 9 }[UnityEngine.Random.Range(0, getMaxRange())];
        } else if (challengeSelected.Equals("CURSE"))
        {
            state.curseChallenge = true;
            state.maxCount = new int[] { 3, 6, 9 }[UnityEngine.Random.Range(0, getMaxRange())];
        }
        else if (challengeSelected.Equals("FLASHLIGHT_PURCHASE"))
        {
            state.purchaseFlashlightChallenge = true;
            state.maxCount = 1;
        }
        else if (challengeSelected.Equals("CHARM_PURCHASE"))
        {
            state.purchaseCharmChallenge = true;
            state.maxCount = 1;
        }
        else if (challengeSelected.Equals("FLASHLIGHT_UPGRADE"))
        {
            state.upgradeFlashlightChallenge = true;
            state.maxCount = 1;
        }
        else if (challengeSelected.Equals("CHARM_UPGRADE"))
        {
            state.upgradeCharmChallenge = true;
            state.maxCount = 1;
        }
        else if (challengeSelected.Equals("ANY_PURCHASE"))
        {
            state.purchaseAnyChallenge = true;
            state.maxCount = 1;
        }
        else if (challengeSelected.Equals("ANY_UPGRADE"))
        {
            state.upgradeAnyChallenge = true;
            state.maxCount = 1;
        }

        playerData.dailyChallengeData.currentChallenges.Add(state);
        // Saves the new set; OnApplicationStart saves once more after stamping the load time.
        m_dataController.Save();
    }

    /// <summary>
    /// Replaces the given challenge in place with a new ghost challenge, whatever kind it was, and
    /// finds it by reference with IndexOf.
    /// </summary>
    public void rerollSelectedChallenge(DailyChallengeState p_rerollState)
    {
        PlayerData playerData = m_dataController.playerData;
        int rerollTimes = p_rerollState.rerollTimes;
        int index = playerData.dailyChallengeData.currentChallenges.IndexOf(p_rerollState);
        List<BeastiaryState> seenGhosts = playerData.beastiaryData.beastiaryStates.FindAll(x => x.seen && x.isKillable());
        List<FlashlightState> purchasedFlashlights = playerData.flashlightStates.FindAll(x => x.purchased);
        List<CharmState> purchasedCharms = playerData.charmData.charmStates.FindAll(x => x.purchased);

        //remove ghosts so theres only 1 challenge per ghost
        seenGhosts.RemoveAll(x => playerData.dailyChallengeData.currentChallenges.Any(y => y.ghostId == x.id));
        if (seenGhosts.Count <= 0)
        {
            seenGhosts = playerData.beastiaryData.beastiaryStates.FindAll(x => x.seen && x.isKillable());
        }

        //challenge 1
        DailyChallengeState state = new DailyChallengeState();
        BeastiaryState ghost = seenGhosts[UnityEngine.Random.Range(0, seenGhosts.Count)];
        FlashlightState fl = purchasedFlashlights.Count > 1 && UnityEngine.Random.Range(0, 100) > 50 ? purchasedFlashlights[UnityEngine.Random.Range(0, purchasedFlashlights.Count)] : null;
        CharmState charm = purchasedCharms.Count > 2 && UnityEngine.Random.Range(0, 100) > 80 ? purchasedCharms[UnityEngine.Random.Range(0, purchasedCharms.Count)] : null;
        state.ghostId = ghost.id;
        state.maxCount = ghost.isBoss() ? 1 : BeastiaryData.GetDailyChallengeDefeatAmounts(ghost.id)[UnityEngine.Random.Range(0, getMaxRange())];
        state.flashlightRequirement = fl != null ? fl.id : string.Empty;
        state.charmRequirement = fl != null ? string.Empty : (charm != null ? charm.id : string.Empty);
        // Only the reroll count carries over, raised by one; count and completion start fresh on
        // the new state.
        state.rerollTimes = rerollTimes + 1;
        playerData.dailyChallengeData.currentChallenges[index] = state;

        m_dataController.Save();
    }

    public void OnDefeatGhost(string p_enemyName)
    {
        DailyChallengeState completedState = null;
        PlayerData playerData = m_dataController.playerData;
        for (int i=0;i< playerData.dailyChallengeData.currentChallenges.Count;i++)
        {
            DailyChallengeState state = playerData.dailyChallengeData.currentChallenges[i];
            // Completed challenges are skipped, so their counts stop where they finished.
            if (state.complete)
                continue;
            string ghostId = state.ghostId;
            if(!string.IsNullOrEmpty(ghostId) && ghostId.Equals(p_enemyName))
            {
                // A matching defeat counts only if the required flashlight is equipped, or, for a
                // charm requirement, if the equipped flashlight holds that charm. A challenge with
                // neither requirement counts every matching defeat.
                if(!string.IsNullOrEmpty(state.flashlightRequirement))
                {
                    if(state.flashlightRequirement.Equals(m_gameController.gameState.currentFlashlight))
                    {
                        state.count++;
                    }
                }
                else if(!string.IsNullOrEmpty(state.charmRequirement))
                {
                    FlashlightState fl = m_dataController.playerData.GetFlashlightState(m_gameController.gameState.currentFlashlight);
                    if(fl.charms.Contains(state.charmRequirement))
                    {
                        state.count++;
                    }
                }
                else
                {
                    state.count++;
                }
            }
            // This check runs for every incomplete challenge, not just the matching ones.
            if(state.count>=state.maxCount)
            {
                state.complete = true;
                // When several challenges finish in one pass, completedState keeps only the last,
                // and only that one is passed on for notification.
                completedState = state;
            }
        }
        BeastiaryState beastState = playerData.beastiaryData.GetBestiaryState(p_enemyName);
        // The bestiary defeat count rises on every call, whether or not a challenge matched.
        beastState.defeatedCount++;

        if (completedState!=null&&!completedState.notified)
        {
            showNotificationForChallenge(completedState);
        }
        m_dataController.Save();
    }

    /// <summary>
    /// Candy and curse challenges advance by the treasure's type string. The treasure's own state,
    /// looked up by Key, has its eaten count raised as well.
    /// </summary>
    public void OnTreasureEaten(GDETreasureData p_treasureData)
    {
        DailyChallengeState completedState = null;
        PlayerData playerData = m_dataController.playerData;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            DailyChallengeState state = playerData.dailyChallengeData.currentChallenges[i];
            if (state.complete)
                continue;
            if (state.candyChallenge && p_treasureData.treasureType=="CANDY")
            {
                state.count++;
            }
            else if (state.curseChallenge && p_treasureData.treasureType == "CURSE")
            {
                state.count++;
            }
            if (state.count >= state.maxCount)
            {
                state.complete = true;
                completedState = state;
            }
        }
        TreasureState treasureState = playerData.treasureData.getTreasureState(p_treasureData.Key);
        treasureState.eatenCount++;
        if (completedState != null && !completedState.notified)
        {
            showNotificationForChallenge(completedState);
        }

        m_dataController.Save();
    }

    public void OnPurchaseFlashlight()
    {
        DailyChallengeState completedState = null;
        PlayerData playerData = m_dataController.playerData;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            DailyChallengeState state = playerData.dailyChallengeData.currentChallenges[i];
            if (state.complete)
                continue;
            // ANY purchase challenges advance on both flashlight and charm purchases.
            if (state.purchaseFlashlightChallenge || state.purchaseAnyChallenge)
            {
                state.count++;
            }
            if (state.count >= state.maxCount)
            {
                state.complete = true;
                completedState = state;
            }
        }
        if (completedState != null && !completedState.notified)
        {
            showNotificationForChallenge(completedState);
        }
        m_dataController.Save();
    }

    /// <summary>
    /// Same pattern as OnPurchaseFlashlight, but with no Save call of its own; counts are written
    /// when showNotificationForChallenge saves or on some other save.
    /// </summary>
    public void OnPurchaseCharm()
    {
        DailyChallengeState completedState = null;
        PlayerData playerData = m_dataController.playerData;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            DailyChallengeState state = playerData.dailyChallengeData.currentChallenges[i];
            if (state.complete)
                continue;
            if (state.purchaseCharmChallenge || state.purchaseAnyChallenge)
            {
                state.count++;
            }
            if (state.count >= state.maxCount)
            {
                state.complete = true;
                completedState = state;
            }
        }
        if (completedState != null && !completedState.notified)
        {
            showNotificationForChallenge(completedState);
        }
    }

    public void OnUpgradeFlashlight()
    {
        DailyChallengeState completedState = null;
        PlayerData playerData = m_dataController.playerData;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            DailyChallengeState state = playerData.dailyChallengeData.currentChallenges[i];
            if (state.complete)
                continue;
            if (state.upgradeFlashlightChallenge || state.upgradeAnyChallenge)
            {
                state.count++;
            }
            if (state.count >= state.maxCount)
            {
                state.complete = true;
                completedState = state;
            }
        }
        if (completedState != null && !completedState.notified)
        {
            showNotificationForChallenge(completedState);
        }
        m_dataController.Save();
    }

    public void OnUpgradeCharm()
    {
        DailyChallengeState completedState = null;
        PlayerData playerData = m_dataController.playerData;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            DailyChallengeState state = playerData.dailyChallengeData.currentChallenges[i];
            if (state.complete)
                continue;
            // ANY upgrade challenges advance on both flashlight and charm upgrades.
            if (state.upgradeCharmChallenge || state.upgradeAnyChallenge)
            {
                state.count++;
            }
            if (state.count >= state.maxCount)
            {
                state.complete = true;
                completedState = state;
            }
        }
        if (completedState != null && !completedState.notified)
        {
            showNotificationForChallenge(completedState);
        }
        m_dataController.Save();
    }

    /// <summary>
    /// Sets notified before showing, so later events never announce the same challenge again. It
    /// shows the notice on the game HUD and on the main menu when each view exists, then saves to
    /// keep the flag.
    /// </summary>
    void showNotificationForChallenge(DailyChallengeState p_challenge)
    {
        p_challenge.notified = true;
        GameHud gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        if (gameHud)
            gameHud.m_dailyChallengeNotification.onChallengeComplete(p_challenge);
        MainMenuScreen mainMenuScreen = m_viewController.getView<MainMenuScreen>(ViewDefinition.MAIN_MENU);
        if (mainMenuScreen)
            mainMenuScreen.showChallengeCompleteNotification(p_challenge);
        m_dataController.Save();
    }

    /// <summary>
    /// Returns an exclusive upper bound for the Random.Range index into size tables: 1 up to level
    /// 5, 2 up to level 15, and 3 above that, so higher levels can reach later entries.
    /// </summary>
    int getMaxRange()
    {
        int max = 0;
        PlayerData playerData = m_dataController.playerData;

        if (playerData.levelData.level <= 5)
        {
            max = 1;
        } else if (playerData.levelData.level <= 15)
        {
            max = 2;
        } else
        {
            max = 3;
        }
        return max;
    }
}
