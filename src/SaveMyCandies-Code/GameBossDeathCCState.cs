/*
 * Runs the boss death cutscene and records progress. Enter puts the player under scripted
 * animation, disables the boss's hit box and damager, marks the room finished, starts
 * bossDeathAnimation, clears the room, advances the room index and saves. The coroutine first
 * sends a dead player to the continue state; otherwise it plays the pre-death sequence and a white
 * fade, then branches. The omega boss leads to the ending cutscene and the complete state. Any
 * other boss is absorbed toward the player's charm and bursts into three orbs that become the
 * boss, key and gift reveals, before normal play resumes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameBossDeathCCState : CnCState 
{
	/// <summary>
	/// Durations in seconds of the white fade up before the absorb and of the fades that follow it.
	/// </summary>
	public const float FADE_IN_TIME = 2f;
	public const float FADE_OUT_TIME = 0.5f;
	
	// absorb
	public const float BOSS_ABSORB_TIME = 4f;
	
	// rotate
	public const float ROTATE_ORBS_TIME = 4f;
	public const float MAX_ROTATE_RADIUS = 0.375f;
	public const float MIN_ROTATE_RADIUS = 0.1875f;
	public const float ROTATE_SPEED = 60f;
	
	// reveal
	public const float WAIT_TRANSFORM_LIGHT = 0.5f;
	public const float MOVE_TO_REVEAL_POS_SPEED = 1f;
	public const float HOVER_WAIT = 0.5f;
	public const float DESPAWN_BOSS_ORBS_WAIT = 0.24f;
	
	private BossEntity 	m_boss;
	private Player 		m_player;
	private NormalRoom 	m_room;
	
	/// <summary>
	/// Holds the looping absorb sound grabbed from Stem so it can be stopped and released later. It
	/// is null whenever no sound is held.
	/// </summary>
	private Stem.SoundInstance absorbSFX;
	
	public GameBossDeathCCState() { }
	
	public override void enter()
	{
		m_room = m_gameController.currentRoom as NormalRoom;
		m_boss = m_room.boss;
		
		m_player = m_gameController.player;
		m_player.playingAnimationFromOutside = true;
		m_player.cancelInvincibility();
		m_player.OnBossDefeated();
		
		// no collisions while playing anim
		TomUtils.SetActive(m_boss.hitBox, false);
		TomUtils.SetActive(m_boss.damager, false);
		
		m_timeController.OnRoomFinished();
		
		// The coroutine's first step waits for the end of the frame, so the clearing, index
		// advance and checkpoint save below all run before any of the sequence does.
		m_stateController.StartCoroutine(bossDeathAnimation());
		
		m_room.DestroyAllImmediate();
		m_gameController.gameState.IncrementRoomIndex();
		
		// save checkpoint after advancing state
		m_gameController.SaveCheckpoint();
	}
	
	public override void exit()
	{
		m_gameController.SaveCheckpoint();
	}
	
	/// <summary>
	/// Turns looping off before stopping, returns the instance to Stem and clears the field, so a
	/// second call does nothing.
	/// </summary>
	private void ReleaseAbsorbSound()
	{
		if (absorbSFX != null)
		{
			absorbSFX.Looped = false;
			absorbSFX.Stop();
			Stem.SoundManager.ReleaseSound(absorbSFX);
			absorbSFX = null;
		}
	}
	
	/// <summary>
	/// Does nothing while sound is disabled. Otherwise it releases any held instance first, so at
	/// most one loop is held, and the field stays null if Stem returns no instance.
	/// </summary>
	private void PlayAbsorbSound()
	{
		if (AudioController.IsSoundEnabled)
		{
			ReleaseAbsorbSound();
			
			absorbSFX = Stem.SoundManager.GrabSound("boss-absorb-loop");
			
			if (absorbSFX != null)
			{
				absorbSFX.Looped = true;
				absorbSFX.Play();
			}
		}
	}

	/// <summary>
	/// Ending path for the omega boss. After FADE_IN_TIME it fades the white overlay out while
	/// opening the final cutscene, then unloads the Game scene and waits for the cutscene to
	/// finish. It then blinks the screen black and back before closing the cutscene and moving to
	/// the complete state.
	/// </summary>
	private IEnumerator phantomKingOmegaDeath()
	{
		yield return new WaitForSeconds (FADE_IN_TIME);
		
		m_effectsController.BlendModeFade (Color.white, BlendModes.BlendMode.Normal, 1.0f, 0.0f, FADE_OUT_TIME);

		FinalEndingCutscene cutscene;

		cutscene = m_viewController.open<FinalEndingCutscene> (ViewDefinition.FINAL_ENDING_CUTSCENE);
		
		yield return new WaitForSeconds (FADE_OUT_TIME);
		
		// Yielding the unload operation resumes this coroutine only once the unload completes.
		yield return SceneManager.UnloadSceneAsync("Game");
		
		while (!cutscene.finished)
			yield return null;

		m_effectsController.ScreenFade (Color.black, 1.0f, 0.01f);
		
		yield return new WaitForSeconds(FADE_OUT_TIME);

		m_effectsController.ScreenFade (Color.black, 0.0f, FADE_OUT_TIME);
		
		m_viewController.close (ViewDefinition.FINAL_ENDING_CUTSCENE);

		m_stateController.changeState(StateDefinition.GAME_COMPLETE);
	}
	
	private IEnumerator bossDeathAnimation()
	{
		// Waiting lets the rest of enter finish first. A player with no health and no armor left
		// goes to the continue state instead of the death sequence.
		yield return new WaitForEndOfFrame();
		
		if (m_player.health.currentHealth <= 0 && m_player.health.currentArmor <= 0)
		{
			m_stateController.changeState(StateDefinition.GAME_CONTINUE);
			yield break;
		}
		
		// boss pre-death sequence
		yield return m_gameController.StartCoroutine(m_boss.PlayPreDeathSequence ());
		
		// The shake and the white fade up run over FADE_IN_TIME, and the room is hidden only after
		// the fade has covered the screen.
		m_gameScreen.tremble(2);
		m_effectsController.BlendModeFade(Color.white, BlendModes.BlendMode.Normal, 0.0f, 1.0f, FADE_IN_TIME);
		
		yield return new WaitForSeconds(FADE_IN_TIME);
		
		m_room.setRoomComponentActive(false);
		
		TomUtils.SetActive(m_player.gameHud.m_bossHealthView, false);

		// The absorb loop plays from here until it is released, in either branch.
		PlayAbsorbSound();
		
		if (m_boss is PhantomKingOmega)
		{
			yield return new WaitForSeconds(BOSS_ABSORB_TIME);

			// Checking the key together with the defeat flag raises the charm level only on the
			// first win against this boss. The flag is set before the level rises.
			if (m_boss.bestiaryData.Key.Equals(GameDataEditor.GDEItemKeys.Bestiary_PhantomKingOmega) && !m_dataController.playerData.bossDefeatData.defeatedPhantomKingOmega)
			{
				m_dataController.playerData.bossDefeatData.defeatedPhantomKingOmega = true;
				m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls).level += 1;
				DialogueMenu.instance.OpenInfoBubble("Peppermint of Souls grows in power!");
			}

			ReleaseAbsorbSound();

			TomUtils.SetActive(m_boss.gameHud, false);

			m_gameScreen.stopTremble();

			// Progress is saved before the ending sequence starts and the Game scene is unloaded.
			m_dataController.Save();
			
			// Yielding the nested coroutine keeps this one running until the ending has moved to
			// the complete state.
			yield return m_stateController.StartCoroutine(phantomKingOmegaDeath());
		}
		else
		{
			// The boss and player are placed at x 0 on floors 3 and 0 so the absorb effects run
			// between them.
			m_boss.position = new Vector2(0,m_room.getFloorYPos(3));
			m_boss.animator.Play("death-loop");
			
			// player "collect reward" anim and spawn the charm
			GameDataEditor.GDECharmData charm = new GameDataEditor.GDECharmData(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls);
			
			m_player.position = new Vector2(0,m_room.getFloorYPos(0));
			m_player.animator.Play("get-item-start");
			
			// These frame gates track the get-item animation: the flashlight is hidden at frame 4
			// and the charm icon appears in the player's hand at frame 5. Polling every frame
			// keeps each step in step with the animation.
			while(m_player.animator.CurrentFrame < 4)
				yield return null;
			
			m_player.hideFlashlight();

			while(m_player.animator.CurrentFrame < 5)
				yield return null;
			
			m_player.m_item.sprite = ResourceManager.GetIcon(charm.icon);
			TomUtils.SetActive(m_player.m_item, true);
			
			yield return new WaitForSeconds(2f);
			
			m_boss.OnDeathSequenceFadedToWhite();
			m_effectsController.BlendModeFade(Color.white, BlendModes.BlendMode.Normal, 1.0f, 0.0f, FADE_OUT_TIME);

			// One particle effect plays at the held item. The other spawns at the boss, and its
			// attractor target is moved to the item, so its particles stream from the boss to the
			// item.
			Transform peppermintRevolver = m_gameController.currentRoom.Spawn("PeppermintRevolver");
			peppermintRevolver.position = m_player.m_item.transform.position;
			ParticleSystem peppermintParticle = peppermintRevolver.GetComponent<ParticleSystem>();
			peppermintParticle.Play(true);

			Transform bossParticle = m_gameController.currentRoom.Spawn("BossParticle");
			bossParticle.position = m_boss.position;
			particleAttractorLinear particleAttractor = bossParticle.GetComponentInChildren<particleAttractorLinear>();
			particleAttractor.target.position = m_player.m_item.transform.position;
			particleAttractor.particleSystem.Play(true);
			
			// trigger marquee once boss goes in for "collect reward" anim
			m_effectsController.startPeppermintEffects();
			
			// wait for absorb/death anim
			yield return new WaitForSeconds(BOSS_ABSORB_TIME);
			
			// After the absorb wait, the shaking and effects stop and both particle systems stop
			// emitting. Their objects are returned to the pool only after the orbit below.
			m_gameScreen.stopTremble();
			m_effectsController.stopPeppermintEffects();

			particleAttractor.particleSystem.Stop(true);
			peppermintParticle.Stop(true);

			// death pop

			ReleaseAbsorbSound();
			
			AudioController.Play("GhostKing-Death");
			
			m_boss.animator.Play("death");
			
			yield return new WaitForSeconds(m_boss.animator.GetCurrentAnimationLength());

			// The same first-win rule applies as in the omega branch. The else-if chain matches at
			// most one key, so each death sets at most one flag and raises the charm level at most
			// once.
			if (m_boss.bestiaryData.Key.Equals(GameDataEditor.GDEItemKeys.Bestiary_GhostBaron) && !m_dataController.playerData.bossDefeatData.defeatedGhostBaron)
			{
				m_dataController.playerData.bossDefeatData.defeatedGhostBaron = true;
				m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls).level += 1;
				DialogueMenu.instance.OpenInfoBubble("Peppermint of Souls grows in power!");
			}
			else if (m_boss.bestiaryData.Key.Equals(GameDataEditor.GDEItemKeys.Bestiary_BlazeDevil) && !m_dataController.playerData.bossDefeatData.defeatedBlazeDevil)
			{
				m_dataController.playerData.bossDefeatData.defeatedBlazeDevil = true;
				m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls).level += 1;
				DialogueMenu.instance.OpenInfoBubble("Peppermint of Souls grows in power!");
			}
			else if (m_boss.bestiaryData.Key.Equals(GameDataEditor.GDEItemKeys.Bestiary_NecroScholar) && !m_dataController.playerData.bossDefeatData.defeatedNecroScholar)
			{
				m_dataController.playerData.bossDefeatData.defeatedNecroScholar = true;
				m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls).level += 1;
				DialogueMenu.instance.OpenInfoBubble("Peppermint of Souls grows in power!");
			}
            else if (m_boss.bestiaryData.Key.Equals(GameDataEditor.GDEItemKeys.Bestiary_BlastWorm) && !m_dataController.playerData.bossDefeatData.defeatedBlastWorm)
            {
                m_dataController.playerData.bossDefeatData.defeatedBlastWorm = true;
                m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls).level += 1;
                DialogueMenu.instance.OpenInfoBubble("Peppermint of Souls grows in power!");
            }
            else if (m_boss.bestiaryData.Key.Equals(GameDataEditor.GDEItemKeys.Bestiary_PyroJack) && !m_dataController.playerData.bossDefeatData.defeatedPyroJack)
            {
                m_dataController.playerData.bossDefeatData.defeatedPyroJack = true;
                m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls).level += 1;
                DialogueMenu.instance.OpenInfoBubble("Peppermint of Souls grows in power!");
            }

			// rotate the boss orbs
			int revealCount = 3;
			// One fragment is made per reveal spot and prize below, so revealCount must match the
			// length of the revealSpots array.
			List<BossFragment> m_bossFragments = new List<BossFragment>();
			for (int i = 0; i < revealCount; i++)
			{
				// Each fragment spawns on the boss and is then orbited around the boss's key spawn
				// position.
				BossFragment frag = m_room.Spawn<BossFragment>(EntityType.UNDEFINED, "BossFragment", true, true);
				frag.position = m_boss.position;
				m_bossFragments.Add(frag);
			}
			
			// Each frame, time advances by deltaTime, the radius grows linearly from
			// MIN_ROTATE_RADIUS to twice that over BOSS_ABSORB_TIME, and speed gains ROTATE_SPEED
			// per second. For example, at 2 s the radius is 0.1875 + 0.1875 × 0.5 = 0.28125 and
			// the speed is about 120.
			float currRadius = MIN_ROTATE_RADIUS;
			float currSpeed = 0;
			float currTime = 0;

			bool finished = false;
			while (!finished)
			{
				currTime += Time.deltaTime;
				currRadius = MIN_ROTATE_RADIUS + (MIN_ROTATE_RADIUS * (currTime / BOSS_ABSORB_TIME));
				
				currSpeed += Time.deltaTime * ROTATE_SPEED;
				
				// On the frame that passes BOSS_ABSORB_TIME, time resets to 0 before the last
				// orbit call. That final call therefore gets time 0 with a radius just over 0.375
				// and a speed near 240.
				if (currTime > BOSS_ABSORB_TIME)
				{
					currTime = 0;
					finished = true;
				}
				
				TomUtils.orbitMovementXY(m_bossFragments, m_boss.keySpawnPosition, currRadius, currSpeed, currTime);
				yield return null;
			}

			// Saves the defeat flag and charm level changed above.
			m_dataController.Save();

			PoolController.GetPool(EntityType.NONE).Despawn(peppermintRevolver.gameObject);
			PoolController.GetPool(EntityType.NONE).Despawn(bossParticle.gameObject);

			// slash orbs forward to key reveal spots
			for (int i = 0; i < m_bossFragments.Count; i++)
			{
				m_bossFragments[i].transformToLight();
			}
			
			yield return new WaitForSeconds(WAIT_TRANSFORM_LIGHT);
			
			// The boss reveal sits at the centre of floor 3, and the key and gift sit 1.5 to
			// either side on floor 1. Order matters, because index i decides which prize appears
			// at each spot.
			Vector2[] revealSpots = new Vector2[]
			{
				new Vector2(0, m_room.getFloorYPos(3)),
				new Vector2(1.5f, m_room.getFloorYPos(1)),
				new Vector2(-1.5f, m_room.getFloorYPos(1))
			};
			
			for (int i = 0; i < m_bossFragments.Count; i++)
			{
				// Fragments hover 1.5 above their spot, while the prizes later spawn on the spot
				// itself.
				Vector2 revealSpot = new Vector2(revealSpots[i].x, revealSpots[i].y + 1.5f);
				m_bossFragments[i].moveToRevealPosition(revealSpot, MOVE_TO_REVEAL_POS_SPEED);
			}
			
			// Waits until no fragment is still moving. A fragment whose move flag never clears
			// would stall the sequence here.
			while(m_bossFragments.Exists(x => x.move))
				yield return null;
			
			yield return new WaitForSeconds(HOVER_WAIT);
			
			for (int i = 0; i < m_bossFragments.Count; i++)
			{
				m_bossFragments[i].stopHover();
				m_bossFragments[i].despawn();
			}
			
			yield return new WaitForSeconds(DESPAWN_BOSS_ORBS_WAIT);
			
			// boss, key and gift appear
			for (int i = 0; i < revealCount; i++)
			{
				// The index picks the prize: 0 reveals the boss by its human name, 1 reveals the
				// key raised by 0.5, and 2 reveals the gift.
				BossPrizeReveal prizeReveal = m_room.Spawn<BossPrizeReveal>(EntityType.UNDEFINED, "BossPrizeReveal", true, true);
				
				prizeReveal.position = revealSpots[i];
				
				// reveal boss
				if (i == 0)
				{
					prizeReveal.reveal(m_boss.humanName, new Vector2(0f, 0f));
				}
				
				// reveal boss key
				if (i == 1)
				{
					prizeReveal.reveal("BossKey", new Vector2(0f, 0.5f));
				}
				
				// reveal boss gift
				if (i == 2)
				{
					prizeReveal.reveal("BossGift", new Vector2(0f, 0f));
				}
			}
			
			// The held charm is hidden and the end of the get-item animation plays in full. Only
			// then is the boss finished and removed, the door made available and player control
			// restored.
			TomUtils.SetActive(m_player.m_item, false);
			m_player.animator.Play("get-item-end");
			yield return new WaitForSeconds(m_player.animator.GetCurrentAnimationLength());
			m_boss.OnDeathEnd();
			m_boss.destroy();
			m_gameController.makeDoorAvailable();

			m_player.playingAnimationFromOutside = false;
			m_player.showFlashlight ();
			
			m_stateController.changeState(StateDefinition.GAME_UPDATE);
		}
	}
}
