/*
 * Turns a touched drop into a pending flashlight reward and moves the game into the item-obtain
 * state. It works like CharmPickup, and each one refuses while the other's reward is still
 * pending.
 */
using UnityEngine;
using DG.Tweening;

public class FlashlightPickup : PickupEntity
{
    /// <summary>
    /// False keeps the magnet slide from taking over in jump(Vector2) and in update, so the physics
    /// body keeps running.
    /// </summary>
    public override bool canMoveInstantly { get { return false; } }

    protected override void createShadow()
    {
        //do not create shadow for flashlight
    }

    public override void setPickupData(GameDataEditor.GDEFlashlightData p_flashlightData)
    {
        base.setPickupData(p_flashlightData);
        // The icon is looked up by adding "-icon" to the flashlight's sprite path.
        m_renderer.sprite = ResourceManager.GetIcon(p_flashlightData.spritePath + "-icon");
    }

    public override void triggerEnter(Collider2D p_other)
    {
        //using the base StateDefinition allows the collider to work while the player is buying stuff from the shop
        if (m_stateController.currentState != StateDefinition.GAME_UPDATE)
        {
            return;
        }

        // A pending charm reward blocks this pickup, so only one item reward is handled at a time.
        if(!string.IsNullOrEmpty(m_gameController.charmReward))
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        // The player must be grounded and have no pending input before the reward is given.
        if (player == null || !player.character.Grounded || player.IsInputPending)
        {
            return;
        }

        if (player != null && m_gameController != null)
        {
            m_gameController.flashlightReward = flashlightData.Key;
            m_stateController.changeState(StateDefinition.GAME_OBTAIN_ITEM);
            spawnPickupEffect();
            destroy();
        }
    }
}
