/*
 * Scripts the whole gameplay tutorial as one coroutine started from enter. It steps through Bunber
 * dialogues, a walk to Bunber, three ghosts to destroy, and a fifteen-kill room fight. It ends
 * with the Phantom King intro, which hands off to GAME_UPDATE and deals heavy damage. The sequence
 * switches updateEntities to freeze or resume entities around each dialogue. It waits on flags
 * that outside code sets through OnBunberReached and OnGhostDestroyed.
 */
using System.Collections;
using DG.Tweening;
using GameDataEditor;
using Solvavan9.Scripting.States;
using UnityEngine;

public class TutorialStateGameplay : CnCState
{
    /// <summary>
    /// Makes enter start the sequence only the first time; later entries do not restart it.
    /// </summary>
    private bool m_initialized;
    private bool m_updateEntities;
    /// <summary>
    /// These flags are polled by the coroutine. m_ghostDestroyed is cleared before each new ghost
    /// so the next wait is not satisfied early.
    /// </summary>
    private bool m_bunberReached;
    private bool m_ghostDestroyed;

    private Stem.SoundInstance laughLoop;

    public override bool updateEntities
    {
        get
        {
            return m_updateEntities;
        }
    }

    /// <summary>
    /// Stops the loop, returns it to Stem's sound manager and drops the reference, so a second call
    /// does nothing.
    /// </summary>
    private void ReleaseLaugh()
    {
        if (laughLoop != null)
        {
            laughLoop.Looped = false;
            laughLoop.Stop();
            Stem.SoundManager.ReleaseSound(laughLoop);
            laughLoop = null;
        }
    }

    /// <summary>
    /// Nothing plays when sound is disabled. Any held loop is released first, so at most one laugh
    /// instance is kept.
    /// </summary>
    private void PlayLaugh()
    {
        if (AudioController.IsSoundEnabled)
        {
            ReleaseLaugh();
            laughLoop = Stem.SoundManager.GrabSound("PhantomKing-Laugh");
            if (laughLoop != null)
            {
                laughLoop.Looped = true;
                laughLoop.Play();
            }
        }
    }

    public override void enter()
    {
        if (!m_initialized)
        {
            m_initialized = true;
            m_updateEntities = false;
            GameHud gameHud = m_viewController.open<GameHud>(ViewDefinition.GAME_HUD);
            // The HUD is opened but fully transparent during the tutorial.
            gameHud.alpha = 0.0f;
            // The coroutine runs on the game controller, not on the state.
            m_gameController.StartCoroutine(tutorialSequence());
        }
    }

    private IEnumerator tutorialSequence()
    {
        AudioController.PlayMusic("SpookyAmbience", true);

        Player player = m_gameController.player;
        Bunber bunber = GameObject.FindObjectOfType<Bunber>();
        NormalRoom room = m_gameController.currentRoom as NormalRoom;

        player.hitBox.active = false;

        GDEDialogueData bunberDialogue = new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_1);
        DialogueMenu.instance.openDialogue(bunberDialogue, bunber);
        yield return new WaitForSeconds(0.5f);
        bunber.animator.Play("talk");

        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        bunber.animator.Play("idle");

        m_updateEntities = true;

        // The hint follows the player's floor: below floor 2 it swipes up, on 2 it swipes right,
        // and on 3 it swipes down. Each is started only when that direction is not already
        // playing, so it is not restarted every frame.
        while (!m_bunberReached)
        {
            if (!DialogueMenu.instance.m_tutorialHandGesture.m_isMovingUp && player.getFloor() < 2)
            {
                DialogueMenu.instance.m_tutorialHandGesture.playHandGesture(new Vector2(16.0f, -48.0f), new Vector2(16.0f, 48.0f), true);
            }

            if (!DialogueMenu.instance.m_tutorialHandGesture.m_isMovingRight && player.getFloor() == 2)
            {
                DialogueMenu.instance.m_tutorialHandGesture.playHandGesture(new Vector2(-32.0f, -32.0f), new Vector2(64.0f, -32.0f), true);
            }

            if (!DialogueMenu.instance.m_tutorialHandGesture.m_isMovingDown && player.getFloor() == 3)
            {
                DialogueMenu.instance.m_tutorialHandGesture.playHandGesture(new Vector2(16.0f, -16.0f), new Vector2(16.0f, -96.0f), true);
            }

            yield return null;
        }

        DialogueMenu.instance.m_tutorialHandGesture.killGesture();

        player.playingAnimationFromOutside = true;
        player.animator.Play("idle");
        m_updateEntities = false;

        bunber.setDialogueEnabled(false);

        AudioController.Play("DefeatEnemy");
        bunber.m_flashWhiteEffect.flash();
        bunber.transform.DOPunchPosition(Vector2.right * 0.3f, 0.1f);

        yield return new WaitForSeconds(0.1f);

        player.playingAnimationFromOutside = false;

        bunberDialogue = new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_2);
        DialogueMenu.instance.openDialogue(bunberDialogue, bunber);
        yield return new WaitForSeconds(0.5f);
        bunber.animator.Play("talk");

        // The first ghost appears once the dialogue reaches paragraph 4, while the dialogue is
        // still open.
        while (DialogueMenu.instance.currentParagraph < 4)
        {
            yield return null;
        }

        AudioController.Play("Spawn-Ghost");
        Ghost ghost = room.Spawn<Ghost>(EntityType.ENEMY, "Ghost", true, true);
        // Three ghosts are spawned one after another. The first is on floor 0 to the left, facing
        // -1; the second is on floor 3 to the right; the third is on floor 0 to the right. Each
        // hint gesture points toward the ghost's floor.
        ghost.position = new Vector2(-1.5f, room.getFloorYPos(0));
        ghost.OnGhostDestroyedTutorial += OnGhostDestroyed;
        ghost.m_stayInPlace = true;
        ghost.scaleX = -1.0f;

        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        DialogueMenu.instance.m_tutorialHandGesture.playHandGesture(new Vector2(16.0f, 48.0f), new Vector2(16.0f, -48.0f), true);
        bunber.animator.Play("idle");
        m_updateEntities = true;

        while (!m_ghostDestroyed)
        {
            yield return null;
        }

        m_ghostDestroyed = false;
        AudioController.Play("Spawn-Ghost");
        ghost = room.Spawn<Ghost>(EntityType.ENEMY, "Ghost", true, true);
        ghost.position = new Vector2(1.5f, room.getFloorYPos(3));
        ghost.OnGhostDestroyedTutorial += OnGhostDestroyed;
        ghost.m_stayInPlace = true;
        ghost.scaleX = 1.0f;

        DialogueMenu.instance.m_tutorialHandGesture.playHandGesture(new Vector2(16.0f, -48.0f), new Vector2(16.0f, 48.0f), true);

        while (!m_ghostDestroyed)
        {
            yield return null;
        }

        m_ghostDestroyed = false;
        AudioController.Play("Spawn-Ghost");
        ghost = room.Spawn<Ghost>(EntityType.ENEMY, "Ghost", true, true);
        ghost.position = new Vector2(1.5f, room.getFloorYPos(0));
        ghost.OnGhostDestroyedTutorial += OnGhostDestroyed;
        ghost.m_stayInPlace = true;
        ghost.scaleX = 1.0f;

        DialogueMenu.instance.m_tutorialHandGesture.playHandGesture(new Vector2(16.0f, 48.0f), new Vector2(16.0f, -48.0f), true);

        while (!m_ghostDestroyed)
        {
            yield return null;
        }

        DialogueMenu.instance.m_tutorialHandGesture.killGesture();
        m_updateEntities = false;
        player.playingAnimationFromOutside = true;
        player.animator.Play("idle");

        bunberDialogue = new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_2a);
        DialogueMenu.instance.openDialogue(bunberDialogue, bunber);
        yield return new WaitForSeconds(0.5f);
        bunber.animator.Play("talk");

        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        bunber.DespawnAndWait();
        // Waits the length of Bunber's despawn animation before the fight starts.
        yield return new WaitForSeconds(bunber.animator.GetCurrentAnimationLength());

        AudioController.PlayMusic("HallsOfSorrow", true);

        player.playingAnimationFromOutside = false;
        player.hitBox.active = false;

        m_updateEntities = true;
        // overrideUpdatePermissions is set for the fight and cleared after it. OnStart starts the
        // room's own spawning.
        room.overrideUpdatePermissions = true;
        m_gameController.currentRoom.OnStart();
        int roomCount = 15;

        // The fight ends only after 15 kills, once the player is grounded and no input is pending.
        // A death during the fight goes to GAME_CONTINUE and ends the coroutine.
        while (room.destroyedCount < roomCount || !player.character.Grounded || player.IsInputPending)
        {
            if (player.health.currentHealth <= 0 && player.health.currentArmor <= 0)
            {
                m_stateController.changeState(StateDefinition.GAME_CONTINUE);
                yield break;
            }

            yield return null;
        }

        m_updateEntities = false;
        room.overrideUpdatePermissions = false;

        player.playingAnimationFromOutside = true;
        player.animator.Play("idle");
        player.cancelInvincibility();

        AudioController.StopAll(1.0f);
        PlayLaugh();
        m_gameScreen.tremble(1);
        room.darkenRoom(true, true);

        // Clears the room. Enemy groups are despawned, then every spawned entity marked
        // killOnPlayerDeath, or any pickup, gets OnDeath. The lists are walked backward, and the
        // index checks skip entries that are gone when a list shrinks between steps, as it can
        // across the per-enemy frame wait.
        for (int p = 0; p < PoolController.poolGroups.Count; ++p)
        {
            if (p >= PoolController.poolGroups.Count)
            {
                continue;
            }

            PoolGroup group = PoolController.poolGroups[p];

            if (group.groupId == EntityType.ENEMY)
            {
                group.DespawnAll();
            }

            for (int i = group.poolList.Count - 1; i > -1; --i)
            {
                if (i >= group.poolList.Count)
                {
                    continue;
                }

                ObjectPool pool = group.poolList[i];

                for (int j = pool.spawned.Count - 1; j > -1; --j)
                {
                    if (j >= pool.spawned.Count)
                    {
                        continue;
                    }

                    Entity entity = pool.spawned[j].GetComponent<Entity>();

                    if (entity == null)
                    {
                        continue;
                    }

                    if (entity.killOnPlayerDeath || entity.EntityType == EntityType.PICKUP)
                    {
                        entity.OnDeath(null, null);

                        if (entity.EntityType == EntityType.ENEMY)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
            }
        }

        m_gameScreen.stopTremble();

        player.animator.Play("run");

        // Walks the player to x 0 on the current floor at half speed, then snaps to the exact spot
        // once within 0.1.
        Vector2 targetPos = new Vector2(0.0f, player.position.y);
        player.facingDireciton = 1;
        // Faces right when the target is to the right; otherwise faces left.
        player.scaleX = targetPos.x > player.position.x ? 1 : -1;

        while (Vector2.Distance(player.position, targetPos) > 0.1f)
        {
            player.position = Vector2.MoveTowards(player.position, targetPos, player.speed * 0.5f * Time.deltaTime);
            yield return null;
        }
        player.position = targetPos;
        ReleaseLaugh();
        player.animator.Play("boss-scared");
        player.hitBox.active = false;
        bunber.SetActive(true);
        bunber.Spawn();
        m_gameScreen.tremble(1, 3.0f);

        bunberDialogue = new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_3);
        DialogueMenu.instance.openDialogue(bunberDialogue, bunber);
        yield return new WaitForSeconds(0.5f);
        bunber.animator.Play("talk");

        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        bunber.Despawn();

        PhantomKingIntroEntity phantomKing = room.Spawn<PhantomKingIntroEntity>(EntityType.UNDEFINED, "PhantomKingIntro", true, true);

        // The Phantom King is placed on floor 1 if the player is on floor 2, and on floor 2
        // otherwise.
        if (player.getFloor() == 2)
        {
            phantomKing.position = new Vector2(0.0f, room.getFloorYPos(1));
        }
        else
        {
            phantomKing.position = new Vector2(0.0f, room.getFloorYPos(2));
        }

        AudioController.Play("PhantomKing-AttackVoice");

        yield return m_gameController.StartCoroutine(phantomKing.playSequence());

        // The state change comes before the damage, so GameUpdateState's check sees any drop of
        // health and armor to zero.
        m_stateController.changeState(StateDefinition.GAME_UPDATE);

        player.health.damage(new DamageInfo { amount = 100, id = "phantomKing", type = DamageType.PHYSICAL }, phantomKing);
    }

    /// <summary>
    /// Called from outside to end the walk-to-Bunber wait.
    /// </summary>
    public void OnBunberReached()
    {
        m_bunberReached = true;
    }

    /// <summary>
    /// Subscribed to each tutorial ghost's destroyed event.
    /// </summary>
    public void OnGhostDestroyed()
    {
        m_ghostDestroyed = true;
    }
}
