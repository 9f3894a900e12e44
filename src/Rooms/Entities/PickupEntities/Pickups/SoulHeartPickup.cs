using UnityEngine;

public class SoulHeartPickup : PickupEntity
{
    public override void triggerEnter(Collider2D p_other)
    {
        if (!m_collidable)
        {
            return;
        }

        //using the base StateDefinition allows the collider to work while the player is buying stuff from the shop
        if (m_stateController.currentState != StateDefinition.GAME_UPDATE)
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player != null && m_gameController != null)
        {
            GameState gameState = m_gameController.gameState;

            // Soul hearts add armor, not health. A value of 2 with soulHeartValue 1.5 gives 3.
            int heal = Mathf.CeilToInt(m_pickupData.value * gameState.soulHeartValue);
            m_player.health.currentArmor += heal;

            // The second argument carries the armor gained. The heal amount is 0.
            m_player.OnHeal(0, heal);

            AudioController.Play("Pickup-Heart");

            spawnPickupEffect();
            destroy();
        }
    }
}
