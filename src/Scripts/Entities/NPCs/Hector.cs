/*
 * Runs an NPC whose dialogue and repeatable kill quest come from a saved HectorNPCState.
 * setupDialogue picks a dialogue key and may set m_questComplete or m_giveQuest. OnPlayerEntered
 * acts on those flags: it either sets a reward and clears the quest, or picks a target enemy and
 * kill count, then saves. The updateDialogue coroutine writes the count and enemy name into the
 * text, waits for the menu to close, then grants any rewards. The quest-start text reads values
 * that OnPlayerEntered stores, so OnPlayerEntered must run between setupDialogue and
 * updateDialogue for that text to show the new quest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using GameDataEditor;

public class Hector : NPCEntity
{
    private bool m_questComplete;
    private bool m_giveQuest;

    /// <summary>
    /// The negated scaleX is the direction Hector faces during dialogue.
    /// </summary>
    public override float dialogueFaceDir
    {
        get { return -scaleX; }
    }

    public override void initialize()
    {
        base.initialize();

        m_questComplete = false;
        m_giveQuest = false;
    }

    public override void setupDialogue()
    {
        base.setupDialogue();

        // Both flags are cleared on every setup, so a choice from an earlier conversation is not
        // carried over.
        m_questComplete = false;
        m_giveQuest = false;

        HectorNPCState state = (HectorNPCState)m_dataController.playerData.npcData.hectorState;

        TreasureRoom room = null;
        if(m_gameController.currentRoom is TreasureRoom)
        {
            room = (m_gameController.currentRoom as TreasureRoom);
        }

        if ((room != null) && (room.npcs.Contains("Olli")))
        {
            //Olli dialogue
            m_dialogueKey = GDEItemKeys.Dialogue_npc_bunber_olli_dialogue;
        }
        else if((room != null) && (room.npcs.Contains("Paige")))
        {
            //Paige dialogue
            m_dialogueKey = GDEItemKeys.Dialogue_npc_bunber_paige_dialogue;
        }
        else if((room != null) && (room.npcs.Contains("Hector")))
        {
            //Hector dialogue
            m_dialogueKey = GDEItemKeys.Dialogue_npc_bunber_hector_dialogue;
        }

        // Priority order: a greeting until met, then quest status, then keys for companion NPCs in
        // the room, and otherwise a new quest offer.
        if (!state.met)//Greeting
        {
            m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_greeting_1;
        }
        else if (state.questStarted)//Quest in progress
        {
            BeastiaryState beastiary = m_dataController.playerData.beastiaryData.GetBestiaryState(state.questEnemy);
            // The quest is complete once the total defeated count reaches questCountEnding. For
            // example, with a start of 7 and 5 required, the ending is 12, so the quest completes
            // at 12 kills.
            if (beastiary != null && 
                beastiary.defeatedCount >= state.questCountEnding)//Complete
            {
                m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_quest_complete;
                m_questComplete = true;
            }
            else
            {
                m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_quest_ongoing;
            }
        }
        else if ((room != null) && (room.npcs.Contains("Bunber")))
        {
            m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_bunber_dialogue;
        }
        else if ((room != null) && (room.npcs.Contains("Olli")))
        {
            m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_olli_dialogue;
        }
        else if ((room != null) && (room.npcs.Contains("Paige")))
        {
            m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_paige_dialogue;
        }
        else//Start quest
        {
            m_giveQuest = true;
            m_dialogueKey = GDEItemKeys.Dialogue_npc_hector_quest_start;
        }

        TomUtils.SetActive(m_talkBubble, true);
        // The quest-complete bubble marks both a finished quest and a new quest offer.
        if (m_questComplete || m_giveQuest)
        {
            m_talkBubble.Play("quest-complete");
        }
        else
        {
            m_talkBubble.Play("normal");
        }
    }

    protected override void OnPlayerEntered()
    {
        HectorNPCState state = (HectorNPCState)m_dataController.playerData.npcData.hectorState;
        if (m_questComplete)
        {
            CharmState charm = m_dataController.playerData.charmData.GetCharmState(GDEItemKeys.Charm_sugarBombCharm);
            // Random.Range(0, 100) returns 0 to 99, so an unpurchased charm is chosen 30 times in
            // 100. Otherwise the reward is 1000 souls and 100 ectoplasm.
            if (!charm.purchased && UnityEngine.Random.Range(0, 100) < 30)
            {
                m_charmReward = GDEItemKeys.Charm_sugarBombCharm;
            }
            else
            {
                m_soulReward = 1000;
                m_ectoplasmReward = 100;
            }

            // The quest fields are reset and the completion count is increased, so the next setup
            // can offer a new quest.
            state.questStarted = false;
            state.questEnemy = string.Empty;
            state.questCountStarting = 0;
            state.questCountEnding = 0;
            state.questsCompleted++;

            m_achievementController.OnFinishedHectorQuest();
        }
        else if (m_giveQuest)
        {
            List<GDEBestiaryData> listItem = GDEDataManager.GetAllItems<GDEBestiaryData>();
            List<BeastiaryState> allBeastiaryStatesToChooseFrom = new List<BeastiaryState>();
            // Candidate enemies must have a rarity other than IMPOSSIBLE, have been seen, and not
            // be bosses.
            for (int i = 0; i < listItem.Count; i++)
            {
                if(listItem[i] == null || string.IsNullOrEmpty(listItem[i].rarity))
                {
                    continue;
                }

                if (listItem[i].rarity.Equals("IMPOSSIBLE"))
                {
                    continue;
                }

                BeastiaryState beastiaryData = m_dataController.playerData.beastiaryData.GetBestiaryState(listItem[i].Key);
                if (beastiaryData.seen && !beastiaryData.isBoss())
                {
                    allBeastiaryStatesToChooseFrom.Add(beastiaryData);
                }
            }

            BeastiaryState chosenBeastiaryState = allBeastiaryStatesToChooseFrom[UnityEngine.Random.Range(0, allBeastiaryStatesToChooseFrom.Count)];

            state.questStarted = true;
            state.questEnemy = chosenBeastiaryState.id;
            state.questCountStarting = chosenBeastiaryState.defeatedCount;
            // The end count is the current defeated count plus the required amount, so only kills
            // made after the quest starts count toward it.
            state.questCountEnding = state.questCountStarting +
                BeastiaryData.GetHectorQuestDefeatAmount(new GDEBestiaryData(chosenBeastiaryState.id));
        }

        // The journal marks Hector as a new friend only on the first meeting. met, interactions
        // and the save happen on every entry.
        if (!state.met)
        {
            state.isNew = true;
            journal.SetNewFriend(GDEItemKeys.JournalEntry_Hector);
        }
        state.met = true;
        state.interactions++;
        m_dataController.Save();

        base.OnPlayerEntered();
    }

    public override IEnumerator updateDialogue()
    {
        GDEDialogueData dialogue = new GDEDialogueData(m_dialogueKey);
        DialogueMenu.instance.openDialogue(dialogue, this);

        if (m_dialogueKey.Equals(GDEItemKeys.Dialogue_npc_hector_quest_start))
        {
            HectorNPCState state = (HectorNPCState)m_dataController.playerData.npcData.hectorState;
            GDEBestiaryData data = new GDEBestiaryData(state.questEnemy);
            // Paragraph 2 is a format string. It gets the required kill count, for example 12 - 7
            // = 5, and the enemy's plural name.
            DialogueMenu.instance.dialogueParagraphs[2] =
                string.Format(DialogueMenu.instance.dialogueParagraphs[2], state.questCountEnding - state.questCountStarting, 
                    BeastiaryData.GetEnemyPluralName(data.name));
        }

        if (m_dialogueKey.Equals(GDEItemKeys.Dialogue_npc_hector_quest_ongoing))
        {
            HectorNPCState state = (HectorNPCState)m_dataController.playerData.npcData.hectorState;
            GDEBestiaryData data = new GDEBestiaryData(state.questEnemy);
            // The ongoing text in paragraph 3 also shows the total required count, not the number
            // still left.
            DialogueMenu.instance.dialogueParagraphs[3] =
                string.Format(DialogueMenu.instance.dialogueParagraphs[3], state.questCountEnding - state.questCountStarting,
                    BeastiaryData.GetEnemyPluralName(data.name));
        }

        yield return new WaitForSeconds(0.5f);

        m_animator.Play("talk");
        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        // The soul and ectoplasm reward is paid only when both values are positive. Each reward
        // coroutine finishes before the next starts, and m_dialogueFinished is set only after all
        // of them.
        if (m_soulReward > 0 && m_ectoplasmReward > 0)
        {
            yield return StartCoroutine(givePlayerSoulAndEctoReward(m_soulReward, m_ectoplasmReward));
        }

        if (!string.IsNullOrEmpty(m_flashlightReward))
        {
            yield return StartCoroutine(givePlayerFlashlightReward(m_flashlightReward));
        }

        if (!string.IsNullOrEmpty(m_charmReward))
        {
            yield return StartCoroutine(givePlayerCharmReward(m_charmReward));
        }

        m_animator.Play("idle");
        m_dialogueFinished = true;

    }
}
