/*
 * Drives the moment a player examines a treasure on a pedestal. enter puts the player in a
 * thinking pose and subscribes to the HUD's take button. Until take is pressed, update only
 * watches for the action input, which disables the pedestal and lets the player run off. A take
 * press goes through OnTreasureTake to StartTreasureConsume, which copies the treasure into a
 * separate sprite object and starts the eat-candy or cursed animation. From then on, update fires
 * sounds, flashes and the treasure grant on fixed animation frames, and on the last frame switches
 * to GAME_EXIT_ROOM.
 */
using DG.Tweening;
using GameDataEditor;
using Solvavan9.Scripting.States;
using UnityEngine;

public class GameTreasureThinkState : CnCState
{
    /// <summary>
    /// Set once take is pressed. It switches update from waiting for input to the frame-driven
    /// sequence, and it makes repeat take presses return early.
    /// </summary>
    protected bool m_treasureTakePlaying;
    private TreasurePedastal[] pedastals;
    private GameObject treasureContainer;
    private TreasurePedastal pedastal;
    private GDETreasureData treasureData;

    /// <summary>
    /// Frames already handled in this sequence. One animation frame can last several update ticks,
    /// so each frame's branch checks this list to run only once; enter creates a fresh list.
    /// </summary>
    private System.Collections.Generic.List<int> framesChecked;
    private DailyChallengeController m_dailyChallengeController;
    private GameHud m_gameHud;
    private Player m_player;

    public override void enter()
    {
        AudioController.Play("ExamineCharm");

        m_treasureTakePlaying = false;

        framesChecked = new System.Collections.Generic.List<int>();

        m_gameController = m_controller.GetController<GameController>();

        m_player = m_gameController.player;
        m_player.playingAnimationFromOutside = true;
        m_player.animator.Play("thinking");
        m_player.stopImmediate();

        m_gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        // Removing before adding leaves exactly one subscription, because removing a handler that
        // is not attached does nothing in C#.
        m_gameHud.treasureDescriptionView.treasureTakePressedAction -= OnTreasureTake;
        m_gameHud.treasureDescriptionView.treasureTakePressedAction += OnTreasureTake;

        m_effectsController = m_controller.GetController<EffectsController>();
        m_dailyChallengeController = m_controller.GetController<DailyChallengeController>();
    }

    public override void update(float p_delta)
    {
        if (!m_treasureTakePlaying)
        {
            // Walking away disables the pedestal and clears the current pedestal, so a later take
            // press will not reach StartTreasureConsume.
            if (m_player.input.didAction && !m_treasureTakePlaying)
            {
                m_gameController.currentPedastal.disable();
                m_player.showFlashlight();
                m_player.playingAnimationFromOutside = false;
                m_player.animator.Play("run");

                m_gameController.setCurrentPedastal(null);
            }
        }
        else
        {
            // Each branch below returns after running, so at most one frame's effects fire per
            // tick.
            int frame = m_player.animator.CurrentFrame;
            // Frame 3 kicks the pedestal, and its vanish animation plays from the kick's
            // completion callback. The other pedestals vanish, and the treasure sprite jumps once
            // to half a unit above the player, with jump power 1 over 0.9 seconds.
            if (frame == 3 && !framesChecked.Contains(frame))
            {
                AudioController.Play("CandyCurseKickTable");
                pedastal.animator.Play("kicked", () =>
                {
                    AudioController.Play("PedestalVanish");
                    pedastal.animator.Play("vanish");
                });

                for (int i = 0; i < pedastals.Length; ++i)
                {
                    // This is a reference comparison, so only the chosen pedestal escapes the
                    // immediate vanish.
                    if (pedastals[i] != pedastal)
                    {
                        pedastals[i].vanish();
                    }
                }

                treasureContainer.transform.DOJump(m_player.position + Vector2.up * 0.5f, 1.0f, 1, 0.9f).SetEase(Ease.Linear);
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 19 && !framesChecked.Contains(frame))
            {
                treasureContainer.gameObject.SetActive(false);
                m_effectsController.ScreenShake(0.5f);
                AudioController.Play("Candy-Eat");
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 20 && treasureContainer.activeInHierarchy && !framesChecked.Contains(frame))
            {
                treasureContainer.gameObject.SetActive(false);
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 25 && !framesChecked.Contains(frame))
            {
                // Any type other than "CANDY" gets the curse sound.
                if (treasureData.treasureType.Equals("CANDY"))
                {
                    AudioController.Play("Candy-Munch");
                }
                else
                {
                    AudioController.Play("Curse-Hit");
                }
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 38 && !framesChecked.Contains(frame))
            {
                m_player.setToForeground(false);
                if (treasureData.treasureType.Equals("CURSE"))
                {
                    m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#593fc6"));
                    AudioController.Play("Curse-Effect");
                }
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 39 && !framesChecked.Contains(frame))
            {
                if (treasureData.treasureType.Equals("CURSE"))
                {
                    m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#b34ceb"));
                }
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 40 && !framesChecked.Contains(frame))
            {
                if (treasureData.treasureType.Equals("CANDY"))
                {
                    AudioController.Play("Candy-Swallow_Effect");
                    m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#b34ceb"));
                }
                else
                {
                    m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#ffffff"));
                    m_gameController.addTreasure(treasureData.Key);
                    m_effectsController.ScreenShake(1.0f);
                }

                framesChecked.Add(frame);
                return;
            }
            else if (frame == 41 && !framesChecked.Contains(frame))
            {
                if (treasureData.treasureType.Equals("CANDY"))
                {
                    m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fd87b8"));
                }
                else
                {
                    m_effectsController.StopScreenFlash();
                }
                framesChecked.Add(frame);
                return;
            }
            else if (frame == 42 && !framesChecked.Contains(frame))
            {
                if (treasureData.treasureType.Equals("CANDY"))
                {
                    m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#ffffff"));
                    m_gameController.addTreasure(treasureData.Key);
                    m_effectsController.ScreenShake(1.0f);
                }

                framesChecked.Add(frame);
                return;
            }
            else if (frame == 43 && !framesChecked.Contains(frame))
            {
                m_player.setToDefaultLayer(false);
                m_effectsController.StopScreenFlash();
                pedastal.treasureDoor.open();
                framesChecked.Add(frame);
                return;
            }
            else if (frame == m_player.animator.GetFrameCount() - 1 && !framesChecked.Contains(frame))
            {
                // Unity's object truth test is false once the object has been destroyed.
                if (treasureContainer)
                {
                    Object.Destroy(treasureContainer);
                }

                framesChecked.Add(frame);
                m_effectsController.StopScreenFlash();
                journalController.OnTreasureEaten(treasureData);
                m_dailyChallengeController.OnTreasureEaten(treasureData);
                m_achievementsController.OnTreasureEaten();
                m_player.animator.Play("idle");
                m_player.playingAnimationFromOutside = false;
                // The pedestal's door is set as current before the state change, so it is in place
                // when GAME_EXIT_ROOM begins.
                m_gameController.setCurrentDoor(pedastal.treasureDoor);
                m_stateController.changeState(StateDefinition.GAME_EXIT_ROOM);
            }
        }
    }

    public override void exit()
    {
        // Unsubscribing here covers leaving the state before take was pressed. The player also
        // gets animation control back.
        m_gameHud.treasureDescriptionView.treasureTakePressedAction -= OnTreasureTake;
        m_player.playingAnimationFromOutside = false;
    }

    /// <summary>
    /// Unsubscribes itself so that further presses do nothing. The flag is set even when no
    /// pedestal is current, but the consume sequence only starts while one is.
    /// </summary>
    private void OnTreasureTake()
    {
        if (m_treasureTakePlaying) { return; }

        m_gameHud.treasureDescriptionView.treasureTakePressedAction -= OnTreasureTake;


        m_treasureTakePlaying = true;

        if (m_gameController.currentPedastal)
        {
            StartTreasureConsume();
        }
    }

    /// <summary>
    /// Treats the current room as a TreasureRoom and copies its pedestal list into an array for the
    /// frame 3 vanish loop.
    /// </summary>
    private void StartTreasureConsume()
    {
        m_treasureTakePlaying = true;
        pedastals = (m_gameController.currentRoom as TreasureRoom).m_treasurePedastals.ToArray();
        pedastal = m_gameController.currentPedastal;
        Treasure treasure = pedastal.treasure;
        treasureData = treasure.treasure;



        // Builds a fresh sprite object at the treasure's position, on the "UI" sorting layer at
        // order 1000. It is drawn above lower-ordered renderers on that layer while it jumps.
        treasureContainer = new GameObject("treasure", typeof(SpriteRenderer));
        treasureContainer.transform.position = treasure.position;
        SpriteRenderer spriteRenderer = treasureContainer.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = ResourceManager.GetIcon(treasureData.icon);
        spriteRenderer.sortingLayerName = "UI";
        spriteRenderer.sortingOrder = 1000;

        // The pedestal's own treasure is removed, so only the separate sprite is seen from here
        // on.
        pedastal.removeTreasure();


        // "CANDY" picks the eat-candy animation; any other type picks cursed. The frame numbers in
        // update are keyed to these two animations.
        string animation = treasureData.treasureType.Equals("CANDY") ? "eat-candy" : "cursed";
        m_player.playingAnimationFromOutside = true;
        m_player.animator.Play(animation);
    }
}
