/*
 * Heals the player on touch, scaled by the run's heart value and capped at max health.
 */
using UnityEngine;

public class HeartPickup : PickupEntity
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
            // A player at full health leaves the heart in place, unless the magnet pulled it in
            // (m_moveInstant); then it is used up anyway.
            if(player.health.currentHealth < player.health.maxHealth || m_moveInstant)
            {
                // Cleared first so that another trigger during the same contact can't heal again.
                m_collidable = false;

                GameState gameState = m_gameController.gameState;
                // The value is multiplied by 4 and rounded up: a value of 0.5 with a heartValue of
                // 1 heals 2.
                int heal = Mathf.CeilToInt(m_pickupData.value * 4 * gameState.heartValue);
                m_player.health.currentHealth += heal;
                if(m_player.health.currentHealth > m_player.health.maxHealth)
                {
                    m_player.health.currentHealth = m_player.health.maxHealth;
                }

                AudioController.Play("Pickup-Heart");

                // Reports the heal amount before clamping.
                m_player.OnHeal(heal, 0);

                spawnPickupEffect();
                destroy();
            }
        }
    }
}
