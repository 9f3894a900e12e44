/*
 * Storyteller NPC whose tale comes in three parts, one per visit, each paying 500 souls for 1500
 * in all; reaching the last part reports the achievement. The first meeting also marks him new and
 * adds him to the journal's friends.
 */
using GameDataEditor;

public class Talvanix : NPCEntity
{
    public const int TALE_PARTS = 3;
    public const int SOULS_PER_PART = 500;

    private bool m_tellsTale;

    public override void setupDialogue()
    {
        base.setupDialogue();

        TalvanixNPCState state = m_dataController.playerData.npcData.talvanixState;
        // Decided at setup; the index advances only on contact.
        m_tellsTale = state.loreIndex < TALE_PARTS;

        // his dialogue texts are not in the game data: he talks by his talk bubble and rewards
        TomUtils.SetActive(m_talkBubble, true);
        m_talkBubble.Play(m_tellsTale ? "new" : "normal");
    }

    protected override void OnPlayerEntered()
    {
        TalvanixNPCState state = m_dataController.playerData.npcData.talvanixState;
        if (m_tellsTale)
        {
            state.loreIndex++;
            m_soulReward = SOULS_PER_PART;
            if (state.loreIndex >= TALE_PARTS)
            {
                m_achievementController.OnFinishedTalvanixTale();
            }
        }

        if (!state.met)
        {
            state.isNew = true;
            journal.SetNewFriend(GDEItemKeys.JournalEntry_Talvanix);
        }
        state.met = true;
        state.interactions++;
        m_dataController.Save();

        base.OnPlayerEntered();
    }
}
