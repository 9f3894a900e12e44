/*
 * Grants the pending charm or flashlight reward and plays the player's get-item sequence. enter
 * stops the player and starts the coroutine, which unlocks the reward, saves, plays the animation,
 * shows the icon, waits, then returns to GAME_UPDATE. exit clears both reward keys, so each entry
 * needs a reward set beforehand.
 */
using System.Collections;
using DG.Tweening;
using GameDataEditor;
using UnityEngine;

public class GameObtainItemState : CnCState
{
    public const float SHOW_FLASHLIGHT_TIME = 1.0f;

    private Player m_player;

    public GameObtainItemState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        m_player = m_gameController.player;
        m_player.stopImmediate();
        m_player.playingAnimationFromOutside = true;

        m_controller.StartCoroutine(obtainItem());
    }

    public override void exit()
    {
        // Clearing here means a later entry with no new reward finds both keys empty.
        m_gameController.charmReward = string.Empty;
        m_gameController.flashlightReward = string.Empty;
    }
    #endregion

    private IEnumerator obtainItem()
    {
        // The charm key is kept in a local because exit clears the field; a set charm wins over
        // the flashlight reward.
        string charmKey = m_gameController.charmReward;
        string icon;
        if (!string.IsNullOrEmpty(charmKey))
        {
            GDECharmData charm = new GDECharmData(charmKey);
            m_dataController.playerData.charmData.GetCharmState(charm.Key).hidden = false;
            icon = charm.icon;
        }
        else
        {
            GDEFlashlightData flashlight = new GDEFlashlightData(m_gameController.flashlightReward);
            m_dataController.playerData.GetFlashlightState(flashlight.Key).locked = false;
            icon = flashlight.spritePath + "-icon";
        }
        // Progress is saved before any animation, so it is kept even if the sequence never
        // finishes.
        m_dataController.Save();

        m_player.animator.Play("get-item-start", (int f) =>
        {
            // Frame 4 hides the flashlight; frame 5 plays the sound, shows the reward icon above
            // the player and punches it upward.
            if (f == 4)
            {
                m_player.hideFlashlight();
            }

            if (f == 5)
            {
                AudioController.Play("GetItem");
                m_player.m_item.sprite = ResourceManager.GetIcon(icon);
                TomUtils.SetActive(m_player.m_item, true);
                m_player.m_item.transform.DOPunchPosition(Vector2.up * 0.5f, 1.0f, 3, 0.2f);
            }
        });
        yield return new WaitForSeconds(m_player.animator.GetCurrentAnimationLength());

        if (!string.IsNullOrEmpty(charmKey))
        {
            DialogueMenu.instance.OpenCharmGetDialogue(charmKey);
            // A charm waits for the dialogue to finish, polled once a frame; a flashlight waits a
            // fixed second.
            while (!DialogueMenu.instance.finished)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(SHOW_FLASHLIGHT_TIME);
        }

        TomUtils.SetActive(m_player.m_item, false);
        m_player.animator.Play("get-item-end");
        m_player.showFlashlight();
        yield return new WaitForSeconds(m_player.animator.GetCurrentAnimationLength());

        m_player.animator.Play("idle");
        m_player.playingAnimationFromOutside = false;
        m_stateController.changeState(StateDefinition.GAME_UPDATE);
    }
}
