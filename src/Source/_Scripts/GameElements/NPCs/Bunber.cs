/*
 * An NPC whose dialogue depends on the treasure room's companions or on the room the player just
 * left. setupDialogue picks a dialogue key and records which lore line it chose in a flag.
 * OnPlayerEntered then flips that lore's a/b index, logs the key as seen, updates the met and
 * interaction data and saves. During the tutorial gameplay state, entering only notifies the
 * tutorial. Spawn, Despawn and DespawnAndWait chain animations to follow-up actions.
 */
using UnityEngine;
using System;

public class Bunber : NPCEntity
{
	public FlashWhiteEffect m_flashWhiteEffect;

	private bool m_isGhostKingLore;
	private bool m_isFireSpiritLore;
	private bool m_isNecroWitchLore;
	private bool m_isPhantomWormLore;
	private bool m_isJackLore;

	public override void initialize()
	{
		base.initialize();

		// The flags are reset here and again in setupDialogue, so they reflect only the latest
		// dialogue choice.
		m_isGhostKingLore = false; 
		m_isFireSpiritLore = false; 
		m_isNecroWitchLore = false; 
		m_isPhantomWormLore = false;
		m_isJackLore = false;

		Spawn();
	}

	public override void setupDialogue()
	{
		base.setupDialogue();

		m_isGhostKingLore = false; 
		m_isFireSpiritLore = false; 
		m_isNecroWitchLore = false; 
		m_isPhantomWormLore = false;
		m_isJackLore = false;

		BunberNPCState bunberState = m_dataController.playerData.npcData.bunberState;

        TreasureRoom treasureRoom = null;
		// Only a TreasureRoom is checked for companions; elsewhere treasureRoom stays null and the
		// companion branches are skipped.
		if (m_gameController.currentRoom is TreasureRoom) {
			treasureRoom = m_gameController.currentRoom as TreasureRoom;
		}

		// Branches are tested in order, so a companion in the room wins over last-room lore. If
		// nothing matches, m_dialogueKey keeps the value it already had.
		if (treasureRoom != null && treasureRoom.npcs.Contains("Olli")) {
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_olli_dialogue;
		} else if (treasureRoom != null && treasureRoom.npcs.Contains("Paige")) {
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_paige_dialogue;
		} else if (treasureRoom != null && treasureRoom.npcs.Contains("Hector")) {
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_hector_dialogue;
		} else if (m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_HauntedRoom)) {
			// Index 0 picks the a line and any other value the b line. OnPlayerEntered toggles the
			// index, so repeat visits alternate a, b, a.
			m_dialogueKey = bunberState.ghostKingLoreIndex == 0 ? GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_ghost_king_a : GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_ghost_king_b;
			m_isGhostKingLore = true;
		} else if (m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_HellRoom)) {
			m_dialogueKey = bunberState.fireSpiritLoreIndex == 0 ? GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_fire_spirit_a : GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_fire_spirit_b;
			m_isFireSpiritLore = true;
		} else if (m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_UndeadRoom)) {
			m_dialogueKey = bunberState.necroWitchLoreIndex == 0 ? GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_necro_witch_a : GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_necro_witch_b;
			m_isNecroWitchLore = true;
		} else if (m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_GooeyRoom)) {
			m_dialogueKey = bunberState.phantomWormLoreIndex == 0 ? GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_phantom_worm_a : GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_phantom_worm_b;
			m_isPhantomWormLore = true;
		} else if (m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_PumpkinRoom)) {
			m_dialogueKey = bunberState.jackLoreIndex == 0 ? GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_jack_a : GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_jack_b;
			m_isJackLore = true;
		} else if(m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_HallsOfSorrowCC)) {
			// These rooms always use the c line, with no a/b choice.
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_ghost_king_c;
			m_isJackLore = true;
		} else if(m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_EmberCellarCC)) {
			m_dialogueKey =  GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_fire_spirit_c;
			m_isJackLore = true;
		} else if(m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_UndeadLibraryCC)) {
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_necro_witch_c;
			m_isJackLore = true;
		} else if(m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_DinetteOfDoomCC)) {
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_phantom_worm_c;
			m_isJackLore = true;
		} else if(m_gameController.gameState.lastRoom.Equals(GameDataEditor.GDEItemKeys.Room_BotanicalBallroomCC)) {
			m_dialogueKey = GameDataEditor.GDEItemKeys.Dialogue_npc_bunber_jack_c;
			m_isJackLore = true;
		}

		TomUtils.SetActive(m_talkBubble, true);
		// The bubble plays "new" until OnPlayerEntered has added this key to oldInteractions.
		if (!bunberState.oldInteractions.Contains(m_dialogueKey))
		{
			m_talkBubble.Play("new");
		}
		else
		{
			m_talkBubble.Play("normal");
		}
	}

	protected override void OnPlayerEntered()
	{
		StateDefinition currentState = m_stateController.currentState;
		// In the tutorial, entering only notifies the tutorial state: no save data is touched and
		// base.OnPlayerEntered is not called.
		if (currentState == StateDefinition.TUTORIAL_GAMEPLAY)
		{
			TutorialStateGameplay tutorialState = m_stateController.getState() as TutorialStateGameplay;
			tutorialState.OnBunberReached();
		}
		else
		{
			BunberNPCState bunberState = m_dataController.playerData.npcData.bunberState;
			if(m_isGhostKingLore) {
				// Toggles 0 to 1 and any value of 1 or more back to 0, so 0 becomes 1, 1 becomes 0
				// and 3 becomes 0.
				bunberState.ghostKingLoreIndex = (bunberState.ghostKingLoreIndex < 1 ? 1 : 0);
			}
			
			if(m_isFireSpiritLore) {
				bunberState.fireSpiritLoreIndex = (bunberState.fireSpiritLoreIndex < 1 ? 1 : 0);
			}
			
			if(m_isNecroWitchLore) {
				bunberState.necroWitchLoreIndex = (bunberState.necroWitchLoreIndex < 1 ? 1 : 0);
			}
			
			if(m_isPhantomWormLore) {
				bunberState.phantomWormLoreIndex = (bunberState.phantomWormLoreIndex < 1 ? 1 : 0);
			}

			if (m_isJackLore)
			{
				bunberState.jackLoreIndex = (bunberState.jackLoreIndex < 1 ? 1 : 0);
			}

			// The check keeps each key listed once.
			if (!bunberState.oldInteractions.Contains(m_dialogueKey))
			{
				bunberState.oldInteractions.Add(m_dialogueKey);
			}

			// The journal gets a new-friend entry only on the first meeting, before met is set.
			if(!bunberState.met) {
				bunberState.isNew = true;
				journal.SetNewFriend(GameDataEditor.GDEItemKeys.JournalEntry_Bunber);
			}
			
			bunberState.met = true;
			bunberState.interactions++;
		
			// The updated state is saved before the achievement call and the base handling run.
			m_dataController.Save();

			m_achievementController.OnFinishedBunberQuest();

			base.OnPlayerEntered();
		}
	}

	public void Spawn()
	{
		// OnSpawn is passed as the callback and switches the animator to idle.
		m_animator.Play("spawn", OnSpawn);
	}

	public void OnSpawn()
	{
		m_animator.Play("idle");
	}

	public void Despawn()
	{
		// Despawn destroys the NPC after the animation, while DespawnAndWait only deactivates its
		// GameObject, which stays in the scene.
		m_animator.Play("despawn", destroy);
	}

	public void DespawnAndWait()
	{
		m_animator.Play("despawn", OnDespawnAndWait);
	}

	private void OnDespawnAndWait()
	{
		gameObject.SetActive(false);
	}
}
