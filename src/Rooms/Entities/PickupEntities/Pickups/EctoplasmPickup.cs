/*
 * Adds ectoplasm to the run total when the player touches the drop, then plays a sound, spawns the
 * pickup effect and removes itself.
 */
using UnityEngine;

public class EctoplasmPickup : PickupEntity
{
    public override void triggerEnter(Collider2D p_other)
    {
        if (!m_collidable)
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player != null && m_gameController != null)
        {
            GameState gameState = m_gameController.gameState;
            // Rounds down, so a value of 3 with an ectoplasmValue of 1.5 adds 4.
            gameState.totalEctoplasmCollected += Mathf.FloorToInt(m_pickupData.value * m_gameController.gameState.ectoplasmValue);

            AudioController.Play("Pickup-Ecto");

            spawnPickupEffect();

            destroy();
        }
    }
}
