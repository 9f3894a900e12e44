/*
 * Runs the Phantom King's defeat and the game's ending. enter switches off the king's hit box and
 * damager, then starts deathSequence as a coroutine on the game controller. That coroutine drives
 * every later step on timed waits: the death animation, the soul explosion, a white fade, the swap
 * to the Candy King scene, three dialogues and a charm reward. It ends with the ending cutscene
 * and the switch to the game-complete state. update runs beside it and only adds screen flashes
 * keyed to the death animations' frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using GameDataEditor;
using DG.Tweening;

public class PhantomKingDeathState : PhantomKingBossState
{
    public PhantomKingDeathState(BossEntity p_boss) : base(p_boss) { }

    public override void enter()
    {
        m_king.hitBox.active = false;
        m_king.damager.active = false;

        m_gameController.StartCoroutine(deathSequence());
    }

    /// <summary>
    /// Flashes the screen on every update call, choosing the colour from the current frame number
    /// mod 4. During "death", frames 0 and 1 get no flash; frames 2, 3, 4 and 5 give white, the
    /// second colour, white and the third colour in turn. During "death-end-loop", only even frames
    /// flash, alternating between two colours.
    /// </summary>
    public override void update(float p_delta)
    {
        // Late in deathSequence the king's animator object is hidden, and from then on this check
        // stops all flashing.
        if (m_king.animator.gameObject.activeSelf)
        {
            if (m_king.animator.CurrentAnimationName.Equals("death"))
            {
                if (m_king.animator.CurrentFrame > 1)
                {
                    if (m_king.animator.CurrentFrame % 4 == 0)
                        m_effectsController.ScreenFlashInstantUnderlay(Color.white);
                    else if (m_king.animator.CurrentFrame % 4 == 1)
                        m_effectsController.ScreenFlashInstantUnderlay(ColorUtils.ToColor("#24fdff"));
                    else if (m_king.animator.CurrentFrame % 4 == 2)
                        m_effectsController.ScreenFlashInstantUnderlay(Color.white);
                    else if (m_king.animator.CurrentFrame % 4 == 3)
                        m_effectsController.ScreenFlashInstantUnderlay(ColorUtils.ToColor("#f86262"));
                }
            }
            else if (m_king.animator.CurrentAnimationName.Equals("death-end-loop"))
            {
                if (m_king.animator.CurrentFrame % 4 == 0)
                    m_effectsController.ScreenFlashInstantUnderlay(ColorUtils.ToColor("#f86262"));
                else if (m_king.animator.CurrentFrame % 4 == 2)
                    m_effectsController.ScreenFlashInstantUnderlay(ColorUtils.ToColor("#24fdff"));
            }
        }
    }

    /// <summary>
    /// Records the Candy King journal entry as a new friend. It is called right after one full play
    /// of the death animation.
    /// </summary>
    private void MeetTheCandyKing()
    {
        JournalController journal = Singleton<ApplicationController>.Instance.GetController<JournalController>();
        journal.SetNewFriend(GDEItemKeys.JournalEntry_TheCandyKing);
    }

    private IEnumerator deathSequence()
    {
        Player player = m_gameController.player;
        player.cancelInvincibility();
        // The player is set to idle with its animation driven from this coroutine, and it is drawn
        // on the back layer.
        player.playingAnimationFromOutside = true;
        player.animator.Play("idle");
        player.setToBackLayer(true);

        AudioController.Play("PhantomKing-Death");

        m_king.animator.Play("death");
        NormalRoom room = m_gameController.currentRoom as NormalRoom;

        // The room's component object and light mask are hidden during the death and restored only
        // after the white fade has covered the screen.
        room.m_roomComponentObject.SetActive(false);
        room.m_lightMask.SetActive(false);
        m_king.scaleX = 1.0f;

        yield return new WaitForSeconds(m_king.animator.GetCurrentAnimationLength());
        MeetTheCandyKing();

        m_king.m_soulExpolosion.SetActive(true);
        m_king.animator.Play("death-end-loop");
        // Waits for three plays of "death-end-loop" while the soul explosion is shown.
        yield return new WaitForSeconds(m_king.animator.GetCurrentAnimationLength() * 3);

        float fadeTime = 1.0f;
        // Fades to full white over fadeTime (1 s), then waits twice that long, so the screen stays
        // white for about a second while the scene is rearranged behind it.
        m_effectsController.ScreenFade(Color.white, 1.0f, fadeTime);
        yield return new WaitForSeconds(fadeTime * 2);
        m_king.OnDeathEnd();

        room.m_roomComponentObject.SetActive(true);
        room.m_lightMask.SetActive(true);
        // The king and the player are placed symmetrically on floor 1: the king at x = 0.6 and the
        // player at x = -0.6.
        float offset = 0.6f;

        m_king.m_soulExpolosion.SetActive(false);
        m_king.animator.gameObject.SetActive(false);
        m_king.position = new Vector2(offset, room.getFloorYPos(1));
        m_king.m_candyKingPivot.gameObject.SetActive(true);
        // The Candy King starts screenHeight + 2.5 units above its pivot's rest point. The tween
        // below brings it to local zero over floatTime, and the coroutine waits the same 6 s, so
        // "land" plays as the tween ends.
        m_king.m_candyKingPivot.localPosition = new Vector2(0.0f, m_viewController.screenHeight + 2.5f);
        m_king.m_candyKing.Play("float");

        m_effectsController.RemoveBlendModeFadeUnderlay();
        m_effectsController.ScreenFade(Color.white, 0.0f, fadeTime);

        player.position = new Vector2(-offset, room.getFloorYPos(1));
        player.scaleX = 1.0f;
        player.animator.Play("idle");
        player.facingDireciton = 1;

        yield return new WaitForSeconds(fadeTime * 2);

        float floatTime = 6.0f;
        m_king.m_candyKingPivot.DOLocalMove(Vector2.zero, floatTime);

        yield return new WaitForSeconds(floatTime);

        m_king.m_candyKing.Play("land");
        yield return new WaitForSeconds(m_king.m_candyKing.GetCurrentAnimationLength());
        m_king.m_candyKing.Play("idle");
        yield return new WaitForSeconds(1.0f);
        DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_candyKingEnding1Dialogue_1), m_king);

        m_king.m_candyKing.Play("talk");
        // The dialogue menu is polled once per frame until it reports finished; every dialogue
        // below uses the same wait.
        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        // "spawn-door" returns to idle by itself, and the 0.54 s wait times the click sound
        // against it. The door and its spawn sound happen only in a PhantomKingRoom; in other
        // rooms only the click plays.
        m_king.m_candyKing.Play("spawn-door", () => { m_king.m_candyKing.Play("idle"); });
        yield return new WaitForSeconds(0.54f);
        AudioController.Play("UI-ClickGrab");
        if (room is PhantomKingRoom)
        {
            AudioController.Play("NecroWitch-Spawn");
            PhantomKingRoom phantomRoom = room as PhantomKingRoom;
            phantomRoom.spawnDoor();
        }

        yield return new WaitForSeconds(3.0f);
        DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_candyKingEnding1Dialogue_2), m_king);
        m_king.m_candyKing.Play("talk");
        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }


        // The reward depends on the equipped flashlight: the fourEyesCharm key when it is
        // OllysFlashlight, otherwise the peppermintOfSouls key.
        string charmReward = m_gameController.gameState.currentFlashlight.Equals(GDEItemKeys.Flashlight_OllysFlashlight) ? GDEItemKeys.Charm_fourEyesCharm : GDEItemKeys.Charm_peppermintOfSouls;

		GDECharmData charm = new GDECharmData(charmReward);
		
        // Frame callback: at frame 4 the flashlight is hidden; at frame 5 the charm icon appears
        // above the player with a sound and a small upward punch.
        player.animator.Play("get-item-start", (int f) => {
            if (f == 4)
            {
                player.hideFlashlight();
            }

            if (f == 5)
            {
                AudioController.Play("GetItem");
                player.m_item.sprite = ResourceManager.GetIcon(charm.icon);
                TomUtils.SetActive(player.m_item, true);
                player.m_item.transform.DOPunchPosition(Vector2.up * 0.5f, 1.0f, 3, 0.2f);
            }
        });

		// The charm dialogue opens only after the whole "get-item-start" animation has played.
		float time = player.animator.GetCurrentAnimationLength();
		yield return new WaitForSeconds(time);

		DialogueMenu.instance.OpenCharmGetDialogue(charm.Key);
        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }
		
        // Undoes the item display: the icon is hidden, the flashlight is shown again, and
        // "get-item-end" plays to full length before the player goes back to idle.
        TomUtils.SetActive(player.m_item, false);
        player.animator.Play("get-item-end");
        player.showFlashlight();
        time = player.animator.GetCurrentAnimationLength();
        yield return new WaitForSeconds(time);
        player.animator.Play("idle");

        DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_candyKingEnding1Dialogue_3), m_king);

        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

		yield return new WaitForSeconds(0.5f);

		// The HUD is closed and the ending cutscene is opened first; then the "Game" scene is
		// unloaded, and the coroutine waits for the unload to complete.
		m_controller.GetController<ViewController>().close(ViewDefinition.GAME_HUD);

		EndingCutscene ending = m_controller.GetController<ViewController>().open<EndingCutscene>(ViewDefinition.ENDING_CUTSCENE);

		yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Game");

		while (!ending.finished)
		{
			yield return null;
		}

		// Once the cutscene finishes, the screen snaps to black in 0.01 s and is held for
		// fadeTime. The fade-out over 0.5 s then starts, and the cutscene is closed before the
		// game-complete state is entered.
		m_effectsController.ScreenFade(Color.black, 1.0f, 0.01f);

		yield return new WaitForSeconds(fadeTime);

		m_effectsController.ScreenFade(Color.black, 0.0f, 0.5f);

		m_controller.GetController<ViewController>().close(ViewDefinition.ENDING_CUTSCENE);



		m_stateController.changeState(StateDefinition.GAME_COMPLETE);
    }
}
