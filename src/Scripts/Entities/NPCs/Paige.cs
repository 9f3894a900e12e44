/*
 * Quest-giving NPC. With no quest running, she picks a random owned charm for the player to equip,
 * and once the current flashlight carries it she pays out. Completion and eligibility are decided
 * in setupDialogue; OnPlayerEntered sets the reward fields before calling base, so updateDialogue
 * grants them.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class Paige : NPCEntity
{
    private bool m_questComplete;
    private bool m_giveQuest;

    public override void setupDialogue()
    {
        base.setupDialogue();

        PaigeNPCState state = m_dataController.playerData.npcData.paigeState;
        m_giveQuest = !state.questStarted;
        m_questComplete = false;
        if (state.questStarted)
        {
            FlashlightState flashlight = m_dataController.playerData.GetFlashlightState(m_gameController.gameState.currentFlashlight);
            // Decided at setup, so equipping the charm later in the same visit goes unnoticed
            // until the next setup.
            m_questComplete = flashlight != null && flashlight.charms != null && flashlight.charms.Contains(state.questCharm);
        }

        // her dialogue texts are not in the game data: she talks by her talk bubble and rewards
        TomUtils.SetActive(m_talkBubble, true);
        m_talkBubble.Play(m_questComplete || m_giveQuest ? "quest-complete" : "normal");
    }

    protected override void OnPlayerEntered()
    {
        PaigeNPCState state = m_dataController.playerData.npcData.paigeState;
        if (m_questComplete)
        {
            CharmState solvavan = m_dataController.playerData.charmData.GetCharmState(GDEItemKeys.Charm_solvavanCharm);
            // The solvavan charm is the first reward; once it is owned, completion pays 1000 souls
            // and 100 ectoplasm instead.
            if (solvavan != null && !solvavan.purchased)
            {
                m_charmReward = GDEItemKeys.Charm_solvavanCharm;
            }
            else
            {
                m_soulReward = 1000;
                m_ectoplasmReward = 100;
            }

            state.questStarted = false;
            state.questCharm = string.Empty;
            state.questsCompleted++;
            m_achievementController.OnFinishedPaigeQuest();
        }
        else if (m_giveQuest)
        {
            List<string> owned = new List<string>();
            List<CharmState> charms = m_dataController.playerData.charmData.charmStates;
            for (int i = 0; i < charms.Count; i++)
            {
                if (charms[i].purchased && !charms[i].id.Equals(GDEItemKeys.Charm_solvavanCharm))
                {
                    owned.Add(charms[i].id);
                }
            }
            // With no owned charm besides solvavan, no quest starts and the next visit offers
            // again.
            if (owned.Count > 0)
            {
                state.questStarted = true;
                state.questCharm = owned[Random.Range(0, owned.Count)];
            }
        }

        // The met flag and interaction count update on every visit, quest or not.
        state.met = true;
        state.interactions++;
        m_dataController.Save();

        base.OnPlayerEntered();
    }
}
